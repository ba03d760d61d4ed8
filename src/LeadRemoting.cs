/*
 * A .NET Remoting object published at LeadRemoting/ProcessCall over HTTP. The static GetRemoting
 * methods build a client proxy for a host and port and set its timeout from INILeadRemoting. Hello
 * and GetNTServiceStatus run on the serving side and turn exceptions into a false or an Exception
 * status code, after logging them. They log with the instance's log writer, or with the static one
 * set by SetEnvironment when no instance writer is set.
 */
using System;
using System.Data.SqlClient;
using lorrevia.com.Bridge.Common.Resource;

namespace lorrevia.com.Bridge.Common
{
    public class LeadRemoting : MarshalByRefObject
    {
        // --- リモーティングオブジェクト取得 ---
        public static LeadRemoting GetRemoting(string inFQDN, int inPort, out Exception outException)
        {
            outException = null;
            try
            {
                // This overload reports failure as a null return with the exception in
                // outException, instead of throwing.
                return GetRemoting(inFQDN, inPort);
            }
            catch (Exception e)
            {
                outException = e;
                return null;
            }
        }
        public static LeadRemoting GetRemoting(string inFQDN, int inPort)
        {
            string vURL = "http://" + inFQDN + ":" + inPort.ToString() + "/" + "LeadRemoting" + "/" + "ProcessCall";
            // Activator.GetObject only builds a proxy and does not contact the server, so a wrong
            // host or port shows up on the first remote call.
            LeadRemoting vLeadRemoting = ( LeadRemoting )Activator.GetObject( typeof( LeadRemoting ) , vURL );

            // リモーティングタイムアウト値を INILeadRemoting.LeadRemotingTimeoutMilliSeconds に変更
            var properties = System.Runtime.Remoting.Channels.ChannelServices.GetChannelSinkProperties(vLeadRemoting);
            // The timeout is read from INILeadRemoting each time a proxy is made, so a changed
            // setting applies to proxies created afterwards.
            properties["Timeout"] = INILeadRemoting.LeadRemotingTimeoutMilliSeconds;

            return vLeadRemoting;
        }


        // --- 静的 ---
        static BRGLogWriter s_BRGLogWriter;

        public static void SetEnvironment( BRGLogWriter inBRGLogWriter )
        {
            // This static writer is shared by every instance that has no writer of its own.
            s_BRGLogWriter = inBRGLogWriter;
        }


        // --- リソース ---
        private BRGResource m_BRGResource;
        
        internal BRGResource MyUCSResource
        {
            get
            {
                if (m_BRGResource == null)
                {
                    // The resource is created on first use and kept for the life of this instance.
                    m_BRGResource = new BRGResource("LeadRemoting");
                }
                return m_BRGResource;
            }
        }

        // --- ログライター ---
        private BRGLogWriter m_BRGLogWriter;

        /// <summary>
        /// ログライター
        /// 静的なログライターが必要なケース，
        /// Remoting側でBRGStopperを有効にして動かすという使い方である場合はそうでないケースが想定されるため
        /// まずは インスタンスごとにインスタンスメンバのログライターを保持し、
        /// null の場合は 静的メンバのログライターを使うように変更します。
        /// </summary>
        public BRGLogWriter BRGLogWriter
        {
            get
            {
                if (m_BRGLogWriter == null)
                {
                    // The instance writer takes precedence, and the static writer set by
                    // SetEnvironment is used only when it is null.
                    return s_BRGLogWriter;
                }
                return m_BRGLogWriter;
            }

            set { m_BRGLogWriter = value; }
        }


        // --- Hello ---
        public bool Hello(string inHostName)
        {
            try
            {
                // On the client, a true result means the remote object answered; transport
                // failures surface on the caller's proxy rather than here.
                return true;
            }
            catch (Exception e)
            {
                BRGLogWriter.WriteLogErrorMessage(this.MyUCSResource, 5996, inHostName, UserException.GetExceptionMessage(e));
                return false;
            }
        }

        // --- NTサービス状態取得 ---
        public enum NTServiceStatusCode
        {
            Running = 100,
            Stopped = 200,
            Paused = 300,
            ServiceNotFound = 900,
            Exception = 999
        }
        public NTServiceStatusCode GetNTServiceStatus(string inHostName, string inServiceName)
        {
            try
            {
                NTService vNTService = NTService.GetNTService(inServiceName);
                if (vNTService == null)
                {
                    // A null result from GetNTService is reported as ServiceNotFound rather than
                    // as an exception.
                    return NTServiceStatusCode.ServiceNotFound;
                }
                NTService.NTServiceStatus vNTServiceStatus = vNTService.Status;
                if (vNTServiceStatus == NTService.NTServiceStatus.Stopped)
                {
                    return NTServiceStatusCode.Stopped;
                }
                if (vNTServiceStatus == NTService.NTServiceStatus.Paused)
                {
                    return NTServiceStatusCode.Paused;
                }
                // Any status other than Stopped or Paused is reported as Running.
                return NTServiceStatusCode.Running;
            }
            catch (Exception e)
            {
                // Errors are logged on the serving side with message 5997 and returned as code
                // 999, so the caller gets a value instead of a remote exception.
                BRGLogWriter.WriteLogErrorMessage(this.MyUCSResource, 5997, inHostName, UserException.GetExceptionMessage(e));
                return NTServiceStatusCode.Exception;
            }
        }
    }
}
