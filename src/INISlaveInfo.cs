/*
 * Extends the shared master/slave settings with one extra flag, UseServiceCheckViaLeading, read
 * from SlaveInfo.ini in the environment's INI folder. It hooks into the base class's load, clear
 * and write steps, so the base constructor's load-then-clear sequence and its Save also cover the
 * new key. Unlike the base keys, this key is never given the field prefix.
 */
using System.Data.SqlClient;

namespace lorrevia.com.Bridge.Common
{
    // --- 主装置情報取得クラス ---
    // ※利用場所が限定される(NTService， およびNTServiceに関連する処理限定)ため共通設定外
    public class INISlaveInfo : INISlaveInfo_Common
    {
        private const string c_FileName = "SlaveInfo.ini";

        private const string c_UseServiceCheckViaLeading = "UseServiceCheckViaLeading";

        private bool m_UpdatedUseServiceCheckViaLeading;
        private bool m_UseServiceCheckViaLeading;
        // 旧UCS送信サービス のみ BRG送信時点で利用する
        /// <summary>
        /// BRG送信時点で利用する(旧UCS送信サービス専用)
        /// </summary>
        public bool UseServiceCheckViaLeading
        {
            get { return m_UseServiceCheckViaLeading; }
            set
            {
                if (m_UseServiceCheckViaLeading != value)
                { 
                    // The flag is set only when the value changes; values set while loading are
                    // cleared again by the base constructor's ClearUpdate.
                    m_UpdatedUseServiceCheckViaLeading = true;
                    m_UseServiceCheckViaLeading = value;
                }
            }
        }

        public INISlaveInfo() : base(
            BRGEnvironments.BridgeSystemCD,
            new INIFile(
                new BRGEnvironments(BRGEnvironments.BridgeSystemCD).INIFileFolderPath
                , INISlaveInfo.c_FileName
                , false
                , false
                )
            )
        {
        }
        protected override void LoadItem()
        {
            base.LoadItem();

            // This runs inside the base constructor, before this class's constructor body, so only
            // field defaults can be relied on here.
            this.UseServiceCheckViaLeading = this.INIFile[INISlaveInfo.c_UseServiceCheckViaLeading].GetBoolSingleValue(false);
        }
        protected override void ClearUpdate()
        {
            base.ClearUpdate();

            // The base SetUpdate calls this override through its virtual ClearUpdate, so this flag
            // is cleared on every save as well.
            m_UpdatedUseServiceCheckViaLeading = false;
        }
        protected override void SetUpdate()
        {
            // The key is written before base.SetUpdate is called, because the base method ends by
            // clearing every flag, including this one.
            if (m_UpdatedUseServiceCheckViaLeading)
            {
                this.INIFile[INISlaveInfo.c_UseServiceCheckViaLeading].SetBoolSingleValue(this.UseServiceCheckViaLeading);
            }

            base.SetUpdate();
        }
    }
}
