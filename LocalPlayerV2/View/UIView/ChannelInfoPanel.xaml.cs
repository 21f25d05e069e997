/*
 * Lays out each channel's recorded video segments along a time ruler, converting every segment's
 * start and end time of day into a pixel offset and width within the Minimum–Maximum window (0 to
 * 24 hours by default). The channel list and both window bounds share one change callback, so
 * replacing any of them recalculates every segment. A resize of the ruler grid triggers the same
 * recalculation. All three setters marshal onto the UI thread.
 */
using LocalPlayerV2.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// ChannelInfoPanel.xaml 的交互逻辑
    /// </summary>
    public partial class ChannelInfoPanel : UserControl
    {
        /// <summary>
        /// 通道信息列表
        /// </summary>
        public static readonly DependencyProperty ChannelInfosProperty =
            DependencyProperty.Register("ChannelInfos", typeof(IEnumerable<ChannelInfoViewModel>), typeof(ChannelInfoPanel), new PropertyMetadata(null, OnChannelInfosPropertyChanged));

        private static void OnChannelInfosPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChannelInfoPanel)?.CalculateRange();
        }

        /// <summary>
        /// 显示范围
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(TimeSpan), typeof(ChannelInfoPanel), new PropertyMetadata(TimeSpan.Zero, OnChannelInfosPropertyChanged));

        /// <summary>
        /// 显示范围
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(TimeSpan), typeof(ChannelInfoPanel), new PropertyMetadata(new TimeSpan(24, 0, 0), OnChannelInfosPropertyChanged));

        /// <summary>
        /// 最小值，从0开始
        /// </summary>
        public TimeSpan Minimum
        {
            get { return (TimeSpan)GetValue(MinimumProperty); }
            set { Dispath(MinimumProperty, value); }
        }

        /// <summary>
        /// 最大值，默认24小时
        /// </summary>
        public TimeSpan Maximum
        {
            get { return (TimeSpan)GetValue(MaximumProperty); }
            set { Dispath(MaximumProperty, value); }
        }

        public event EventHandler<TimeSpan> OnSeekTime;

        /// <summary>
        /// 通道信息列表
        /// </summary>
        public IEnumerable<ChannelInfoViewModel> ChannelInfos
        {
            get { return (IEnumerable<ChannelInfoViewModel>)GetValue(ChannelInfosProperty); }
            set { Dispath(ChannelInfosProperty, value); }
        }

        public ChannelInfoPanel()
        {
            InitializeComponent();
        }

        private void Dispath(DependencyProperty dependencyProperty, object value)
        {
            Dispatcher.Invoke(() => SetValue(dependencyProperty, value));
        }

        private void CalculateRange()
        {
            // Nothing to lay out until a list is assigned; replacing the list later runs this
            // again through the property callback.
            if (ChannelInfos == null)
            {
                return;
            }

            // Same mapping for every segment of every channel: with Minimum 08:00, Maximum 12:00
            // and ActualWidth 800, a segment from 09:00 to 09:30 gets RangeLeft 200 and RangeWidth
            // 100.
            TimeSpan showRange = Maximum - Minimum;

            //每个通道信息
            foreach (ChannelInfoViewModel item in ChannelInfos)
            {
                // Null channels and channels without a VideoInfos list are skipped; the remaining
                // channels are still processed.
                if (item?.VideoInfos == null)
                {
                    continue;
                }

                //每个通道的视频信息
                foreach (VideoInfoViewModel child in item.VideoInfos)
                {
                    // Segments are placed by time of day only; one starting before Minimum gets a
                    // negative RangeLeft, and nothing here clips it to the panel.
                    TimeSpan left = child.StartTime.TimeOfDay - Minimum;
                    child.RangeLeft = left.Ticks * this.ActualWidth / showRange.Ticks;

                    TimeSpan width = child.EndTime.TimeOfDay - child.StartTime.TimeOfDay;
                    child.RangeWidth = width.Ticks * this.ActualWidth / showRange.Ticks;
                }
            }
        }

        /// <summary>
        /// Positions scale with ActualWidth, which is 0 before the first layout pass, so each
        /// resize of the ruler grid re-runs the layout.
        /// </summary>
        private void RulerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateRange();
        }
    }
}
