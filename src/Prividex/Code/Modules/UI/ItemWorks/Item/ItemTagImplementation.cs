using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    /// <summary>
    /// Names the item tag an object stands for, such as a tab or a rarity filter toggle.
    /// </summary>
    public class ItemTagImplementation : MonoBehaviour, IItemTagImplementation
    {
        [SerializeField] private ItemTags itemTag;

        public ItemTags ItemTag => itemTag;
    }
}
