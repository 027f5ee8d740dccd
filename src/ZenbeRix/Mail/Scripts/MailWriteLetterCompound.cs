/*
 * Runs the compose-letter panel of the in-game mail. Start requests two XML documents, the wallet
 * and fee config plus the mail variables, and whichever callback arrives second builds the view
 * and subscribes to inventory clicks. Items move between the inventory model and the attached list
 * through the item-count window or whole; each change rebuilds the slot grid and recomputes the
 * fee. The money steppers, the cash-on-delivery checkbox and the attachments all feed the same tax
 * calculation, which also enables or disables the send button. Sending validates the form, posts a
 * flat key/value request and, on success, returns to the letters list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ZenbeRix.Common.Universal;
using ZenbeRix.ItemCount.Scripts;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using static Prividex.Code.Common.UI.NumericStepper;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class MailWriteLetterCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        /// <summary>
        /// PlayerPrefs key holding the last receiver a letter was sent to successfully;
        /// SetLetterForm reads it back as a default.
        /// </summary>
        private readonly string mailNick = "mail_nick";

        /// <summary>
        /// Grid limits used by UpdateAttachedItems: at most 52 slots in total, at least 16 visible,
        /// padded to whole rows of 4.
        /// </summary>
        private readonly int maxItems = 52;
        private readonly int maxVisibleItems = 16;
        private readonly int maxColumnItems = 4;

        private MailWriteLetterDataProvider dataProvider;
        private MailWriteLetterBindings bindings;

        private IRawLocalizationDataProvider localizations;
        private IMessageDisplay messageDisplay;

        private IInventoryModelProvider inventoryModelProvider;

        private MailNameBookStarter nameBookStarter;

        private IItemContextButtonClickNotifier _inventoryClickNotifier;

        /// <summary>
        /// Filled from the name/value params of the mail-vars document; a repeated name keeps its
        /// last value. Read only when building the send hash.
        /// </summary>
        private Dictionary<string, string> MailVars { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Slot GameObjects and the models behind them are separate lists: attachedItems also holds
        /// the add slot and empty fillers, so its count is never compared with attachedItemsModels.
        /// </summary>
        private List<GameObject> attachedItems = new List<GameObject>();
        private List<IItemModel> attachedItemsModels = new List<IItemModel>();

        private long userMoney;

        /// <summary>
        /// Fee settings from the config document; attachTax and moneyCodTax are percentages,
        /// divided by 100 in the tax methods.
        /// </summary>
        private int sendLetterCost, attachTax, moneyCodTax;

        private string receiver;

        /// <summary>
        /// Both loads are asynchronous and may finish in either order; the view is built only once
        /// both flags are set.
        /// </summary>
        private bool isMailConfigLoaded = false;
        private bool isMailVarsLoaded = false;

        private void Start()
        {
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            nameBookStarter = Convergence.Ask<MailNameBookStarter>();

            dataProvider = GetComponent<MailWriteLetterDataProvider>();
            bindings = GetComponent<MailWriteLetterBindings>();

            dataProvider.LoadMailConfigData(OnMailConfigLoaded);
            dataProvider.LoadMailVars(OnMailVarsLoaded);

            // Both lookups use null-conditional access, so these fields stay null when the starter
            // or its inventory is absent.
            _inventoryClickNotifier = Convergence.Ask<MailWriteLetterStarter>()?.Inventory?.GetComponent<IItemContextButtonClickNotifier>();
            inventoryModelProvider = Convergence.Ask<MailWriteLetterStarter>()?.Inventory?.GetComponent<IInventoryModelProvider>();
        }

        private void OnMailConfigLoaded(XDocument data)
        {
            // Unity's overloaded equality makes a destroyed component compare equal to null, so a
            // reply that lands after the panel is gone is dropped.
            if (this == null || gameObject == null) return;

            // The wallet is parsed as Int64 to match the long field.
            userMoney = Convert.ToInt64(data.Root.Attribute("money").Value);
            // The three fee attributes sit on the config child, while the wallet attribute sits on
            // the root element.
            sendLetterCost = Convert.ToInt32(data.Root.Element("config")?.Attribute("cost").Value);
            attachTax = Convert.ToInt32(data.Root.Element("config")?.Attribute("tax").Value);
            moneyCodTax = Convert.ToInt32(data.Root.Element("config")?.Attribute("cod_tax").Value);

            isMailConfigLoaded = true;
            if (isMailConfigLoaded && isMailVarsLoaded)
            {
                UpdateView();
                // The scale is reset to one only after UpdateView has filled the panel.
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

        private void OnMailVarsLoaded(XDocument xDocument)
        {
            if (this == null || gameObject == null) return;

            // Expects a mail/fv path of param elements, each with name and value children.
            var vars = xDocument.Root.Element("mail")?.Element("fv")
                .Elements("param");

            foreach (var xElement in vars)
                MailVars[xElement.Element("name").Value] = xElement.Element("value").Value;

            isMailVarsLoaded = true;
            if (isMailConfigLoaded && isMailVarsLoaded)
            {
                UpdateView();
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Attached items are handed back to the inventory model before the slots are destroyed, so
        /// closing the panel loses nothing; the unsubscribe is guarded because the notifier may
        /// never have been found.
        /// </summary>
        public void HandleUiClose()
        {
            if (attachedItemsModels.Count > 0)
                OnClearButtonClickHandler();
            if (_inventoryClickNotifier != null)
                _inventoryClickNotifier.OnItemContextButtonClick -= OnInventoryItemClick;
            foreach (var item in attachedItems)
                Destroy(item);
            attachedItems.Clear();
            attachedItemsModels.Clear();
        }

        /// <summary>
        /// The value reaches the label only in UpdateView, so it is shown only when set before both
        /// loads finish. An empty or null receiver falls back to the remembered nick.
        /// </summary>
        public void SetLetterForm(string receiver)
        {
            this.receiver = receiver;

            if (string.IsNullOrEmpty(this.receiver) && PlayerPrefs.HasKey(mailNick))
                this.receiver = PlayerPrefs.GetString(mailNick);
        }

        private void UpdateView()
        {
            if (this == null || gameObject == null) return;

            bindings.Title.text = localizations.GetLocalizedString("Mail.MailNewView_headerText");
            bindings.ReceiverTitle.text = localizations.GetLocalizedString("Mail.MailNewViewLeftPart_whomLabel");
            bindings.ReceiverTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.ReceiverTitle.preferredWidth);
            bindings.ReceiverName.text = receiver;
            // The receiver label gets whatever is left of 255 units after the title's preferred
            // width, so both fit on one line.
            bindings.ReceiverName.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    255f - bindings.ReceiverTitle.preferredWidth);

            bindings.NameBook.GetComponent<ISimpleHintInvoker>().GetModel().Text =
                localizations.GetLocalizedString("Mail.Read_hint_notebook");
            bindings.NameBook.GetComponent<Button>().onClick.RemoveAllListeners();
            bindings.NameBook.GetComponent<Button>().onClick.AddListener(OnNameBookClickHandler);

            bindings.TopicTitle.text = localizations.GetLocalizedString("Mail.MailNewViewLeftPart_subjLabel");
            bindings.TopicTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.TopicTitle.preferredWidth);

            bindings.LetterText.onValueChanged.AddListener(OnLetterTextChange);
            bindings.LetterTextScrollbar.gameObject.SetActive(false);

            bindings.MoneyTitle.text =
                localizations.GetLocalizedString("Mail.MailNewViewRightPart_sendMoneyLabel");
            // Arguments appear to be min, max, current and step; gold takes 0 to 9999, silver and
            // copper 0 to 99, matching the 10000/100/1 weights in GetAttachedMoney.
            bindings.goldNumericStepper.SetValuesWithoutNotify(0, 9999, 0, 1);
            bindings.goldNumericStepper.OnValueChange += newValue => { AttachedMoneyValueChanged(); };
            bindings.silverNumericStepper.SetValuesWithoutNotify(0, 99, 0, 1);
            bindings.silverNumericStepper.OnValueChange += newValue => { AttachedMoneyValueChanged(); };
            bindings.copperNumericStepper.SetValuesWithoutNotify(0, 99, 0, 1);
            bindings.copperNumericStepper.OnValueChange += newValue => { AttachedMoneyValueChanged(); };

            bindings.MoneyCheckBoxText.text =
                localizations.GetLocalizedString("Mail.MailNewViewRightPart_codCb");
            bindings.MoneyCheckBox.onValueChanged.AddListener(isSelected => { MoneyCheckBoxChangedHandler(); });

            bindings.PlayerMoneyTitle.text =
                localizations.GetLocalizedString("Mail.your_wallet");
            bindings.PlayerMoneyTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    bindings.PlayerMoneyTitle.preferredWidth + 10);
            bindings.PlayerMoneyBar.GetComponent<IGeneralMoneyView>().UpdateFromValues(userMoney, 0);

            bindings.PlayerNoMoneyTitle.text =
                localizations.GetLocalizedString("Mail.MailNewViewRightPart_noMoneyLabel");
            bindings.PlayerNoMoneyTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    bindings.PlayerNoMoneyTitle.preferredWidth + 10);

            bindings.TaxMoneyTitle.text =
                localizations.GetLocalizedString("Mail.MailNewViewRightPart_taxLabel");
            bindings.TaxMoneyTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.TaxMoneyTitle.preferredWidth + 10);

            UpdateTax();

            bindings.SendButtonText.text = localizations.GetLocalizedString("Mail.MailNewView_sendButton");
            bindings.SendButton.GetComponent<Button>().onClick.RemoveAllListeners();
            bindings.SendButton.GetComponent<Button>().onClick.AddListener(OnSendButtonClickHandler);

            bindings.ReturnButtonText.text =
                localizations.GetLocalizedString("Mail.MailNewView_cancelButton");
            bindings.ReturnButton.GetComponent<Button>().onClick.RemoveAllListeners();
            // Cancelling returns attachments to the inventory and unsubscribes before switching
            // back to the received-letters tab.
            bindings.ReturnButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnClearButtonClickHandler();
                _inventoryClickNotifier.OnItemContextButtonClick -= OnInventoryItemClick;
                Convergence.Ask<MailLettersListStarter>().Show(false, LetterTabType.GETTED);
            });

            bindings.AttachItemsHeader.text = localizations.GetLocalizedString("Mail.MailNewViewRightPart_headerText");
            UpdateAttachedItems();

            bindings.ClearButtonText.text = localizations.GetLocalizedString("Mail.MailNewView_clearAllButton");
            bindings.ClearButton.GetComponent<Button>().onClick.RemoveAllListeners();
            bindings.ClearButton.GetComponent<Button>().onClick.AddListener(OnClearButtonClickHandler);
            
            // Subscribed last, so inventory clicks only attach items once the view exists.
            _inventoryClickNotifier.OnItemContextButtonClick += OnInventoryItemClick;
        }

        private void OnNameBookClickHandler()
        {
            nameBookStarter.Show(m =>
            {
                receiver = m.FriendNick;
                bindings.ReceiverName.text = receiver;
                nameBookStarter.Close();
            });
        }

        /// <summary>
        /// Checks run in order and only the first failing one is reported: COD with no money, COD
        /// with no items, blank receiver, subject over 128 characters, body over 1024 characters.
        /// </summary>
        private void OnSendButtonClickHandler()
        {
            if (bindings.MoneyCheckBox.isOn && GetAttachedMoney() == 0)
                messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.MailNewView_errorMoney"));
            else if (bindings.MoneyCheckBox.isOn && attachedItemsModels.Count == 0)
                messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.MailNewView_errorItem"));
            else if (string.IsNullOrEmpty(bindings.ReceiverName.text) ||
                     string.IsNullOrWhiteSpace(bindings.ReceiverName.text))
                messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.newLetterNoNick"));
            else if (bindings.Topic.text.Length > 128)
                messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.subjTooLong"));
            else if (bindings.LetterText.text.Length > 1024)
                messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.msgTooLong"));
            else
            {
                var values = new Dictionary<string, string>();
                values.Add("nick", InputSanitization.Sanitize(bindings.ReceiverName.text));
                values.Add("subject", InputSanitization.Sanitize(bindings.Topic.text));
                values.Add("message", InputSanitization.Sanitize(bindings.LetterText.text));
                // The server receives COD as "1" or "0".
                values.Add("cod", bindings.MoneyCheckBox.isOn ? "1" : "0");

                if (attachedItemsModels.Count > 0)
                {
                    var itemsIds = new List<string>();
                    var itemsCounts = new List<string>();
                    // item_id and item_cnt are parallel comma-joined lists in attachment order; an
                    // amount of 0 is sent as 1, as in the tax calculation.
                    foreach (var model in attachedItemsModels)
                    {
                        itemsIds.Add(model.Id.ToString());
                        itemsCounts.Add(model.Amount == 0 ? "1" : model.Amount.ToString());
                    }

                    values.Add("item_id", string.Join(",", itemsIds));
                    values.Add("item_cnt", string.Join(",", itemsCounts));
                }

                values.Add("money", GetAttachedMoney().ToString());
                // Same total as GetTaxMoney, sent alongside the request.
                values.Add("expected_tax",
                    (CalculateTaxWithoutMoney() + CalculateTaxMoneyOnly()).ToString());

                // The hash is added only when all three vars were loaded; it concatenates nick,
                // uid, level and the unsanitized receiver text.
                if (MailVars.ContainsKey("nick") && MailVars.ContainsKey("uid") && MailVars.ContainsKey("level"))
                {
                    values.Add("hash", MD5.FromString(MailVars["nick"] + MailVars["uid"] +
                                                      MailVars["level"] + (bindings.ReceiverName.text)));
                }

                dataProvider.SendLetterRequest(values, data =>
                {
                    // A non-"0" error attribute is shown to the player as its raw value.
                    if (data.Attribute("error").Value != "0")
                        messageDisplay.ShowMessage(data.Attribute("error").Value);
                    else
                    {
                        PlayerPrefs.SetString(mailNick, bindings.ReceiverName.text);
                        PlayerPrefs.Save();

                        // Captured before the clear so the inventory is reloaded only when items
                        // actually left with the letter. Clearing the models here means a later
                        // close or clear does not put the sent items back into the local inventory
                        // model.
                        var sentItems = attachedItemsModels.Count > 0;
                        attachedItemsModels.Clear();
                        Convergence.Ask<MailLettersListStarter>().Show(false, LetterTabType.GETTED);
                        messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.Popup_letter_sended"));

                        Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                        if (sentItems)
                            Convergence.AskAll<IInventoryReloadResponder>()
                                .ForEach(r => r.Reload());

                        _inventoryClickNotifier.OnItemContextButtonClick -= OnInventoryItemClick;
                    }
                });
            }
        }

        private void OnLetterTextChange(string text)
        {
            // A Scrollbar size below 1 means the text is taller than its viewport, so the bar is
            // shown; at exactly 1 everything fits and it is hidden.
            if (bindings.LetterTextScrollbar.size < 1 && !bindings.LetterTextScrollbar.gameObject.activeSelf)
                bindings.LetterTextScrollbar.gameObject.SetActive(true);
            else if (bindings.LetterTextScrollbar.size == 1 && bindings.LetterTextScrollbar.gameObject.activeSelf)
                bindings.LetterTextScrollbar.gameObject.SetActive(false);
        }

        private void OnOpenInventoryHandler()
        {
            // Disabling the CanvasGroup component removes whatever alpha, interactivity or raycast
            // blocking it applies to the inventory.
            Convergence.Ask<MailWriteLetterStarter>().Inventory.GetComponent<CanvasGroup>().enabled = false;
        }

        private void OnInventoryItemClick(IItem item)
        {
            // Single or unstacked items are attached whole via a shallow clone; stacks open the
            // count window, whose callback passes the original and the chosen-amount model to
            // AddToAttachedItems.
            if (item.Model.Amount <= 1)
                AddToAttachedItems(item.Model, item.Model.CloneCurrentShallow());
            else if (item.Model.Amount > 1)
            {
                var itemCountWindow = Shortcuts.UIManager.OpenArbitraryUi(Uis.ItemCountWindow)
                    .GetComponent<IItemCountWindow>();
                itemCountWindow.Set(localizations.GetLocalizedString("backpack.put_item"),
                    (originalModel, selectedModel) => { AddToAttachedItems(originalModel, selectedModel); });
                itemCountWindow.SetItem(item.Model, false);
            }
        }


        /// <summary>
        /// Each attached model is merged by Id into an existing inventory stack, or added as a new
        /// entry when no stack with that Id remains.
        /// </summary>
        private void OnClearButtonClickHandler()
        {
            var itemsToAdd = new List<IItemModel>();

            foreach (var model in attachedItemsModels)
            {
                var existInItems =
                    inventoryModelProvider.GetInventoryModel().GetAllItems().Find(m => m.Id == model.Id);
                if (existInItems != null)
                    existInItems.Amount += model.Amount;
                else
                    itemsToAdd.Add(model);
            }

            if (itemsToAdd.Count > 0)
                inventoryModelProvider.GetInventoryModel().AddItems(itemsToAdd);

            attachedItemsModels.Clear();
            UpdateAttachedItems();
        }

        /// <summary>
        /// Mirrors OnInventoryItemClick: whole removal for single items, the count window for
        /// stacks.
        /// </summary>
        private void OnDeleteItemHandler(IItem item)
        {
            if (item.Model.Amount <= 1)
                RemoveFromAttachedItems(item.Model, item.Model);
            else if (item.Model.Amount > 1)
            {
                var itemCountWindow = Shortcuts.UIManager.OpenArbitraryUi(Uis.ItemCountWindow)
                    .GetComponent<IItemCountWindow>();
                itemCountWindow.Set(localizations.GetLocalizedString("backpack.back_item"),
                    (originalModel, selectedModel) => { RemoveFromAttachedItems(originalModel, selectedModel); });
                itemCountWindow.SetItem(item.Model, false);
            }
        }

        private void UpdateAttachedItems()
        {
            // Rebuilds the grid from scratch: every slot object is destroyed and recreated from
            // attachedItemsModels.
            if (this == null || gameObject == null) return;

            foreach (var item in attachedItems)
                Destroy(item);
            attachedItems.Clear();

            GameObject item1;

            foreach (var attachedItemModel in attachedItemsModels)
            {
                item1 = Instantiate(ApplicationConfig.IsTouchMode ? bindings.AttachedItemMobile : bindings.AttachedItemDesktop,
                    bindings.ItemList.transform);
                item1.GetComponent<MailAttachedItemCompound>().SetItemModel(attachedItemModel, true, !ApplicationConfig.IsTouchMode);
                // On touch the whole slot acts as the delete control; on desktop a separate delete
                // button does.
                if (ApplicationConfig.IsTouchMode)
                {
                    item1.GetComponent<MailAttachedItemCompound>().OnItemClick = item => OnDeleteItemHandler(item);
                }
                else
                {
                    item1.GetComponent<MailAttachedItemCompound>().OnDelButtonClick += (item) => OnDeleteItemHandler(item);
                }
                attachedItems.Add(item1);
            }

            // The add slot appears only while there is room, so a full grid of 52 has none.
            if (attachedItems.Count < maxItems)
            {
                item1 = Instantiate(ApplicationConfig.IsTouchMode ? bindings.AttachedItemMobile : bindings.AttachedItemDesktop, 
                    bindings.ItemList.transform);
                item1.GetComponent<MailAttachedItemCompound>().SetFirstEmpty();
                item1.GetComponent<MailAttachedItemCompound>().OnAddButtonClick += () => OnOpenInventoryHandler();
                attachedItems.Add(item1);
            }

            // Fillers pad to 16 visible slots, or beyond that complete the last row of 4. Example:
            // 3 items plus the add slot gives 4, so 12 empties make 16; 17 items plus the add slot
            // gives 18, 16 minus 18 is negative, so 4 minus 18 mod 4 gives 2 empties for 20. With
            // a count already divisible by 4, such as 20, a whole empty row of 4 is added.
            if (attachedItems.Count < maxItems - 1)
            {
                var countEmpty = maxVisibleItems - attachedItems.Count;
                if (countEmpty < 1) countEmpty = maxColumnItems - attachedItems.Count % maxColumnItems;

                for (var i = 0; i < countEmpty; i++)
                {
                    item1 = Instantiate(ApplicationConfig.IsTouchMode ? bindings.AttachedItemMobile : bindings.AttachedItemDesktop, 
                        bindings.ItemList.transform);
                    item1.GetComponent<MailAttachedItemCompound>().SetEmpty();
                    attachedItems.Add(item1);
                }
            }

            // One attachment sets the subject to its title, several set a generic subject, and
            // none leaves the typed subject alone.
            if (attachedItemsModels.Count == 1)
                bindings.Topic.text = attachedItemsModels[0].Title;
            else if (attachedItemsModels.Count > 1)
                bindings.Topic.text = localizations.GetLocalizedString("Mail.letter_with_attachments");

            UpdateTax();
        }

        /// <summary>
        /// Shows the total fee; when it exceeds the wallet, the shortfall is shown and the send
        /// button is dimmed to half alpha and disabled. Example: fee 700 with wallet 500 shows 200
        /// missing.
        /// </summary>
        private void UpdateTax()
        {
            bindings.TaxMoneyBar.GetComponent<IGeneralMoneyView>().UpdateFromValues(
                CalculateTaxWithoutMoney() + CalculateTaxMoneyOnly(), 0);

            if (GetTaxMoney() > userMoney)
            {
                bindings.PlayerNoMoneyGroup.gameObject.SetActive(true);
                bindings.PlayerNoMoneyBar.GetComponent<IGeneralMoneyView>().UpdateFromValues(-userMoney + GetTaxMoney(), 0);

                bindings.SendButton.GetComponent<CanvasGroup>().alpha = 0.5f;
                bindings.SendButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                bindings.PlayerNoMoneyGroup.gameObject.SetActive(false);

                bindings.SendButton.GetComponent<CanvasGroup>().alpha = 1;
                bindings.SendButton.GetComponent<Button>().interactable = true;
            }
        }

        private void AttachedMoneyValueChanged()
        {
            var money = GetAttachedMoney();
            var maxCanSendMoney = CalculateMaxMoneyCanSend();
            // Only ordinary sends are clamped to what the wallet covers; with COD on, the stepper
            // amount passes unclamped.
            if (!bindings.MoneyCheckBox.isOn && money > maxCanSendMoney) money = maxCanSendMoney;

            // Splits the copper total back across the steppers. Example: 12345 gives gold 1,
            // silver 23, copper 45.
            bindings.goldNumericStepper.SetValuesWithoutNotify(0, 9999, money / 10000, 1);
            bindings.silverNumericStepper.SetValuesWithoutNotify(0, 99, money % 10000 / 100, 1);
            bindings.copperNumericStepper.SetValuesWithoutNotify(0, 99, money % 100, 1);

            UpdateTax();
        }

        /// <summary>
        /// Switching COD changes the label and zeroes all three steppers, since the fee rate and
        /// clamp rule change with it.
        /// </summary>
        private void MoneyCheckBoxChangedHandler()
        {
            if (bindings.MoneyCheckBox.isOn)
                bindings.MoneyTitle.text = localizations.GetLocalizedString("Mail.MailNewViewRightPart_sendMoneyCodLabel");
            else if (!bindings.MoneyCheckBox.isOn)
                bindings.MoneyTitle.text = localizations.GetLocalizedString("Mail.MailNewViewRightPart_sendMoneyLabel");

            bindings.goldNumericStepper.SetValuesWithoutNotify(0, 9999, 0, 1);
            bindings.silverNumericStepper.SetValuesWithoutNotify(0, 99, 0, 1);
            bindings.copperNumericStepper.SetValuesWithoutNotify(0, 99, 0, 1);

            UpdateTax();
        }

        private long GetAttachedMoney()
        {
            // Casting to long before multiplying keeps 9999 gold, which is 99,990,000 copper, in
            // long arithmetic.
            return (long)bindings.goldNumericStepper.GetCurrentValue() * 10000 +
                   (long)bindings.silverNumericStepper.GetCurrentValue() * 100 +
                   (long)bindings.copperNumericStepper.GetCurrentValue();
        }

        private int GetTaxMoney()
        {
            return CalculateTaxWithoutMoney() + CalculateTaxMoneyOnly();
        }

        /// <summary>
        /// The base letter cost plus a per-item attach fee, charged only when COD is off. Example:
        /// CostCoins 200, attachTax 5, amount 3 adds 200*5*3/100 = 30; an amount of 0 counts as 1.
        /// </summary>
        private int CalculateTaxWithoutMoney()
        {
            var cost = sendLetterCost;
            if (!bindings.MoneyCheckBox.isOn)
                foreach (var model in attachedItemsModels)
                    cost += Convert.ToInt32(Math.Ceiling((double)(model.CostCoins * attachTax * (model.Amount == 0 ? 1 : model.Amount) / 100)));

            return Convert.ToInt32(cost);
        }

        /// <summary>
        /// Rounds the fee up to a whole copper. Example: 1234 attached at 5 percent is 61.7, giving
        /// 62; with COD on, moneyCodTax is used instead.
        /// </summary>
        private int CalculateTaxMoneyOnly()
        {
            var cost = 0.0;
            if (!bindings.MoneyCheckBox.isOn)
                cost = Math.Ceiling(GetAttachedMoney() * (double)attachTax / 100);
            else
                cost = Math.Ceiling(GetAttachedMoney() * (double) moneyCodTax / 100);

            return Convert.ToInt32(cost);
        }

        /// <summary>
        /// Solves money + money*tax/100 = wallet minus base fee. Example: wallet 11000, base fee
        /// 500, tax 5 gives 10500/1.05 = 10000, whose 500 fee brings the total back to 11000.
        /// Convert.ToInt64 rounds to nearest, and a base fee above the wallet yields 0.
        /// </summary>
        private long CalculateMaxMoneyCanSend()
        {
            var playerMoney = userMoney - CalculateTaxWithoutMoney();
            var currentTax = bindings.MoneyCheckBox.isOn ? moneyCodTax : attachTax;

            var maxMoney = Convert.ToInt64(playerMoney / (1 + currentTax / 100d));
            if (maxMoney < 0) maxMoney = 0;

            return Convert.ToInt64(maxMoney);
        }

        private void AddToAttachedItems(IItemModel originalModel, IItemModel selectedModel)
        {
            // Taking the whole stack removes the entry from the inventory model; otherwise it is
            // decremented. Example: from a stack of 10, choosing 4 leaves 6.
            if (originalModel.Amount == selectedModel.Amount)
                inventoryModelProvider.GetInventoryModel().RemoveItem(originalModel);
            else
                originalModel.Amount -= selectedModel.Amount;

            // Attachments with the same Id merge into one model, so each Id appears at most once
            // in the send lists.
            var existModel = attachedItemsModels.Find(model => model.Id == originalModel.Id);
            if (existModel != null)
                existModel.Amount += selectedModel.Amount;
            else
                attachedItemsModels.Add(selectedModel);

            UpdateAttachedItems();
        }

        /// <summary>
        /// Reverse of AddToAttachedItems: the chosen amount goes back into a stack with the same
        /// Id, or in as a new entry, and the attachment is removed or decremented. Example:
        /// returning 4 of 10 leaves 6 attached.
        /// </summary>
        private void RemoveFromAttachedItems(IItemModel originalModel, IItemModel selectedModel)
        {
            var existInItems =
                inventoryModelProvider.GetInventoryModel().GetAllItems().Find(m => m.Id == originalModel.Id);
            if (existInItems != null)
                existInItems.Amount += selectedModel.Amount;
            else
                inventoryModelProvider.GetInventoryModel().AddItems(new List<IItemModel> {selectedModel});

            if (originalModel.Amount == selectedModel.Amount)
                attachedItemsModels.Remove(originalModel);
            else
                originalModel.Amount -= selectedModel.Amount;

            UpdateAttachedItems();
        }
    }
}
