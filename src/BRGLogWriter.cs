using System;
using System.Globalization;
using System.IO;
using System.Text;
using lorrevia.com.Bridge.Common.Resource;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A service's log file; made by the host program with the file's path.
    /// </summary>
    public class BRGLogWriter
    {
        private string m_LogFilePath;
        // Remoting calls run on several threads and share one writer
        private object m_Lock = new object();

        public BRGLogWriter(string inLogFilePath)
        {
            m_LogFilePath = inLogFilePath;
        }

        // --- エラーログ出力(時刻・メッセージ番号・メッセージ) ---
        public void WriteLogErrorMessage(BRGResource inBRGResource, int inMessageNo, params object[] inArgs)
        {
            string vLine = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                + "\t" + inMessageNo.ToString(CultureInfo.InvariantCulture)
                + "\t" + string.Format(inBRGResource.GetMessage(inMessageNo), inArgs) + Environment.NewLine;
            lock (m_Lock)
            {
                File.AppendAllText(m_LogFilePath, vLine, new UTF8Encoding(false));
            }
        }
    }
}
