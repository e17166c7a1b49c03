/*
 * Tests how HitsHelper reads a usage log into hits, and how it turns one hit into a query path.
 * The shared log is written with single quotes, and Replace turns them into JSON quotes. It holds
 * OS, VDAInformation and UPMSettings, and UPMSettings holds four nested sections. The tests check
 * which entries become hits, in what order, and whether a value lands in el or ev. ProgramTests
 * reuses the log.
 */
using System.Linq;
using GA;
using Uploader;
using Xunit;

namespace Tests
{
    public class HitsHelperTests
    {
        /// <summary>
        /// A usage log in the shape Program reads, with one nested object in OS.
        /// </summary>
        public static readonly string Log = @"{'UserProfileManagement': {'UID': 'client-1',
            'OS': {'Version': '10.0', 'Locale': {'Id': '1033'}, 'Edition': 'Server'},
            'VDAInformation': {'VDAVersion': '7.41', 'SessionCount': '3'},
            'UPMSettings': {'UPMVersion': '2411', 'ServiceActive': '1',
                'LogSetting': {'MaxLogSize': '1024', 'LoggingEnabled': '1'},
                'CrossPlatform': {'CPEnable': '0'},
                'UpmEnvironmentDefaults': {'StreamingEnabled': '1'},
                'JitSupport': {'JitEnabled': '1'}}}}".Replace('\'', '"');

        /// <summary>
        /// Flattens each hit to "category/action=value", so a whole result can be compared in one
        /// assertion. For example, OS, Version and 10.0 become "OS/Version=10.0".
        /// </summary>
        private static string[] Describe(string log)
        {
            return new HitsHelper().RetreiveAllHits(log).Select(h => $"{h.EventCatgory}/{h.EventAction}={h.EventValue}").ToArray();
        }

        [Fact]
        public void RetreiveAllHits_ReadsPlainEntriesOfTheSevenSections()
        {
            // Neither UID nor the nested Locale object under OS is expected. The four sections
            // nested in UPMSettings appear as their own categories after UPMSettings' plain
            // entries. The total is eleven, the count ProgramTests checks.
            Assert.Equal(new[]
            {
                "OS/Version=10.0", "OS/Edition=Server",
                "VDAInformation/VDAVersion=7.41", "VDAInformation/SessionCount=3",
                "UPMSettings/UPMVersion=2411", "UPMSettings/ServiceActive=1",
                "LogSetting/MaxLogSize=1024", "LogSetting/LoggingEnabled=1",
                "CrossPlatform/CPEnable=0",
                "UpmEnvironmentDefaults/StreamingEnabled=1",
                "JitSupport/JitEnabled=1",
            }, Describe(Log));
        }

        [Fact]
        public void RetreiveAllHits_MissingSectionKeepsTheSectionsReadBeforeIt()
        {
            // Renaming VDAInformation removes that section. The expected result keeps only OS's
            // two entries, so UPMSettings and its nested sections yield nothing either.
            string log = Log.Replace("VDAInformation", "Other");

            Assert.Equal(new[] { "OS/Version=10.0", "OS/Edition=Server" }, Describe(log));
        }

        [Fact]
        public void RetreiveAllHits_ListSettingKeepsTheSectionsAfterIt()
        {
            string log = Log.Replace("\"ServiceActive\": \"1\"", "\"ServiceActive\": \"1\", \"ExclusionList\": [\"AppData\", \"Temp\"]");

            string[] hits = Describe(log);

            // Index 6 comes after OS's 2 entries, VDAInformation's 2, UPMVersion and
            // ServiceActive. The array is expected as compact JSON, and JitSupport still comes
            // last.
            Assert.Equal("UPMSettings/ExclusionList=[\"AppData\",\"Temp\"]", hits[6]);
            Assert.Equal("JitSupport/JitEnabled=1", hits.Last());
        }

        [Theory]
        [InlineData("OS", "Edition", "&el=Server")]
        [InlineData("VDAInformation", "VDAVersion", "&el=7.41")]
        [InlineData("UPMSettings", "UPMVersion", "&el=2411")]
        [InlineData("LogSetting", "MaxLogSize", "&el=1024")]
        [InlineData("UPMSettings", "ServiceActive", "&ev=1")]
        public void ConvertToHit_PutsTheValueIntoLabelOrValue(string category, string action, string expectedEnd)
        {
            // Picks the single hit for the category and action. The config's URL on port 1 is
            // never contacted, because only the path is read.
            HitsHelper data = new HitsHelper().RetreiveAllHits(Log).Single(h => h.EventCatgory == category && h.EventAction == action);
            GAConfiguration config = new GAConfiguration("1", "UA-1", "client-1", "http://127.0.0.1:1/", "");

            string path = new HitsHelper().ConvertToHit(data, config).ParameterURLPath;

            // The cases expect ec, then ea, then exactly one of el or ev. Only ServiceActive's "1"
            // is expected in ev.
            Assert.EndsWith($"&ec={category}&ea={action}{expectedEnd}", path);
        }
    }
}
