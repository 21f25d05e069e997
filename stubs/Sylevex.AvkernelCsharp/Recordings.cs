// Stand-in for the maker's native video kernel (Sylevex.AvkernelCsharp): how it reads a recorder's files.
// It decodes nothing. What it knows of a recording comes from its name and its folder:
// - names: <any>-yyMMdd-HHmmss-HHmmss-<12 chars, channel hex at [4..5]> or Dnn-yyyyMMdd-HHmmss-HHmmss (channels 1-32);
// - resolution (only decoding could tell it): 1920*1080 for a file under "record", 704*576 under "record-sub";
// - a device folder holds <yyyy-MM-dd>\record|record-sub\*; a recorder disk is read as a folder holding such date folders,
//   its device name is the folder's name; its black-box files are <date>\log\**\*.rbb|.smr|.dat.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Sylevex.AvkernelCsharp
{
    /// <summary>
    /// 录像文件（由文件名读出）
    /// </summary>
    internal class Recording
    {
        public string Path { get; set; }

        public int Channel { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public static Recording FromName(string path)
        {
            var strs = System.IO.Path.GetFileNameWithoutExtension(path).Split('-');
            string date;
            string format;
            string channelHex;
            if (strs.Length == 5 && strs[4].Length == 12)
            {
                date = strs[1];
                format = "yyMMddHHmmss";
                channelHex = strs[4].Substring(4, 2);
            }
            else if (strs.Length == 4 && (strs[0].Length == 3 || strs[0].Length == 4))
            {
                date = strs[1].Length == 6 ? "20" + strs[1] : strs[1];
                format = "yyyyMMddHHmmss";
                channelHex = strs[0].Substring(2);
            }
            else
            {
                return null;
            }
            if (!DateTime.TryParseExact(date + strs[2], format, null, DateTimeStyles.None, out DateTime start)
                || !DateTime.TryParseExact(date + strs[3], format, null, DateTimeStyles.None, out DateTime end)
                || !int.TryParse(channelHex, NumberStyles.HexNumber, null, out int channel)
                || channel < 1 || channel > 32)
            {
                return null;
            }
            bool sub = string.Equals(System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(path)), "record-sub", StringComparison.OrdinalIgnoreCase);
            return new Recording
            {
                Path = path,
                Channel = channel,
                StartTime = start,
                EndTime = end,
                Width = sub ? 704 : 1920,
                Height = sub ? 576 : 1080
            };
        }

        /// <summary>
        /// 日期目录下的录像：record，为空时 record-sub
        /// </summary>
        public static List<Recording> InDateFolder(string datePath)
        {
            var result = InFolder(System.IO.Path.Combine(datePath, "record"));
            return result.Count > 0 ? result : InFolder(System.IO.Path.Combine(datePath, "record-sub"));
        }

        public static List<Recording> InFolder(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return new List<Recording>();
            }
            return Directory.GetFiles(folder).Select(FromName).Where(p => p != null).OrderBy(p => p.Channel).ThenBy(p => p.StartTime).ToList();
        }

        /// <summary>
        /// 磁盘根目录（"E:" 也可）下的日期目录
        /// </summary>
        public static Dictionary<DateTime, string> DateFolders(string root)
        {
            var result = new Dictionary<DateTime, string>();
            if (root != null && root.Length == 2 && root[1] == ':')
            {
                root += "\\";
            }
            if (!Directory.Exists(root))
            {
                return result;
            }
            foreach (var dir in Directory.GetDirectories(root))
            {
                if (DateTime.TryParseExact(System.IO.Path.GetFileName(dir), "yyyy-MM-dd", null, DateTimeStyles.None, out DateTime date))
                {
                    result[date] = dir;
                }
            }
            return result;
        }

        public static List<string> BlackBoxFiles(string logPath)
        {
            if (!Directory.Exists(logPath))
            {
                return new List<string>();
            }
            var extensions = new[] { ".rbb", ".smr", ".dat" };
            return Directory.GetFiles(logPath, "*", SearchOption.AllDirectories)
                .Where(p => extensions.Contains(System.IO.Path.GetExtension(p).ToLowerInvariant())).ToList();
        }
    }
}
