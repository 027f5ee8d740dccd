using SolroNex;
using VelroLix.XmlModels.PromotionalIcons;

namespace VelroLix.PromotionalIcons
{
    /// <summary>
    /// Null Items means the server sent no items element. The container then clears its rows and
    /// does nothing more.
    /// </summary>
    public struct PromotionalIconsModel
    {
        public readonly Item[] Items;
        public readonly int ReloadPeriod;

        public PromotionalIconsModel(Root rawModel)
        {
            if (rawModel.Items != null)
            {
                Items = new Item[rawModel.Items.Item.Count];
                for (int i = 0; i < Items.Length; i++)
                {
                    Items[i] = new Item(rawModel.Items.Item[i]);
                }
            }
            else
            {
                Items = null;
            }
            // A missing or empty reload value gives 0, which means keep the current period. Text
            // that is not a number throws.
            if (!string.IsNullOrEmpty(rawModel.Reload))
            {
                ReloadPeriod = System.Convert.ToInt32(rawModel.Reload);
            }
            else
            {
                ReloadPeriod = 0;
            }
        }
    }
}
