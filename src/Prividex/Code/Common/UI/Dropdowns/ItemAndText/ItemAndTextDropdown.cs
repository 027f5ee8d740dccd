using com.rensavik.Unity.UI.Dropdown;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Common.UI.Dropdowns.ItemAndText
{
    /// <summary>
    /// One entry of the item dropdown: the item and the text shown for it.
    /// </summary>
    public class ItemAndTextDropdownItemData
    {
        public IItemModel ItemModel { get; set; }
        public string Text { get; set; }
    }

    public class ItemAndTextDropdownDataProvider : AbstractDropdownDataProvider<ItemAndTextDropdownItemData>
    {
    }

    /// <summary>
    /// Shows an entry's text; a click on its button selects the entry.
    /// </summary>
    public class ItemAndTextDropdownItem : AbstractDropdownItem<ItemAndTextDropdownItemData>
    {
        [SerializeField] private TextMeshProUGUI text;
        [SerializeField] private Button button;

        private ItemAndTextDropdownItemData data;

        protected override void Awake()
        {
            if (button != null)
            {
                button.onClick.AddListener(InvokeTrigger);
            }
        }

        public override void SetData(ItemAndTextDropdownItemData itemData)
        {
            data = itemData;
            text.text = itemData?.Text;
        }

        public override ItemAndTextDropdownItemData GetData() => data;
    }

    /// <summary>
    /// The item dropdown; its entries are made and recycled by the item factory.
    /// </summary>
    public class ItemAndTextDropdown : AbstractDropdown<ItemAndTextDropdownDataProvider, ItemAndTextDropdownItemData, ItemAndTextDropdownItem>
    {
        [SerializeField] private AbstractDropdownItemFactory<ItemAndTextDropdownItem> itemFactory;

        protected override ItemAndTextDropdownItem CreateItem(Transform container) => itemFactory.CreateItem(container);

        protected override void RecycleItem(ItemAndTextDropdownItem item) => itemFactory.RecycleItem(item);
    }
}
