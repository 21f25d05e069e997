/*
 * Describes one recording file: where it is, which channel it belongs to and the time span it
 * covers.
 */
using System;

namespace LocalPlayerV2.Models
{
    /// <summary>
    /// 录像文件信息
    /// </summary>
    public class VideoInfo
    {
        public string Path { get; set; }

        public int Channel { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
    }
}
