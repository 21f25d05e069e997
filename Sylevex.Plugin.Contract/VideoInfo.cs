/*
 * One recorded video file, with its channel number and the time span it covers.
 */
using System;

namespace Sylevex.Plugin.Contract
{
    public class VideoInfo
    {
        public string VideoPath { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Channel { get; set; }
    }
}
