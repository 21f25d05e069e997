/*
 * Host services a clip plugin calls to list sources, read the current source, save path and
 * settings, report setting changes and start playback.
 */
using System.Collections.Generic;

namespace Sylevex.Plugin.Contract
{
    public interface IClipSourceService
    {
        IEnumerable<ClipSource> GetFileTreePlaySource();

        ClipSource GetCurrentClipSource();

        string GetDefaultClipSavePath();

        ClipSetting GetClipSetting();

        void NotifyClipSetting(ClipSetting clipSetting, string propertyName);

        void Play(string clipSource);
    }
}
