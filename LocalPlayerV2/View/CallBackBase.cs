using System;
using System.Globalization;

namespace LocalPlayerV2.View
{
    public class CallBackBase
    {
        /// <summary>
        /// 回调函数标识
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        public object Param { get; set; }
    }

    /// <summary>
    /// 画面信息回调参数
    /// </summary>
    public class FRAMEINFOParam
    {
        /// <summary>
        /// 当前秒数
        /// </summary>
        public Int64 Cursec { get; set; }

        /// <summary>
        /// 年月日时分秒
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// 当日总秒数
        /// </summary>
        public Int64 TotalSec { get; set; }

        /// <summary>
        /// 当前时间
        /// </summary>
        public DateTime CurrentTime
        {
            get
            {
                // Parsed anew on every read; Time must match yyyyMMddHHmmss exactly, or ParseExact
                // throws.
                return DateTime.ParseExact(Time, "yyyyMMddHHmmss", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// 当日总时间
        /// </summary>
        public DateTime TotalTime
        {
            get
            {
                // Adds the seconds left in the day: with Cursec 100 and TotalSec 3600, this is
                // CurrentTime plus 3500 seconds. A Cursec above TotalSec gives a time earlier than
                // CurrentTime.
                return this.CurrentTime.AddSeconds(this.TotalSec - this.Cursec);
            }
        }
    }

    /// <summary>
    ///  视频信息回调参数
    /// </summary>
    public class VideoPropertyParam
    {
        /// <summary>
        /// 视频高度
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// 视频宽度
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// 视频通道
        /// </summary>
        public int Channel { get; set; }


        /// <summary>
        /// 帧率
        /// </summary>
        public long FrameRate { get; set; }
    }
}
