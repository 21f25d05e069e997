/*
 * Hosts a zoomable 24-hour timeline made of a ruler, horizontal and vertical scroll bars, a seek
 * slider and child panels that receive CAN, vehicle, acceleration and alarm data. Callers push
 * data in through SetAlarmInfos, SetVehicleInfos and SetAccInfos, which turn raw items into view
 * models for those panels, and push playback time through SetTime, which fills Value and
 * DateTimeValue. The zoom level is ScalorIndex into Scalors, and every zoom change goes through
 * ScalorChange, which reconfigures the ruler and scroll bar, rescrolls so the current time keeps
 * its relative place, and rebuilds the tick labels. Scroll position flows from the horizontal
 * scroll bar into ruler.StartValue and a TranslateTransform on the channel content. Most
 * dependency-property setters marshal onto the UI thread through Dispath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LocalPlayerV2.View.UIView;
using LocalPlayerV2.ViewModel;
using Sylevex.AvkernelCsharp.Implement;
using Sylevex.UI;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// BlackBoxView.xaml 的交互逻辑
    /// </summary>
    public partial class BlackBoxView : UserControl
    {
        /// <summary>
        /// One zoom level of the timeline: Scalor is the zoom factor handed to the ruler, and the
        /// two intervals, in seconds, set both the tick counts over a full day and the scroll bar
        /// step sizes.
        /// </summary>
        public struct ScalorParam
        {
            private const int TotalSeconds = 24 * 60 * 60;

            public string UnitName { get; set; }

            public int Scalor { get; set; }

            public int LongTickInterval { get; set; }

            public int LongTickCount { get; set; }

            public int ShortTickInterval { get; set; }

            public int ShortTickCount { get; set; }

            public string NumberFormat { get; set; }

            public ScalorParam(string unitName, int scalor, int longTickInterval, int shortTickInterval, string numberFormat)
            {
                UnitName = unitName;
                Scalor = scalor;
                LongTickInterval = longTickInterval;
                ShortTickInterval = shortTickInterval;
                NumberFormat = numberFormat;

                // Counts include both ends of the day. For example, a 7200 s long interval gives
                // 86400 / 7200 + 1 = 13 ticks (00:00 through 24:00), and a 1 s short interval
                // gives 86401. Every interval in Scalors divides 86400 exactly and is at most
                // 86400, so each count is at least 2 and CalculateTicks never divides by zero.
                LongTickCount = TotalSeconds / LongTickInterval + 1;
                ShortTickCount = TotalSeconds / ShortTickInterval + 1;
            }
        }

        /// <summary>
        /// Zoom levels ordered by rising Scalor and indexed by ScalorIndex, so index 0 is the
        /// widest view. The span visible at one level is the ruler range divided by Scalor: over
        /// 86400 s, Scalor 24 shows 3600 s and Scalor 1440 shows 60 s, matching each UnitName. Only
        /// the last entry shows seconds, which CalculateTicks relies on when it picks the end
        /// label.
        /// </summary>
        public IList<ScalorParam> Scalors { get; set; } = new List<ScalorParam>()
        {
            new ScalorParam("24Hour",1,7200,3600,@"hh\:mm"),
            new ScalorParam("12Hour",2,3600,600,@"hh\:mm"),
            new ScalorParam("6Hour",4,3600,600,@"hh\:mm"),
            new ScalorParam("3Hour",8,1800,300,@"hh\:mm"),
            new ScalorParam("1Hour",24,600,60,@"hh\:mm"),
            new ScalorParam("30Minute",48,300,60,@"hh\:mm"),
            new ScalorParam("10Minute",144,60,10,@"hh\:mm"),
            new ScalorParam("5Minute",288,60,10,@"hh\:mm"),
            new ScalorParam("1Minute",1440,10,1,@"hh\:mm\:ss"),
        };

        /// <summary>
        /// Set while the seek slider's left button is down; SetTime ignores incoming playback times
        /// during that time so they don't move the value under the user.
        /// </summary>
        private bool isSeekSliderDraging = false;

        private ImageBrush imageOilBrush = new ImageBrush();

        private ImageBrush imageBrakeBrush = new ImageBrush();

        private ImageBrush imagePedalBrush = new ImageBrush();

        public BlackBoxView()
        {
            InitializeComponent();
            // The three buttons show bitmaps instead of vector paths, so PathData is cleared after
            // each image brush is assigned.
            imageOilBrush.ImageSource = new BitmapImage(new Uri("Resource/can_oil.png", UriKind.Relative));
            imageBrakeBrush.ImageSource = new BitmapImage(new Uri("Resource/Brake.png", UriKind.Relative));
            imagePedalBrush.ImageSource = new BitmapImage(new Uri("Resource/Pedal.png", UriKind.Relative));
            btnOil.Background = imageOilBrush;
            btnOil.PathData = null;
            btnBrake.Background = imageBrakeBrush;
            btnBrake.PathData = null;
            btnPedal.Background = imagePedalBrush;
            btnPedal.PathData = null;

            // Needs the named elements created by InitializeComponent; it applies the initial zoom
            // (ScalorIndex 0) to the ruler and scroll bar and builds the first tick labels.
            ScalorChange();
            StaticContext.EnviromentCurvePanel = enviromentPanel;
            StaticContext.BlackBoxView = this;
        }


        /// <summary>
        /// The CLR setter goes through Dispath, so code on any thread can assign it; WPF bindings
        /// call SetValue directly and do not pass through this setter.
        /// </summary>
        public IEnumerable<ChannelInfoViewModel> ChannelInfos
        {
            get { return (IEnumerable<ChannelInfoViewModel>)GetValue(ChannelInfosProperty); }
            set { Dispath(BlackBoxView.ChannelInfosProperty, value); }
        }

        public static readonly DependencyProperty ChannelInfosProperty =
            DependencyProperty.Register("ChannelInfos", typeof(IEnumerable<ChannelInfoViewModel>), typeof(BlackBoxView), new PropertyMetadata(null));


        public IEnumerable<AlarmInfoTagViewModel> AlarmInfoTags
        {
            get { return (IEnumerable<AlarmInfoTagViewModel>)GetValue(AlarmInfoTagsProperty); }
            set { Dispath(BlackBoxView.AlarmInfoTagsProperty, value); }
        }

        public static readonly DependencyProperty AlarmInfoTagsProperty =
            DependencyProperty.Register("AlarmInfoTags", typeof(IEnumerable<AlarmInfoTagViewModel>), typeof(BlackBoxView), new PropertyMetadata(null));



        /// <summary>
        /// Unlike most properties here, the setter calls SetValue directly, so it must be assigned
        /// on the UI thread.
        /// </summary>
        public IEnumerable<SeekTipValueViewModel> SeekTipValues
        {
            get { return (IEnumerable<SeekTipValueViewModel>)GetValue(SeekTipValuesProperty); }
            set { SetValue(SeekTipValuesProperty, value); }
        }
        public static readonly DependencyProperty SeekTipValuesProperty =
            DependencyProperty.Register("SeekTipValues", typeof(IEnumerable<SeekTipValueViewModel>), typeof(BlackBoxView), new PropertyMetadata(null));


        /// <summary>
        /// Raised once per drag of the seek slider, when the button is released, with the time of
        /// day picked on the slider.
        /// </summary>
        public event EventHandler<TimeSpan> OnSeekTime;

        /// <summary>
        /// Entry point for playback time. Value is set first, which through OnValueChanged moves
        /// the time of day onto the old date; DateTimeValue is then set outright so the date
        /// follows the given time as well.
        /// </summary>
        public void SetTime(DateTime time)
        {
            if (isSeekSliderDraging)
            {
                return;
            }
            Value = time.TimeOfDay;
            DateTimeValue = time;
        }

        /// <summary>
        /// Scrolls so the view starts at the given time. The time is turned into seconds after
        /// midnight of DateTimeValue's date, then into a 0-to-1 ratio of the scrollable range. For
        /// example, if the ruler spans 0 to 86400 with a 21600 s viewport, the scrollable range is
        /// 64800, and 06:00 gives 21600 / 64800 ≈ 0.333.
        /// </summary>
        public void ScrollStartRegionToTime(DateTime startRegionTime)
        {
            var interval = startRegionTime - DateTimeValue.Date;
            var intervalSeconds = interval.TotalSeconds;
            var maximum = ruler.Maximum - ruler.Minimum - ruler.ViewPortLength;
            double ratio = 0;
            // With a viewport covering the whole range there is nothing to scroll, so the ratio
            // stays 0 and the view is pinned to its start.
            if (maximum > 0)
            {
                ratio = (intervalSeconds - ruler.Minimum) / maximum;
            }

            ScrollBar scrollBar = horizontalScrollBar;
            // Setting Value raises horizontalScrollBar_ValueChanged, which updates
            // ruler.StartValue and the content offset from the scroll bar's own value.
            scrollBar.Value = scrollBar.Minimum + Math.Round(ratio * (scrollBar.Maximum - scrollBar.Minimum));

            TranslateTransform tf = channelScrollContent.RenderTransform as TranslateTransform;
            if (tf != null)
            {
                // The content is then shifted again using this method's ratio: the ruler's pixel
                // length minus its visible width is the furthest the content can move left.
                double offsetMaximum = RulerLength - ruler.ActualWidth;
                tf.X = -offsetMaximum * ratio;
            }
        }


        /// <summary>
        /// Subtracts one viewport length from the end time so that the end time lands on the right
        /// edge.
        /// </summary>
        public void ScrollEndRegionToTime(DateTime endRegionTime)
        {
            var len = TimeSpan.FromSeconds(ruler.ViewPortLength);
            var startTime = endRegionTime.Subtract(len);
            ScrollStartRegionToTime(startTime);
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke so it can be called from a non-UI thread; it puts the
        /// given time half a viewport in from the left edge.
        /// </summary>
        public void ScrollCenterToTime(DateTime centerTime)
        {
            this.Dispatcher.Invoke(() =>
            {
                var len = TimeSpan.FromSeconds(ruler.ViewPortLength / 2);
                var startTime = centerTime.Subtract(len);
                ScrollStartRegionToTime(startTime);
            });
        }


        public TimeSpan Minimum
        {
            get { return (TimeSpan)GetValue(MinimumProperty); }
            set { Dispath(BlackBoxView.MinimumProperty, value); }
        }


        /// <summary>
        /// Minimum and Maximum bound the tick labels built by CalculateTicks and default to a full
        /// day, 00:00 to 24:00.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(TimeSpan), typeof(BlackBoxView), new PropertyMetadata(TimeSpan.Zero));



        public TimeSpan Maximum
        {
            get { return (TimeSpan)GetValue(MaximumProperty); }
            set { Dispath(BlackBoxView.MaximumProperty, value); }
        }

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(TimeSpan), typeof(BlackBoxView), new PropertyMetadata(new TimeSpan(24, 0, 0)));

        public TimeSpan Value
        {
            get { return (TimeSpan)GetValue(ValueProperty); }
            set { Dispath(BlackBoxView.ValueProperty, value); }
        }

        /// <summary>
        /// Time of day of the playhead. On each change OnValueChanged copies it into DateTimeValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(TimeSpan), typeof(BlackBoxView), new PropertyMetadata(TimeSpan.Zero, OnValueChanged));

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var blackBoxView = d as BlackBoxView;
            if (blackBoxView == null)
            {
                return;
            }

            // Keeps the date of DateTimeValue and replaces its time of day. For example, a value
            // at 08:00 on some day with a new Value of 13:30 becomes 13:30 on that same day.
            // Before any SetTime call the date is that of DateTime.MinValue.
            blackBoxView.DateTimeValue = blackBoxView.DateTimeValue.Date.Add(blackBoxView.Value);
        }

        public DateTime DateTimeValue
        {
            get { return (DateTime)GetValue(DateTimeValueProperty); }
            set { Dispath(BlackBoxView.DateTimeValueProperty, value); }
        }

        /// <summary>
        /// Full date and time of the playhead; its date anchors the scroll methods, which measure
        /// times from its midnight.
        /// </summary>
        public static readonly DependencyProperty DateTimeValueProperty =
            DependencyProperty.Register("DateTimeValue", typeof(DateTime), typeof(BlackBoxView), new PropertyMetadata(DateTime.MinValue));



        /// <summary>
        /// Dispatcher.Invoke runs the assignment synchronously on the UI thread and blocks the
        /// caller until it is done; when the caller is already on the UI thread, it runs at once.
        /// </summary>
        void Dispath(DependencyProperty dependencyProperty, object value)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.SetValue(dependencyProperty, value);
            });
        }

        /// <summary>
        /// Pixel length of the whole ruler; used with ruler.ActualWidth to work out how far the
        /// channel content can move left.
        /// </summary>
        public double RulerLength
        {
            get { return ruler.RulerLength; }
        }


        public int ScalorIndex
        {
            get { return (int)GetValue(ScalorIndexProperty); }
            set { SetValue(ScalorIndexProperty, value); }
        }

        /// <summary>
        /// Index into Scalors with default 0, the widest zoom. Setting it does nothing by itself:
        /// each caller follows it with ScalorChange.
        /// </summary>
        public static readonly DependencyProperty ScalorIndexProperty =
            DependencyProperty.Register("ScalorIndex", typeof(int), typeof(BlackBoxView), new PropertyMetadata(0));

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Builds one label per long tick across Minimum to Maximum. Tick i sits at duration * i /
        /// (count - 1), computed in integer ticks so that the last one equals Maximum exactly. With
        /// the default day and 13 ticks, tick 1 gives 02:00.
        /// </summary>
        public void CalculateTicks()
        {
            var scalorParam = Scalors[ScalorIndex];
            var list = new List<object>();

            var duration = Maximum - Minimum;

            for (int i = 0; i < scalorParam.LongTickCount; i++)
            {
                // Products stay within a long: a day is 8.64e11 ticks and at most 8640 is
                // multiplied in, about 7.5e15.
                var seconds = new TimeSpan(duration.Ticks * i / (scalorParam.LongTickCount - 1));
                var dt = Minimum.Add(seconds);
                var ticks = dt.ToString(scalorParam.NumberFormat);
                // A TimeSpan format's hh field holds only the hours component, so a full day would
                // print as 00:00; the end label is written by hand, with seconds only at the last
                // (finest) zoom level.
                if (dt == Maximum)
                {
                    if (ScalorIndex == Scalors.Count - 1)
                    { ticks = "24:00:00"; }
                    else
                    { ticks = "24:00"; }
                }
                list.Add(ticks);
            }

            // The first label gets leading spaces and the last one trailing spaces, each growing
            // to 3 * length - 1. For example, "00:00" becomes 14 characters with 9 leading spaces.
            var start = list[0].ToString();
            list[0] = start.PadLeft(start.Length * 3 - 1, ' ');

            var end = list[list.Count - 1].ToString();

            list[list.Count - 1] = end.PadRight(end.Length * 3 - 1, ' ');

            ruler.NumberList = list;

        }

        private void Slider_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Slider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Slider_LostMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void Slider_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Callback from the seek slider with true on button press and false on release. On
        /// release, the slider value in seconds becomes Value and is passed to OnSeekTime; the drag
        /// flag is cleared only after the event has run, so SetTime calls made from its handlers
        /// are still ignored.
        /// </summary>
        private void seekSlider_MouseLeftButtonStateCallBack(bool obj)
        {
            if (obj)
            {
                isSeekSliderDraging = true;
            }
            else
            {
                Value = TimeSpan.FromSeconds(seekSlider.Value);
                OnSeekTime?.Invoke(this, Value);
                isSeekSliderDraging = false;
            }
        }

        private void channelScroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        /// <summary>
        /// Applies the zoom level in ScalorIndex. The old ruler Scalor and StartValue are read
        /// before anything is changed, because the rescroll below depends on them.
        /// </summary>
        public void ScalorChange()
        {
            var param = Scalors[ScalorIndex];
            var oldScalor = ruler.Scalor;

            var oldStart = ruler.StartValue;

            ruler.Scalor = param.Scalor;
            ruler.LongTickCount = param.LongTickCount;
            ruler.ShortTickCount = param.ShortTickCount;

            // Scroll bar steps are in seconds: a page moves one long-tick interval and an arrow
            // moves one short-tick interval.
            horizontalScrollBar.LargeChange = param.LongTickInterval;
            horizontalScrollBar.SmallChange = param.ShortTickInterval;

            // The scroll bar's range is the ruler range minus the viewport, so its value is the
            // start second of the view, and ViewportSize sizes the thumb.
            horizontalScrollBar.Minimum = 0;
            horizontalScrollBar.Maximum = ruler.Maximum - ruler.Minimum - ruler.ViewPortLength;
            horizontalScrollBar.ViewportSize = ruler.ViewPortLength;

            // Keeps the playhead at the same relative place in the view. Its offset from the old
            // start is scaled by old Scalor / new Scalor. For example, at 12:00 with the old start
            // at 10:00, zooming from Scalor 2 to 4 gives 7200 * 2 / 4 = 3600 s, so the new view
            // starts at 11:00.
            var tickSeconds = TimeSpan.FromSeconds((this.DateTimeValue.TimeOfDay.TotalSeconds - oldStart) * oldScalor / param.Scalor);
            var scrollTo = this.DateTimeValue.Subtract(tickSeconds);
            ScrollStartRegionToTime(scrollTo);

            // Labels are rebuilt last, after the ruler has its new tick counts.
            CalculateTicks();
        }

        /// <summary>
        /// Zoom in by one level; at the finest level the click does nothing. SubBtn_Click is the
        /// mirror, stopping at index 0.
        /// </summary>
        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ScalorIndex >= Scalors.Count - 1)
            {
                return;
            }

            ScalorIndex = ScalorIndex + 1;
            ScalorChange();
        }

        private void SubBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ScalorIndex <= 0)
            {
                return;
            }

            ScalorIndex = ScalorIndex - 1;
            ScalorChange();
        }

        /// <summary>
        /// Turns the thumb position into a 0-to-1 ratio and applies it to both the channel content
        /// offset and ruler.StartValue.
        /// </summary>
        private void horizontalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scroll = sender as ScrollBar;
            if (scroll == null)
            {
                return;
            }

            double ratio = 0;
            // An empty range would divide by zero, so the ratio stays 0 in that case.
            if (scroll.Maximum > scroll.Minimum)
            {
                ratio = (scroll.Value - scroll.Minimum) / (scroll.Maximum - scroll.Minimum);
            }

            var tf = channelScrollContent.RenderTransform as TranslateTransform;
            if (tf != null)
            {
                double maximum = RulerLength - ruler.ActualWidth;
                tf.X = -(maximum) * ratio;
            }

            // StartValue moves across the ruler range minus the visible span, range / Scalor. For
            // example, with a range of 0 to 86400 and Scalor 4, the visible span is 21600, so a
            // ratio of 0.5 gives a start of 32400 (09:00).
            ruler.StartValue = ruler.Minimum + (ruler.Maximum - ruler.Minimum -
                                                (ruler.Maximum - ruler.Minimum) / ruler.Scalor) * ratio;
        }

        private void ScrollByRatio(ScrollViewer scrollViewer, double ratio, bool isHorizontal = true)
        {
            if (scrollViewer == null)
            {
                return;
            }

            if (isHorizontal)
            {
                double offset = scrollViewer.ScrollableWidth * ratio;
                scrollViewer.ScrollToHorizontalOffset(offset);
            }
            else
            {
                var offset = scrollViewer.ScrollableHeight * ratio;
                scrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        /// <summary>
        /// Keeps the channel rows and their name column at the same vertical offset.
        /// </summary>
        private void verticalScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            channelScroll.ScrollToVerticalOffset(e.NewValue);
            namesScroll.ScrollToVerticalOffset(e.NewValue);
        }

        /// <summary>
        /// Each panel is sent DateTimeValue, not the slider's new value, so they see whatever time
        /// DateTimeValue holds at that moment.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            speedPanel.SeekDateTime(DateTimeValue);
            oilPanel.SeekDateTime(DateTimeValue);
            pedalPanel.SeekDateTime(DateTimeValue);
            enviromentPanel.SeekDateTime(DateTimeValue);
            accPanel.SeekDateTime(DateTimeValue);
        }

        /// <summary>
        /// A positive wheel delta zooms in one level and a negative one zooms out. Both stop at the
        /// ends of Scalors, and a zero delta does nothing.
        /// </summary>
        private void channelScroll_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                if (ScalorIndex >= Scalors.Count - 1)
                {
                    return;
                }

                ScalorIndex = ScalorIndex + 1;
                ScalorChange();
            }
            else if (e.Delta < 0)
            {
                if (ScalorIndex <= 0)
                {
                    return;
                }

                ScalorIndex = ScalorIndex - 1;
                ScalorChange();
            }
        }

        /// <summary>
        /// Last list passed to SetAlarmInfos, kept so UpdateAlarm can rebuild from it.
        /// </summary>
        private List<AlarmItem> m_alarmItems;

        /// <summary>
        /// Rebuilds the alarm view models from the stored items, which re-reads display names
        /// through StaticContext.GetShowName. Nothing happens before the first non-null
        /// SetAlarmInfos.
        /// </summary>
        public void UpdateAlarm()
        {
            if (m_alarmItems != null)
            {
                SetAlarmInfos(m_alarmItems);
            }
        }

        /// <summary>
        /// A null list clears the alarm tags, the list panel's items and its type filter. Otherwise
        /// it builds one tag per alarm plus a type list headed by an "All" entry.
        /// </summary>
        public void SetAlarmInfos(List<AlarmItem> alarmItems)
        {
            this.m_alarmItems = alarmItems;
            if (alarmItems == null)
            {
                AlarmInfoTags = null;
                alarmListPanel.AlarmInfos = null;
                alarmListPanel.AlarmTypes = null;
                return;
            }

            // Select is lazy: each ToList and the GroupBy below run the projection again, so the
            // three consumers get separate view model instances and every StartTime and EndTime
            // string is parsed once per run. DateTime.Parse throws on text it cannot read.
            var list = alarmItems.Select(p =>
            {
                // Display name lookup keyed by main and sub type, with the item's own AlarmName as
                // the fallback.
                string key = $"BlackBox_Alarm_{p.AlarmMainType}_{p.AlarmSubType}";
                var item = new AlarmInfoTagViewModel
                {
                    AlarmName = StaticContext.GetShowName(key, p.AlarmName),
                    Description = p.Description,
                    StartTime = DateTime.Parse(p.StartTime),
                    EndTime = DateTime.Parse(p.EndTime),
                    AlarmType = p.AlarmMainType
                };
                item.TimeRange = $"{item.StartTime.ToString("HH:mm:ss")}-{item.EndTime.ToString("HH:mm:ss")}";
                return item;
            });

            AlarmInfoTags = list.ToList();
            alarmListPanel.AlarmInfos = list.ToList();

            // Groups by the display name, not by type, so different types that share a name are
            // counted together. Groups keep the order in which each name first appears.
            var groupList = list.GroupBy(p => p.AlarmName).Select(p =>
            {
                var result = new AlarmTypeViewModel
                {
                    AlarmName = p.Key,
                    Count = p.Count()
                };

                // Counts of 100 or more are shown as "99+".
                result.CountStr = result.Count > 99 ? "99+" : result.Count.ToString();
                return result;
            });
            var types = new List<AlarmTypeViewModel>();
            // The "All" entry comes first and counts every item; it is the only entry here given
            // an AlarmKey.
            types.Add(new AlarmTypeViewModel
            {
                AlarmKey = "All",
                AlarmName = StaticContext.GetShowName("BlackBox_Alarm_All", "All"),
                Count = alarmItems.Count,
                CountStr = alarmItems.Count > 99 ? "99+" : alarmItems.Count.ToString(),
            });
            types.AddRange(groupList.ToList());

            alarmListPanel.AlarmTypes = types;
        }


        /// <summary>
        /// Converts CAN samples into speed, tachometer, pedal, battery and turn or brake data, and
        /// vehicle info records into device temperature, environment temperature and voltage
        /// curves, then passes each result to its panel.
        /// </summary>
        public void SetVehicleInfos(List<VehicleItem> vehicleItems, List<CanItem> canItems)
        {
            try
            {
                // A null vehicleItems clears every panel and returns, even when canItems holds
                // data. A null canItems, however, makes the foreach below throw.
                if (vehicleItems == null)
                {
                    speedPanel.SetSpeedItems(null);
                    speedPanel.SetAchometerItems(null);
                    turnBrakePanel.LeftRightInfos = null;
                    pedalPanel.SetPedalItems(null);
                    oilPanel.SetOilItems(null);
                    enviromentPanel.SetDeviceTemperatureItems(null);
                    enviromentPanel.SetEnviromentTemperatureItems(null);
                    enviromentPanel.SetVoltageItems(null);
                    return;
                }

                var speedItems = new List<CurveItemViewModel>();
                var achometerItems = new List<CurveItemViewModel>();
                var deviceTempItems = new List<CurveItemViewModel>();
                var envTempItems = new List<CurveItemViewModel>();
                var envVoltageItems = new List<CurveItemViewModel>();
                var turnBrakeItems = new List<TurnBrakeAndLeftRight>();
                var turnLeftItems = new List<TurnBrakeAndLeftRight>();
                var turnRightItems = new List<TurnBrakeAndLeftRight>();
                var pedalItems = new List<CurveItemViewModel>();
                var batterys = new List<CurveItemViewModel>();
                var speedTime = "";
                bool isthisturnleft = false;
                bool isthisturnright = false;
                bool ifturnleft = false;
                bool ifturnright = false;
                bool ifbraking = false;

                try
                {
                    foreach (var can in canItems)
                    {
                        foreach (var canValue in can.canValues)
                        {
                            switch ((CanIDType)canValue.Id)
                            {
                                case CanIDType.速度信号:
                                    // Each CAN value is scaled by a fixed factor and timestamped
                                    // with its frame's GenerateTime. For example, a raw 12800 here
                                    // becomes 12800 / 256 = 50.
                                    var m_speedItem = new CurveItemViewModel { Time = DateTime.Parse(can.GenerateTime), Value = canValue.Value / 256.00 };                           
                                    speedItems.Add(m_speedItem);
                                    break;
                                case CanIDType.转速信号:
                                    // The raw value times 0.125 is clamped to the range 0 to
                                    // 8031.875. The upper test is > 8032, so a result from
                                    // 8031.875 up to 8032 passes through unchanged.
                                    var m_achometerItem = new CurveItemViewModel { Time = DateTime.Parse(can.GenerateTime), Value = canValue.Value * 0.125 };
                                    if (m_achometerItem.Value > 8032)
                                    {
                                        m_achometerItem.Value = 8031.875;
                                    }
                                    if (m_achometerItem.Value < 0)
                                    {
                                        m_achometerItem.Value = 0;
                                    }
                                    achometerItems.Add(m_achometerItem);
                                    break;
                                case CanIDType.油门开度:
                                    // The raw value times 0.4 is clamped to 0 through 100; for
                                    // example, a raw 250 gives exactly 100.
                                    var m_pedalItem = new CurveItemViewModel { Time = DateTime.Parse(can.GenerateTime), Value = canValue.Value * 0.4 };
                                    if (m_pedalItem.Value > 100)
                                    {
                                        m_pedalItem.Value = 100;
                                    }
                                    if (m_pedalItem.Value < 0)
                                    {
                                        m_pedalItem.Value = 0;
                                    }
                                    pedalItems.Add(m_pedalItem);
                                    break;
                                case CanIDType.左右转信号:
                                    // Builds time ranges for turnBrakeItems (Id 1). A 1 opens a
                                    // range when none is open, and a 0 closes the last range by
                                    // setting its EndTime. Zeros before the first range are
                                    // skipped, and other values are ignored. For example, the
                                    // values 0, 1, 1, 0 at t0 to t3 give one range from t1 to t3.
                                    var m_turnBrakeItem = new TurnBrakeAndLeftRight { StartTime = DateTime.Parse(can.GenerateTime), Value = canValue.Value, Id = 1 };
                                    if (turnBrakeItems.Count > 0 || m_turnBrakeItem.Value != 0)
                                    {
                                        if (m_turnBrakeItem.Value == 0)
                                        {
                                            turnBrakeItems[turnBrakeItems.Count - 1].EndTime = DateTime.Parse(can.GenerateTime);
                                            ifbraking = false;
                                        }
                                        else if (m_turnBrakeItem.Value == 1 && !ifbraking)
                                        {
                                            ifbraking = true;
                                            turnBrakeItems.Add(m_turnBrakeItem);
                                        }
                                    }
                                    break;
                                case CanIDType.左右转向灯开关:
                                    // Value 1 marks the left side and 2 the right side; the first
                                    // sample of a run opens a range (Id 2 or 3), and a 0 closes
                                    // the range on the side last marked and clears both marks.
                                    // Zeros before any range exists are skipped.
                                    if (turnLeftItems.Count > 0 || turnRightItems.Count > 0 || canValue.Value != 0)
                                    {
                                        if (canValue.Value == 1)
                                        {
                                            isthisturnleft = true;
                                            isthisturnright = false;
                                        }
                                        if (canValue.Value == 2)
                                        {
                                            isthisturnleft = false;
                                            isthisturnright = true;
                                        }

                                        if (isthisturnleft && !ifturnleft)
                                        {
                                            var m_turnLeftItem = new TurnBrakeAndLeftRight { StartTime = DateTime.Parse(can.GenerateTime), Value = canValue.Value, Id = 2 };
                                            turnLeftItems.Add(m_turnLeftItem);
                                            ifturnleft = true;
                                        }
                                        if (isthisturnright && !ifturnright)
                                        {
                                            var m_turnRightItem = new TurnBrakeAndLeftRight { StartTime = DateTime.Parse(can.GenerateTime), Value = canValue.Value, Id = 3 };
                                            turnRightItems.Add(m_turnRightItem);
                                            ifturnright = true;
                                        }

                                        if (canValue.Value == 0)
                                        {
                                            if (isthisturnleft)
                                            {
                                                turnLeftItems[turnLeftItems.Count - 1].EndTime = DateTime.Parse(can.GenerateTime);
                                                ifturnleft = false;
                                            }
                                            if (isthisturnright)
                                            {
                                                turnRightItems[turnRightItems.Count - 1].EndTime = DateTime.Parse(can.GenerateTime);
                                                ifturnright = false;
                                            }
                                            isthisturnleft = false;
                                            isthisturnright = false;
                                        }
                                    }
                                    break;
                                case CanIDType.蓄电池电量:
                                    // The raw value is divided by 100; for example, 1250 becomes
                                    // 12.5.
                                    var batteryItem = new CurveItemViewModel { Time = DateTime.Parse(can.GenerateTime), Value = canValue.Value / 100.00 };
                                    batterys.Add(batteryItem);
                                    break;
                            }
                        }
                    }
                }
                catch (Exception)
                {

                    throw;
                }
                foreach (var item in vehicleItems)
                {
                    // Records with no Infos are skipped, and so is a record with the same
                    // GenerateTime as the last record kept; only back-to-back duplicates are
                    // caught this way.
                    if (item.Infos == null || speedTime == item.GenerateTime)
                    {
                        continue;
                    }

                    speedTime = item.GenerateTime;

                    // For each curve, the first info with the matching InfoType and Valid == 0 is
                    // used: InfoType 1 feeds deviceTempItems, 2 feeds envTempItems and 7 feeds
                    // envVoltageItems.
                    var infoDevice = item.Infos?.FirstOrDefault(p => p.InfoType == 1 && p.Valid == 0);
                    if (infoDevice != null)
                    {
                        var deviceTempItem = new CurveItemViewModel
                        {
                            Time = DateTime.Parse(item.GenerateTime),
                            Value = infoDevice.Value / 100.00
                        };
                        // The value is stored as a magnitude with a separate sign flag. For
                        // example, a Value of 2350 with Negative 1 becomes -23.5.
                        if (infoDevice.Negative == 1)
                        {
                            deviceTempItem.Value = -deviceTempItem.Value;
                        }

                        deviceTempItems.Add(deviceTempItem);
                    }

                    var infoEnv = item.Infos?.FirstOrDefault(p => p.InfoType == 2 && p.Valid == 0);
                    if (infoEnv != null)
                    {
                        var envTempItem = new CurveItemViewModel
                        {
                            Time = DateTime.Parse(item.GenerateTime),
                            Value = infoEnv.Value / 100.00
                        };
                        if (infoEnv.Negative == 1)
                        {
                            envTempItem.Value = -envTempItem.Value;
                        }
                        envTempItems.Add(envTempItem);
                    }

                    var infoVoltage = item.Infos?.FirstOrDefault(p => p.InfoType == 7 && p.Valid == 0);
                    if (infoVoltage != null)
                    {

                        var voltageItem = new CurveItemViewModel
                        {
                            Time = DateTime.Parse(item.GenerateTime),
                            Value = infoVoltage.Value / 100.00
                        };
                        if (infoVoltage.Negative == 1)
                        {
                            voltageItem.Value = -voltageItem.Value;
                        }
                        envVoltageItems.Add(voltageItem);
                    }
                }

                // CAN-based curves keep only the first sample per timestamp. GroupBy keeps
                // first-appearance order, so the curve order is unchanged.
                var speeds = speedItems.GroupBy(item => item.Time).Select(item => item.First()).ToList();
                speedPanel.SetSpeedItems(speeds);

                var achometers = achometerItems.GroupBy(item => item.Time).Select(item => item.First()).ToList();
                speedPanel.SetAchometerItems(achometers);

                enviromentPanel.SetDeviceTemperatureItems(deviceTempItems);

                enviromentPanel.SetEnviromentTemperatureItems(envTempItems);

                enviromentPanel.SetVoltageItems(envVoltageItems);

                // turnBrakePanel receives the three range lists in a fixed order: turnBrakeItems,
                // then turnLeftItems, then turnRightItems.
                var list = new List<TurnBrakeViewModel>();
                list.Add(new TurnBrakeViewModel() { TurnBrakeAndLeftRights = turnBrakeItems });
                list.Add(new TurnBrakeViewModel() { TurnBrakeAndLeftRights = turnLeftItems });
                list.Add(new TurnBrakeViewModel() { TurnBrakeAndLeftRights = turnRightItems });
                turnBrakePanel.LeftRightInfos = list;

                var pedals = pedalItems.GroupBy(item => item.Time).Select(item => item.First()).ToList();
                pedalPanel.SetPedalItems(pedals);

                var oils = batterys.GroupBy(item => item.Time).Select(item => item.First()).ToList();
                oilPanel.SetOilItems(oils);

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Splits acceleration samples into X, Y and Z curves of raw axis values, with the panel's
        /// range fixed to -256 through 256.
        /// </summary>
        public void SetAccInfos(List<AccItem> accItems)
        {
            // A null or empty list clears all three curves and leaves MinValue and MaxValue as
            // they were.
            if (accItems == null || accItems.Count < 1)
            {
                accPanel.SetXCurveItems(null);
                accPanel.SetYCurveItems(null);
                accPanel.SetZCurveItems(null);
                return;
            }

            var xlist = new List<CurveItemViewModel>();
            var ylist = new List<CurveItemViewModel>();
            var zlist = new List<CurveItemViewModel>();
            var min = -256;
            var max = 256;
            string tempTime = "";

            foreach (var item in accItems)
            {
                var ac = item.Accelerated;
                // A sample is skipped when it has no Accelerated data, when its Unit is not 0, or
                // when it repeats the GenerateTime of the last sample kept.
                if (ac == null || ac.Unit != 0 || tempTime == item.GenerateTime)
                {
                    continue;
                }
                tempTime = item.GenerateTime;
                var time = DateTime.Parse(item.GenerateTime);
                xlist.Add(new CurveItemViewModel { Time = time, Value = ac.X });
                ylist.Add(new CurveItemViewModel { Time = time, Value = ac.Y });
                zlist.Add(new CurveItemViewModel { Time = time, Value = ac.Z });
            }

            // The bounds are set before the curves are handed over.
            accPanel.MinValue = min;
            accPanel.MaxValue = max;
            accPanel.SetXCurveItems(xlist);
            accPanel.SetYCurveItems(ylist);
            accPanel.SetZCurveItems(zlist);
        }

        private double Max(params double[] values)
        {
            return values.Max(p => p);
        }

        private double Min(params double[] values)
        {
            return values.Min(p => p);
        }

        /// <summary>
        /// Jumps straight to the zoom level under the scale slider when the button is released. The
        /// cast truncates the value, so 3.7 picks index 3, and indexes outside Scalors are ignored.
        /// </summary>
        private void scaleSlider_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var index = (int)scaleSlider.Value;
            if (index > Scalors.Count - 1)
            {
                return;
            }
            if (index < 0)
            {
                return;
            }

            ScalorIndex = index;
            ScalorChange();
        }

        /// <summary>
        /// After a resize, the pixel distance the content may travel (RulerLength minus
        /// ActualWidth) changes, so the view is scrolled again to the second the ruler already
        /// starts at.
        /// </summary>
        private void ruler_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var seconds = TimeSpan.FromSeconds(ruler.StartValue);
            var time = DateTimeValue.Date.Add(seconds);
            ScrollStartRegionToTime(time);
        }
    }
}
