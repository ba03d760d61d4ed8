using System;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// A time in UTC, as the INI files keep it.
    /// </summary>
    public class UTCDateTime
    {
        public UTCDateTime(DateTime inDateTime)
        {
            this.DateTime = inDateTime;
        }

        public DateTime DateTime { get; private set; }

        // --- 現在時刻 ---
        public static UTCDateTime NowDateTime
        {
            get { return new UTCDateTime(DateTime.UtcNow); }
        }

        // --- 初期時刻(一度も終了していないサービスの印) ---
        public static UTCDateTime InitialDateTime
        {
            get { return new UTCDateTime(new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)); }
        }
    }
}
