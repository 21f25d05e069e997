/*
 * A Slider that adds one event for left-button presses and releases.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// 报告鼠标左键按下（true）与抬起（false）的滑块
    /// </summary>
    public class NewSlider : Slider
    {
        public event Action<bool> MouseLeftButtonStateCallBack;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // True is sent before the slider handles the press and false after it has handled the
            // release, so listeners bracket the whole drag.
            MouseLeftButtonStateCallBack?.Invoke(true);
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            MouseLeftButtonStateCallBack?.Invoke(false);
        }
    }
}
