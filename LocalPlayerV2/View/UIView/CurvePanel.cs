/*
 * Draws a value curve over one day and a marker at a chosen time. Each point's time of day sets x
 * across the width and its value sets y between MinValue and MaxValue; changing any drawing
 * property redraws. Setting SeekDateTime also finds the last point at or before that time and
 * publishes it through the two-way SeekValue.
 */
using LocalPlayerV2.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// 曲线面板：按一天的时间画出 CurvePoints，在 SeekDateTime 处画标记线
    /// </summary>
    public class CurvePanel : FrameworkElement
    {
        /// <summary>
        /// Only replacing the list redraws; adding points to the same list does not.
        /// </summary>
        public static readonly DependencyProperty CurvePointsProperty =
            DependencyProperty.Register("CurvePoints", typeof(List<CurveItemViewModel>), typeof(CurvePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty SeekDateTimeProperty =
            DependencyProperty.Register("SeekDateTime", typeof(DateTime), typeof(CurvePanel), new FrameworkPropertyMetadata(DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsRender, OnSeekDateTimeChanged));

        public static readonly DependencyProperty SeekValueProperty =
            DependencyProperty.Register("SeekValue", typeof(CurveItemViewModel), typeof(CurvePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(CurvePanel), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(CurvePanel), new FrameworkPropertyMetadata(100d, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(CurvePanel), new FrameworkPropertyMetadata(Brushes.DodgerBlue, FrameworkPropertyMetadataOptions.AffectsRender));

        public List<CurveItemViewModel> CurvePoints
        {
            get { return (List<CurveItemViewModel>)GetValue(CurvePointsProperty); }
            // Dispatcher.Invoke lets other threads set this; the caller waits until the UI thread
            // has stored it.
            set { Dispatcher.Invoke(() => SetValue(CurvePointsProperty, value)); }
        }

        public DateTime SeekDateTime
        {
            get { return (DateTime)GetValue(SeekDateTimeProperty); }
            set { Dispatcher.Invoke(() => SetValue(SeekDateTimeProperty, value)); }
        }

        /// <summary>
        /// 标记时间处的值
        /// </summary>
        public CurveItemViewModel SeekValue
        {
            get { return (CurveItemViewModel)GetValue(SeekValueProperty); }
            set { SetValue(SeekValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        private static void OnSeekDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (CurvePanel)d;
            var time = (DateTime)e.NewValue;
            // Expects points sorted by time: with points at 10:00, 10:05 and 10:10, a seek at
            // 10:07 gives the 10:05 point; a seek before all points, or no list, gives null.
            panel.SeekValue = panel.CurvePoints?.LastOrDefault(p => p.Time <= time);
        }

        private double X(DateTime time)
        {
            // Only the time of day counts: 12:00 maps to 43200 / 86400, half the width, whatever
            // the date.
            return time.TimeOfDay.TotalSeconds / 86400 * ActualWidth;
        }

        private double Y(double value)
        {
            double range = MaxValue - MinValue;
            // Max is at the top: with range 0..100 and height 200, value 25 gives 200 - 25/100*200
            // = 150. A zero or negative range draws everything at mid-height.
            return range <= 0 ? ActualHeight / 2 : ActualHeight - (value - MinValue) / range * ActualHeight;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The transparent fill makes the whole area respond to the mouse, not only the drawn
            // lines.
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            var points = CurvePoints;
            // A line needs at least two points; with fewer only the marker can appear.
            if (points != null && points.Count > 1)
            {
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    context.BeginFigure(new Point(X(points[0].Time), Y(points[0].Value)), false, false);
                    // Points join in list order, so unsorted times fold the line back.
                    context.PolyLineTo(points.Skip(1).Select(p => new Point(X(p.Time), Y(p.Value))).ToList(), true, false);
                }
                geometry.Freeze();
                drawingContext.DrawGeometry(null, new Pen(Stroke, 1), geometry);
            }
            if (SeekDateTime != DateTime.MinValue)
            {
                double x = X(SeekDateTime);
                drawingContext.DrawLine(new Pen(Brushes.OrangeRed, 1), new Point(x, 0), new Point(x, ActualHeight));
            }
        }
    }
}
