/*
 * Runs the account purchase panel. On enable it shows a loading view and, once SetModel has
 * supplied the user info, fetches the account list through AccountBuyModelLoader and hands it to
 * the compound view. OnBuy opens the purchase dialog for a chosen account and cost. OnReset asks
 * for confirmation and then posts a zero-sum request for the account's first cost. Both paths
 * refresh through CharacterInfoController.Reload when they succeed; transport errors are shown as
 * messages.
 */
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Xml;
using VelroLix.CharacterInfo;
using UnityEngine;

namespace VelroLix.UserInfo.AccountBuy
{
    public class AccountBuyController : ConvergedMonoBehaviour
    {
        [SerializeField] private GameObject _loaderGo;
        [SerializeField] private GameObject _mainViewGo;

        [SerializeField] private AccountBuyCompound _compound;
        [SerializeField] private CharacterInfoController _characterInfoController;

        /// <summary>
        /// Recreated on every OnEnable and bound to this GameObject.
        /// </summary>
        private AccountBuyModelLoader _loader;

        private VelroLix.CharacterInfo.UserInfo _userInfo;
        private AccountBuyModel _model;

        private GameObject _buyAccountDialogUiRef;

        private void OnEnable() {
            // The loading state is set first so the previous model's view is not shown while a new
            // request runs.
            _loaderGo.SetActive(true);
            _mainViewGo.SetActive(false);

            _loader = new AccountBuyModelLoader(Convergence, this.gameObject);

            // Without user info the panel stays in the loading state until SetModel triggers the
            // load.
            if (_userInfo == null) {
                return;
            }
            
            load();
        }

        internal void SetModel(VelroLix.CharacterInfo.UserInfo userInfo) {
            _userInfo = userInfo;

            // If the controller is already enabled, this reloads at once. Otherwise the next OnEnable
            // loads.
            if (isActiveAndEnabled) {
                // The case when this controller updates while being switched on
                load();
            }
        }

        /// <summary>
        /// Needs a loaded _model that contains accountId, or First throws. selectedCostIndex must
        /// be a valid index into that account's Costs; AccountCompound passes the index that its
        /// cost rows report.
        /// </summary>
        public void OnBuy(int accountId, int selectedCostIndex) {
            var uiManager = Convergence.Ask<IUiManager>();
            
            // The dialog UI is opened first; its compound is then looked up through Convergence
            // and filled.
            _buyAccountDialogUiRef = uiManager.OpenArbitraryUi(Uis.BuyAccountDialog);
            
            Account account = _model.Accounts.Where(a => a.Id == accountId).First();
            CostInfo costInfo = account.Costs[selectedCostIndex];
            BuyAccountDialogWindowCompound buyAccDialogCompound = Convergence.Ask
                <BuyAccountDialogWindowCompound>();
            // A successful purchase refreshes the character info through reload.
            buyAccDialogCompound.Show(accountId, costInfo.Id, account.Title, costInfo.Text, costInfo.Val, onBuyCallback: reload);
        }

        private void reload() {
            _characterInfoController.Reload();
        }

        private void load() {
            // On success the loader is swapped for the main view. On a deserialization error only
            // a warning is logged, and the loading view stays visible.
            _loader.LoadModel(model => {
                _model = model;
                _loaderGo.SetActive(false);
                _mainViewGo.SetActive(true);
                _compound.SetModel(model, _userInfo);
            }, () => Debug.LogWarning("AccountBuyModelLoader: deserialization error. Probably just logging out."));
        }

        internal void OnReset(int accountId) {
            Debug.Log("Resetting");  
            // Prompt and button texts are localized; the "no" branch is an empty delegate, so
            // declining does nothing.
            Convergence.Ask<IYesNoWindow>().Show(Convergence.Ask<IRawLocalizationDataProvider>()
                .GetLocalizedString("formManager.account_wipe"),
                Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("buttons.yes"),
                Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("buttons.no"),
                delegate {
                    IMainHostNameProvider mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();

                    XmlDataProvider xmlDataProvider = Convergence.Ask<XmlDataProvider>();
                    // Looked up when "yes" is pressed, so _model must still hold this account
                    // then.
                    var account = _model.Accounts.Where(a => a.Id == accountId).First();
                    var cost = account.Costs[0]; // Only one cost for an account reset
                    
                    var requestParameters = new System.Collections.Generic.Dictionary<string, string>();
                    // The reset uses the same endpoint and parameters as a purchase in
                    // BuyAccountDialogWindowCompound, with summ fixed at 0 and no coin flag.
                    requestParameters.Add("summ", "0");
                    requestParameters.Add("acc_id", accountId.ToString());
                    requestParameters.Add("cost_id", cost.Id.ToString());
                    
                    xmlDataProvider.FetchAsync(mainHostNameProvider.GetMainHostUrl() + "xml/accxml.php",
                        requestParameters, answerXDoc =>
                        {
                            VelroLix.XmlModels.Rewards.BuyMedalWindow.BuyMedalAnswer.Root root =
                                answerXDoc.Deserialize<VelroLix.XmlModels.Rewards.BuyMedalWindow.BuyMedalAnswer.Root>();
                            
                            // Success reloads the character info; an XML-level error only logs the
                            // full XML, and the user sees nothing.
                            if (answerXDoc.NoXmlError()) {
                                Debug.Log("Account reset successful!");
                                reload();
                            }
                            else {
                                Debug.LogError("Account reset unsuccessful! xml: " + answerXDoc.ToString());
                            }
                            

                        }, errorMessage =>
                        {
                            // Unlike PersonalDataControllerBase, this handler does not check
                            // whether the panel is still active.
                            IMessageDisplay messageDisplay = Convergence.Ask<IMessageDisplay>();
                            messageDisplay.ShowMessage(errorMessage);
                        });
                }, () => {});
        }
    }
}
