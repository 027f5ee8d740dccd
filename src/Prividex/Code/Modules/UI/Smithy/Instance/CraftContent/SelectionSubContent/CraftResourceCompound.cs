/*
 * Shows one crafting ingredient: its item icon, marked as ghost when stock falls short, and a text
 * with the needed and owned amounts. The needed amount is multiplied by the craft amount, which is
 * read through a callback on every refresh. Run must come before Setup or UpdateAmounts, because
 * it captures the template they fill. Later calls to Run do nothing, so the first template is
 * kept.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.SelectionSubContent
{
    internal class CraftResourceCompound : MonoBehaviour
    {
        [SerializeField]
        private GameObject itemGameObject;
        [SerializeField]
        private TextMeshProUGUI amountsTextField;

        private string amountsFormat;
        private RequirementData requirement;
        private Func<int> craftAmountGetter;
        private bool running;

        internal void Run()
        {
            if (running == false)
            {
                amountsFormat = amountsTextField.text;
                running = true;
            }
        }

        internal void Setup(IItemModel itemModel, RequirementData requirement, Func<int> craftAmountGetter)
        {
            itemModel = itemModel.CloneCurrentShallow();

            // Compares the per-craft need, not the multiplied one. For example, need 3 and have 2
            // gives a ghost, while equal amounts do not.
            if (requirement.NeededAmount > requirement.HaveAmount)
            {
                itemModel.IsGhost = true;
            }

            this.craftAmountGetter = craftAmountGetter;
            this.requirement = requirement;
            
            itemGameObject.GetComponent<IItem>().Model = itemModel;

            UpdateAmounts();
        }

        internal void UpdateAmounts()
        {
            // For example, need 3 with a getter returning 4 gives "12" for %need%, while %have%
            // shows the stock unchanged.
            amountsTextField.text = amountsFormat
                .Replace("%need%", (requirement.NeededAmount * craftAmountGetter.Invoke()).ToString())
                .Replace("%have%", requirement.HaveAmount.ToString());
        }
    }
}
