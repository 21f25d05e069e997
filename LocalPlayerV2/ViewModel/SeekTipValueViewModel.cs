/*
 * Holds the text and state for one seek tip row: a title, a value, a flag brush and a visibility.
 */
using Sylevex.MVVM.Common;
using System.Windows;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 拖动提示
    /// </summary>
    public class SeekTipValueViewModel : ViewModelBase
    {
        private string title;

        public string Title
        {
            get { return title; }
            set { SetValue(ref title, value); }
        }

        private string value;

        public string Value
        {
            get { return value; }
            // The setter's implicit parameter named value shadows the field, so the setter must
            // write this.value; in the getter, value refers to the field.
            set { SetValue(ref this.value, value); }
        }

        private System.Drawing.Brush flagBrush;

        public System.Drawing.Brush FlagBrush
        {
            get { return flagBrush; }
            set { SetValue(ref flagBrush, value); }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        private Visibility visibility;

        /// <summary>
        /// A new instance reports Visible, because Visible is the zero value of the enum.
        /// </summary>
        public Visibility Visibility
        {
            get { return visibility; }
            set { SetValue(ref visibility, value); }
        }
    }
}
