using System;
using System.Diagnostics;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Writes entries of one source to the Application event log.
    /// </summary>
    public class EventLogWriter : IDisposable
    {
        private EventLog m_EventLog;

        public EventLogWriter(string inSource)
        {
            m_EventLog = new EventLog("Application", ".", inSource);
        }

        // --- エラー出力 ---
        public void WriteErrorMessage(int inEventID, string inMessage)
        {
            m_EventLog.WriteEntry(inMessage, EventLogEntryType.Error, inEventID);
        }

        public void Dispose()
        {
            m_EventLog.Dispose();
        }
    }
}
