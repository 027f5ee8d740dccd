/*
 * Shows a popup for a chat message's drop: items taken away, items handed out, money and action
 * buttons. On Start it resolves its services, builds the titles and buttons, starts up to two
 * item-info requests and builds the money rows. Replies arrive asynchronously in UpdateArtsView,
 * which counts them down and creates pooled item views only after the last one. Data must be
 * assigned before Start runs. Buttons close the popup, run a server action after an optional
 * crystal-cost confirmation, or send the player to payments. Closing returns the item views and
 * hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ZenbeRix.Common.Scripts;
using ZenbeRix.MoneyItem.Scripts;
using ZenbeRix.Popups.HTML.Scripts;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using Prividex.Code.Common.Xml;
using TMPro;
using VelroLix.Chat;
using UnityEngine;


namespace ZenbeRix.Popups.Drop
{
    public class DropPopupWindowCompound : ConvergedMonoBehaviour, ICloseCallUiResponder
    {
        /// <summary>
        /// The message being shown, which every step from Start onward reads, so it has to be set
        /// before the object's first frame.
        /// </summary>
        public ChatMessage Data { get; set; }
        
        [SerializeField] private TextMeshProUGUI commonTitle;
        [SerializeField] private TextMeshProUGUI delTitle;
        [SerializeField] private TextMeshProUGUI addTitle;
        [SerializeField] private GameObject addItemGroup;
        [SerializeField] private GameObject delItemGroup;
        [SerializeField] private GameObject moneyGroup;
        [SerializeField] private GameObject delItemContent;
        [SerializeField] private GameObject addItemContent;
        [SerializeField] private GameObject moneyItem;
        [SerializeField] private GameObject moneyContent;
        [SerializeField] private GameObject buttonItem;
        [SerializeField] private GameObject buttonsGroup;
        
        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;
        private IRawLocalizationDataProvider localization;
        private IYesNoWindow yesNowWindow;
        private IMessageDisplay messageDisplay;
        private HTMLPopupStarter popupStarter;
        private IItemsFactory itemsFactory;

        /// <summary>
        /// Item data sorted by UpdateArtsView, kept until every pending request has answered.
        /// </summary>
        private List<IFullItemData> delItemsData = new();
        private List<IFullItemData> addItemsData = new();

        /// <summary>
        /// Pooled item views built from the data lists; RespondToCloseCall hands them back to the
        /// factory.
        /// </summary>
        private List<IItem> delItems = new();
        private List<IItem> addItems = new();

        private List<GameObject> moneyItems = new ();
        private List<GameObject> buttons = new ();

        /// <summary>
        /// Number of item-info requests still unanswered: 0, 1 or 2, set in LoadArts and
        /// decremented in UpdateArtsView.
        /// </summary>
        private int loadArtsCount = 0;

        /// <summary>
        /// Services are resolved before the view steps because each of those steps uses them.
        /// </summary>
        private void Start()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            yesNowWindow = Convergence.Ask<IYesNoWindow>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            popupStarter = Convergence.Ask<HTMLPopupStarter>();
            itemsFactory = Convergence.Ask<IItemsFactory>();
            UpdateCommonView();
            LoadArts();
            UpdateMoneyGroupView();
        }

        private void LoadArts()
        {
            loadArtsCount = 0;
            var delIdsList = "";
            
            // Confiscated and dropped article ids share one comma list, so a single artxml request
            // covers both; ArtsDel id 3 and Arts id 7 give "3,7".
            if (Data.ArtsDel is { Length: > 0 })
            {
                foreach (var art in Data.ArtsDel)
                {
                    // A comma is prepended only once the list already holds an id.
                    delIdsList += delIdsList.Length > 0 ? "," + art.Id.ToString() : art.Id.ToString();
                }
            }

            if (Data.Arts is { Length: > 0 })
            {
                foreach (var art in Data.Arts)
                {
                    delIdsList += delIdsList.Length > 0 ? "," + art.Id.ToString() : art.Id.ToString();
                }
            }

            // A request is made and counted only when there is at least one id; otherwise no reply
            // ever reaches UpdateArtsView for it.
            if (delIdsList != "")
            {
                loadArtsCount++;
                LoadArtsInfo(delIdsList, UpdateArtsView);
            }
            
            // Item ids go to a separate itemxml request whose reply goes to the same handler.
            var itemIdsList = "";
            
            if (Data.ArtsItems is { Length: > 0 })
            {
                foreach (var item in Data.ArtsItems)
                {
                    itemIdsList += itemIdsList.Length > 0 ? "," + item.ItemId.ToString() : item.ItemId.ToString();
                }
            }

            if (itemIdsList != "")
            {
                loadArtsCount++;
                LoadItemsInfo(itemIdsList, UpdateArtsView);
            }
        }

        private void UpdateCommonView()
        {
            commonTitle.text = Data.Title;

            // Each group is switched on only when it has entries; otherwise it keeps the state set
            // in the scene.
            if (Data.ArtsDel is { Length: > 0 })
            {
                delTitle.text = localization.GetLocalizedString("formManager.confiscated");
                delItemGroup.SetActive(true);
            }

            if (Data.Arts is { Length: > 0 } || Data.ArtsItems is { Length: > 0 })
            {
                addTitle.text = localization.GetLocalizedString("formManager.drop");
                addItemGroup.SetActive(true);
            }

            // Each button is a copy of the button template, wired to OnButtonClick.
            foreach (var button in Data.Buttons)
            {
                var buttonInstance = Instantiate(buttonItem, buttonsGroup.transform);
                buttonInstance.GetComponent<HTMLPopupButtonCompound>().Set(button,
                    OnButtonClick, true);
                buttons.Add(buttonInstance);
            }
        }

        private void UpdateArtsView(List<FullItemData> items)
        {
            // The decrement comes before the destroyed check, so the count still falls when a
            // reply arrives after the popup is gone.
            loadArtsCount--;
            
            // Unity makes a destroyed object compare equal to null, so a late reply builds
            // nothing.
            if (this==null || gameObject==null) return;

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];

                // Each received item is matched in order: Arts by article id, then ArtsItems by
                // item id, then ArtsDel by article id. The first match wins, so an article listed
                // as both dropped and confiscated lands only in the added list.
                if (Data.Arts is { Length: > 0 })
                {
                    var art = Data.Arts.ToList().Find(art => art.Id == items[i].ArticuleId);
                    // An Id of 0 is taken as no match.
                    if (art.Id != 0)
                    {
                        // The count from the message replaces the amount the server returned.
                        item.Amount = art.Count;
                        addItemsData.Add(item);
                        continue;
                    }
                }

                if (Data.ArtsItems is { Length: > 0 })
                {
                    var art = Data.ArtsItems.ToList().Find(art => art.ItemId == items[i].Id);
                    if (art.ItemId != 0)
                    {
                        // Items from ArtsItems keep the amount from the server reply.
                        addItemsData.Add(item);
                        continue;
                    }
                }

                if (Data.ArtsDel is { Length: > 0 })
                {
                    var art = Data.ArtsDel.ToList().Find(art => art.Id == items[i].ArticuleId);
                    if (art.Id != 0)
                    {
                        item.Amount = art.Count;
                        delItemsData.Add(item);
                        continue;
                    }
                }
            }
            
            // Views are produced only after both requests have answered, so both lists are
            // complete; with a single request, its reply already brings the count to 0.
            if (loadArtsCount == 0)
            {
                foreach (var item in delItemsData)
                    delItems.Add(itemsFactory.ProduceRegularItemFromPool(item, delItemContent.transform));
                foreach (var item in addItemsData)
                    addItems.Add(itemsFactory.ProduceRegularItemFromPool(item, addItemContent.transform));
            }
        }

        /// <summary>
        /// Each sum is split into three denominations of 100 each. For example, 1234567 gives gold
        /// 123, silver (1234567 - 1230000) / 100 = 45 and copper 67; a denomination of 0 is
        /// skipped.
        /// </summary>
        private void UpdateMoneyGroupView()
        {
            var money = new List<(MoneyType type, string str)>();
            if (Data.Money > 0)
            {
                var gold = Data.Money / 10000;
                if (gold > 0)
                    money.Add((MoneyType.GUILD, gold.ToString()));
                var silver = (Data.Money - gold * 10000) / 100;
                if (silver > 0)
                    money.Add((MoneyType.SILVER, silver.ToString()));
                var copper = Data.Money - gold * 10000 - silver * 100;
                if (copper > 0)
                    money.Add((MoneyType.COPPER, copper.ToString()));
            }

            // MoneyTeeth uses the same split with the stamp money types.
            if (Data.MoneyTeeth > 0)
            {
                var gold = Data.MoneyTeeth / 10000;
                if (gold > 0)
                    money.Add((MoneyType.STAMP_GUILD, gold.ToString()));
                var silver = (Data.MoneyTeeth - gold * 10000) / 100;
                if (silver > 0)
                    money.Add((MoneyType.STAMP_SILVER, silver.ToString()));
                var copper = Data.MoneyTeeth - gold * 10000 - silver * 100;
                if (copper > 0)
                    money.Add((MoneyType.STAMP_COPPER, copper.ToString()));
            }

            if (Data.MoneyReal > 0)
            {
                // Crystals are shown as MoneyReal / 100 with decimals, so 250 shows 2.5.
                money.Add((MoneyType.CRISTALS, (Data.MoneyReal/100.0).ToString()));
            }

            // With no money of any kind, the whole group is hidden instead of shown empty.
            if (money.Count > 0)
            {
                foreach (var item in money)
                {
                    var moneyInstance = Instantiate(moneyItem, moneyContent.transform);
                    moneyInstance.GetComponent<MoneyItemCompound>().Set(item.type, item.str, null);
                    moneyItems.Add(moneyInstance);
                }
            }
            else
                moneyGroup.SetActive(false);
        }

        /// <summary>
        /// The items go back to the pool before the popup is hidden (the next popup shows).
        /// </summary>
        public void RespondToCloseCall()
        {
            // Only views already produced are returned; data still waiting for a reply has no view
            // yet.
            delItems.Concat(addItems).ToList().ForEach(itemsFactory.ReturnItemToPool);
            popupStarter.Hide();
        }

        /// <summary>
        /// Posts the ids as art_arr to artxml on the main host, deserializes the reply into
        /// ArtsRoot and passes its item list to handler.
        /// </summary>
        public void LoadArtsInfo(string Ids, Action<List<FullItemData>> handler)
        {
            Dictionary<string, string> parameters = new()
            {
                { "art_arr", Ids }
            };
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/artxml.php", parameters,
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(ArtsRoot));
                    var result = (ArtsRoot) serializer.Deserialize(xDocument.CreateReader());
                    handler(result.Items);
                }, null);
        }

        /// <summary>
        /// Works like LoadArtsInfo but sends the ids as item to itemxml; the reply is read with the
        /// same ArtsRoot shape.
        /// </summary>
        public void LoadItemsInfo(string Ids, Action<List<FullItemData>> handler)
        {
            Dictionary<string, string> parameters = new()
            {
                { "item", Ids }
            };
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/itemxml.php", parameters,
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(ArtsRoot));
                    var result = (ArtsRoot) serializer.Deserialize(xDocument.CreateReader());
                    handler(result.Items);
                }, null);
        }
        
        private void OnButtonClick(Button btn)
        {
            // A button with no action only closes the popup.
            if (string.IsNullOrEmpty(btn.Action))
            {
                RespondToCloseCall();
                return;
            }
            
            if (btn.Cost > 0)
            {
                // For a paid action, the player's PremiumMoney is checked against the cost before
                // anything is asked.
                if (Convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PremiumMoney >= btn.Cost)
                {
                    // The cost replaces %NUM% in the prompt. Confirming runs the action; declining
                    // closes the popup.
                    yesNowWindow.Show(
                        localization.GetLocalizedString("formManager.action_pay").Replace("%NUM%",
                            btn.Cost.ToString()),
                        "",
                        localization.GetLocalizedString("buttons.follow"),
                        localization.GetLocalizedString("buttons.close"),
                        () =>
                        {
                            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + btn.Action,
                                data =>
                                {
                                    // An error attribute of "0" means success, so the player model
                                    // is refreshed and the popup closes. Any other value is shown
                                    // as a message and the popup stays open.
                                    if (data.Root.Attribute("error").Value != "0")
                                        messageDisplay.ShowMessage(data.Root.Attribute("error").Value);
                                    else
                                    {
                                        Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                                        RespondToCloseCall();
                                    }
                                }, null, false);
                        }, RespondToCloseCall);
                }
                else
                {
                    // When crystals are short, confirming opens payments; declining passes no
                    // callback and the popup stays open.
                    yesNowWindow.Show(
                        localization.GetLocalizedString("formManager.action_no_crystals"),
                        "",
                        localization.GetLocalizedString("formManager.action_deposit"),
                        localization.GetLocalizedString("buttons.close"),
                        () =>
                        {
                            var purchase = Convergence.Ask<Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions.IPurchaseUIMediator>();
                            purchase.GoToPayments();
                        }, null);
                }
            }
            else
            {
                // Actions with a cost of 0 or less run at once, with the same success and error
                // handling as paid ones.
                xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + btn.Action,
                    data =>
                    {
                        if (data.Root.Attribute("error").Value != "0")
                            messageDisplay.ShowMessage(data.Root.Attribute("error").Value);
                        else
                        {
                            Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                            RespondToCloseCall();
                        }
                    }, null, false);
            }
        }
    }

    /// <summary>
    /// Maps a root element with repeated item children and a type attribute; both artxml and
    /// itemxml replies are read with it.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class ArtsRoot
    {
        [XmlElement(ElementName = "item")] 
        public List<FullItemData> Items { get; set; }
        
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }
    }
}
