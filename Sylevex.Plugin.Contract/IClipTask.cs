/*
 * One clip job: its id, settings, status, read-only progress and whether it has been converted to
 * MP4.
 */
namespace Sylevex.Plugin.Contract
{
    public interface IClipTask
    {
        string Id { get; }

        ClipSetting ClipSetting { get; set; }

        ClipTaskStatus ClipTaskStatus { get; set; }

        double PercentProgress { get; }

        bool HasConvertToMP4 { get; set; }
    }
}
