/*
 * Choices for a custom message box: which buttons it shows, which icon, and which button closed
 * it.
 */
namespace LocalPlayerV2.View
{
    /// <summary>
    /// 消息框按钮
    /// </summary>
    public enum MessageWindowButton
    {
        OK,
        OKCancel,
        YesNo,
        YesNoCancel
    }

    /// <summary>
    /// 消息框图标
    /// </summary>
    public enum MessageWindowIcon
    {
        None,
        Error,
        Information,
        Question,
        Warning
    }

    /// <summary>
    /// 消息框结果
    /// </summary>
    public enum MessageWindowResult
    {
        /// <summary>
        /// None is the first value, so it is the default result.
        /// </summary>
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}
