// Example host: serves LeadRemoting and runs the library's jobs as a Bridge service would.
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;

namespace lorrevia.com.Bridge.Common.Example
{
    internal class Program
    {
        private const string c_ServiceName = "Example";
        private const string c_DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private static void Main(string[] inArgs)
        {
            // --- LeadRemoting 公開 ---
            string vINIFolder = new BRGEnvironments(BRGEnvironments.BridgeSystemCD).INIFileFolderPath;
            // The writer is set before the channel opens, so LeadRemoting objects made for
            // incoming calls can already log through it; the log file sits in the same BRG folder
            // as the INI files.
            LeadRemoting.SetEnvironment(new BRGLogWriter(Path.Combine(vINIFolder, "Example.log")));
            // The port comes from INILeadRemoting, which is 2470 unless its INI file says
            // otherwise; false registers the channel without requiring security.
            ChannelServices.RegisterChannel(new HttpChannel(INILeadRemoting.LeadRemotingPort), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(LeadRemoting), "LeadRemoting/ProcessCall", WellKnownObjectMode.SingleCall);
            Console.WriteLine("Serving LeadRemoting on port " + INILeadRemoting.LeadRemotingPort);

            // --- サービス開始 ---
            ININTServiceStatus.SetServiceStart(c_ServiceName);
            Console.WriteLine("SetServiceStart: " + c_ServiceName);

            // --- 主装置情報 ---
            INISlaveInfo vSlaveInfo = new INISlaveInfo();
            Console.WriteLine("IsSlave: " + vSlaveInfo.IsSlave);
            Console.WriteLine("MasterFQDN: " + vSlaveInfo.MasterFQDN);
            Console.WriteLine("MasterPort: " + vSlaveInfo.MasterPort);

            // --- 主装置への問い合わせ ---
            Exception vException;
            // GetRemoting returns null and sets vException when it cannot give a proxy, so the
            // exception's message is read only on that branch.
            LeadRemoting vLeadRemoting = LeadRemoting.GetRemoting(vSlaveInfo.MasterFQDN, vSlaveInfo.MasterPort, out vException);
            if (vLeadRemoting == null)
            {
                Console.WriteLine("GetRemoting: " + vException.Message);
            }
            else
            {
                try
                {
                    Console.WriteLine("Hello: " + vLeadRemoting.Hello(Environment.MachineName));
                    // Each command-line argument is a service name, and the master is asked for
                    // that service's state on this machine.
                    foreach (string vServiceName in inArgs)
                    {
                        Console.WriteLine(vServiceName + ": " + vLeadRemoting.GetNTServiceStatus(Environment.MachineName, vServiceName));
                    }
                }
                catch (Exception e)
                {
                    // The proxy reaches the host only at its first call
                    Console.WriteLine("Remoting call: " + e.Message);
                }
            }

            // --- サービス完了 ---
            ININTServiceStatus.SetServiceComplete(c_ServiceName);
            // A new object reads the file that SetServiceComplete just wrote, so the lines below
            // show the recorded values rather than anything held in memory.
            ININTServiceStatus vStatus = new ININTServiceStatus(c_ServiceName);
            Console.WriteLine("IsRunning: " + vStatus.IsRunning);
            Console.WriteLine("AbortCount: " + vStatus.AbortCount);
            Console.WriteLine("LastStatus: " + vStatus.LastStatus);
            Console.WriteLine("ServiceStartTime: " + vStatus.ServiceStartTime.DateTime.ToString(c_DateTimeFormat));
            Console.WriteLine("ServiceCloseTime: " + vStatus.ServiceCloseTime.DateTime.ToString(c_DateTimeFormat));
        }
    }
}
