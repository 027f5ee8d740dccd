/*
 * Sets up a window for picking how many of one cart item to add or remove. Setup uses the mode to
 * choose a localized title key and a top limit, and shows the maximum button only when removing.
 * It then gives the item view its model and sets the stepper's values. The commit button passes
 * the stepper's value to the caller's callback.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Shop.CartItemManipulationWindow
{
    [Obsolete("Shopping cart has been deprecated, it is no longer in use.")]
    class CartItemManipulationWindowCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI titleField;
        [SerializeField]
        GameObject itemGameObject;
        [SerializeField]
        NumericStepper numericStepper;
        [SerializeField]
        GameObject maximumButton;
        [SerializeField]
        Button commitButton;
        [SerializeField]
        int addMaximum;

        internal void Setup(CartItemManipulationModes mode, IItemModel itemModel, Action<int> commitCallback)
        {
            string titleKey;
            int maximum;
            switch (mode)
            {
                case CartItemManipulationModes.Add:
                    titleKey = "shop.to_add";
                    maximum = addMaximum;
                    break;

                case CartItemManipulationModes.Remove:
                    titleKey = "shop.to_delete";
                    // Removal is capped by what the item holds; an Amount of 3 gives a maximum of
                    // 3.
                    maximum = itemModel.Amount;
                    break;

                default:
                    // Unset and BuyInstantly land here and throw before any field of the window is
                    // changed.
                    throw new ArgumentOutOfRangeException("mode", mode, null);
            }

            maximumButton.SetActive(mode == CartItemManipulationModes.Remove);

            titleField.text = Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString(titleKey);

            itemGameObject.GetComponent<IItem>().Model = itemModel;
            numericStepper.SetValues(1, maximum, 1);
            // The stepper is read when the button is clicked, not here, so the callback receives
            // the value the user settled on.
            commitButton.onClick.AddListener(() => commitCallback(numericStepper.GetCurrentValue()));
        }
    }
}
