using System.Collections;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemCustomActions
{
    /// <summary>
    /// For an action the item allows several times at once (ManyActions): asks how many times, from
    /// one to ManyActions, then sends the action's link that many times in a row. A server error
    /// stops the row and is shown; the inventories reload at the end either way.
    /// </summary>
    public class ItemCustomActionMultiInvokerCompound : ConvergedMonoBehaviour
    {
        public void ShowInvokerForItemAction(IItemModel itemModel, IItemActionData actionData)
        {
            IUiManager uiManager = Convergence.Ask<IUiManager>();
            GameObject instance = uiManager.OpenArbitraryUi(Uis.ItemCustomActionMultiInvoker);
            ItemCustomActionMultiInvokerBindings bindings = instance.GetComponent<ItemCustomActionMultiInvokerBindings>();
            bindings.TitleField.text = actionData.Title;
            bindings.Stepper.SetValues(1, actionData.ManyActions, 1);
            bindings.CommitButton.onClick.AddListener(() =>
            {
                int times = bindings.Stepper.GetCurrentValue();
                uiManager.CloseUiInstance(instance);
                Convergence.Ask<IGlobalPreloader>().LoadBegin();
                Invoke(itemModel, actionData, times);
            });
        }

        private void Invoke(IItemModel itemModel, IItemActionData actionData, int timesLeft)
        {
            Convergence.Ask<XmlDataProvider>().FetchAsync(Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + actionData.Link, xDocument =>
            {
                string errorCode = xDocument.Root?.Attribute("error")?.Value;
                bool succeeded = string.IsNullOrWhiteSpace(errorCode) || errorCode == "0";
                if (succeeded)
                {
                    Convergence.AskAll<IItemCustomActionSuccessResponder>().ForEach(responder => responder.RespondToItemCustomActionSuccess(itemModel, actionData));
                }
                if (succeeded && timesLeft > 1)
                {
                    // The next request waits a frame: the loader forgets the requests to a link once it has handled them.
                    StartCoroutine(InvokeNextFrame());
                    return;
                }
                Convergence.Ask<IGlobalPreloader>().LoadEnd();
                if (!succeeded)
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(errorCode);
                }
                Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
            }, error =>
            {
                Convergence.Ask<IGlobalPreloader>().LoadEnd();
                Convergence.Ask<IMessageDisplay>().ShowMessage(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
            }, false);

            IEnumerator InvokeNextFrame()
            {
                yield return null;
                Invoke(itemModel, actionData, timesLeft - 1);
            }
        }
    }

    /// <summary>
    /// The how-many-times window: the action's title, a stepper and the commit button.
    /// </summary>
    internal class ItemCustomActionMultiInvokerBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI titleField;
        [SerializeField] private NumericStepper stepper;
        [SerializeField] private Button commitButton;

        internal TextMeshProUGUI TitleField => titleField;
        internal NumericStepper Stepper => stepper;
        internal Button CommitButton => commitButton;
    }
}
