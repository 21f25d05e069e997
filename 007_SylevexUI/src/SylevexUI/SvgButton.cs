namespace Sylevex.UI
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// SvgButton.xaml 的交互逻辑
    /// </summary>
    public partial class SvgButton : Button
    {

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SvgButton()
        {
            this.InitializeComponent();
        }

        #endregion Constructor

        #region DependencyProperty

        /// <summary>
        /// Svg path
        /// </summary>
        public string SvgPath
        {
            get { return (string)GetValue(SvgPathProperty); }
            set { SetValue(SvgPathProperty, value); }
        }

        /// <summary>
        /// The dependency property matching SvgPath.
        /// </summary>
        public static readonly DependencyProperty SvgPathProperty =
            DependencyProperty.Register("SvgPath", typeof(string), typeof(SvgButton), new PropertyMetadata());

        /// <summary>
        /// SvgText
        /// </summary>
        public string SvgText
        {
            get { return (string)GetValue(SvgTextProperty); }
            set { SetValue(SvgTextProperty, value); }
        }

        /// <summary>
        /// the dependency property matching SvgText .
        /// </summary>
        public static readonly DependencyProperty SvgTextProperty =
            DependencyProperty.Register("SvgText", typeof(string), typeof(SvgButton), new PropertyMetadata(""));

        /// <summary>
        /// Normal Status Brush
        /// </summary>
        public Brush DefaultFillBrush
        {
            get { return (Brush)GetValue(DefaultFillBrushProperty); }
            set { SetValue(DefaultFillBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify DefaultFillBrush.
        /// </summary>
        public static readonly DependencyProperty DefaultFillBrushProperty =
            DependencyProperty.Register("DefaultFillBrush", typeof(Brush), typeof(SvgButton), new PropertyMetadata(Brushes.DarkGray));

        /// <summary>
        /// MouseOver Status Brush
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify MouseOverBrush.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(SvgButton), new PropertyMetadata(Brushes.DeepSkyBlue));

        /// <summary>
        /// Pressed Status Brush
        /// </summary>
        public Brush IsPressedBrush
        {
            get { return (Brush)GetValue(IsPressedBrushProperty); }
            set { SetValue(IsPressedBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify IsPressedBrush.
        /// </summary>
        public static readonly DependencyProperty IsPressedBrushProperty =
            DependencyProperty.Register("IsPressedBrush", typeof(Brush), typeof(SvgButton), new PropertyMetadata(Brushes.DodgerBlue));

        /// <summary>
        /// Disable Status Brush
        /// </summary>
        public Brush IsEnabledBrush
        {
            get { return (Brush)GetValue(IsEnabledBrushProperty); }
            set { SetValue(IsEnabledBrushProperty, value); }
        }

        /// <summary>
        /// The dependency property used to identify IsEnabledBrush.
        /// </summary>
        public static readonly DependencyProperty IsEnabledBrushProperty =
            DependencyProperty.Register("IsEnabledBrush", typeof(Brush), typeof(SvgButton), new PropertyMetadata(Brushes.LightGray));

        #endregion DependencyProperty
    }
}
