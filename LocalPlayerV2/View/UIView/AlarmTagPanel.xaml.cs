/*
 * Positions alarm tags along a time ruler by turning each tag's start and end time of day into a
 * pixel offset and width. The tags and the visible window, Minimum to Maximum (0 to 24 hours by
 * default), share one change callback. Replacing any of them recalculates every tag, as does a
 * size change of the ruler grid. Setters marshal onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LocalPlayerV2.ViewModel;

namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// AlarmTagPanel.xaml 的交互逻辑
    /// </summary>
    public partial class AlarmTagPanel : UserControl
    {
        /// <summary>
        /// 报警信息标签
        /// </summary>
        public static readonly DependencyProperty AlarmInfoTagsProperty =
            DependencyProperty.Register("AlarmInfoTags", typeof(IEnumerable<AlarmInfoTagViewModel>), typeof(AlarmTagPanel), new PropertyMetadata(null, OnAlarmInfoTagsPropertyChanged));

        private static void OnAlarmInfoTagsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AlarmTagPanel)?.CalculateRange();
        }

        /// <summary>
        /// 报警信息标签
        /// </summary>
        public IEnumerable<AlarmInfoTagViewModel> AlarmInfoTags
        {
            get { return (IEnumerable<AlarmInfoTagViewModel>)GetValue(AlarmInfoTagsProperty); }
            set { Dispath(AlarmInfoTagsProperty, value); }
        }

        /// <summary>
        /// 显示范围
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(TimeSpan), typeof(AlarmTagPanel), new PropertyMetadata(TimeSpan.Zero, OnAlarmInfoTagsPropertyChanged));

        /// <summary>
        /// 显示范围
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(TimeSpan), typeof(AlarmTagPanel), new PropertyMetadata(new TimeSpan(24, 0, 0), OnAlarmInfoTagsPropertyChanged));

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

        public AlarmTagPanel()
        {
            InitializeComponent();
        }

        private void CalculateRange()
        {
            if (AlarmInfoTags == null)
            {
                return;
            }

            // Position is (time − Minimum) × ActualWidth ÷ window: with the default 24 h window
            // and ActualWidth 960, a tag from 06:00 to 09:00 gets RangeLeft 240 and RangeWidth
            // 120.
            TimeSpan showRange = Maximum - Minimum;
            foreach (AlarmInfoTagViewModel item in AlarmInfoTags)
            {
                // Only TimeOfDay is used, so the date is ignored and a tag ending after midnight
                // gets a negative width. The math is in double, so a window where Maximum equals
                // Minimum yields infinity or NaN rather than an exception.
                TimeSpan left = item.StartTime.TimeOfDay - Minimum;
                item.RangeLeft = left.Ticks * this.ActualWidth / showRange.Ticks;

                TimeSpan width = item.EndTime.TimeOfDay - item.StartTime.TimeOfDay;
                item.RangeWidth = width.Ticks * this.ActualWidth / showRange.Ticks;
            }
        }

        /// <summary>
        /// Positions scale with the panel's ActualWidth, which is 0 before layout, so they stay 0
        /// until a size change re-runs this.
        /// </summary>
        private void RulerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateRange();
        }

        private void Dispath(DependencyProperty dependencyProperty, object value)
        {
            Dispatcher.Invoke(() => SetValue(dependencyProperty, value));
        }
    }
}
