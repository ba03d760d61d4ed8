/*
 * Exercises LeadRemoting both directly and over HTTP remoting. The first test takes the service
 * list from files in the folder named by SCM_FOLDER, one file per service holding its state's
 * name, and checks how states map to status codes and when a log line appears. The second test
 * serves LeadRemoting on a free loopback port and calls Hello through two kinds of proxy.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using lorrevia.com.Bridge.Common;
using Xunit;

namespace lorrevia.com.Bridge.Common.Tests
{
    public class LeadRemotingTests
    {
        [Fact]
        public void GetNTServiceStatus_ThroughServiceControlManager()
        {
            string vScmFolder = Path.Combine(Path.GetTempPath(), "bridge-scm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(vScmFolder);
            File.WriteAllText(Path.Combine(vScmFolder, "SvcRunning"), "Running");
            File.WriteAllText(Path.Combine(vScmFolder, "SvcStopped"), "Stopped");
            File.WriteAllText(Path.Combine(vScmFolder, "SvcPaused"), "Paused");
            File.WriteAllText(Path.Combine(vScmFolder, "SvcStarting"), "StartPending");
            // The log goes beside the service folder, not inside it: GetServices reads every file
            // there as a service and could not parse a log's text as a state.
            string vLogPath = Path.Combine(vScmFolder, "..", "bridge-" + Guid.NewGuid().ToString("N") + ".log");
            LeadRemoting.SetEnvironment(new BRGLogWriter(vLogPath));
            LeadRemoting vLeadRemoting = new LeadRemoting();

            Environment.SetEnvironmentVariable("SCM_FOLDER", vScmFolder);
            Assert.Equal(LeadRemoting.NTServiceStatusCode.Running, vLeadRemoting.GetNTServiceStatus("caller", "SvcRunning"));
            Assert.Equal(LeadRemoting.NTServiceStatusCode.Stopped, vLeadRemoting.GetNTServiceStatus("caller", "SvcStopped"));
            Assert.Equal(LeadRemoting.NTServiceStatusCode.Paused, vLeadRemoting.GetNTServiceStatus("caller", "SvcPaused"));
            // A starting service counts as Running, and an unknown name gives ServiceNotFound
            // rather than an error.
            Assert.Equal(LeadRemoting.NTServiceStatusCode.Running, vLeadRemoting.GetNTServiceStatus("caller", "SvcStarting"));
            Assert.Equal(LeadRemoting.NTServiceStatusCode.ServiceNotFound, vLeadRemoting.GetNTServiceStatus("caller", "SvcNone"));
            // None of the lookups so far, including the not-found one, writes to the log.
            Assert.False(File.Exists(vLogPath));

            // A folder that does not exist makes GetServices throw; LeadRemoting reports this as
            // Exception and writes one log line with message 5997 and the caller's name.
            Environment.SetEnvironmentVariable("SCM_FOLDER", Path.Combine(vScmFolder, "missing"));
            Assert.Equal(LeadRemoting.NTServiceStatusCode.Exception, vLeadRemoting.GetNTServiceStatus("caller", "SvcRunning"));
            string[] vLog = File.ReadAllLines(vLogPath);
            Assert.Single(vLog);
            Assert.Contains("\t5997\t", vLog[0]);
            Assert.Contains("caller", vLog[0]);
        }

        [Fact]
        public void Hello_ThroughHttpChannel()
        {
            TcpListener vListener = new TcpListener(IPAddress.Loopback, 0);
            vListener.Start();
            // Port 0 asks the system for a free port, which is read back and then released so the
            // channel can bind it.
            int vPort = ((IPEndPoint)vListener.LocalEndpoint).Port;
            vListener.Stop();
            HttpChannel vChannel = new HttpChannel(vPort);
            ChannelServices.RegisterChannel(vChannel, false);
            try
            {
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(LeadRemoting), "LeadRemoting/ProcessCall", WellKnownObjectMode.SingleCall);
                string vURL = "http://localhost:" + vPort + "/LeadRemoting/ProcessCall";
                // Activator.GetObject builds the proxy without contacting the host, so Hello is
                // the first real request.
                Assert.True(((LeadRemoting)Activator.GetObject(typeof(LeadRemoting), vURL)).Hello("caller"));

                Exception vException;
                LeadRemoting vProxy = LeadRemoting.GetRemoting("localhost", vPort, out vException);
                // Either result passes, but exactly one of the proxy and the exception must be
                // set.
                if (vProxy == null)
                {
                    Assert.NotNull(vException);
                }
                else
                {
                    Assert.Null(vException);
                    Assert.True(vProxy.Hello("caller"));
                }
            }
            finally
            {
                // Unregistering frees the port and the channel name so that a later test can
                // register an HttpChannel again.
                ChannelServices.UnregisterChannel(vChannel);
            }
        }
    }
}
