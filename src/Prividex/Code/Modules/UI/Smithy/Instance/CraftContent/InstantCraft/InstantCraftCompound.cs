/*
 * Setup fills the title and item view, then wires the buy button to send a purchase request. That
 * request is built from CraftPathsProvider.InstantCraftBuyUrl, the recipe id, art=1 and an
 * optional clan flag. The reply's "error" attribute decides the outcome. "0" raises OnBuy, asks
 * for a player model refresh and closes the window. Any other value is shown as a message. A
 * missing value or a transport error throws after the UI is unblocked. isDestroyed, set in
 * OnDestroy, keeps the close call from running on a window that is already gone.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.InstantCraft
{
    /// <summary>
    /// Confirmation window for finishing a craft instantly with the premium item that Setup shows.
    /// </summary>
    internal class InstantCraftCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private GameObject itemGameObject;
        [SerializeField]
        private TextMeshProUGUI recipeTitle;
        [SerializeField]
        private Button buyButton;

        /// <summary>
        /// Raised only when the server answers with error "0".
        /// </summary>
        internal event Action OnBuy;

        /// <summary>
        /// Set in OnDestroy and read before the window is closed after a successful purchase.
        /// </summary>
        private bool isDestroyed;

        internal void Setup(RecipeData recipeData, IItemModel itemModel, bool isCraftByClan)
        {
            recipeTitle.text = recipeData.Title;
            itemGameObject.GetComponent<IItem>().Model = itemModel;
            // Each Setup call adds another listener to the buy button. The window is expected to
            // be set up only once after it opens.
            buyButton.onClick.AddListener(() =>
            {
                // Every click blocks input until the reply arrives, so repeated clicks cannot
                // stack requests while one is pending.
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
                CraftPathsProvider paths = Convergence.Ask<CraftPathsProvider>();
                // Parameters are joined with "&", so the base URL must already carry its own query
                // part. Example: base "u?a=1", id 7 and clan mode give
                // "u?a=1&recipe_id=7&art=1&craftByClan=1".
                string path = string.Format("{0}&recipe_id={1}&art=1{2}", paths.InstantCraftBuyUrl, recipeData.Id, isCraftByClan ? "&craftByClan=1" : "");
                Convergence.Ask<IXmlLoader>().FetchAsync(path, xDocument =>
                {
                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                    // A missing document, root or attribute each yields null here, which falls
                    // through to the throw below.
                    string errorType = xDocument?.Root?.Attribute("error")?.Value;
                    if (errorType == "0")
                    {
                        // Subscribers are notified before the window closes and before the player
                        // model refresh is requested. Closing is skipped if the window was already
                        // destroyed.
                        OnBuy?.Invoke();
                        Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                        if (isDestroyed == false)
                        {
                            Convergence.Ask<IUiManager>().CloseUiInstance(gameObject);
                        }
                    }
                    else if (errorType != null)
                    {
                        Convergence.Ask<IMessageDisplay>().ShowMessage(errorType);
                    }
                    else
                    {
                        throw new Exception("Could not send Instant Buy crafting request for recipe id '" + recipeData.RcptId + "', sorry. Server returned null response.");
                    }
                }, error =>
                {
                    // The UI is unblocked before the throw, so a failed request does not leave
                    // input locked.
                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                    throw new Exception("Could not send Instant Buy crafting request for recipe id '" + recipeData.RcptId + "', sorry. Error: " + error);
                });
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            isDestroyed = true;
        }
    }
}
