using System.Windows;

namespace Sylevex.Tools
{
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : Window
    {

        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
