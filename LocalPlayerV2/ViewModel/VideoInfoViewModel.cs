/*
 * View model for one recording file. It holds the file's path, start and end times, channel
 * number, and two double values, RangeLeft and RangeWidth. Every setter goes through
 * ViewModelBase.SetValue with the backing field passed by reference. Nothing here derives or
 * checks any value, so the range values are set entirely from outside.
 */
using Sylevex.MVVM.Common;
using System;

namespace LocalPlayerV2.ViewModel
{
    public class VideoInfoViewModel : ViewModelBase
    {
        private string videoPath;

        public string VideoPath
        {
            get { return videoPath; }
            set { SetValue(ref videoPath, value); }
        }

        private DateTime startTime;

        public DateTime StartTime
        {
            get { return startTime; }
            set { SetValue(ref startTime, value); }
        }

        private DateTime endTime;

        public DateTime EndTime
        {
            get { return endTime; }
            set { SetValue(ref endTime, value); }
        }

        private int channel;

        public int Channel
        {
            get { return channel; }
            set { SetValue(ref channel, value); }
        }

        /// <summary>
        /// Stored as given. No code here computes this value from the start or end time.
        /// </summary>
        private double rangeLeft;

        public double RangeLeft
        {
            get { return rangeLeft; }
            set { SetValue(ref rangeLeft, value); }
        }

        private double rangeWidth;

        public double RangeWidth
        {
            get { return rangeWidth; }
            set { SetValue(ref rangeWidth, value); }
        }

    }
}
