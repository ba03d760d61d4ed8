/*
 * Finds a Windows service by name among those that ServiceController.GetServices lists, and
 * reports its state through NTServiceStatus. The enum's numbers match ServiceControllerStatus, so
 * the Status getter can cast straight across. GetNTService gives null when no name matches.
 */
using System;
using System.ServiceProcess;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// An installed Windows service, found through the service control manager.
    /// </summary>
    public class NTService
    {
        // Same values as ServiceControllerStatus
        public enum NTServiceStatus
        {
            Stopped = 1,
            StartPending = 2,
            StopPending = 3,
            Running = 4,
            ContinuePending = 5,
            PausePending = 6,
            Paused = 7
        }

        private ServiceController m_ServiceController;

        private NTService(ServiceController inServiceController)
        {
            m_ServiceController = inServiceController;
        }

        // --- サービス取得(無ければ null) ---
        public static NTService GetNTService(string inServiceName)
        {
            foreach (ServiceController vServiceController in ServiceController.GetServices())
            {
                // Names match ignoring case and the first match wins; an exception from
                // GetServices passes to the caller.
                if (string.Equals(vServiceController.ServiceName, inServiceName, StringComparison.OrdinalIgnoreCase))
                {
                    return new NTService(vServiceController);
                }
            }
            return null;
        }

        // --- 状態 ---
        public NTServiceStatus Status
        {
            get { return (NTServiceStatus)m_ServiceController.Status; }
        }
    }
}
