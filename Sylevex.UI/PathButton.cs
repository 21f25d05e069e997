namespace Sylevex.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// PathButton.xaml 的交互逻辑
    /// </summary>
    public partial class PathButton : Button
    {

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public PathButton()
        {
            // Loads the companion XAML markup. It must run before anything in this class touches
            // an element named in that markup.
            this.InitializeComponent();
        }

        #endregion Constructor

        #region DependencyProperty

        /// <summary>
        /// Svg path
        /// </summary>
        public string PathData
        {
            // PathData is registered without a default value, so it reads as null until set. The
            // cast passes null through unchanged.
            get { return (string)GetValue(PathDataProperty); }
            set { SetValue(PathDataProperty, value); }
        }

        /// <summary>
        /// The dependency property matching PathData.
        /// </summary>
        public static readonly DependencyProperty PathDataProperty =
            DependencyProperty.Register("PathData", typeof(string), typeof(PathButton), new PropertyMetadata());

        /// <summary>
        /// SvgText
        /// </summary>
        public string SvgText
        {
            // SvgText defaults to an empty string rather than null. Readers therefore get a string
            // back unless null is set explicitly.
            get { return (string)GetValue(SvgTextProperty); }
            set { SetValue(SvgTextProperty, value); }
        }

        /// <summary>
        /// the dependency property matching SvgText .
        /// </summary>
        public static readonly DependencyProperty SvgTextProperty =
            DependencyProperty.Register("SvgText", typeof(string), typeof(PathButton), new PropertyMetadata(""));

        /// <summary>
        /// Normal Status Brush
        /// </summary>
        public Brush DefaultFillBrush
        {
            // Defaults to Brushes.DarkGray. The defaults in this class are the shared, frozen
            // system brushes, so a template must replace them rather than change them in place.
            get { return (Brush)GetValue(DefaultFillBrushProperty); }
            set { SetValue(DefaultFillBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify DefaultFillBrush.
        /// </summary>
        public static readonly DependencyProperty DefaultFillBrushProperty =
            DependencyProperty.Register("DefaultFillBrush", typeof(Brush), typeof(PathButton), new PropertyMetadata(Brushes.DarkGray));

        /// <summary>
        /// MouseOver Status Brush
        /// </summary>
        public Brush MouseOverBrush
        {
            // Defaults to Brushes.DeepSkyBlue. A value set here overrides the registered default
            // for this instance only.
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify MouseOverBrush.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(PathButton), new PropertyMetadata(Brushes.DeepSkyBlue));

        /// <summary>
        /// Pressed Status Brush
        /// </summary>
        public Brush IsPressedBrush
        {
            // Defaults to Brushes.DodgerBlue.
            get { return (Brush)GetValue(IsPressedBrushProperty); }
            set { SetValue(IsPressedBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify IsPressedBrush.
        /// </summary>
        public static readonly DependencyProperty IsPressedBrushProperty =
            DependencyProperty.Register("IsPressedBrush", typeof(Brush), typeof(PathButton), new PropertyMetadata(Brushes.DodgerBlue));

        /// <summary>
        /// Disable Status Brush
        /// </summary>
        public Brush IsEnabledBrush
        {
            // Defaults to Brushes.LightGray.
            get { return (Brush)GetValue(IsEnabledBrushProperty); }
            set { SetValue(IsEnabledBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify IsEnabledBrush.
        /// </summary>
        public static readonly DependencyProperty IsEnabledBrushProperty =
            DependencyProperty.Register("IsEnabledBrush", typeof(Brush), typeof(PathButton), new PropertyMetadata(Brushes.LightGray));

        #endregion DependencyProperty
    }
}
