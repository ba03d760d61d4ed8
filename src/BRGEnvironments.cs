using System;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// The Bridge system's code and the places named after it.
    /// </summary>
    public class BRGEnvironments
    {
        // --- 静的 ---
        public const string BridgeSystemCD = "BRG";
        public const string AppBridgeEventSource = "Bridge";

        public BRGEnvironments(string inSystemCD)
        {
            this.INIFileFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, inSystemCD);
        }

        // --- INIファイル配置場所(アプリケーションフォルダ\システムCD) ---
        public string INIFileFolderPath { get; private set; }
    }
}
