/*
 * Holds the full path of one log file found under a date folder.
 */
namespace LocalPlayerV2.Models
{
    public class BlackBoxFileInfo
    {
        public string Path { get; set; }
    }
}
