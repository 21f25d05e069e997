/*
 * Describes one clip source by path, display name and kind; ToString returns DisplayName, which
 * may be null.
 */
namespace Sylevex.Plugin.Contract
{
    public class ClipSource
    {
        public string SourcePath { get; set; }

        public string DisplayName { get; set; }

        public ClipSourceType SourceType { get; set; }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
