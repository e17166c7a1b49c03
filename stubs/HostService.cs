// Stand-in for the host service that starts the uploader.
using System;
using System.IO;
using System.Threading;
using Uploader;

namespace Stubs
{
    /// <summary>
    /// Stand-in for the host service that starts the uploader. It starts the collect-endpoint
    /// stand-in, points CEIP_COLLECTION_URL at it, creates and signals the service's named event,
    /// and runs Uploader.exe's Main in this process (under Mono a named event cannot be opened from
    /// another process) with its own arguments. It then prints the hits that the endpoint accepted
    /// and the uploader's exit code, and exits with that code.
    /// </summary>
    public static class HostService
    {
        /// <summary>
        /// The name of the event that the uploader opens, CEIP_Constants.sCeipSendEventName.
        /// </summary>
        public static readonly string EventName = (string)typeof(HitsHelper).Assembly
            .GetType("Uploader.CEIP_Constants").GetField("sCeipSendEventName").GetRawConstantValue();

        static int Main(string[] args)
        {
            using (CollectEndpoint endpoint = new CollectEndpoint())
            using (EventWaitHandle ceipEvent = new EventWaitHandle(true, EventResetMode.ManualReset, EventName))
            {
                Environment.SetEnvironmentVariable("CEIP_COLLECTION_URL", endpoint.Prefix);
                int exitCode = AppDomain.CurrentDomain.ExecuteAssembly(
                    Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uploader.exe"), args);

                foreach (var hit in endpoint.Hits)
                {
                    string value = hit.ContainsKey("el") ? "el=" + hit["el"] : "ev=" + hit["ev"];
                    Console.WriteLine($"t={hit["t"]} ec={hit["ec"]} ea={hit["ea"]} {value}");
                }
                Console.WriteLine($"Uploader exit code: {exitCode}");
                return exitCode;
            }
        }
    }
}
