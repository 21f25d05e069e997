namespace Sylevex.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Ruler.xaml 的交互逻辑
    /// </summary>
    public partial class Ruler : UserControl
    {

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Ruler()
        {
            // Loads the XAML that defines rulerGrid and the Path elements. CalculateTicks must not
            // run before this.
            this.InitializeComponent();
        }

        #endregion Constructor

        #region DependencyProperty

        /// <summary>
        /// Gets or sets tick brush.
        /// </summary>
        [Category("Appearance")]
        public Brush RulerTickBrush
        {
            get
            {
                return (Brush)this.GetValue(RulerTickBrushProperty);
            }

            set
            {
                this.SetValue(RulerTickBrushProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching RulerTickBrush
        /// </summary>
        public static readonly DependencyProperty RulerTickBrushProperty =
            DependencyProperty.Register(
                "RulerTickBrush",
                typeof(Brush),
                typeof(Ruler),
                new PropertyMetadata(Brushes.White));

        /// <summary>
        /// Gets or sets tick list.
        /// </summary>
        public IList<object> LongTicks
        {
            get
            {
                // CalculateTicks replaces LongTicks, ShortTicks and NumberListToDraw with fresh
                // lists, so a value set by a caller is overwritten on the next recalculation.
                return (IList<object>)this.GetValue(LongTicksProperty);
            }

            set
            {
                this.SetValue(LongTicksProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching LongTicks
        /// </summary>
        public static readonly DependencyProperty LongTicksProperty =
            DependencyProperty.Register(
                "LongTicks",
                typeof(IList<object>),
                typeof(Ruler),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets tick list.
        /// </summary>
        public IList<object> ShortTicks
        {
            get
            {
                return (IList<object>)this.GetValue(ShortTicksProperty);
            }

            set
            {
                this.SetValue(ShortTicksProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching ShortTicks
        /// </summary>
        public static readonly DependencyProperty ShortTicksProperty =
            DependencyProperty.Register(
                "ShortTicks",
                typeof(IList<object>),
                typeof(Ruler),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets number list
        /// </summary>
        public IList<object> NumberList
        {
            get
            {
                // Item i is paired with long tick i. Entries past the last generated tick are
                // never drawn, and ticks with no entry get no number.
                return (IList<object>)this.GetValue(NumberListProperty);
            }

            set
            {
                this.SetValue(NumberListProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching NumberList
        /// </summary>
        public static readonly DependencyProperty NumberListProperty =
            DependencyProperty.Register(
                "NumberList",
                typeof(IList<object>),
                typeof(Ruler),
                new PropertyMetadata(null, new PropertyChangedCallback(Ruler.NumberListChanged)));

        /// <summary>
        /// Gets or sets number list to show
        /// </summary>
        public IEnumerable<object> NumberListToDraw
        {
            get
            {
                return (IEnumerable<object>)this.GetValue(NumberListToDrawProperty);
            }

            set
            {
                this.SetValue(NumberListToDrawProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching NumberListToDraw
        /// </summary>
        public static readonly DependencyProperty NumberListToDrawProperty =
            DependencyProperty.Register(
                "NumberListToDraw",
                typeof(IEnumerable<object>),
                typeof(Ruler),
                new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets minimum value.
        /// </summary>
        public double Minimum
        {
            get
            {
                return (double)this.GetValue(MinimumProperty);
            }

            set
            {
                this.SetValue(MinimumProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching Minimum
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(
                "Minimum",
                typeof(double),
                typeof(Ruler),
                new PropertyMetadata(0.0, new PropertyChangedCallback(Ruler.MinimumChanged)));

        /// <summary>
        /// Gets or sets maximum value.
        /// </summary>
        public double Maximum
        {
            get
            {
                return (double)this.GetValue(MaximumProperty);
            }

            set
            {
                this.SetValue(MaximumProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching Maximum
        /// </summary>
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(
                "Maximum",
                typeof(double),
                typeof(Ruler),
                new PropertyMetadata(100.0, new PropertyChangedCallback(Ruler.MaximumChanged)));

        /// <summary>
        /// Gets or sets a long tick count.
        /// </summary>
        public int LongTickCount
        {
            get
            {
                // Ticks are spaced evenly over RulerLength, so 25 ticks give 24 intervals. The
                // default 49 short ticks give 48 intervals, so every second short tick lines up
                // with a long one.
                return (int)this.GetValue(LongTickCountProperty);
            }

            set
            {
                this.SetValue(LongTickCountProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching LongTickCount
        /// </summary>
        public static readonly DependencyProperty LongTickCountProperty =
            DependencyProperty.Register(
                "LongTickCount",
                typeof(int),
                typeof(Ruler),
                new PropertyMetadata(25, new PropertyChangedCallback(LongTickCountChanged)));

        /// <summary>
        /// Gets or sets a short tick count.
        /// </summary>
        public int ShortTickCount
        {
            get
            {
                return (int)this.GetValue(ShortTickCountProperty);
            }

            set
            {
                this.SetValue(ShortTickCountProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching ShortTickCount
        /// </summary>
        public static readonly DependencyProperty ShortTickCountProperty =
            DependencyProperty.Register(
                "ShortTickCount",
                typeof(int),
                typeof(Ruler),
                new PropertyMetadata(49, new PropertyChangedCallback(ShortTickCountChanged)));

        /// <summary>
        /// Gets panel length of the ruler.
        /// </summary>
        public double RulerLength
        {
            get
            {
                // Equals Scalor times the width of rulerGrid. Only a Scalor change or a resize
                // recomputes it, so Minimum, Maximum and StartValue never affect it.
                return (double)this.GetValue(RulerLengthProperty);
            }

            private set
            {
                // Goes through the read-only key, so outside code can read and bind this value but
                // cannot set it.
                this.SetValue(RulerLengthPropertyKey, value);
            }
        }

        /// <summary>
        /// The readonly property key matching RulerLength
        /// </summary>
        public static readonly DependencyPropertyKey RulerLengthPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "RulerLength",
                typeof(double),
                typeof(Ruler),
                new PropertyMetadata(0.0));

        /// <summary>
        /// The dependency property matching RulerLength
        /// </summary>
        public static readonly DependencyProperty RulerLengthProperty =
            RulerLengthPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets or sets scalor of ruler
        /// </summary>
        public double Scalor
        {
            get
            {
                // Zoom factor. With a 400-wide grid and Scalor 4, RulerLength is 1600 and only 400
                // of it is visible. ViewPortLength divides by this value, so it must be nonzero.
                return (double)this.GetValue(ScalorProperty);
            }

            set
            {
                this.SetValue(ScalorProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching Scalor
        /// </summary>
        public static readonly DependencyProperty ScalorProperty =
            DependencyProperty.Register(
                "Scalor",
                typeof(double),
                typeof(Ruler),
                new PropertyMetadata(1.0, new PropertyChangedCallback(ScalorChanged)));

        /// <summary>
        /// The value of the left edge of ruler, used to calcu the Ticks.
        /// </summary>
        public double StartValue
        {
            get
            {
                return (double)this.GetValue(StartValueProperty);
            }

            set
            {
                this.SetValue(StartValueProperty, value);
            }
        }

        /// <summary>
        /// The dependency property matching StartValue
        /// </summary>
        public static readonly DependencyProperty StartValueProperty =
            DependencyProperty.Register(
                "StartValue",
                typeof(double),
                typeof(Ruler),
                new PropertyMetadata(0.0, new PropertyChangedCallback(StartValueChanged)));

        /// <summary>
        /// Gets the maximum value of the ruler.
        /// </summary>
        public double EndValue
        {
            // With the default range 0 to 100, Scalor 4 and StartValue 50, this gives 50 + 25 =
            // 75.
            get { return this.StartValue + this.ViewPortLength; }
        }

        /// <summary>
        /// Gets ruler span according to the specified scalor.
        /// </summary>
        public double ViewPortLength
        {
            // The value span that fits the visible width. For example, (100 - 0) / 4 = 25.
            get { return (this.Maximum - this.Minimum) / this.Scalor; }
        }

        /// <summary>
        /// Property changed event handler of property ScalorProperty
        /// </summary>
        /// <param name="d">The object which registered the property changed event handler</param>
        /// <param name="e">the arguments of the changed event</param>
        public static void ScalorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Ruler ruler = d as Ruler;
            // RulerLength has to be updated before CalculateTicks, which reads it.
            ruler.SetValue(RulerLengthPropertyKey, ruler.Scalor * ruler.rulerGrid.ActualWidth);
            ruler?.CalculateTicks();
        }

        /// <summary>
        /// Property changed event handler of property StartValueProperty
        /// </summary>
        /// <param name="d">The object which registered the property changed event handler</param>
        /// <param name="e">the arguments of the changed event</param>
        public static void StartValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Ruler)?.CalculateTicks();
        }

        /// <summary>
        /// Property changed event handler of property MinimumProperty
        /// </summary>
        /// <param name="d">The object which registered the property changed event handler</param>
        /// <param name="e">the arguments of the changed event</param>
        public static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Ruler)?.CalculateTicks();
        }

        /// <summary>
        /// Property changed event handler of property MaximumProperty
        /// </summary>
        /// <param name="d">The object which registered the property changed event handler</param>
        /// <param name="e">the arguments of the changed event</param>
        public static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Ruler)?.CalculateTicks();
        }

        /// <summary>
        /// Property changed event handler of property LongTickCountProperty
        /// </summary>
        /// <param name="d">The object which registered the property changed event handler</param>
        /// <param name="e">the arguments of the changed event</param>
        public static void LongTickCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Ruler)?.CalculateTicks();
        }

        /// <summary>
        /// Property changed event handler of property ShortTickCountProperty
        /// </summary>
        /// <param name="d">The object which registered the property changed event handler</param>
        /// <param name="e">the arguments of the changed event</param>
        public static void ShortTickCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Ruler)?.CalculateTicks();
        }

        /// <summary>
        /// Property changed event handler of property NumberListProperty
        /// </summary>
        /// <param name="d">The object which registered the property changed event handler</param>
        /// <param name="e">the arguments of the changed event</param>
        public static void NumberListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as Ruler)?.CalculateTicks();
        }

        #endregion DependencyProperty

        #region ControlTemplate

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        /// <remarks>
        /// Can use this to accomplish processes like reset on the hosted panel.
        /// </remarks>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #endregion ControlTemplate

        #region Functions

        /// <summary>
        /// Calculate Ticks.
        /// </summary>
        public void CalculateTicks()
        {
            //初始值
            double offsetStart = (this.StartValue - this.Minimum) / (this.Maximum - this.Minimum) * RulerLength;
            // offsetStart places StartValue along the full ruler. With range 0 to 100, StartValue
            // 50 and RulerLength 1600 it is 800, and everything is drawn shifted left by that
            // amount. This assumes Maximum differs from Minimum.
            double offsetLeft = -offsetStart;

            // By default the lines span the whole ruler, from -offsetStart to -offsetStart +
            // RulerLength.
            double coordinateStartHand = offsetLeft;
            double coordinateEndHand = coordinateStartHand + RulerLength;

            //默认长刻度起度为0
            int indexLongTickStart = 0;
            //默认长刻度终止为最末
            int indexLongTickEnd = LongTickCount - 1;

            //默认短刻度起度为0
            double coordinateShortTickStart = offsetLeft;
            //默认短刻度终度为RulerLength
            double coordinateShortTickEnd = coordinateShortTickStart + RulerLength;

            //默认短刻度起度为0
            int indexShortTickStart = 0;
            //默认短刻度终止为最末
            int indexShortTickEnd = ShortTickCount - 1;

            // Above a zoom of 2, only the long ticks around the visible window are generated. At 2
            // or below, all LongTickCount ticks are. This branch needs LongTickCount of at least
            // 2.
            if (this.Scalor > 2)
            {
                //长刻度间距
                double longTickPitch = RulerLength / (LongTickCount - 1);

                //起始的刻度序号
                indexLongTickStart = (int)Math.Floor(offsetStart / longTickPitch);
                // A StartValue below Minimum makes offsetStart negative, so the first index is
                // clamped to 0.
                if (indexLongTickStart < 0) indexLongTickStart = 0;

                //末端的刻度序号
                indexLongTickEnd = (int)Math.Ceiling((offsetStart + rulerGrid.ActualWidth) / longTickPitch);
                // Ceiling covers a tick partly past the right edge. With pitch 1600 / 24 ≈ 66.67,
                // offsetStart 800 and width 400, this gives ceil(1200 / 66.67) = 18, and the start
                // index is floor(800 / 66.67) = 12.
                if (indexLongTickEnd > LongTickCount - 1) indexLongTickEnd = LongTickCount - 1;

                //计算可显示的左右2末端值
                coordinateStartHand = offsetLeft + indexLongTickStart * longTickPitch;
                // Continuing that example, the line runs from -800 + 12 × 66.67 = 0 to -800 + 18 ×
                // 66.67 = 400. It starts and ends on real ticks, so the clipped ticks keep their
                // positions.
                coordinateEndHand = offsetLeft + indexLongTickEnd * longTickPitch;
            }

            #region 小刻度

            //计算可显刻度左右2末端值
            coordinateShortTickStart = offsetLeft;
            coordinateShortTickEnd = coordinateShortTickStart + RulerLength;

            // Same clipping for short ticks. With pitch 1600 / 48 ≈ 33.33 and the same window,
            // indices 24 to 36 are generated.
            if (this.Scalor > 2)
            {
                //短刻度间距
                double shortTickPitch = RulerLength / (ShortTickCount - 1);

                //起始的刻度序号
                indexShortTickStart = (int)Math.Floor(offsetStart / shortTickPitch);
                if (indexShortTickStart < 0) indexShortTickStart = 0;

                //末端的刻度序号
                indexShortTickEnd = (int)Math.Ceiling((offsetStart + rulerGrid.ActualWidth) / shortTickPitch);
                if (indexShortTickEnd > ShortTickCount - 1) indexShortTickEnd = ShortTickCount - 1;

                //计算可显示的左右2末端值
                coordinateShortTickStart = offsetLeft + indexShortTickStart * shortTickPitch;
                coordinateShortTickEnd = offsetLeft + indexShortTickEnd * shortTickPitch;
            }

            #endregion

            //计算应显示的刻度数量
            List<object> longTicks = new List<object>();
            List<object> shortTicks = new List<object>();
            List<object> numbersToDraw = new List<object>();

            // Both bounds are inclusive, so indices 12 to 18 produce 7 long ticks.
            for (int i = indexLongTickStart; i <= indexLongTickEnd; i++)
            {
                // Placeholder items; only the count of the list matters.
                longTicks.Add(new object());
                // NumberList is indexed by absolute tick index, not list position, so labels stay
                // with their ticks after clipping. A null or short NumberList leaves the remaining
                // ticks unlabelled.
                if (this.NumberList != null && i < this.NumberList.Count)
                {
                    numbersToDraw.Add(NumberList[i]);
                }
            }

            for (int i = indexShortTickStart; i <= indexShortTickEnd; i++)
            {
                shortTicks.Add(new object());
            }

            // New list instances each time mean SetValue always sees a different reference and
            // raises change notification.
            this.LongTicks = longTicks;
            this.ShortTicks = shortTicks;
            this.NumberListToDraw = numbersToDraw;

            //计算长刻度的路线
            this.NumberPath.Data = new LineGeometry() { StartPoint = new Point(coordinateStartHand, 5), EndPoint = new Point(coordinateEndHand, 5) };
            // All four paths are horizontal lines, with start and end sharing one y value.
            // NumberPath, LongTickPath and TickLinePath share the long-tick x range, while
            // ShortTickPath uses its own.
            this.LongTickPath.Data = new LineGeometry() { StartPoint = new Point(coordinateStartHand, 17), EndPoint = new Point(coordinateEndHand, 17) };

            //计算短刻度的路线
            this.ShortTickPath.Data = new LineGeometry() { StartPoint = new Point(coordinateShortTickStart, 20), EndPoint = new Point(coordinateShortTickEnd, 20) };

            this.TickLinePath.Data = new LineGeometry() { StartPoint = new Point(coordinateStartHand, 23), EndPoint = new Point(coordinateEndHand, 23) };
        }

        /// <summary>
        /// Event handler of size changed.
        /// </summary>
        /// <param name="sender">The sender of event</param>
        /// <param name="e">Event arguments</param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Order matters here: RulerLength must reflect the new width before CalculateTicks
            // reads it.
            this.RulerLength = this.Scalor * rulerGrid.ActualWidth;
            this.CalculateTicks();
        }

        #endregion Functions
    }
}
