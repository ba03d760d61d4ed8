/*
 * Builds one log line from an exception and its chain of inner exceptions, outer first, each
 * written as type full name, colon and message, and joined by " ---> ". For example:
 * "System.InvalidOperationException: X ---> System.IO.IOException: Y". A null exception gives an
 * empty string.
 */
using System;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    public static class UserException
    {
        // --- ログ用例外メッセージ(内部例外まで) ---
        public static string GetExceptionMessage(Exception inException)
        {
            StringBuilder vMessage = new StringBuilder();
            for (Exception vException = inException; vException != null; vException = vException.InnerException)
            {
                if (vMessage.Length > 0)
                {
                    vMessage.Append(" ---> ");
                }
                vMessage.Append(vException.GetType().FullName).Append(": ").Append(vException.Message);
            }
            return vMessage.ToString();
        }
    }
}
