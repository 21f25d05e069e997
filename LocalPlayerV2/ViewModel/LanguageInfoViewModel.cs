/*
 * Represents a selectable language entry with a name, a check state, a link to its parent node and
 * a click command that is assigned from outside.
 */
using Sylevex.MVVM.Common;
using System.Windows.Input;

namespace LocalPlayerV2.ViewModel
{
    public class LanguageInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// 上层节点
        /// </summary>
        private LanguageInfoViewModel _owner;

        /// <summary>
        /// 切换Command
        /// </summary>
        public System.Windows.Input.ICommand ClickCommand { get; set; }

        /// <summary>
        /// 上层节点
        /// </summary>
        public LanguageInfoViewModel Owner
        {
            // Owner links a node to its parent; this class keeps no list of children.
            get { return _owner; }
            set { SetValue(ref _owner, value); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string name;
        public string Name
        {
            get { return name; }
            set { SetValue(ref name, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _check;
        public bool Check
        {
            get { return _check; }
            set { SetValue(ref _check, value); }
        }

        /// <summary>
        /// 是否可以选中
        /// </summary>
        public bool IsCheckable
        {
            // A constant true with no setter, so every instance reports itself as checkable.
            get { return true; }
        }
    }
}
