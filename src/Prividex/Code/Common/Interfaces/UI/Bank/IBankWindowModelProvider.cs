/*
 * Supplies the IBankWindowModel through a single getter.
 */
namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankWindowModelProvider
    {
        IBankWindowModel GetModel();
    }
}
