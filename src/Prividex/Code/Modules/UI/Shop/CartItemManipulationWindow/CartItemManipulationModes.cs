/*
 * Chooses how the cart quantity window is set up; Setup accepts only Add and Remove.
 */
namespace Prividex.Code.Modules.UI.Shop.CartItemManipulationWindow
{
    public enum CartItemManipulationModes
    {
        Unset,
        Add,
        Remove,
        BuyInstantly
    }
}
