/*
 * Holds the lead remoting port and timeout in static fields, loaded from UCSLeadRemoting.ini in
 * the folder given by the environment settings. The static constructor opens the file and loads
 * both values once, before the class is first used. Each setter records a change only when the
 * value differs, and Save writes only the changed keys before saving the file and clearing the
 * flags.
 */
using System.Data.SqlClient;

namespace lorrevia.com.Bridge.Common
{
    public class INILeadRemoting
    {
        private const string c_FileName = "UCSLeadRemoting.ini";

        // --- 静的コンストラクタ ---
        static INILeadRemoting()
        {
            // 配置場所を BridgeSystemCDの INIFileFolderPath から取得する
            BRGEnvironments vBRGEnvironments = new BRGEnvironments(BRGEnvironments.BridgeSystemCD);
            // The file must be assigned before doLoad runs, because doLoad reads every value
            // through s_INIFile.
            s_INIFile = new INIFile(vBRGEnvironments.INIFileFolderPath, c_FileName, false, false );
            
            doLoad();
        }


        // --- 保持INIファイル ---
        private static INIFile s_INIFile;
        public static INIFile INIFile
        {
            get { return s_INIFile; }
        }


        // --- リモーティングポート ---
        private const string c_LeadRemotingPort = "LeadRemotingPort";

        private static int s_LeadRemotingPort;
        public static int LeadRemotingPort
        {
            get { return s_LeadRemotingPort; }
            set
            {
                // Assigning the current value leaves the flag unset, so Save does not rewrite a
                // key that did not change.
                if (s_LeadRemotingPort != value)
                {
                    s_LeadRemotingPort = value;
                    s_UpdatedLeadRemotingPort = true;
                }
            }
        }
        private static bool s_UpdatedLeadRemotingPort;


        // --- リモーティングタイムアウト ---
        private const string c_LeadRemotingTimeoutMilliSeconds = "LeadRemotingTimeoutMilliSeconds";

        private static int s_LeadRemotingTimeoutMilliSeconds;
        public static int LeadRemotingTimeoutMilliSeconds
        {
            get { return s_LeadRemotingTimeoutMilliSeconds; }
            set
            {
                if (s_LeadRemotingTimeoutMilliSeconds != value)
                {
                    s_LeadRemotingTimeoutMilliSeconds = value;
                    s_UpdatedLeadRemotingTimeoutMilliSeconds = true;
                }
            }
        }
        private static bool s_UpdatedLeadRemotingTimeoutMilliSeconds;



        // --- ロード ---
        private static void doLoad()
        {
            // The arguments are the defaults handed to the INI reader: port 2470, and a timeout of
            // 15 * 1000 = 15000 milliseconds.
            s_LeadRemotingPort = s_INIFile[c_LeadRemotingPort].GetIntSingleValue(2470);
            s_LeadRemotingTimeoutMilliSeconds = s_INIFile[c_LeadRemotingTimeoutMilliSeconds].GetIntSingleValue(15 * 1000);
            // Loaded values are not edits, so the flags are reset and a Save straight after
            // loading writes no keys.
            doClearUpdate();
        }

        // --- 更新クリア ---
        private static void doClearUpdate()
        {
            s_UpdatedLeadRemotingPort = false;
            s_UpdatedLeadRemotingTimeoutMilliSeconds = false;
        }

        // --- セーブ ---
        public static void Save()
        {
            if (s_UpdatedLeadRemotingPort)
            {
                s_INIFile[c_LeadRemotingPort].SetIntSingleValue(s_LeadRemotingPort);
            }
            if (s_UpdatedLeadRemotingTimeoutMilliSeconds)
            {
                s_INIFile[c_LeadRemotingTimeoutMilliSeconds].SetIntSingleValue(s_LeadRemotingTimeoutMilliSeconds);
            }
            // The file is saved even when no flag is set; the flags are cleared only after this
            // call returns, so a failed save leaves them set.
            s_INIFile.Save( BRGEnvironments.BridgeSystemCD );
            doClearUpdate();
        }
    }
}
