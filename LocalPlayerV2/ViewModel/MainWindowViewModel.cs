using Sylevex.MVVM.Common;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 主窗口ViewModel
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {


        /// <summary>
        /// 初始化
        /// </summary>
        public MainWindowViewModel()
        {
        }


    }
}
