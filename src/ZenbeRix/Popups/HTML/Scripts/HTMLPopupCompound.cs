/*
 * Drives a chat popup built from the ChatMessage held in Data. Start resolves every service from
 * Convergence before calling UpdateView, and the click and texture handlers rely on those fields
 * being set. A button with no action just closes the popup. A button with an action calls the main
 * host, after a cost confirmation when it has a cost, and closes on a success reply. Closing
 * destroys htmlContent and hides the popup through HTMLPopupStarter. Avatar and medal images load
 * asynchronously from the statics host, and hovering the medal shows a hint for the first medal.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using VelroLix.Chat;
using VelroLix.Rewards.MedalHint.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Message = ZenbeRix.Popups.Lottery.Scripts.Message;

namespace ZenbeRix.Popups.HTML.Scripts
{
    public partial class HTMLPopupCompound : ConvergedMonoBehaviour, ICloseCallUiResponder
    {
        /// <summary>
        /// Data.Medals must hold at least one entry before either medal hover handler runs, since
        /// both read index 0.
        /// </summary>
        public ChatMessage Data { get; set; }
        public HTMLPopupType Type = HTMLPopupType.Unset;

        List<GameObject> buttonsList = new List<GameObject>();
        [SerializeField] private TextMeshProUGUI title;
        [SerializeField] private TextMeshProUGUI decorTitle;
        [SerializeField] private Image levelDecor;
        [SerializeField] private Image awardDecor;
        [SerializeField] private Image avatarImg;
        [SerializeField] private Image medalImg;
        [SerializeField] private GameObject decorTitleGroup;
        [SerializeField] private GameObject htmlGameObject;
        [SerializeField] private GameObject buttonsGroup;
        [SerializeField] private GameObject buttonItem;
        [SerializeField] private GameObject avatarGroup;
        [SerializeField] private GameObject medalGroup;
        IUiManager uiManager;
        IRawLocalizationDataProvider localization;
        IYesNoWindow yesNowWindow;
        IMessageDisplay messageDisplay;
        IMainHostNameProvider mainProvider;
        IStaticsHostUrlProvider _staticsProvider;
        XmlDataProvider xmlProvider;
        ITexturesFactory texturesFactory;
        HTMLPopupStarter htmlPopupStarter;
        /// <summary>
        /// Resolved once in Start and used on desktop hover; the mobile controller below is
        /// replaced on every mobile hover.
        /// </summary>
        IMedalHintController medalHintDesktop;
        IMedalHintController medalHintMobile;
        /// <summary>
        /// Destroyed by RespondToCloseCall before the popup is hidden.
        /// </summary>
        GameObject htmlContent;

        void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            yesNowWindow = Convergence.Ask<IYesNoWindow>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();
            medalHintDesktop = Convergence.Ask<IMedalHintController>();
            htmlPopupStarter = Convergence.Ask<HTMLPopupStarter>();
            UpdateView();
        }

        /// <summary>
        /// Removes the content first and then hides through the starter, so every close path,
        /// including a successful button reply, takes the content with it.
        /// </summary>
        public void RespondToCloseCall()
        {
            Destroy(htmlContent);
            htmlPopupStarter.Hide();
        }

        /// <summary>
        /// An empty Action means the button only closes; any other Action is a path appended to the
        /// main host URL.
        /// </summary>
        void OnButtonClick(VelroLix.Chat.Button btn)
        {
            if (string.IsNullOrEmpty(btn.Action))
                RespondToCloseCall();
            else
            {

                // A cost above zero is checked against PremiumMoney; a cost of zero or below goes
                // straight to the request in the else branch.
                if (btn.Cost > 0)
                {
                    if (Convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PremiumMoney >= btn.Cost)
                    {
                        // %NUM% in the localized text becomes the cost, so a cost of 50 reads as
                        // 50. Confirming sends the request, and declining closes the popup through
                        // the second callback.
                        yesNowWindow.Show(
                            localization.GetLocalizedString("formManager.action_pay").Replace("%NUM%", btn.Cost.ToString()),
                            "", localization.GetLocalizedString("buttons.follow"),
                            localization.GetLocalizedString("buttons.close"),
                            () =>
                            {
                                xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + btn.Action,
                                    data =>
                                    {
                                        // Any error attribute other than "0" is shown as a message
                                        // and leaves the popup open; "0" refreshes the player
                                        // model and then closes.
                                        if (data.Root.Attribute("error").Value != "0")
                                            messageDisplay.ShowMessage(data.Root.Attribute("error").Value);
                                        else {
                                            Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                                            RespondToCloseCall();
                                        }
                                    });
                            }, RespondToCloseCall);
                    }
                    else
                    {
                        // Not enough currency: the confirm button opens payments, and because no
                        // decline callback is passed the popup stays open.
                        yesNowWindow.Show(localization.GetLocalizedString("formManager.action_no_crystals"), "",
                            localization.GetLocalizedString("formManager.action_deposit"), localization.GetLocalizedString("buttons.close"),
                            () =>
                            {
                                Convergence.Ask<IPurchaseUIMediator>().GoToPayments();
                            });
                    }
                }
                else
                {
                    // Free action: the request is sent with no confirmation, and the reply is
                    // handled the same way as the paid path.
                    xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + btn.Action,
                        data => {
                            if (data.Root.Attribute("error").Value != "0")
                                messageDisplay.ShowMessage(data.Root.Attribute("error").Value);
                            else {
                                Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                                RespondToCloseCall();
                            }
                        });
                }


            }
        }
        /// <summary>
        /// Fetches from the statics host. The null check drops a reply that arrives after the image
        /// is destroyed. The sprite uses a centred pivot at one pixel per unit, and avatarGroup is
        /// shown only once it is set.
        /// </summary>
        private void LoadAvatarTexture(string path)
        {
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, texture =>
            {
                if (avatarImg != null)
                {
                    avatarImg.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                    avatarImg.SetNativeSize();
                    avatarGroup.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Same flow as the avatar load, except that it enables the image itself instead of a
        /// group.
        /// </summary>
        private void LoadMedalTexture(string path)
        {
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, texture =>
            {
                if (medalImg != null)
                {
                    medalImg.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                    medalImg.SetNativeSize();
                    medalImg.enabled = true;
                }
            });
        }

        /// <summary>
        /// Opens the MedalHint UI on each call, keeps its MedalInfoController and shows the first
        /// medal of Data.
        /// </summary>
        private void OnMouseEnterMedal()
        {
            medalHintMobile = uiManager.OpenArbitraryUi(Uis.MedalHint)
                .GetComponent<VelroLix.Rewards.MedalHint.MedalInfoController>();
            medalHintMobile.Show(Data.Medals[0], true);
        }

        private void OnMouseEnterMedalDesktop() => medalHintDesktop.Show(Data.Medals[0], true);
    }
}
