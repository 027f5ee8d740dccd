/*
 * Turns a deserialized promo Root into an array with one TimeBonus per Timebonus entry, in the
 * same order. TimeBonuses stays null when the root has no Timebonus list, and PromoCompound then
 * builds no rows.
 */
using SolroNex;
using VelroLix.XmlModels.Promo;
using UnityEngine;

namespace VelroLix.Promo
{
    public struct PromoModel
    {
        public TimeBonus[] TimeBonuses;
        
        public PromoModel(Root root)
        {
            if (root.Timebonus != null)
            {
                // An empty Timebonus list gives a zero-length array, not null.
                TimeBonuses = new TimeBonus[root.Timebonus.Count];
                for (int i = 0; i < TimeBonuses.Length; i++)
                {
                    TimeBonuses[i] = new TimeBonus(root.Timebonus[i]);
                }
            }
            else
            {
                TimeBonuses = null;
            }
        }
    }
}
