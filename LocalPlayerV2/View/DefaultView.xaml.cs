/*
 * Placeholder view whose open-file and open-folder commands forward to the file tree's commands on
 * MainWindow.Instance, so they work only once that window and its VideoGrid exist.
 */
using Sylevex.MVVM.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// DefaultView.xaml 的交互逻辑
    /// </summary>
    public partial class DefaultView : UserControl
    {
        public ICommand OpenFileCommand { get; set; }
        public ICommand OpenFileDialogCommand { get; set; }

        public DefaultView()
        {
            InitializeComponent();
            OpenFileCommand = new BaseCommand(OpenFile);
            OpenFileDialogCommand = new BaseCommand(OpenFileDialog);
            // DataContext is set after the commands exist, so the XAML bindings resolve to them.
            this.DataContext = this;

        }

        private void OpenFile(object obj)
        {
            MainWindow.Instance.VideoGrid.FileTreeGrid.OpenFileCommand?.Execute(obj);
        }


        private void OpenFileDialog(object obj)
        {
            MainWindow.Instance.VideoGrid.FileTreeGrid.OpenFolderCommand?.Execute(obj);
        }
    }
}
