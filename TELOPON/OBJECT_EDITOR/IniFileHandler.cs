/*
 * Reads and writes INI files with the same call shapes as the kernel32 profile functions. Every
 * public call re-reads the whole file through readLines, so nothing is cached between calls.
 * sectionName and keyName classify single lines, keyLines gathers the key lines of a section, and
 * findKey picks one key from them. The getters return the text after the first '=' or a default,
 * and WritePrivateProfileString edits the line list and rewrites the whole file. Section and key
 * names compare case-insensitively.
 */
namespace OBJECT_EDITOR
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// iniファイルを読み書きするクラスです。（kernel32のプロファイル関数と同じ呼び出し方をします）
    /// </summary>
    static class IniFileHandler
    {
        /// <summary>
        /// ファイルの全行を取得します。ファイルが無い場合は空のリストを返却します。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        private static List<string> readLines(string filePath)
        {
            // A missing file reads as no lines, so the getters return their defaults and
            // WritePrivateProfileString creates the file.
            if (!File.Exists(filePath))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(filePath, Encoding.Default));
        }

        /// <summary>
        /// 行がセクション行の場合、セクション名を返却します。それ以外はnullを返却します。
        /// </summary>
        /// <param name="line">行</param>
        private static string sectionName(string line)
        {
            string trimmed = line.Trim();
            // A header is recognised after trimming, and text after the first ']' is ignored: "  [
            // DispSet ] ;x" gives Substring(1, 9), which trims to "DispSet". Since '[' sits at
            // index 0, the check really asks whether any ']' follows it.
            if (trimmed.StartsWith("[") && trimmed.IndexOf(']') > 0)
            {
                return trimmed.Substring(1, trimmed.IndexOf(']') - 1).Trim();
            }
            return null;
        }

        /// <summary>
        /// 行がキーの行の場合、キー名を返却します。それ以外はnullを返却します。
        /// </summary>
        /// <param name="line">行</param>
        private static string keyName(string line)
        {
            int eq = line.IndexOf('=');
            // Requiring eq > 0 rejects lines that begin with '=', and a leading ';' marks a
            // comment even when it holds '=', so "; Memo=x" is not a key. "DispSet = 1" yields
            // "DispSet".
            if (eq > 0 && !line.TrimStart().StartsWith(";"))
            {
                return line.Substring(0, eq).Trim();
            }
            return null;
        }

        /// <summary>
        /// 指定したセクション内の全てのキーの行番号を返却します。
        /// </summary>
        /// <param name="lines">ファイルの全行</param>
        /// <param name="section">セクション</param>
        /// <param name="sectionLine">セクションの行番号（無い場合は-1）</param>
        private static List<int> keyLines(List<string> lines, string section, out int sectionLine)
        {
            List<int> result = new List<int>();
            bool inSection = false;
            sectionLine = -1;

            for (int i = 0; i < lines.Count; i++)
            {
                string name = sectionName(lines[i]);
                if (name != null)
                {
                    // inSection is recomputed at every header. Keys are therefore collected only
                    // up to the next header that does not match, and a repeated header of the same
                    // section starts collecting again. sectionLine keeps only the first matching
                    // header.
                    inSection = string.Equals(name, section, StringComparison.OrdinalIgnoreCase);
                    if (inSection && sectionLine < 0)
                    {
                        sectionLine = i;
                    }
                }
                else if (inSection && keyName(lines[i]) != null)
                {
                    result.Add(i);
                }
            }
            return result;
        }

        /// <summary>
        /// 指定したセクション内のキーの行番号を返却します。キーが無い場合は-1を返却します。
        /// </summary>
        private static int findKey(List<string> lines, string section, string key, out int sectionLine)
        {
            foreach (int i in keyLines(lines, section, out sectionLine))
            {
                // When a key appears more than once, the first occurrence wins. keyName is never
                // null here, because keyLines only adds lines where it is not null.
                if (string.Equals(keyName(lines[i]), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// キーの値を取得します。キーが無い場合はnullを返却します。
        /// </summary>
        private static string getValue(string section, string key, string filePath)
        {
            List<string> lines = readLines(filePath);
            int sectionLine;
            int index = findKey(lines, section, key, out sectionLine);

            if (index < 0)
            {
                return null;
            }
            // Everything after the first '=' is taken and trimmed, so "BackColor=255,0,0" gives
            // "255,0,0", and a value may itself contain '='.
            return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// INIファイルから文字列を取得します。キーが無い場合は既定値を取得します。
        /// </summary>
        /// <returns>取得した文字数</returns>
        public static uint GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, uint size, string filePath)
        {
            // A null def with a missing key throws here. size must be at least 1: with size 0,
            // Substring gets -1 and throws. One slot is kept free as for a terminator, so size 4
            // turns "255,0,0" into "255" and returns 3.
            string value = getValue(section, key, filePath) ?? def;
            if (value.Length > (int)size - 1)
            {
                value = value.Substring(0, (int)size - 1);
            }

            retVal.Length = 0;
            retVal.Append(value);
            return (uint)value.Length;
        }

        /// <summary>
        /// INIファイルから整数値（値の先頭の数字）を取得します。キーが無い場合は既定値を取得します。
        /// </summary>
        public static uint GetPrivateProfileInt(string section, string key, int def, string filePath)
        {
            string value = getValue(section, key, filePath);
            if (value == null)
            {
                return (uint)def;
            }

            uint result = 0;
            // Only leading decimal digits count: "5sec" gives 5, while "-3", " 7" or "" give 0. A
            // missing key returns def rather than 0.
            foreach (char c in value)
            {
                if (c < '0' || c > '9')
                {
                    break;
                }
                result = result * 10 + (uint)(c - '0');
            }
            return result;
        }

        /// <summary>
        /// セクションがnullの場合は全てのセクションを、キーがnullの場合はセクション内の全てのキーを
        /// '\0'区切りでバイト配列に取得します。
        /// </summary>
        /// <returns>最後の'\0'を除いたバイト数</returns>
        public static uint GetPrivateProfileStringByByteArray(string section, string key, string def, byte[] retVal, uint size, string filePath)
        {
            List<string> lines = readLines(filePath);
            StringBuilder names = new StringBuilder();

            // A null section lists every header name in file order, repeats included. Otherwise
            // every key name of the section is listed, whatever key holds.
            if (section == null)
            {
                foreach (string line in lines)
                {
                    string name = sectionName(line);
                    if (name != null)
                    {
                        names.Append(name).Append('\0');
                    }
                }
            }
            else
            {
                int sectionLine;
                foreach (int i in keyLines(lines, section, out sectionLine))
                {
                    names.Append(keyName(lines[i])).Append('\0');
                }
            }

            // Each name ends in '\0', and retVal[count] adds one more 0, which closes the list.
            // For example, "DispSet" and "SelectionImage1" give 24 bytes and a final 0 at index
            // 24. Output is cut at size - 1 bytes, possibly in the middle of a name. retVal must
            // hold count + 1 bytes, and size 0 makes Array.Copy throw.
            byte[] bytes = Encoding.Default.GetBytes(names.ToString());
            int count = Math.Min(bytes.Length, (int)size - 1);
            Array.Copy(bytes, retVal, count);
            retVal[count] = 0;
            return (uint)count;
        }

        /// <summary>
        /// INIファイルに値を設定します。セクション、キー、ファイルが無い場合は追加します。
        /// </summary>
        public static void WritePrivateProfileString(string section, string key, string val, string filePath)
        {
            List<string> lines = readLines(filePath);
            int sectionLine;
            int index = findKey(lines, section, key, out sectionLine);

            // An existing key is rewritten in place as key=val with the caller's spelling, and its
            // old spacing is lost. A new key is inserted directly under the first matching header,
            // ahead of the existing keys. A missing section is appended at the end of the file.
            if (index >= 0)
            {
                lines[index] = key + "=" + val;
            }
            else if (sectionLine >= 0)
            {
                lines.Insert(sectionLine + 1, key + "=" + val);
            }
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + val);
            }

            // The whole file is rewritten in the default encoding, so comment lines and other
            // sections are kept as they were read.
            File.WriteAllLines(filePath, lines.ToArray(), Encoding.Default);
        }
    }
}
