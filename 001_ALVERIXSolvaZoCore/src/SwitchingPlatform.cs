/*
 * Declares an empty class with no members or behavior.
 */
namespace ALVERIX.SolvaZo.Core
{
    public class SwitchingPlatform
    {
    }
}
