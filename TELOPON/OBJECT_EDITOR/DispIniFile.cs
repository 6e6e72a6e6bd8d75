/*
 * Reads and writes one ini file, whose path is in IniPath, by passing each call to IniFileHandler.
 * String reads reuse one StringBuilder whose capacity is passed as the size limit; section and key
 * listings read into a byte array of the same size and are split on NUL characters. GetDictionary
 * combines the two listings with one string read per key to build a section-to-key-to-value map.
 * The static path properties are shared by every instance and are separate from IniPath.
 */
namespace OBJECT_EDITOR
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// iniファイルを操作するクラスです。
    /// </summary>
    class DispIniFile
    {
        /// <summary>
        /// メンバ変数
        /// </summary>
        private int bufferSize;
        /// <summary>
        /// Reused by every GetPrivateProfileString call; ToString copies the result out before the
        /// next read fills the buffer again.
        /// </summary>
        private StringBuilder stringBuffer;

        /// <summary>
        /// Static, so these paths are set once and seen by all instances, independent of any
        /// instance's IniPath.
        /// </summary>
        public static string initSetFilePath { get; set; }
        public static string GazouIniFilePath { get; set; }
        public static string ScrollIniFilePath { get; set; }

        /// <summary>
        /// プロパティ
        /// </summary>
        public string IniPath { get; set; }
        public static string DspImageTimeIniFilePath { get; set; }

        public string DefaultString { get; set; }
        public int DefaultInt { get; set; }

        public int BufferSize
        {
            get { return this.bufferSize; }
            set
            {
                this.bufferSize = value;
                // Setting BufferSize replaces the buffer, so the constructor sets it before any
                // read can use stringBuffer.
                this.stringBuffer = new StringBuilder(this.bufferSize);
            }
        }

        public DispIniFile()
        {
            // The same 1024 serves as the character limit for string reads and as the byte size
            // for section and key listings.
            this.BufferSize = 1024;

            this.DefaultString = "";
            this.DefaultInt = 0;
        }

        /// <summary>
        /// パスを指定してインスタンスを初期化します。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public DispIniFile(string path) : this()
        {
            this.IniPath = path;

            // Repeats what this() already set, with the same values.
            this.DefaultString = "";
            this.DefaultInt = 0;
        }

        /// <summary>
        /// INIファイルから文字列を取得します。
        /// </summary>
        /// <param name="section">セクション（キーの集まり）</param>
        /// <param name="key">キー</param>
        /// <returns>取得した文字列</returns>
        public string GetPrivateProfileString(string section, string key)
        {
            // A missing key gives DefaultString; values longer than the buffer capacity come back
            // cut short.
            IniFileHandler.GetPrivateProfileString(section, key, this.DefaultString, this.stringBuffer, (uint)this.stringBuffer.Capacity, this.IniPath);

            return this.stringBuffer.ToString();
        }

        /// <summary>
        /// INIファイルから整数値を取得します。
        /// </summary>
        /// <param name="section">セクション（キーの集まり）</param>
        /// <param name="key">キー</param>
        public uint GetPrivateProfileInt(string section, string key)
        {
            // Returns uint, so callers cast to int; a missing key gives DefaultInt.
            return IniFileHandler.GetPrivateProfileInt(section, key, this.DefaultInt, this.IniPath);
        }

        /// <summary>
        /// セクション、キーの集まったバイト配列から、配列を生成して返却します。
        /// </summary>
        /// <param name="buffer">セクション、キーの集まったバイト配列</param>
        /// <param name="resultSize">生成された配列の長さ</param>
        private string[] getStringArray(byte[] buffer, uint resultSize)
        {
            // A zero size means nothing was listed, so an empty array is returned rather than one
            // empty name.
            if (resultSize == 0)
            {
                return new string[] { };
            }
            // Drops the last byte before decoding with the system default code page, then splits
            // on NUL: with a resultSize of 4 for "A\0B\0", the first 3 bytes "A\0B" give ["A",
            // "B"].
            string rawStringArray = Encoding.Default.GetString(buffer, 0, (int)resultSize - 1);
            return rawStringArray.Split(new char[] { '\0' });
        }

        /// <summary>
        /// 指定したセクション内に存在する全てのキーを取得する。
        /// </summary>
        /// <param name="section">セクション</param>
        public string[] GetPrivateProfileKeys(string section)
        {
            byte[] bytes = new byte[this.bufferSize];
            // A null key asks for every key name in the section instead of one value.
            uint resultSize = IniFileHandler.GetPrivateProfileStringByByteArray(section, null, "\0\0", bytes, (uint)bytes.Length, this.IniPath);
            return getStringArray(bytes, resultSize);
        }

        /// <summary>
        /// ファイル内に存在する全てのセクションを取得する
        /// </summary>
        /// <returns>セクション一覧</returns>
        public string[] GetPrivateProfileSections()
        {
            byte[] bytes = new byte[this.bufferSize];
            // A null section asks for every section name in the file.
            uint resultSize = IniFileHandler.GetPrivateProfileStringByByteArray(null, null, "\0\0", bytes, (uint)bytes.Length, this.IniPath);
            return getStringArray(bytes, resultSize);
        }

        /// <summary>
        /// INIファイルに値を設定します。
        /// </summary>
        /// <param name="section">セクション（キーの集まり）</param>
        /// <param name="key">キー</param>
        /// <param name="value">値</param>
        public void WritePrivateProfileString(string section, string key, string value)
        {
            IniFileHandler.WritePrivateProfileString(section, key, value, this.IniPath);
        }

        /// <summary>
        /// セクションとキーを使ってディクショナリーを生成し、返却する。
        /// </summary>
        /// <returns>ディクショナリー</returns>
        public Dictionary<string, Dictionary<string, string>> GetDictionary()
        {
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();

            string[] sections = GetPrivateProfileSections();
            foreach (string section in sections)
            {
                Dictionary<string, string> kvPairs = new Dictionary<string, string>();
                // Each section costs one listing call plus one string read per key, all against
                // the same IniPath.
                string[] keys = GetPrivateProfileKeys(section);
                foreach (string key in keys)
                {
                    // Indexer assignment, so a key listed twice keeps its last read value instead
                    // of throwing.
                    kvPairs[key] = GetPrivateProfileString(section, key);
                }
                dic[section] = kvPairs;
            }
            return dic;
        }
    }
}
