/*
 * Names three AES key sizes as int codes.
 */
namespace Sylevex.Plugin.KeyToolPlugin.View
{
    /// <summary>
    /// Values start at 1, so the default 0 matches no size.
    /// </summary>
    public enum KeyTypeEnum:int
    {
        AES_128 = 1,
        AES_192 = 2,
        AES_256 = 3
    }

    
   
}
