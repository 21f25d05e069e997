/*
 * One point of a time-value curve; SpeedPanel scans Value to derive a curve's minimum and maximum,
 * and Time carries the point's timestamp.
 */
using Sylevex.MVVM.Common;
using System;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 曲线点
    /// </summary>
    public class CurveItemViewModel : ViewModelBase
    {
        /// <summary>
        /// 时间
        /// </summary>
        private DateTime time;


        public DateTime Time
        {
            get { return time; }
            set { SetValue(ref time, value); }
        }

        /// <summary>
        /// 值
        /// </summary>
        private double _value;


        public double Value
        {
            get { return _value; }
            set { SetValue(ref _value, value); }
        }
    }
}
