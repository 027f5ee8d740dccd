/*
 * A ScriptableObject asset that stores an inspector-assigned array of category view prefabs and
 * exposes it through a read-only property.
 */
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent;
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionCategoriesNestingConfig: ScriptableObject
    {
        [SerializeField] private AuctionUnifiedContentCategoryView[] categoriesPrefabsByNestingLevel;

        public AuctionUnifiedContentCategoryView[] CategoriesPrefabsByNestingLevel => categoriesPrefabsByNestingLevel;
    }
}
