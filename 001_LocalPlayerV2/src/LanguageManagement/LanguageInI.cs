using System;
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
            Values.Clear();
            if (!File.Exists(path))
            {
                return Values;
            }
            foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
            {
                int index = line.IndexOf('=');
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
            var lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
            string line = key + "=" + value.Replace("\r", "").Replace("\n", " ");
            int start = lines.FindIndex(p => p.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                lines.Add(line);
            }
            else
            {
                int i = start + 1;
                while (i < lines.Count && !lines[i].TrimStart().StartsWith("[") && !lines[i].StartsWith(key + "="))
                {
                    i++;
                }
                if (i < lines.Count && lines[i].StartsWith(key + "="))
                {
                    lines[i] = line;
                }
                else
                {
                    lines.Insert(i, line);
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }
    }
}
