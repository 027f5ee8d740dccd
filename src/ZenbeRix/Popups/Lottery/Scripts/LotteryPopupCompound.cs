/*
 * Shows a lottery offer from a ChatMessage and lets the player draw again without leaving the
 * popup. Start resolves services and calls LoadDatas, which blocks the UI, loads the optional
 * custom background and fetches item data for the prize and the pool. UpdateView builds the view
 * only once both bgLoded and artsLoded are true, and then unblocks. The buy button sends its
 * action to the main host. A reply holding arts and arts_get sections replaces the cached arrays
 * and reloads item data, which rebuilds the view; any other reply closes the popup. Message maps
 * that reply's XML.
 */
using ZenbeRix.Popups.HTML.Scripts;
using ZenbeRix.Popups.Drop;
using ZenbeRix.Popups.Lottery.Scripts;
using com.rensavik.Unity.Converged;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using Prividex.Code.Common.Xml;
using TMPro;
using VelroLix.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Popups.Lottery.Scripts
{
    public class LotteryPopupCompound : ConvergedMonoBehaviour, ICloseCallUiResponder
    {
        [SerializeField] private GameObject commonContainer;
        [SerializeField] private Image MainBg;
        [SerializeField] private GameObject DefaultBg;
        [SerializeField] private TextMeshProUGUI Title;
        [SerializeField] private TextMeshProUGUI Title1;
        [SerializeField] private TextMeshProUGUI Title2;
        [SerializeField] private TextMeshProUGUI YouGetLabel;
        [SerializeField] private TextMeshProUGUI GetChanceLabel;
        [SerializeField] private TextMeshProUGUI ButtonBuyLabel;
        [SerializeField] private TextMeshProUGUI ButtonCloseLabel;
        [SerializeField] private UnityEngine.UI.Button ButtonBuy;
        [SerializeField] private UnityEngine.UI.Button ButtonClose;
        [SerializeField] private GameObject GettedItem;
        /// <summary>
        /// Pool slots on the panel; UpdateView fills as many as there are item models and leaves
        /// the rest untouched.
        /// </summary>
        [SerializeField] private List<GameObject> Items;
        IMainHostNameProvider mainProvider;
        IStaticsHostUrlProvider _staticsProvider;
        XmlDataProvider xmlProvider;
        ITexturesFactory texturesFactory;
        IRawLocalizationDataProvider localization;
        IYesNoWindow yesNowWindow;
        IMessageDisplay messageDisplay;
        HTMLPopupStarter popupStarter;
        IItemModelsFactory itemsModelsFactory;
        /// <summary>
        /// Setting Data caches its arts, prize arts and buttons. It must be set before Start, since
        /// LoadDatas reads _artsGet and _arts right away.
        /// </summary>
        public VelroLix.Chat.ChatMessage Data {
            get {
                return _data;
            }

            set {
                _data = value;
                _arts = _data.Arts;
                _artsGet = _data.ArtsGet;
                _buttons = _data.Buttons;
            }
        }

        /// <summary>
        /// Pool item data in the same order as _arts; OnArtsLoaded rebuilds it on each load.
        /// </summary>
        private List<IFullItemData> items = new List<IFullItemData>();
        /// <summary>
        /// bgLoded and artsLoded gate UpdateView: each async load sets its own flag, and whichever
        /// load finishes last builds the view.
        /// </summary>
        private bool bgLoded = false;
        private bool artsLoded = false;
        VelroLix.Chat.ChatMessage _data;
        VelroLix.Chat.Art[] _arts;
        VelroLix.Chat.Art[] _artsGet;
        VelroLix.Chat.Button[] _buttons;
        /// <summary>
        /// Prize item, taken from the same reply as the pool, with Amount set from
        /// _artsGet[0].Count.
        /// </summary>
        IFullItemData gettedItem;

        void Start()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            yesNowWindow = Convergence.Ask<IYesNoWindow>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            popupStarter = Convergence.Ask<HTMLPopupStarter>();
            itemsModelsFactory = Convergence.Ask<IItemModelsFactory>();
            LoadDatas();
        }

        /// <summary>
        /// The UI stays blocked until UpdateView unblocks it. Without a custom background the
        /// default one is shown and bgLoded is set at once, so this UpdateView call returns early
        /// unless the arts have already loaded.
        /// </summary>
        private void LoadDatas()
        {
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            if (Data.CustomBackground != null)
            {
                LoadMainBgTexture(Data.CustomBackground);
            }
            else
            {
                DefaultBg.SetActive(true);
                bgLoded = true;
                UpdateView();
            }

            // The id list starts with the prize id and then adds each pool id, e.g. prize 5 with
            // pool 7 and 9 gives "5,7,9". _artsGet must hold at least one entry.
            var ids = _artsGet[0].Id.ToString();
            foreach (var art in _arts)
            {
                ids += "," + art.Id.ToString();
            }
            LoadArtsInfo(ids, OnArtsLoaded);
        }

        /// <summary>
        /// this == null uses Unity's check for a destroyed object, so an async callback that
        /// arrives after the popup is gone does nothing.
        /// </summary>
        private void UpdateView()
        {
            if (this == null || gameObject == null || !bgLoded || !artsLoded)
                return;
            Title.text = Data.Title;
            Title1.text = localization.GetLocalizedString("formManager.lottery_1");
            Title2.text = localization.GetLocalizedString("formManager.lottery_2");
            YouGetLabel.text = localization.GetLocalizedString("formManager.lottery_drop");
            GetChanceLabel.text = localization.GetLocalizedString("formManager.lottery_probability");
            // Needs at least two buttons: the first is wired to buy and the second to close. Old
            // listeners are removed so a rebuild after a draw doesn't double the handlers.
            ButtonBuyLabel.text = _buttons[0].Label;
            ButtonCloseLabel.text = _buttons[1].Label;
            ButtonBuy.onClick.RemoveAllListeners();
            ButtonBuy.onClick.AddListener(() => OnButtonClick(_buttons[0]));
            ButtonClose.onClick.RemoveAllListeners();
            ButtonClose.onClick.AddListener(() => OnButtonClick(_buttons[1]));

            // The prize is wrapped in a one-item list so the same factory can be used, and its
            // first model is taken.
            var itemView = GettedItem.GetComponent<IItem>();
            itemView.Model = itemsModelsFactory.ProduceModelsByItemsDatas(new List<IFullItemData> { gettedItem })[0];
            var models = itemsModelsFactory.ProduceModelsByItemsDatas(items);
            // Fills min(Items.Count, models.Count) slots: with four slots and three models, slots
            // 0 to 2 get models and are shown, and slot 3 is left as it was.
            for (var i = 0; i < Items.Count; i++)
            {
                if (i >= models.Count)
                    break;
                Items[i].GetComponent<IItem>().Model = models[i];
                Items[i].SetActive(true);
            }
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
            // Unit scale is applied only after the content is bound, so the container keeps its
            // earlier scale while loads are pending.
            commonContainer.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Unblocks before hiding through the starter, so closing works even while a load still
        /// holds the block.
        /// </summary>
        public void RespondToCloseCall()
        {
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
            popupStarter.Hide();
        }

        /// <summary>
        /// An empty action closes the popup. A cost above zero with too little PremiumMoney offers
        /// the payments screen. Otherwise, including a paid action the player can afford, the
        /// request goes out with no confirmation, unlike the HTML popup.
        /// </summary>
        void OnButtonClick(VelroLix.Chat.Button btn)
        {
            if (string.IsNullOrEmpty(btn.Action))
                RespondToCloseCall();
            else
            {
                if (btn.Cost > 0 && Convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PremiumMoney < btn.Cost)
                {
                    yesNowWindow.Show(localization.GetLocalizedString("formManager.action_no_crystals"), "",
                        localization.GetLocalizedString("formManager.action_deposit"), localization.GetLocalizedString("buttons.close"),
                        () =>
                        {
                            Convergence.Ask<IPurchaseUIMediator>().GoToPayments();
                        });
                }
                else
                {
                    // The UI stays blocked across the request. On the redraw path UpdateView lifts
                    // the block; on the other paths the reply handler does.
                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
                    xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + btn.Action,
                        data =>
                        {
                            // A non-"0" error attribute is shown as a message and the popup
                            // closes.
                            if (data.Root.Attribute("error").Value != "0")
                            {
                                messageDisplay.ShowMessage(data.Root.Attribute("error").Value);
                                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                                RespondToCloseCall();
                            }
                            else
                            {
                                Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                                // Both sections present means a new draw. The reply is
                                // deserialized into Message and the caches are replaced;
                                // UpdateData cannot null them here. artsLoded is cleared so
                                // UpdateView waits for the new item data, and because bgLoded
                                // stays true the view rebuilds as soon as OnArtsLoaded runs.
                                if (data.Root.Element("arts") != null && data.Root.Element("arts_get") != null)
                                {
                                    var serializer = new XmlSerializer(typeof(Message));
                                    var root = (Message)serializer.Deserialize(data.CreateReader());
                                    UpdateData(root);
                                    artsLoded = false;
                                    var ids = _artsGet[0].Id.ToString();
                                    foreach (var art in _arts)
                                    {
                                        ids += "," + art.Id.ToString();
                                    }
                                    LoadArtsInfo(ids, OnArtsLoaded);
                                }
                                else
                                {
                                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                                    RespondToCloseCall();
                                }
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Posts the comma-separated id list as art_arr to /xml/artxml.php on the main host, and
        /// passes the deserialized ArtsRoot.Items to the handler.
        /// </summary>
        public void LoadArtsInfo(string Ids, Action<List<FullItemData>> handler)
        {
            var parameters = new Dictionary<string, string> { { "art_arr", Ids } };
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "/xml/artxml.php", parameters,
                xDocument => {
                    var serializer = new XmlSerializer(typeof(ArtsRoot));
                    var root = (ArtsRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(root.Items);
                });
        }

        /// <summary>
        /// Matches reply items by ArticuleId: first the prize from _artsGet[0], then one pool item
        /// for each _arts entry in order. Each Amount comes from the matching Art count, and every
        /// requested id is expected in the reply.
        /// </summary>
        private void OnArtsLoaded(List<FullItemData> items)
        {
            var gettedItem = items.Find(i => i.ArticuleId == _artsGet[0].Id);
            gettedItem.Amount = _artsGet[0].Count;
            this.gettedItem = gettedItem;
            this.items.Clear();
            foreach (var art in _arts)
            {
                var item = items.Find(i => i.ArticuleId == art.Id);
                item.Amount = art.Count;
                this.items.Add(item);
            }
            artsLoded = true;
            UpdateView();
        }

        /// <summary>
        /// Returns the previous sprite's texture to the factory before replacing it, then creates a
        /// top-left-pivot sprite at one pixel per unit. If MainBg is gone, the callback does
        /// nothing and bgLoded stays false.
        /// </summary>
        private void LoadMainBgTexture(string path)
        {
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, texture =>
            {
                if (MainBg != null)
                {
                    if (MainBg.sprite != null && MainBg.sprite.texture != null)
                    {
                        texturesFactory.ReturnTextureToFactory(MainBg.sprite.texture);
                    }
                    MainBg.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0f, 1f), 1f);
                    MainBg.SetNativeSize();
                    MainBg.enabled = true;
                    bgLoded = true;
                    UpdateView();
                }
            });
        }

        /// <summary>
        /// Rebuilds the caches from a draw reply. A missing arts or arts_get section sets its cache
        /// to null, and a missing buttons section keeps the current buttons.
        /// </summary>
        private void UpdateData(Message message)
        {
            if (message.Arts != null)
            {
                // Each XML Art becomes a chat Art in the same order, so index 0 of arts_get stays
                // the prize.
                _arts = new VelroLix.Chat.Art[message.Arts.Art.Count];
                for (int i = 0; i < message.Arts.Art.Count; i++)
                    _arts[i] = new VelroLix.Chat.Art(message.Arts.Art[i]);
            }
            else
                _arts = null;

            if (message.ArtsGet != null)
            {
                _artsGet = new VelroLix.Chat.Art[message.ArtsGet.Art.Count];
                for (int i = 0; i < message.ArtsGet.Art.Count; i++)
                    _artsGet[i] = new VelroLix.Chat.Art(message.ArtsGet.Art[i]);
            }
            else
                _artsGet = null;

            if (message.Buttons != null)
            {
                _buttons = new VelroLix.Chat.Button[message.Buttons.Button.Count];
                for (int i = 0; i < message.Buttons.Button.Count; i++)
                    _buttons[i] = new VelroLix.Chat.Button(message.Buttons.Button[i]);
            }
        }
    }

    /// <summary>
    /// XML shape of a draw reply: a root element with optional arts, arts_get and buttons sections,
    /// each left null by XmlSerializer when absent.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class Message
    {
        [XmlElement(ElementName = "arts")]
        public VelroLix.XmlModels.ChatMessages.Arts Arts { get; set; }

        [XmlElement(ElementName = "arts_get")]
        public VelroLix.XmlModels.ChatMessages.Arts ArtsGet { get; set; }

        [XmlElement(ElementName = "buttons")]
        public VelroLix.XmlModels.ChatMessages.Buttons Buttons { get; set; }
    }
}
