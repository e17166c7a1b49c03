/*
 * Runs Uploader's entry point in-process against a temporary log file, the service's named event
 * and a CollectEndpoint. It checks the hits sent and the exit codes returned. Each test instance
 * gets a fresh temporary file, which Dispose deletes.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Stubs;
using Uploader;
using Xunit;

namespace Tests
{
    public class ProgramTests : IDisposable
    {
        private readonly string logPath = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(logPath);
        }

        private static int RunMain(params string[] args)
        {
            // Main is reached through the entry point of HitsHelper's assembly. The arguments
            // array is wrapped as its single parameter, and the cast expects Main to return int.
            return (int)typeof(HitsHelper).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        /// <summary>
        /// The service's named event, created signaled or not.
        /// </summary>
        private static EventWaitHandle ServiceEvent(bool signaled)
        {
            // A manual-reset event that is created signaled stays signaled for every wait until it
            // is disposed.
            return new EventWaitHandle(signaled, EventResetMode.ManualReset, HostService.EventName);
        }

        private int RunMainOnLog(string log)
        {
            // The log is written as UTF-16.
            File.WriteAllText(logPath, log, Encoding.Unicode);
            return RunMain(logPath);
        }

        [Fact]
        public void Main_SendsOneHitPerSettingOfTheLog()
        {
            using (CollectEndpoint endpoint = new CollectEndpoint())
            using (ServiceEvent(true))
            {
                // The variable is process-wide, so it stays set for later tests in the same
                // process.
                Environment.SetEnvironmentVariable("CEIP_COLLECTION_URL", endpoint.Prefix);

                Assert.Equal(0, RunMainOnLog(HitsHelperTests.Log));

                // The eleven hits match HitsHelperTests. Index 2 is VDAVersion, which follows OS's
                // two entries, and index 10 is JitEnabled, with its value in ev.
                Assert.Equal(11, endpoint.Hits.Count);
                Assert.Equal("client-1", endpoint.Hits[0]["cid"]);
                Assert.Equal(new[] { "OS", "Version", "10.0" }, new[] { endpoint.Hits[0]["ec"], endpoint.Hits[0]["ea"], endpoint.Hits[0]["el"] });
                Assert.Equal(new[] { "VDAInformation", "VDAVersion", "7.41" }, new[] { endpoint.Hits[2]["ec"], endpoint.Hits[2]["ea"], endpoint.Hits[2]["el"] });
                Assert.Equal(new[] { "JitSupport", "JitEnabled", "1" }, new[] { endpoint.Hits[10]["ec"], endpoint.Hits[10]["ea"], endpoint.Hits[10]["ev"] });
            }
        }

        [Fact]
        public void Main_ReturnsTheWin32CodeOfEachFailure()
        {
            // Two arguments give 135, and a missing file gives 2.
            Assert.Equal(135, RunMain(logPath, logPath));
            Assert.Equal(2, RunMain(logPath + ".missing"));

            // Even with a readable log, 2 is still returned while no event of that name is open.
            Assert.Equal(2, RunMainOnLog(HitsHelperTests.Log));

            using (ServiceEvent(false))
            {
                // An event that exists but is not signaled gives 5.
                Assert.Equal(5, RunMainOnLog(HitsHelperTests.Log));
            }

            using (ServiceEvent(true))
            {
                // With the event signaled, a log that is not JSON and a log without sections both
                // give 1.
                Assert.Equal(1, RunMainOnLog("not json"));
                Assert.Equal(1, RunMainOnLog("{\"UserProfileManagement\": {\"UID\": \"client-1\"}}"));
            }
        }
    }
}
