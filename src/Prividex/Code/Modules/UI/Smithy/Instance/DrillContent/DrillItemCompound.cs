/*
 * Acts as a pooled grid cell for one drill entry. Awake localizes the title and slot templates
 * once from the fields' initial text and forwards a click on any selection button to one event.
 * Setup fills the placeholders for each item, and ResetByPool drops the event's subscribers when
 * the pool takes the cell back.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent
{
    internal class DrillItemCompound : ConvergedMonoBehaviour, IPoolResettable
    {
        [SerializeField] private GameObject itemGameObject;
        [SerializeField] private GameObject selectionIndicator;
        [SerializeField] private TextMeshProUGUI titleField;
        [SerializeField] private TextMeshProUGUI drillSlotsField;
        [SerializeField] private List<Button> selectionButtons;

        internal event Action OnSelectionButtonClick;

        private string titleTextFormat;
        private string slotsTextFormat;
        private IItem item;

        protected override void Awake()
        {
            base.Awake();

            var localizator = Convergence.Ask<ILocalizationService>();
            // The field's initial text is the template; it is stored because Setup overwrites the
            // field.
            titleTextFormat = localizator.LocalizeText(titleField.text);
            slotsTextFormat = localizator.LocalizeText(drillSlotsField.text);

            item = itemGameObject.GetComponent<IItem>();

            selectionButtons.ForEach(button => button.onClick.AddListener(() =>
            {
                OnSelectionButtonClick?.Invoke();
            }));
        }

        public void Setup(DrillItemData itemData, IItemModel itemModel)
        {
            item.Model = itemModel;
            
            var color = itemModel.Color;
            var title = itemData.Name;
            // A model color of (1, 0, 0) puts "#FF0000" in place of %color%, and the item name
            // replaces %text%.
            titleField.text = titleTextFormat.Replace("%color%", $@"#{ColorUtility.ToHtmlStringRGB(color)}")
                .Replace("%text%", title);
            drillSlotsField.text = slotsTextFormat.Replace("%slots%", $@"{itemData.SlotsCount}");

            // A reused cell may still show an earlier selection, so the indicator is cleared on
            // every setup.
            IndicateSelection(false);
        }

        internal void IndicateSelection(bool isSelected)
        {
            selectionIndicator.SetActive(isSelected);
        }

        public void ResetByPool()
        {
            OnSelectionButtonClick = null;
        }
    }
}
