/*
 * Declares an empty model type that has no members or behavior.
 */
namespace LocalPlayerV2.Models
{
    public class BlackboxInfoEntity
    {
    }
}
