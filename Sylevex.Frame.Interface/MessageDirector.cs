/*
 * Categories that LogHelper shows in brackets at the start of every log line.
 */
using System;

namespace Sylevex.Frame.Interface
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MessageDirector
    {
        UserOperator,
        AVAPI,
        Common,
        Other,
        Exception,
        UINoCathException,
        TaskNoCathException,
        NoCathException,
        LocalPlayer
    }
}
