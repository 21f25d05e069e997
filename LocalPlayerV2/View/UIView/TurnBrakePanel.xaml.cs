/*
 * Lays out turn and brake time spans on a horizontal ruler by turning each span's start and end
 * times into pixel offsets and widths. LeftRightInfos supplies groups of spans, and Minimum and
 * Maximum give the visible time window. Changing any of those three, or resizing the ruler grid,
 * reruns CalculateRange. CalculateRange writes RangeLeft and one of RangeWidth, LeftWidth or
 * RightWidth on each span, chosen by its Id. Setters marshal onto the UI thread through Dispath,
 * so the recalculation runs there as well.
 */
using LocalPlayerV2.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// TurnBrakePanel.xaml 的交互逻辑
    /// </summary>
    public partial class TurnBrakePanel
    {
        public event EventHandler<TimeSpan> OnSeekTime;

        /// <summary>
        /// 转向刹车信息列表
        /// </summary>
        public static readonly System.Windows.DependencyProperty LeftRightInfosProperty =
            System.Windows.DependencyProperty.Register("LeftRightInfos", typeof(IEnumerable<TurnBrakeViewModel>), typeof(TurnBrakePanel), new System.Windows.PropertyMetadata(null, OnChannelInfosPropertyChanged));

        /// <summary>
        /// Only assigning a new sequence triggers a recalculation; the change callback fires when
        /// the property value changes, not when items inside the sequence change.
        /// </summary>
        public IEnumerable<TurnBrakeViewModel> LeftRightInfos
        {
            get { return (IEnumerable<TurnBrakeViewModel>)GetValue(LeftRightInfosProperty); }
            set
            {
                Dispath(LeftRightInfosProperty, value);
            }
        }

        /// <summary>
        /// Shared change callback for LeftRightInfos, Minimum and Maximum; the as-cast turns a call
        /// for any other object into a no-op.
        /// </summary>
        private static void OnChannelInfosPropertyChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            (d as TurnBrakePanel)?.CalculateRange();
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public static readonly System.Windows.DependencyProperty MinimumProperty =
            System.Windows.DependencyProperty.Register("Minimum", typeof(TimeSpan), typeof(TurnBrakePanel), new System.Windows.PropertyMetadata(TimeSpan.Zero, OnChannelInfosPropertyChanged));

        /// <summary>
        /// 开始时间
        /// </summary>
        public TimeSpan Minimum
        {
            get { return (TimeSpan)GetValue(MinimumProperty); }
            set
            {
                Dispath(MinimumProperty, value);
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public static readonly System.Windows.DependencyProperty MaximumProperty =
            System.Windows.DependencyProperty.Register("Maximum", typeof(TimeSpan), typeof(TurnBrakePanel), new System.Windows.PropertyMetadata(new TimeSpan(24, 00, 00), OnChannelInfosPropertyChanged));

        /// <summary>
        /// 结束时间
        /// </summary>
        public TimeSpan Maximum
        {
            // With the defaults of zero and 24 hours, the ruler spans a whole day.
            get { return (TimeSpan)GetValue(MaximumProperty); }
            set
            {
                Dispath(MaximumProperty, value);
            }
        }

        /// <summary>
        /// 刹车显示
        /// </summary>
        public static readonly System.Windows.DependencyProperty BrakeCurveVisibilityProperty =
            System.Windows.DependencyProperty.Register("BrakeCurveVisibility", typeof(System.Windows.Visibility), typeof(TurnBrakePanel), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible));

        public System.Windows.Visibility BrakeCurveVisibility
        {
            get { return (System.Windows.Visibility)GetValue(BrakeCurveVisibilityProperty); }
            set
            {
                Dispath(BrakeCurveVisibilityProperty, value);
            }
        }

        /// <summary>
        /// 左转显示
        /// </summary>
        public static readonly System.Windows.DependencyProperty LeftCurveVisibilityProperty =
            System.Windows.DependencyProperty.Register("LeftCurveVisibility", typeof(System.Windows.Visibility), typeof(TurnBrakePanel), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible));

        public System.Windows.Visibility LeftCurveVisibility
        {
            get { return (System.Windows.Visibility)GetValue(LeftCurveVisibilityProperty); }
            set
            {
                Dispath(LeftCurveVisibilityProperty, value);
            }
        }

        /// <summary>
        /// 右转显示
        /// </summary>
        public static readonly System.Windows.DependencyProperty RightCurveVisibilityProperty =
            System.Windows.DependencyProperty.Register("RightCurveVisibility", typeof(System.Windows.Visibility), typeof(TurnBrakePanel), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible));

        public System.Windows.Visibility RightCurveVisibility
        {
            get { return (System.Windows.Visibility)GetValue(RightCurveVisibilityProperty); }
            set
            {
                Dispath(RightCurveVisibilityProperty, value);
            }
        }


        /// <summary>
        /// 初始化
        /// </summary>
        public TurnBrakePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 主线程分配方法
        /// </summary>
        /// <param name="dependencyProperty"></param>
        /// <param name="value"></param>
        private void Dispath(System.Windows.DependencyProperty dependencyProperty, object value)
        {
            // Because Invoke blocks, the property change callback, and with it CalculateRange, has
            // finished on the UI thread before the setter returns.
            this.Dispatcher.Invoke(() =>
            {
                this.SetValue(dependencyProperty, value);
            });
        }

        #region 计算范围

        /// <summary>
        /// 计算范围
        /// </summary>
        private void CalculateRange()
        {
            // Nothing to lay out without data, so changes to Minimum or Maximum made before
            // LeftRightInfos is set stop here.
            if (this.LeftRightInfos == null)
            {
                return;
            }

            // If Minimum equals Maximum, length is zero ticks, and the double divisions below give
            // infinity or NaN instead of throwing.
            var length = Maximum - Minimum;
            foreach (var tag in this.LeftRightInfos)
            {
                if (tag?.TurnBrakeAndLeftRights != null)
                {
                    foreach (var item in tag.TurnBrakeAndLeftRights)
                    {
                        // Only the time of day is used, so the date part of StartTime is ignored.
                        // Example: with Minimum 08:00, Maximum 10:00 and ActualWidth 1200, a span
                        // starting at 08:30 is offset by 30 minutes, a quarter of the two-hour
                        // window, so RangeLeft = 300.
                        var leftOffset = item.StartTime.TimeOfDay - Minimum;
                        // ActualWidth is 0 before the first layout pass, so every offset and width
                        // is 0 until the SizeChanged handler recalculates.
                        item.RangeLeft = leftOffset.Ticks * ActualWidth / length.Ticks;
                        // Continuing the example, a span ending at 08:45 lasts 15 minutes and gets
                        // a width of 15/120 of 1200, which is 150 pixels.
                        var rangeDuration = item.EndTime.TimeOfDay - item.StartTime.TimeOfDay;
                        // Id picks which width property receives the value: 1 sets RangeWidth, 2
                        // sets LeftWidth and 3 sets RightWidth; a span with any other Id gets only
                        // RangeLeft.
                        if (item.Id == 1)
                        {
                            item.RangeWidth = rangeDuration.Ticks * ActualWidth / length.Ticks;
                        }
                        if (item.Id == 2)
                        {
                            item.LeftWidth = rangeDuration.Ticks * ActualWidth / length.Ticks;
                        }
                        if (item.Id == 3)
                        {
                            item.RightWidth = rangeDuration.Ticks * ActualWidth / length.Ticks;
                        }

                    }
                }

            }
        }

        /// <summary>
        /// 显示区域大小发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RulerGrid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Offsets and widths are in pixels of ActualWidth, so every resize has to rerun the
            // layout to keep spans aligned with the ruler.
            CalculateRange();
        }

        #endregion
    }
}
