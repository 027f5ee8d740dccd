/*
 * Shows a purchasable pack (its items in the bag, its text) and runs the purchase dialog when its
 * button is clicked. `SetModel` must run first, because `ButtonClicked` and `onBuy` read the
 * stored `_item`. A click compares the item's cost with the player's real money and opens one of
 * two yes/no dialogs. Confirming the affordable dialog fetches the item's action URL. A reply
 * without an XML error closes this window, refreshes the player model and runs the callback from
 * `SetModel`.
 */
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Xml;
using TMPro;
using UnityEngine;

namespace VelroLix.PromotionalIcons
{
    public class NewbiePackWindowCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private ItemsBag _bag;
        [SerializeField] private TextMeshProUGUI _text;

        /// <summary>
        /// Holds the pack last passed to `SetModel`; both the dialog text and the purchase URL come
        /// from it.
        /// </summary>
        private Item _item;
        private System.Action _onBoughtCallback;

        public void SetModel(Item item, System.Action onBoughtCallback)
        {
            _onBoughtCallback = onBoughtCallback;
            _item = item;
            // Each art entry becomes an (Id, Count) pair, which is the shape the bag displays.
            _bag.Show(item.Arts.Select(a => (a.Id, a.Count)).ToArray());
            _text.text = item.Text;
        }

        public void ButtonClicked()
        {
            var dataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
            var yesNoManager = Convergence.Ask<IYesNoWindow>();
            // Equal amounts count as affordable: with Cost.Count 50, MoneyReal.Count 50 gives the
            // confirm dialog with %NUM% replaced by 50, while 49 gives the other dialog. That
            // dialog takes an extra URL and target pair and only `onCancel`, so it never reaches
            // `onBuy`.
            if (_item.Cost.Count <= _item.MoneyReal.Count)
                yesNoManager.Show(
                    dataProvider.GetLocalizedString("formManager.newbie_pay")
                        .Replace("%NUM%", $"{_item.Cost.Count}"),
                    dataProvider.GetLocalizedString("buttons.follow"),
                    dataProvider.GetLocalizedString("buttons.close"),
                    onBuy, onCancel
                );
            else
                yesNoManager.Show(
                    dataProvider.GetLocalizedString("formManager.newbie_no_crystals2"),
                    dataProvider.GetLocalizedString("buttons.yes"),
                    dataProvider.GetLocalizedString("buttons.no"),
                    "http://shop.game.example/", "_blank",
                    onCancel
                );
        }

        void onCancel()
        {
            Debug.Log("onCancel");
        }

        void onBuy()
        {
            var hostParamsManager = Convergence.Ask<IMainHostNameProvider>();
            var dataProvider = Convergence.Ask<XmlDataProvider>();

            // The stored action URL is passed through `FormatUrl` before it is requested.
            var url = NetworkExtensions.FormatUrl(_item.Action.Url);

            Debug.Log("buy: " + url);

            dataProvider.FetchAsync(
                url,
                xml =>
                {
                    Debug.Log($"onBought: {xml}");
                    // If the reply carries an XML error, nothing beyond the log above happens and
                    // the window stays open.
                    if (xml.NoXmlError())
                    {
                        // The window is closed before the player model refresh and the caller's
                        // callback run.
                        Convergence.Ask<IUiManager>().CloseUiInstance(gameObject);
                        Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                       // The callback is optional; a null one is skipped.
                       _onBoughtCallback?.Invoke();
                    }
                },
                onError
            );
        }

        private void onError(string errorMessage)
        {
            // A window that is no longer active does not pop an error message.
            if (!gameObject.activeSelf)
                return;
            var messageDisplay = Convergence.Ask<IMessageDisplay>();
            messageDisplay.ShowMessage(errorMessage);
        }
    }
}
