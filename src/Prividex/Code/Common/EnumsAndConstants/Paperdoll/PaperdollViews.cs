/*
 * Paperdoll view modes: Undefined is 0, Character is 1 and Pet is 2.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Paperdoll
{
    public enum PaperdollViews
    {
        Undefined,
        Character,
        Pet,
    }
}
