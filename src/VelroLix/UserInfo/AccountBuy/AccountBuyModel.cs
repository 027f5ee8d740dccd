/*
 * Turns the deserialized account-list Root into a read-only model. It copies Type, parses Current
 * and Expiration to integers, and wraps each Acc entry in an Account.
 */
using VelroLix.XmlModels.CharacterInfo.UserInfo.AccountBuy;

namespace VelroLix.UserInfo.AccountBuy
{
    public class AccountBuyModel
    {
        public readonly Account[] Accounts;
        public readonly string Type;
        public readonly int Current;
        public readonly int Expiration;

        public AccountBuyModel(Root root)
        {
            Type = root.Type;
            Current = root.Current.ToInt32();
            Expiration = root.Expiration.ToInt32();
            // With no Acc list, Accounts stays null rather than empty; AccountCompound queries it
            // with Where and First.
            if (root.Acc != null)
            {
                Accounts = new Account[root.Acc.Count];

                for (int i = 0; i < root.Acc.Count; i++)
                {
                    Accounts[i] = new Account(root.Acc[i]);
                }
            }
        }
    }
}
