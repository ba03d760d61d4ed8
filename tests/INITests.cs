/*
 * Checks the INI-backed settings classes against real files in the BRG folder under the
 * application base directory. Each test writes or deletes a file, builds the class, and checks the
 * values read, the defaults for missing keys and the lines Save leaves. ReadINI sorts the lines
 * because Save writes them in dictionary order. Files are shared across tests and INILeadRemoting
 * holds static state, so the assembly attribute turns off parallel runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using lorrevia.com.Bridge.Common;
using Xunit;

// INILeadRemoting is static and every test shares one INI folder
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace lorrevia.com.Bridge.Common.Tests
{
    public class INITests
    {
        private static readonly string s_Folder = new BRGEnvironments(BRGEnvironments.BridgeSystemCD).INIFileFolderPath;

        internal static string WriteINI(string inFileName, params string[] inLines)
        {
            Directory.CreateDirectory(s_Folder);
            string vPath = Path.Combine(s_Folder, inFileName);
            File.WriteAllLines(vPath, inLines);
            return vPath;
        }

        private static string[] ReadINI(string inPath)
        {
            return File.ReadAllLines(inPath).OrderBy(l => l).ToArray();
        }

        private static string Stamp(DateTime inDateTime)
        {
            // This is the layout the INI files use for times, so a stamp written here parses back
            // as UTC.
            return inDateTime.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        [Fact]
        public void SlaveInfo_ReadsValuesAndDefaults_SavesOnlyChangedKeys()
        {
            // MasterPort is absent here, so the assertion below shows it falling back to
            // LeadRemotingPort; Sub.MasterPort is seen only through the prefixed object.
            string vPath = WriteINI("SlaveInfo.ini", "IsSlave=True", "MasterFQDN=master.local", "MasterPingTTL=64", "Sub.MasterPort=5000");

            INISlaveInfo vInfo = new INISlaveInfo();
            Assert.True(vInfo.IsSlave);
            Assert.Equal("master.local", vInfo.MasterFQDN);
            Assert.Equal(INILeadRemoting.LeadRemotingPort, vInfo.MasterPort);
            Assert.Equal(64, vInfo.MasterPingTTL);
            Assert.Equal(3, vInfo.MasterPingRetryCount);
            Assert.False(vInfo.UseServiceCheckViaLeading);

            // The same file is read with the key prefix "Sub.": IsSlave reads Sub.IsSlave, which
            // is absent, and MasterPort reads Sub.MasterPort, which is 5000.
            INISlaveInfo_Common vSub = new INISlaveInfo_Common(BRGEnvironments.BridgeSystemCD, new INIFile(Path.GetDirectoryName(vPath), "SlaveInfo.ini", false, false), "Sub.");
            Assert.False(vSub.IsSlave);
            Assert.Equal(5000, vSub.MasterPort);

            vInfo.MasterFQDN = "other.local";
            vInfo.UseServiceCheckViaLeading = true;
            vInfo.Save();
            // Keys that were only read with defaults, such as MasterPingRetryCount, are not
            // written; the file keeps its own lines plus the changed ones.
            Assert.Equal(new[] { "IsSlave=True", "MasterFQDN=other.local", "MasterPingTTL=64", "Sub.MasterPort=5000", "UseServiceCheckViaLeading=True" }, ReadINI(vPath));
        }

        [Fact]
        public void LeadRemoting_DefaultsAndSave()
        {
            string vPath = Path.Combine(s_Folder, "UCSLeadRemoting.ini");
            // These defaults hold only while UCSLeadRemoting.ini is absent, which is why the
            // finally block deletes it and restores the port.
            Assert.Equal(2470, INILeadRemoting.LeadRemotingPort);
            Assert.Equal(15000, INILeadRemoting.LeadRemotingTimeoutMilliSeconds);
            try
            {
                INILeadRemoting.LeadRemotingPort = 2471;
                INILeadRemoting.Save();
                Assert.Equal(new[] { "LeadRemotingPort=2471" }, ReadINI(vPath));
            }
            finally
            {
                INILeadRemoting.LeadRemotingPort = 2470;
                File.Delete(vPath);
            }
        }

        [Fact]
        public void ServiceStatus_DefaultsOnMissingFile()
        {
            // GetFileName maps a service name to its file, as the event test shows with
            // BRGNTServiceStatus_Bad.ini; deleting that file makes every value a default.
            File.Delete(Path.Combine(s_Folder, ININTServiceStatus.GetFileName("Missing")));
            ININTServiceStatus vStatus = new ININTServiceStatus("Missing");
            Assert.Equal(3, vStatus.MaximumRestartCount);
            Assert.Equal(60, vStatus.RestartWaitSeconds);
            Assert.Equal(1440, vStatus.ResetAbortMinites);
            Assert.False(vStatus.IsRunning);
            Assert.Equal(0, vStatus.AbortCount);
            Assert.Equal(ININTServiceStatus.LastStatusCode.Complete, vStatus.LastStatus);
            Assert.Equal(UTCDateTime.InitialDateTime.DateTime, vStatus.ServiceStartTime.DateTime);
            Assert.Equal(UTCDateTime.InitialDateTime.DateTime, vStatus.ServiceCloseTime.DateTime);
        }

        [Fact]
        public void ServiceStatus_AbortCountClearedOnlyAfterResetMinutes()
        {
            // The service closed 11 minutes ago and the window is 10 minutes; the window has
            // passed, so the count reads as 0.
            WriteINI(ININTServiceStatus.GetFileName("Reset"), "AbortCount=2", "ResetAbortMinites=10", "ServiceCloseTime=" + Stamp(DateTime.UtcNow.AddMinutes(-11)));
            Assert.Equal(0, new ININTServiceStatus("Reset").AbortCount);
            // The cleared count reaches the file when the run is recorded
            ININTServiceStatus.SetServiceComplete("Reset");
            Assert.Equal(0, new ININTServiceStatus("Reset").AbortCount);

            // The service closed 5 minutes ago, still inside the 10-minute window, so the count of
            // 2 stands.
            WriteINI(ININTServiceStatus.GetFileName("Reset"), "AbortCount=2", "ResetAbortMinites=10", "ServiceCloseTime=" + Stamp(DateTime.UtcNow.AddMinutes(-5)));
            Assert.Equal(2, new ININTServiceStatus("Reset").AbortCount);

            // Never closed: nothing to measure, the count stays
            WriteINI(ININTServiceStatus.GetFileName("Reset"), "AbortCount=2", "ResetAbortMinites=0");
            Assert.Equal(2, new ININTServiceStatus("Reset").AbortCount);
        }

        [Fact]
        public void ServiceStatus_RefreshAndSave()
        {
            string vPath = WriteINI(ININTServiceStatus.GetFileName("Refresh"), "MaximumRestartCount=5", "Other=x");
            ININTServiceStatus vStatus = new ININTServiceStatus("Refresh");
            Assert.False(vStatus.Refresh());

            vStatus.RestartWaitSeconds = 30;
            vStatus.Save();
            Assert.Equal(new[] { "MaximumRestartCount=5", "Other=x", "RestartWaitSeconds=30" }, ReadINI(vPath));
            // Save recorded the text it wrote, so its own write is not seen as a change.
            Assert.False(vStatus.Refresh());

            WriteINI(ININTServiceStatus.GetFileName("Refresh"), "MaximumRestartCount=7");
            Assert.True(vStatus.Refresh());
            Assert.Equal(7, vStatus.MaximumRestartCount);
            // The rewrite dropped RestartWaitSeconds=30 and the reload replaced the values held in
            // memory, so the default of 60 comes back.
            Assert.Equal(60, vStatus.RestartWaitSeconds);
        }

        [Fact]
        public void ServiceStatus_StartAbortComplete()
        {
            File.Delete(Path.Combine(s_Folder, ININTServiceStatus.GetFileName("Run")));
            // This allows one second of slack: times are stored to the millisecond, so the start
            // time read back can fall just below a bound taken at full precision.
            DateTime vBefore = DateTime.UtcNow.AddSeconds(-1);

            ININTServiceStatus.SetServiceStart("Run");
            ININTServiceStatus vStatus = new ININTServiceStatus("Run");
            Assert.True(vStatus.IsRunning);
            Assert.InRange(vStatus.ServiceStartTime.DateTime, vBefore, DateTime.UtcNow);
            Assert.Equal(UTCDateTime.InitialDateTime.DateTime, vStatus.ServiceCloseTime.DateTime);

            ININTServiceStatus.SetServiceAbort("Run");
            ININTServiceStatus.SetServiceAbort("Run");
            vStatus = new ININTServiceStatus("Run");
            Assert.False(vStatus.IsRunning);
            Assert.Equal(2, vStatus.AbortCount);
            Assert.Equal(ININTServiceStatus.LastStatusCode.Abort, vStatus.LastStatus);
            Assert.InRange(vStatus.ServiceCloseTime.DateTime, vBefore, DateTime.UtcNow);

            // Completing a run clears the abort count and marks the last status Complete.
            ININTServiceStatus.SetServiceComplete("Run");
            vStatus = new ININTServiceStatus("Run");
            Assert.Equal(0, vStatus.AbortCount);
            Assert.Equal(ININTServiceStatus.LastStatusCode.Complete, vStatus.LastStatus);
        }

        [Fact]
        public void ServiceStatus_UnreadableFile_WritesEvent9901()
        {
            string vLogFolder = Path.Combine(Path.GetTempPath(), "bridge-eventlog-" + Guid.NewGuid().ToString("N"));
            // Mono's event log keeps entries in files under the folder given after "local:", so a
            // fresh folder holds only this test's entries.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + vLogFolder);
            // "abc" is not an int, so reading AbortCount throws; the test expects SetServiceStart
            // to report this as error entry 9901 from the Bridge source, naming the file.
            WriteINI(ININTServiceStatus.GetFileName("Bad"), "AbortCount=abc");

            ININTServiceStatus.SetServiceStart("Bad");

            using (EventLog vEventLog = new EventLog("Application"))
            {
                // Single fails the test unless exactly one entry came from the Bridge source.
                EventLogEntry vEntry = vEventLog.Entries.Cast<EventLogEntry>().Single(e => e.Source == BRGEnvironments.AppBridgeEventSource);
                Assert.Equal(9901, vEntry.InstanceId);
                Assert.Equal(EventLogEntryType.Error, vEntry.EntryType);
                Assert.Contains("BRGNTServiceStatus_Bad.ini", vEntry.Message);
            }
        }
    }
}
