/*
 * Holds one language's name, id and string table; FromPath refills that table from a file read as
 * key=value lines, and Write sets one key under a section through IniAccess.
 */
using Sylevex.MVVM.Common;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LocalPlayerV2
{
    /// <summary>
    /// 语言 ini 文件：整份读取（key=value），按节写入一个键
    /// </summary>
    public class LanguageInI
    {
        public LanguageInI(string languageName, Dictionary<string, string> values, string id)
        {
            LanguageName = languageName;
            Values = values;
            Id = id;
        }

        public string LanguageName { get; }

        public Dictionary<string, string> Values { get; }

        public string Id { get; }

        /// <summary>
        /// 读取 ini 的全部键值，文件不存在时为空
        /// </summary>
        public Dictionary<string, string> FromPath(string path)
        {
            // The dictionary given to the constructor is cleared and refilled in place; a missing
            // file leaves it empty.
            Values.Clear();
            if (!File.Exists(path))
            {
                return Values;
            }
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int index = line.IndexOf('=');
                // Skips section headers and lines whose '=' is missing or is the first character;
                // a repeated key keeps its last value, and values are not trimmed.
                if (index > 0 && !line.TrimStart().StartsWith("["))
                {
                    Values[line.Substring(0, index).Trim()] = line.Substring(index + 1);
                }
            }
            return Values;
        }

        /// <summary>
        /// 写入一个键，节或键不存在时添加
        /// </summary>
        public void Write(string section, string key, string value, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // Line breaks are stripped so the value stays on one line: "a\r\nb" is written as "a
            // b".
            new IniAccess(path).WriteValue(section, key, value.Replace("\r", "").Replace("\n", " "));
        }
    }
}
