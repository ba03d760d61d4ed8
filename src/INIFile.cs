/*
 * Keeps a settings file of Key=Value lines in memory as a case-insensitive dictionary, loaded once
 * by the constructor and written back whole by Save. INIFileItem objects handed out by the indexer
 * share that dictionary, so their setters change what Save writes, and their getters parse the
 * stored text. Refresh rereads the file and reloads only when the text differs from what this
 * object last read or wrote, so this object's own Save does not count as a change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace lorrevia.com.Bridge.Common
{
    /// <summary>
    /// Settings file of Key=Value lines (no sections, UTF-8); a missing file reads as empty.
    /// </summary>
    public class INIFile
    {
        private string m_FolderPath;
        private bool m_MustExist;
        private bool m_ReadOnly;
        private Dictionary<string, string> m_Values;
        // Text this object last read or wrote (null: no file), compared by Refresh
        private string m_LastText;

        // --- コンストラクタ ---
        /// <summary>
        /// inMustExist: a missing file throws instead of reading as empty; inReadOnly: Save throws.
        /// </summary>
        public INIFile(string inFolderPath, string inFileName, bool inMustExist, bool inReadOnly)
        {
            m_FolderPath = inFolderPath;
            this.INIFileName = inFileName;
            m_MustExist = inMustExist;
            m_ReadOnly = inReadOnly;
            // With inMustExist false, a missing file loads as an empty set of values; with
            // inMustExist true, File.ReadAllText throws and the object is never made.
            doLoad(doReadText());
        }

        // --- ファイル名 ---
        public string INIFileName { get; private set; }

        private string FilePath
        {
            get { return Path.Combine(m_FolderPath, this.INIFileName); }
        }

        // --- 項目 ---
        public INIFileItem this[string inKey]
        {
            get { return new INIFileItem(m_Values, inKey); }
        }

        // --- 読込 ---
        private string doReadText()
        {
            // Returning null rather than an empty string lets Refresh tell a file that is still
            // missing from one that now exists but is empty.
            if (!m_MustExist && !File.Exists(this.FilePath))
            {
                return null;
            }
            return File.ReadAllText(this.FilePath, Encoding.UTF8);
        }

        private void doLoad(string inText)
        {
            // Each load makes a new dictionary, so items taken before a Refresh keep the old one
            // and no longer see or change this file's values.
            m_Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using (StringReader vReader = new StringReader(inText ?? string.Empty))
            {
                string vLine;
                while ((vLine = vReader.ReadLine()) != null)
                {
                    int vIndex = vLine.IndexOf('=');
                    // Lines without '=' or starting with it are skipped, and a later duplicate key
                    // wins. The split is at the first '=', so "A = b=c" gives key A and value b=c.
                    if (vIndex > 0)
                    {
                        m_Values[vLine.Substring(0, vIndex).Trim()] = vLine.Substring(vIndex + 1).Trim();
                    }
                }
            }
            m_LastText = inText;
        }

        // --- リフレッシュ(ファイルが変わっていれば再読込) ---
        public bool Refresh()
        {
            string vText = doReadText();
            // The texts are compared whole, so a change in whitespace or line endings counts as a
            // change even when no value differs.
            if (vText == m_LastText)
            {
                return false;
            }
            doLoad(vText);
            return true;
        }

        // --- セーブ ---
        /// <summary>
        /// inSystemCD is not used: the folder was fixed when this object was made.
        /// </summary>
        public void Save(string inSystemCD)
        {
            if (m_ReadOnly)
            {
                throw new InvalidOperationException(this.INIFileName + " is read-only.");
            }
            StringBuilder vText = new StringBuilder();
            foreach (KeyValuePair<string, string> vPair in m_Values)
            {
                vText.Append(vPair.Key).Append('=').Append(vPair.Value).Append(Environment.NewLine);
            }
            string vNewText = vText.ToString();
            // The folder is made first so that the first Save works even when the BRG folder does
            // not exist yet.
            Directory.CreateDirectory(m_FolderPath);
            File.WriteAllText(this.FilePath, vNewText, new UTF8Encoding(false));
            // Recording the written text makes the next Refresh return false unless something else
            // changes the file.
            m_LastText = vNewText;
        }
    }

    /// <summary>
    /// One key of an INIFile; a getter gives its default for a missing key and throws for a value
    /// that does not parse.
    /// </summary>
    public class INIFileItem
    {
        private const string c_DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private Dictionary<string, string> m_Values;
        private string m_Key;

        internal INIFileItem(Dictionary<string, string> inValues, string inKey)
        {
            m_Values = inValues;
            m_Key = inKey;
        }

        // --- 取得 ---
        public bool GetBoolSingleValue(bool inDefault)
        {
            string vValue;
            // bool.Parse accepts True or False in any case; anything else throws FormatException.
            return m_Values.TryGetValue(m_Key, out vValue) ? bool.Parse(vValue) : inDefault;
        }
        public string GetStringSingleValue(string inDefault)
        {
            string vValue;
            return m_Values.TryGetValue(m_Key, out vValue) ? vValue : inDefault;
        }
        public int GetIntSingleValue(int inDefault)
        {
            string vValue;
            return m_Values.TryGetValue(m_Key, out vValue) ? int.Parse(vValue, CultureInfo.InvariantCulture) : inDefault;
        }
        public UTCDateTime GetUTCDateTimeSingleValue(UTCDateTime inDefault)
        {
            string vValue;
            if (!m_Values.TryGetValue(m_Key, out vValue))
            {
                return inDefault;
            }
            // The stored text must match the format exactly, down to the millisecond, and is taken
            // as UTC with Kind Utc; any other layout throws FormatException.
            return new UTCDateTime(DateTime.ParseExact(vValue, c_DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));
        }

        // --- 設定 ---
        public void SetBoolSingleValue(bool inValue)
        {
            // bool.ToString writes True or False, which GetBoolSingleValue reads back.
            m_Values[m_Key] = inValue.ToString();
        }
        public void SetStringSingleValue(string inValue)
        {
            m_Values[m_Key] = inValue;
        }
        public void SetIntSingleValue(int inValue)
        {
            m_Values[m_Key] = inValue.ToString(CultureInfo.InvariantCulture);
        }
        public void SetUTCDateTimeSingleValue(UTCDateTime inValue)
        {
            m_Values[m_Key] = inValue.DateTime.ToString(c_DateTimeFormat, CultureInfo.InvariantCulture);
        }
    }
}
