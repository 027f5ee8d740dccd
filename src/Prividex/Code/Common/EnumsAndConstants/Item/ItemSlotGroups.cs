/*
 * Slot group kinds, where Undefined is 0 and the default and ITEM is 4.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Item
{
    public enum ItemSlotGroups
    {
        Undefined,
        Character,
        Pet,
        ENCRUSTATION_MAIN,
        ITEM,
    }
}
