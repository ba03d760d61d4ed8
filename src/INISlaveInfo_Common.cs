/*
 * Reads the master/slave settings for one system from a given INIFile, adding an optional prefix
 * in front of every key. The constructor loads all values and then clears the change flags, so a
 * new object starts with nothing pending. Only IsSlave and MasterFQDN track changes and are
 * written by Save; the port and ping values are read but never saved. Subclasses extend the
 * virtual LoadItem, ClearUpdate and SetUpdate steps, and Save runs SetUpdate and then saves the
 * file under SystemCD.
 */
using System.Data.SqlClient;

namespace lorrevia.com.Bridge.Common
{
    // --- 主装置情報取得クラス ---
    public class INISlaveInfo_Common
    {
        private const string c_IsSlave = "IsSlave";

        /// <summary>
        /// 主装置設定ファイル内の INIFieldPrefix
        /// </summary>
        public string INIFieldPrefix { get; private set; }


        private bool m_UpdatedIsSlave;
        private bool m_IsSlave;
        /// <summary>
        /// 主装置か(従装置の場合:True、主装置の場合：False)
        /// </summary>
        public bool IsSlave
        {
            get { return m_IsSlave; }
            set
            {
                if (m_IsSlave != value)
                {
                    // The flag is set only when the value changes, so a Save after assigning an
                    // equal value writes nothing.
                    m_UpdatedIsSlave = true;
                    m_IsSlave = value;
                }
            }
        }




        private const string c_MasterFQDN = "MasterFQDN";

        private bool m_UpdatedMasterFQDN;
        private string m_MasterFQDN;
        /// <summary>
        /// 主装置のFQDN
        /// </summary>
        public string MasterFQDN
        {
            get { return m_MasterFQDN; }
            set
            {
                // String inequality compares content, so a null value and an empty string still
                // count as a change.
                if (m_MasterFQDN != value)
                {
                    m_UpdatedMasterFQDN = true;
                    m_MasterFQDN = value;
                }
            }
        }




        /// <summary>
        /// MasterPort and all the ping settings below have no change flag, and SetUpdate never
        /// writes them, so values given through their protected setters stay in memory only.
        /// </summary>
        private const string c_MasterPort = "MasterPort";

        /// <summary>
        /// 主装置のPingポート番号
        /// </summary>
        public int MasterPort { get; protected set; }

        private const string c_MasterPingTimeoutMilliSeconds = "MasterPingTimeoutMilliSeconds";

        /// <summary>
        /// 主装置のPingタイムアウト時間(ミリ秒)
        /// </summary>
        public int MasterPingTimeoutMilliSeconds { get; protected set; }

        private const string c_MasterPingBufferSizeBytes = "MasterPingBufferSizeBytes";

        /// <summary>
        /// 主装置のPingバッファサイズ(バイト数)
        /// </summary>
        public int MasterPingBufferSizeBytes { get; protected set; }

        private const string c_MasterPingTTL = "MasterPingTTL";

        /// <summary>
        /// 主装置のPingTTL
        /// </summary>
        public int MasterPingTTL { get; protected set; }

        private const string c_MasterPingFragment = "MasterPingFragment";

        /// <summary>
        /// 主装置のPingFragment
        /// </summary>
        public bool MasterPingFragment { get; protected set; }

        private const string c_MasterPingRetryCount = "MasterPingRetryCount";

        /// <summary>
        /// 主装置のPingリトライ回数
        /// </summary>
        public int MasterPingRetryCount { get; protected set; }

        private const string c_MasterPingRetryIntervalMilliSeconds = "MasterPingRetryIntervalMilliSeconds";

        /// <summary>
        /// 主装置のPingリトライインターバル(ミリ秒)
        /// </summary>
        public int MasterPingRetryIntervalMilliSeconds { get; protected set; }



        private string m_SystemCD;

        /// <summary>
        /// システムCD
        /// </summary>
        public string SystemCD { get { return this.m_SystemCD; } private set { this.m_SystemCD = value; } }

        public INIFile INIFile { get; protected set; }

        /// <summary>
        /// An empty prefix leaves the keys as they are, such as IsSlave; a prefix of "A_" would
        /// read A_IsSlave instead.
        /// </summary>
        public INISlaveInfo_Common(string inSystemCD, INIFile inINIFile) : this(inSystemCD, inINIFile, string.Empty)
        {
        }

        public INISlaveInfo_Common(string inSystemCD, INIFile inINIFile , string inINIFieldPrefix)
        {
            this.SystemCD = inSystemCD;
            this.INIFile = inINIFile;
            this.INIFieldPrefix = inINIFieldPrefix;

            // LoadItem assigns through the setters, which raise the change flags whenever loaded
            // values differ from the field defaults. ClearUpdate must follow it so that loading
            // alone schedules no writes. Both calls are virtual, so subclass overrides run here
            // before the subclass constructor body.
            this.LoadItem();
            this.ClearUpdate();
        }


        protected virtual void LoadItem()
        {
            this.IsSlave = this.INIFile[this.INIFieldPrefix + c_IsSlave].GetBoolSingleValue(false);
            this.MasterFQDN = this.INIFile[this.INIFieldPrefix + c_MasterFQDN].GetStringSingleValue(string.Empty);
            // The default port comes from INILeadRemoting.LeadRemotingPort, which causes
            // UCSLeadRemoting.ini to load first; its own default is 2470.
            this.MasterPort = this.INIFile[this.INIFieldPrefix + c_MasterPort].GetIntSingleValue(INILeadRemoting.LeadRemotingPort);
            this.MasterPingTimeoutMilliSeconds = this.INIFile[this.INIFieldPrefix + c_MasterPingTimeoutMilliSeconds].GetIntSingleValue(1000);
            this.MasterPingBufferSizeBytes = this.INIFile[this.INIFieldPrefix + c_MasterPingBufferSizeBytes].GetIntSingleValue(32);
            this.MasterPingTTL = this.INIFile[this.INIFieldPrefix + c_MasterPingTTL].GetIntSingleValue(255);
            this.MasterPingFragment = this.INIFile[this.INIFieldPrefix + c_MasterPingFragment].GetBoolSingleValue(true);
            this.MasterPingRetryCount = this.INIFile[this.INIFieldPrefix + c_MasterPingRetryCount].GetIntSingleValue(3);
            this.MasterPingRetryIntervalMilliSeconds = this.INIFile[this.INIFieldPrefix + c_MasterPingRetryIntervalMilliSeconds].GetIntSingleValue(500);
        }

        protected virtual void ClearUpdate()
        {
            this.m_UpdatedIsSlave = false;
            this.m_UpdatedMasterFQDN = false;
        }
        protected virtual void SetUpdate()
        {
            if (this.m_UpdatedIsSlave)
            {
                this.INIFile[this.INIFieldPrefix + c_IsSlave].SetBoolSingleValue(this.IsSlave);
            }
            if (this.m_UpdatedMasterFQDN)
            {
                this.INIFile[this.INIFieldPrefix + c_MasterFQDN].SetStringSingleValue(this.MasterFQDN);
            }
            // ClearUpdate is virtual, so this also clears the flags of any subclass, which means
            // an override must write its keys before calling this method.
            this.ClearUpdate();
        }
        public virtual void Save()
        {
            this.SetUpdate();

            // The file is saved under SystemCD even when neither flag was set.
            this.INIFile.Save(this.SystemCD);
        }
    }
}
