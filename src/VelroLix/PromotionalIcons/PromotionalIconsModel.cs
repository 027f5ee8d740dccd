/*
 * Builds an immutable promo-icons model from the raw root, copying each raw entry into an `Item`
 * and keeping the reload timer as it is.
 */
using SolroNex;
using ZenbeRix.PromoIcons.Scripts;

namespace VelroLix.PromotionalIcons
{
    public struct PromotionalIconsModel
    {
        public readonly Item[] Items;
        public readonly int ReloadPeriod;

        public PromotionalIconsModel(PromoIconsRoot rawModel)
        {
            // A missing raw list leaves `Items` null, not empty, so readers must check for null.
            if (rawModel.Items != null)
            {
                Items = new Item[rawModel.Items.List.Count];
                for (int i = 0; i < Items.Length; i++)
                {
                    Items[i] = new Item(rawModel.Items.List[i]);
                }
            }
            else
            {
                Items = null;
            }
            // A missing reload value gives 0, which means keep the current period.
            ReloadPeriod = rawModel.ReloadTimer;
        }
    }
}
