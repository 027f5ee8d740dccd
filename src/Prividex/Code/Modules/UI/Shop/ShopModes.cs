/*
 * Currency modes for a shop; the buy window's Setup throws for Unset.
 */
namespace Prividex.Code.Modules.UI.Shop
{
    public enum ShopModes
    {
        Unset,
        Regular,
        Teeth,
        Premium,
    }
}
