/*
 * Three bank tab names, numbered 0 to 2 in declaration order.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Bank
{
    public enum BankTabNames
    {
        Chest,
        Safe,
        Services,
    }
}
