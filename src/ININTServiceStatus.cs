/*
 * Keeps the run state of one named service in its own INI file, whose name comes from GetFileName.
 * The constructor reads every value, using defaults where needed, and may reset the abort count.
 * Each property setter marks a change only when the value differs, and Save writes just the marked
 * keys. The static SetServiceStart, SetServiceComplete and SetServiceAbort load, change and save a
 * record in one call. Their string overloads never let an exception out: failures are written to
 * the event log, and a failure to write that log is ignored. Completing a service sets the abort
 * count to zero, aborting adds one to it, and a reload clears it once enough minutes have passed
 * since the recorded close time.
 */
using System;
using System.Data.SqlClient;

namespace lorrevia.com.Bridge.Common
{
    public class ININTServiceStatus
    {
        /// <summary>
        /// These numbers are written to the LastStatus key as plain integers by Save.
        /// </summary>
        public enum LastStatusCode
        {
            Complete = 200,
            Abort = 300
        };

        // --- NT Service Status ---
        public const string c_FileNameMask = "BRGNTServiceStatus_*.ini";
        public static string GetFileName(string inServiceName)
        {
            return string.Format("BRGNTServiceStatus_{0}.ini", inServiceName);
        }

        // --- 保持INIファイル ---
        private INIFile m_INIFile;
        public INIFile INIFile
        {
            get { return m_INIFile; }
        }

        // --- 最大再起動回数 ---
        private const string c_MaximumRestartCount = "MaximumRestartCount";

        private int m_MaximumRestartCount;
        public int MaximumRestartCount
        {
            get { return m_MaximumRestartCount; }
            set
            {
                // Every setter in this class follows the same rule: an equal value changes nothing
                // and sets no flag.
                if (m_MaximumRestartCount != value)
                {
                    m_MaximumRestartCount = value;
                    m_UpdatedMaximumRestartCount = true;
                }
            }
        }
        private bool m_UpdatedMaximumRestartCount;

        // --- 再起動待ち秒数 ---
        private const string c_RestartWaitSeconds = "RestartWaitSeconds";

        private int m_RestartWaitSeconds;
        public int RestartWaitSeconds
        {
            get { return m_RestartWaitSeconds; }
            set
            {
                if (m_RestartWaitSeconds != value)
                {
                    m_RestartWaitSeconds = value;
                    m_UpdatedRestartWaitSeconds = true;
                }
            }
        }
        private bool m_UpdatedRestartWaitSeconds;


        // --- 異常クリア時間 ---
        private const string c_ResetAbortMinites = "ResetAbortMinites";

        private int m_ResetAbortMinites;
        public int ResetAbortMinites
        {
            get { return m_ResetAbortMinites; }
            set
            {
                if (m_ResetAbortMinites != value)
                {
                    m_ResetAbortMinites = value;
                    m_UpdatedResetAbortMinites = true;
                }
            }
        }
        private bool m_UpdatedResetAbortMinites;

        // --- 実行中フラグ ---
        private const string c_IsRunning = "IsRunning";

        private bool m_IsRunning;
        public bool IsRunning
        {
            get { return m_IsRunning; }
            set
            {
                if (m_IsRunning != value)
                {
                    m_IsRunning = value;
                    m_UpdatedIsRunning = true;
                }
            }
        }
        private bool m_UpdatedIsRunning;

        // --- 異常カウント ---
        private const string c_AbortCount = "AbortCount";

        private int m_AbortCount;
        public int AbortCount
        {
            get { return m_AbortCount; }
            set
            {
                if (m_AbortCount != value)
                {
                    m_AbortCount = value;
                    m_UpdatedAbortCount = true;
                }
            }
        }
        private bool m_UpdatedAbortCount;

        // --- 最終状態 ---
        private const string c_LastStatus = "LastStatus";

        private LastStatusCode m_LastStatus;
        public LastStatusCode LastStatus
        {
            get { return m_LastStatus; }
            set
            {
                if (m_LastStatus != value)
                {
                    m_LastStatus = value;
                    m_UpdatedLastStatus = true;
                }
            }
        }
        private bool m_UpdatedLastStatus;

        // --- サービス開始時刻 ---
        private const string c_ServiceStartTime = "ServiceStartTime";

        private UTCDateTime m_ServiceStartTime;
        public UTCDateTime ServiceStartTime
        {
            get { return m_ServiceStartTime; }
            set
            {
                if (m_ServiceStartTime != value)
                {
                    m_ServiceStartTime = value;
                    m_UpdatedServiceStartTime = true;
                }
            }
        }
        private bool m_UpdatedServiceStartTime;

        // --- サービス終了時刻 ---
        private const string c_ServiceCloseTime = "ServiceCloseTime";

        private UTCDateTime m_ServiceCloseTime;
        public UTCDateTime ServiceCloseTime
        {
            get { return m_ServiceCloseTime; }
            set
            {
                if (m_ServiceCloseTime != value)
                {
                    m_ServiceCloseTime = value;
                    m_UpdatedServiceCloseTime = true;
                }
            }
        }
        private bool m_UpdatedServiceCloseTime;

        // --- コンストラクタ ---
        public ININTServiceStatus(string inServiceName)
        {
            // ファイル読み込み
            m_INIFile = new INIFile(new BRGEnvironments(BRGEnvironments.BridgeSystemCD).INIFileFolderPath , GetFileName(inServiceName), false, false);
            // Construction reads the file right away, so any read failure is thrown from the
            // constructor; the static string overloads catch it.
            doLoad();
        }

        // --- ロード ---
        private void doLoad()
        {
            // The defaults are 3 restarts, 60 seconds of waiting, 24 * 60 = 1440 minutes before an
            // abort count is reset, not running, zero aborts, Complete, and InitialDateTime for
            // both times.
            m_MaximumRestartCount = m_INIFile[c_MaximumRestartCount].GetIntSingleValue(3);
            m_RestartWaitSeconds = m_INIFile[c_RestartWaitSeconds].GetIntSingleValue(60);
            m_ResetAbortMinites = m_INIFile[c_ResetAbortMinites].GetIntSingleValue(24 * 60);
            m_IsRunning = m_INIFile[c_IsRunning].GetBoolSingleValue(false);
            m_AbortCount = m_INIFile[c_AbortCount].GetIntSingleValue(0);
            // The cast does no range check, so a stored integer other than 200 or 300 becomes an
            // enum value with no name.
            m_LastStatus = (LastStatusCode)m_INIFile[c_LastStatus].GetIntSingleValue((int)LastStatusCode.Complete);
            m_ServiceStartTime = m_INIFile[c_ServiceStartTime].GetUTCDateTimeSingleValue(UTCDateTime.InitialDateTime);
            m_ServiceCloseTime = m_INIFile[c_ServiceCloseTime].GetUTCDateTimeSingleValue(UTCDateTime.InitialDateTime);

            // Runs after every load; a cleared abort count is marked dirty, so Save writes the zero.
            doResetAbort();
        }

        // --- 異常カウントをクリアするかどうか ---
        private void doResetAbort()
        {
            // 終了時刻が無いか
            if (m_ServiceCloseTime.DateTime == UTCDateTime.InitialDateTime.DateTime)
            {
                // A close time equal to InitialDateTime is read as "never closed", so there is no
                // time to measure from and the count is kept.
                return;
            }
            // 時刻経過しているか
            if ((UTCDateTime.NowDateTime.DateTime - m_ServiceCloseTime.DateTime).TotalMinutes < m_ResetAbortMinites)
            {
                // Example: with a close time of 10:00 and 1440 minutes, a load at 09:59 the next
                // day gives 1439, which is below the limit, so the count is kept. A load at 10:00
                // gives 1440, and the count is reset.
                return;
            }
            // This goes through the property instead of the field; when the count is already zero,
            // nothing changes and no flag is set.
            AbortCount = 0;
        }

        // --- リフレッシュ ---
        public bool Refresh()
        {
            // ファイル更新された？
            if (!m_INIFile.Refresh())
            {
                // When the INI file reports no update, the values in memory are kept as they are.
                return false;
            }
            // Reloading overwrites the fields directly and leaves the dirty flags as they were,
            // except for an abort count that the reload clears.
            doLoad();
            return true;
        }

        // --- セーブ ---
        public void Save()
        {
            // Each key is written only if its flag is set, so values read from the file and left
            // unchanged are not written back.
            if (m_UpdatedMaximumRestartCount)
            {
                m_INIFile[c_MaximumRestartCount].SetIntSingleValue(m_MaximumRestartCount);
            }
            if (m_UpdatedRestartWaitSeconds)
            {
                m_INIFile[c_RestartWaitSeconds].SetIntSingleValue(m_RestartWaitSeconds);
            }
            if (m_UpdatedResetAbortMinites)
            {
                m_INIFile[c_ResetAbortMinites].SetIntSingleValue(m_ResetAbortMinites);
            }
            if (m_UpdatedIsRunning)
            {
                m_INIFile[c_IsRunning].SetBoolSingleValue(m_IsRunning);
            }
            if (m_UpdatedAbortCount)
            {
                m_INIFile[c_AbortCount].SetIntSingleValue(m_AbortCount);
            }
            if (m_UpdatedLastStatus)
            {
                m_INIFile[c_LastStatus].SetIntSingleValue((int)m_LastStatus);
            }
            if (m_UpdatedServiceStartTime)
            {
                m_INIFile[c_ServiceStartTime].SetUTCDateTimeSingleValue(m_ServiceStartTime);
            }
            if (m_UpdatedServiceCloseTime)
            {
                m_INIFile[c_ServiceCloseTime].SetUTCDateTimeSingleValue(m_ServiceCloseTime);
            }
            // The file is saved even when no flag is set.
            m_INIFile.Save(BRGEnvironments.BridgeSystemCD);

            // The flags are cleared only after a successful save; if Save throws, they stay set,
            // and the next Save writes those keys again.
            m_UpdatedMaximumRestartCount = false;
            m_UpdatedRestartWaitSeconds = false;
            m_UpdatedResetAbortMinites = false;
            m_UpdatedIsRunning = false;
            m_UpdatedAbortCount = false;
            m_UpdatedLastStatus = false;
            m_UpdatedServiceStartTime = false;
            m_UpdatedServiceCloseTime = false;
        }

        // --- 静的メソッド ---

        // --- サービス開始セット(エラー時はイベント・ログ記録のみ) ---
        public static void SetServiceStart(string inServiceName)
        {
            try
            {
                // This catch sees only construction failures, because the instance overload below
                // catches its own errors.
                SetServiceStart(new ININTServiceStatus(inServiceName));
            }
            catch (Exception e)
            {
                try
                {
                    // Writing to the event log is wrapped in its own try, and any failure there is
                    // dropped.
                    using (EventLogWriter vEventLogWriter = new EventLogWriter(BRGEnvironments.AppBridgeEventSource))
                    {
                        // Each wrapper logs with its own message number (9901/9902 for start,
                        // 9911/9912 for complete, 9913/9914 for abort), so a logged error shows
                        // which call and which step failed.
                        vEventLogWriter.WriteErrorMessage(9901, GetFileName(inServiceName) + " Error" + System.Environment.NewLine + UserException.GetExceptionMessage(e));
                    }
                }
                catch
                {
                }
            }
        }

        // --- サービス開始セット ---
        public static void SetServiceStart(ININTServiceStatus inININTServiceStatus)
        {
            try
            {
                // Only the running flag and the start time are changed here; the abort count, last
                // status and close time keep their loaded values.
                inININTServiceStatus.IsRunning = true;
                inININTServiceStatus.ServiceStartTime = UTCDateTime.NowDateTime;
                inININTServiceStatus.Save();
            }
            catch (Exception e)
            {
                try
                {
                    using (EventLogWriter vEventLogWriter = new EventLogWriter(BRGEnvironments.AppBridgeEventSource))
                    {
                        // The instance overload logs the file name held by the instance rather
                        // than building it from a service name.
                        vEventLogWriter.WriteErrorMessage(9902, inININTServiceStatus.INIFile.INIFileName + " Error" + System.Environment.NewLine + UserException.GetExceptionMessage(e));
                    }
                }
                catch
                {
                }
            }
        }

        // --- サービス完了セット(エラー時はイベント・ログ記録のみ) ---
        public static void SetServiceComplete(string inServiceName)
        {
            try
            {
                SetServiceComplete(new ININTServiceStatus(inServiceName));
            }
            catch (Exception e)
            {
                try
                {
                    using (EventLogWriter vEventLogWriter = new EventLogWriter(BRGEnvironments.AppBridgeEventSource))
                    {
                        vEventLogWriter.WriteErrorMessage(9911, GetFileName(inServiceName) + " Error" + System.Environment.NewLine + UserException.GetExceptionMessage(e));
                    }
                }
                catch
                {
                }
            }
        }

        // --- サービス完了セット ---
        public static void SetServiceComplete(ININTServiceStatus inININTServiceStatus)
        {
            try
            {
                // Normal completion takes the same close path as an abort, with Complete passed
                // in.
                doSetServiceClose(inININTServiceStatus, LastStatusCode.Complete);
            }
            catch (Exception e)
            {
                try
                {
                    using (EventLogWriter vEventLogWriter = new EventLogWriter(BRGEnvironments.AppBridgeEventSource))
                    {
                        vEventLogWriter.WriteErrorMessage(9912, inININTServiceStatus.INIFile.INIFileName + " Error" + System.Environment.NewLine + UserException.GetExceptionMessage(e));
                    }
                }
                catch
                {
                }
            }
        }

        // --- サービスクローズ共通部 ---
        private static void doSetServiceClose(ININTServiceStatus inININTServiceStatus, LastStatusCode inLastStatus)
        {
            // The record is closed in this order: not running, then the abort count, then the
            // status and close time, then a single Save. The close time set here is what the next
            // load measures when deciding whether to reset the count.
            inININTServiceStatus.IsRunning = false;
            if (inLastStatus == LastStatusCode.Complete)
            {
                // 正常ならば、異常カウントクリア
                inININTServiceStatus.AbortCount = 0;
            }
            else
            {
                // Example: a count of 2 becomes 3 after an abort, while a Complete sets it back to
                // 0. Nothing here compares the count with MaximumRestartCount.
                inININTServiceStatus.AbortCount += 1;
            }
            inININTServiceStatus.LastStatus = inLastStatus;
            inININTServiceStatus.ServiceCloseTime = UTCDateTime.NowDateTime;
            inININTServiceStatus.Save();
        }

        // --- サービス異常セット(エラー時はイベント・ログ記録のみ) ---
        public static void SetServiceAbort(string inServiceName)
        {
            try
            {
                SetServiceAbort( new ININTServiceStatus(inServiceName));
            }
            catch (Exception e)
            {
                try
                {
                    using (EventLogWriter vEventLogWriter = new EventLogWriter(BRGEnvironments.AppBridgeEventSource))
                    {
                        vEventLogWriter.WriteErrorMessage(9913, GetFileName(inServiceName) + " Error" + System.Environment.NewLine + UserException.GetExceptionMessage(e));
                    }
                }
                catch
                {
                }
            }
        }

        // --- サービス異常セット ---
        public static void SetServiceAbort(ININTServiceStatus inININTServiceStatus)
        {
            try
            {
                // An abort uses the same close path, which adds one to the abort count instead of
                // clearing it.
                doSetServiceClose(inININTServiceStatus, LastStatusCode.Abort);
            }
            catch (Exception e)
            {
                try
                {
                    using (EventLogWriter vEventLogWriter = new EventLogWriter(BRGEnvironments.AppBridgeEventSource))
                    {
                        vEventLogWriter.WriteErrorMessage(9914, inININTServiceStatus.INIFile.INIFileName + " Error" + System.Environment.NewLine + UserException.GetExceptionMessage(e));
                    }
                }
                catch
                {
                }
            }
        }
    }
}
