// Stand-in for the Windows service control manager, which Mono on Linux lacks: each file in the folder named by SCM_FOLDER is one installed service, named as the file, whose text is its state's name.
using System.IO;

namespace System.ServiceProcess
{
    internal enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    internal class ServiceController
    {
        public string ServiceName { get; private set; }

        public ServiceControllerStatus Status { get; private set; }

        public static ServiceController[] GetServices()
        {
            string[] vFiles;
            try
            {
                vFiles = Directory.GetFiles(Environment.GetEnvironmentVariable("SCM_FOLDER"));
            }
            catch (Exception e)
            {
                // As the real one does when the service control manager can't be opened
                throw new InvalidOperationException("Cannot open the service control manager.", e);
            }
            ServiceController[] vServices = new ServiceController[vFiles.Length];
            for (int i = 0; i < vFiles.Length; i++)
            {
                vServices[i] = new ServiceController();
                vServices[i].ServiceName = Path.GetFileName(vFiles[i]);
                vServices[i].Status = (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(vFiles[i]).Trim());
            }
            return vServices;
        }
    }
}
