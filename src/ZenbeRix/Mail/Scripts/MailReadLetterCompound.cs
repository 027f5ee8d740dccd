/*
 * Shows one mail letter and lets the player act on it: take its attachments, delete it, return it,
 * reply to it, add the sender as a contact, or go back to the letter list. Start asks the data
 * provider for two things at once, the mail config (wallet money and tax rates) and the full
 * letter data, using the model given earlier through SetModel. The two replies can come back in
 * either order. UpdateView and OnMailConfigLoaded each show the tax row when the other's data is
 * already there. Every server reply is an element whose "error" attribute is "0" on success; any
 * other value is shown through the message display.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.CharacterInfo;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Abstractions.UI.YesNoWindow;
using Prividex.Code.Common.Data.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.PlayerData;
using Object = UnityEngine.Object;
using System.Xml.Linq;

namespace ZenbeRix.Mail.Scripts
{
    public class MailReadLetterCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        /// <summary>
        /// Services are fetched from Convergence in Start, and the two sibling components are read
        /// from the same GameObject.
        /// </summary>
        private IItemsFactory itemsFactory;
        private IItemModelsFactory itemsModelsFactory;
        private MailReadLetterDataProvider dataProvider;
        private MailReadLetterBindings bindings;
        private IRawLocalizationDataProvider localizations;
        private IMessageDisplay messageDisplay;
        private IYesNoWindow yesNowWindow;
        /// <summary>
        /// Holds the model given through SetModel until the letter reply arrives, then the model
        /// built from that reply. Its TabType is carried over from the first.
        /// </summary>
        private LetterModel model;

        /// <summary>
        /// The attachment grid is padded with empty cells up to this count.
        /// </summary>
        private readonly int MAX_VISIBLE_ITEMS = 12;
        private readonly int MAX_COLUMN_ITEMS = 4;

        /// <summary>
        /// userMoney and the three config values are set in OnMailConfigLoaded. They stay 0 until
        /// that reply arrives, so GetTaxReceive returns 0 before then.
        /// </summary>
        private long userMoney;
        private int sendLetterCost;
        /// <summary>
        /// Used as a percentage of each item's coin cost in GetTaxReceive.
        /// </summary>
        private int attachTax;
        private int moneyCodTax;

        /// <summary>
        /// One model per attached item, filled by UpdateAttachedItems. attachedItemsGO holds the
        /// cell objects for those models followed by the empty padding cells, so it can have more
        /// entries than attachedItemsModels.
        /// </summary>
        private List<IItemModel> attachedItemsModels = new List<IItemModel>();
        private List<GameObject> attachedItemsGO = new List<GameObject>();

        #region Actions

        /// <summary>
        /// Each button's onClick calls its event, and UpdateView adds the matching handler to that
        /// event.
        /// </summary>
        private event Action OnSenderAnswerButtonClick;

        private event Action OnSenderAddToNamebookClick;

        private event Action OnGetButtonClick;

        private event Action OnGetAndDeleteButtonClick;

        private event Action OnBackLetterButtonClick;

        private event Action OnReturnButtonClick;
        #endregion

        /// <summary>
        /// SetModel must have been called before this runs, because the letter request and
        /// OnLetterLoaded both read model. The config and letter requests are sent without waiting
        /// for each other.
        /// </summary>
        void Start()
        {
            itemsFactory = Convergence.Ask<IItemsFactory>();
            itemsModelsFactory = Convergence.Ask<IItemModelsFactory>();
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            yesNowWindow = Convergence.Ask<IYesNoWindow>();

            dataProvider = GetComponent<MailReadLetterDataProvider>();
            bindings = GetComponent<MailReadLetterBindings>();

            dataProvider.LoadMailConfigData(OnMailConfigLoaded);
            dataProvider.LoadLetterData(model, OnLetterLoaded);
        }

        /// <summary>
        /// Call this before Start. The model only needs to identify the letter and its tab, because
        /// the full letter replaces it once loaded.
        /// </summary>
        public void SetModel(LetterModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// Clears the attachment models and destroys every cell created by UpdateAttachedItems,
        /// padding cells included.
        /// </summary>
        public void HandleUiClose()
        {
            attachedItemsModels.Clear();
            foreach (GameObject item in attachedItemsGO) Destroy(item);
            attachedItemsGO.Clear();
        }

        /// <summary>
        /// The check on this uses Unity's overloaded null test, which is true once the object has
        /// been destroyed. It stops a late reply from touching UI that no longer exists.
        /// </summary>
        private void OnMailConfigLoaded(XDocument data)
        {
            if (this == null || gameObject == null) return;

            // If the "config" element is missing, the ?. chain yields a null string and
            // Convert.ToInt32 turns it into 0. If the element is present but an attribute is
            // missing, reading Value throws.
            userMoney = Convert.ToInt64(data.Root.Attribute("money").Value);
            sendLetterCost = Convert.ToInt32(data.Root.Element("config")?.Attribute("cost").Value);
            attachTax = Convert.ToInt32(data.Root.Element("config")?.Attribute("tax").Value);
            moneyCodTax = Convert.ToInt32(data.Root.Element("config")?.Attribute("cod_tax").Value);
                
            // The reply can come back before Start has set bindings, so the component is fetched
            // here as well.
            if (bindings == null) 
                bindings = GetComponent<MailReadLetterBindings>();

            IGeneralMoneyView moneyView = bindings.PlayerMoneyBar.GetComponent<IGeneralMoneyView>();
            if (moneyView != null) 
                moneyView.UpdateFromValues(userMoney);

            // When the letter was shown before this reply, its tax row is filled in now.
            if (attachedItemsModels.Count > 0 && bindings.AttachedItemsGroup.activeSelf && GetTaxReceive() > 0)
                ShowTaxRow();
        }

        /// <summary>
        /// A reply for a destroyed object is ignored, as in OnMailConfigLoaded. An error string
        /// other than "0" is shown as a message, and the view is left unchanged.
        /// </summary>
        private void OnLetterLoaded(LetterData data)
        {
            if (this == null || gameObject == null) return;

            if (data.Error != "0")
            {
                messageDisplay.ShowMessage(data.Error);
            }
            else
            {
                // A new LetterModel ScriptableObject is built from the reply. The tab type is
                // copied from the old model before that model is replaced.
                LetterModel newModel = ScriptableObject.CreateInstance<LetterModel>();
                
                newModel.Construct(data);
                
                newModel.TabType = model.TabType;
                
                model = newModel;
                UpdateView();
                // The panel's scale is set to one only after a successful load.
                gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Fills every label, button and attachment section from model. Received and sent letters
        /// differ in the header, the sender label, the sender extras and whether attachments are
        /// shown. Admin letters use the system nickname and a different text colour.
        /// </summary>
        private void UpdateView()
        {
            if (this == null || gameObject == null) return;

            if (model.TabType == LetterTabType.GETTED)
            {
                bindings.Title.text = localizations.GetLocalizedString("Mail.Header_read_inbox");
            } else if(model.TabType == LetterTabType.SENDED)
            {
                bindings.Title.text = localizations.GetLocalizedString("Mail.Header_read_outbox");
            }

            if (model.TabType == LetterTabType.GETTED)
            {
                bindings.SenderTitle.text = localizations.GetLocalizedString("Mail.MailReadViewLeftPart_authorLabel");
            }
            else if (model.TabType == LetterTabType.SENDED)
            {
                bindings.SenderTitle.text = localizations.GetLocalizedString("Mail.MailReadViewLeftPart_recipientLabel");
            }
            bindings.SenderTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.SenderTitle.preferredWidth);

            if (model.Type == LetterModel.LetterType.ADMIN)
                bindings.SenderName.text = localizations.GetLocalizedString("Mail.SystemNick");
            else
                bindings.SenderName.text = model.FromName;
            bindings.SenderName.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.SenderName.preferredWidth);
            
            // The sender row width starts as the two label widths plus a fixed gap. The branch
            // below adds more for the icons and the add button.
            float senderGroupWidth = bindings.SenderTitle.preferredWidth + 
                bindings.SenderName.preferredWidth +
                25;
            
            // Icons, the info button, reply and add-contact are shown only for received letters
            // from players. FromNotebook and FromOnline index the sprite arrays directly, so they
            // must lie inside those arrays; 0 selects the "not friend" and "offline" hints.
            if(model.Type != LetterModel.LetterType.ADMIN && model.TabType != LetterTabType.SENDED)
            {
                bindings.SenderIcon.gameObject.SetActive(true);
                bindings.SenderIcon.sprite = bindings.SenderIconSprites[model.FromNotebook];
                bindings.SenderIcon.SetNativeSize();
                bindings.SenderIcon.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString(model.FromNotebook == 0 ? "Mail.ico_not_friend" : "Mail.ico_friend");

                bindings.SenderStatus.gameObject.SetActive(true);
                bindings.SenderStatus.sprite = bindings.SenderStatusSprites[model.FromOnline];
                bindings.SenderStatus.SetNativeSize();
                bindings.SenderStatus.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString(model.FromOnline == 0 ? "Mail.ico_offline" : "Mail.ico_online");

                bindings.SenderInfo.SetActive(true);
                bindings.SenderInfo.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("Mail.MailReadViewLeftPart_infoButton");
                bindings.SenderInfo.GetComponent<Button>().onClick.RemoveAllListeners();
                // RemoveAllListeners runs first so that a click opens only the current sender's
                // character info.
                bindings.SenderInfo.GetComponent<Button>().onClick.AddListener(() => { Convergence.Ask<ICharacterInfoLauncher>().LaunchCharacterInfo(model.FromUid); });

                bindings.AnswerButton.gameObject.SetActive(true);
                bindings.AnswerButtonText.text = localizations.GetLocalizedString("Mail.MailReadView_replyButton");
                bindings.AnswerButton.onClick.AddListener(() => { OnSenderAnswerButtonClick?.Invoke(); });
                OnSenderAnswerButtonClick += () =>
                {
                    Convergence.Ask<MailWriteLetterStarter>().Show(false, model.FromName);
                };

                // The add-contact button appears only when FromNotebook is 0. Its extra width
                // depends on touch mode.
                bindings.SenderAddGroup.gameObject.SetActive(model.FromNotebook == 0);
                if(bindings.SenderAddGroup.gameObject.activeSelf)
                {
                    bindings.SenderAddGroup.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("Mail.Notebook_add_slot");
                    bindings.SenderAddGroup.onClick.AddListener(() => { OnSenderAddToNamebookClick?.Invoke(); });
                    OnSenderAddToNamebookClick += () => OnSenderAddToNamebookClickHandler();

                    senderGroupWidth += ApplicationConfig.IsTouchMode ? 63 : 42;
                }
                
                senderGroupWidth += 164;
            }
            bindings.SenderGroup.GetComponent<RectTransform>().sizeDelta = new Vector2(
                senderGroupWidth,
                bindings.SenderGroup.GetComponent<RectTransform>().sizeDelta.y
            );

            bindings.TopicTitle.text = localizations.GetLocalizedString("Mail.MailNewViewLeftPart_subjLabel");
            bindings.TopicTitle.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                bindings.TopicTitle.preferredWidth);

            bindings.Topic.text = model.Subject;
            bindings.Topic.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                bindings.Topic.preferredWidth);

            bindings.InfoTimeTitle.text = localizations.GetLocalizedString("Mail.MailReadViewLeftPart_dateLabel");
            bindings.InfoTimeTitle.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                bindings.InfoTimeTitle.preferredWidth);

            bindings.InfoTimeText.text = FormatTime(model.Ctime);
            bindings.InfoTimeText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                bindings.InfoTimeText.preferredWidth);

            bindings.InfoExpireTitle.text = localizations.GetLocalizedString("Mail.MailReadViewLeftPart_expireLabel");
            bindings.InfoExpireTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.InfoExpireTitle.preferredWidth);

            bindings.InfoExpireText.text = FormatTime(model.Expire);
            bindings.InfoExpireText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                bindings.InfoExpireText.preferredWidth);

            // The attachment message is appended straight after the body text, and the text box
            // height is sized to the combined text.
            bindings.LetterText.text = model.Message + model.AttachMsg;
            bindings.LetterText.color = model.Type == LetterModel.LetterType.ADMIN ? new Color32(24, 61, 111, 255) : new Color32(83, 37, 3, 255);
            bindings.LetterText.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                bindings.LetterText.preferredHeight);

            // The take button is shown only for received letters that have attachments.
            bindings.GetButton.gameObject.SetActive(model.Attach && !(model.TabType == LetterTabType.SENDED));
            bindings.GetButton.onClick.AddListener(() => { OnGetButtonClick?.Invoke(); });
            OnGetButtonClick += () => OnGetButtonClickHandler();

            bindings.GetAndDeleteButtonText.text = localizations.GetLocalizedString("Mail.MailReadView_deleteButton");
            bindings.GetAndDeleteButton.onClick.AddListener(() => { OnGetAndDeleteButtonClick?.Invoke(); });
            OnGetAndDeleteButtonClick += () => OnGetAndDeleteButtonClickHandler();

            // For cash-on-delivery letters, both buttons are labelled as a purchase; otherwise
            // they are labelled as taking the attachments. Without attachments the second button
            // keeps the plain delete label set above.
            if (model.Attach && !(model.TabType == LetterTabType.SENDED))
            {
                if (model.Type == LetterModel.LetterType.COD)
                {
                    bindings.GetButtonText.text = localizations.GetLocalizedString("Mail.Read_button_buy");
                    bindings.GetAndDeleteButtonText.text = localizations.GetLocalizedString("Mail.Read_button_buy_and_delete");
                }
                else
                {
                    bindings.GetButtonText.text = localizations.GetLocalizedString("Mail.Read_button_get");
                    bindings.GetAndDeleteButtonText.text = localizations.GetLocalizedString("Mail.Read_button_get_and_delete");
                }
            }

            // Returning to the sender is offered only for a received player letter that has
            // attachments and for which Retrieve is false.
            bindings.BackLetterButton.gameObject.SetActive(model.Attach && model.TabType != LetterTabType.SENDED && 
                model.Type != LetterModel.LetterType.ADMIN && !model.Retrieve);
            bindings.BackLetterButtonText.text = localizations.GetLocalizedString("Mail.Read_button_return");
            bindings.BackLetterButton.onClick.AddListener(() => { OnBackLetterButtonClick?.Invoke(); });
            OnBackLetterButtonClick += () => OnBackLetterButtonClickHandler();

            bindings.ReturnButtonText.text = localizations.GetLocalizedString("buttons.back");
            bindings.ReturnButton.onClick.AddListener(() => { OnReturnButtonClick?.Invoke(); });
            OnReturnButtonClick += () => OnReturnButtonClickHandler();

            // All attachment sections are hidden and cleared first, so a repeated call shows only
            // what the current model holds.
            bindings.AttachedTitle.text = "";
            bindings.AttachedItemsGroup.SetActive(false);
            bindings.AttachedMoneyGroup.SetActive(false);
            bindings.TaxMoneyGroup.SetActive(false);

            // Items are listed only for letters that were not sent. The money row below is shown
            // for any tab whenever Money is positive.
            if (model.Items.Count > 0 && model.TabType != LetterTabType.SENDED)
            {
                bindings.AttachedTitle.text = localizations.GetLocalizedString("Mail.MailNewViewRightPart_headerText");
                UpdateAttachedItems();
                bindings.AttachedItemsGroup.SetActive(true);
            }
			
            // Cash-on-delivery money is labelled as a payment in red; otherwise it is labelled as
            // received money in green.
            if (model.Money > 0)
            {
                bindings.AttachedTitle.text = localizations.GetLocalizedString("Mail.MailNewViewRightPart_headerText");
                bindings.AttachedMoneyBar.GetComponent<IGeneralMoneyView>().UpdateFromValues(model.Money);
                bindings.AttachedMoneyTitle.text =
                    localizations.GetLocalizedString(model.Type == LetterModel.LetterType.COD
                        ? "Mail.Read_label_pay"
                        : "Mail.Read_label_money");
                bindings.AttachedMoneyTitle.GetComponent<RectTransform>()
                    .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                        bindings.AttachedMoneyTitle.preferredWidth + 5);
                bindings.AttachedMoneyTitle.color = model.Type == LetterModel.LetterType.COD
                    ? new Color32(202, 13, 13, 255)
                    : new Color32(25, 133, 1, 255);
                bindings.AttachedMoneyGroup.SetActive(true);
            }

            // GetTaxReceive reads attachedItemsModels and attachTax. The tax row shows here when
            // UpdateAttachedItems has run above (items present, not a sent letter) and the config
            // callback has already set attachTax; a later config reply shows it then.
            if ((model.Type == LetterModel.LetterType.COD || model.ClanId > 0) && GetTaxReceive() > 0)
                ShowTaxRow();


            bindings.PlayerMoneyTitle.text = localizations.GetLocalizedString("Mail.your_wallet");
            bindings.PlayerMoneyTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.PlayerMoneyTitle.preferredWidth + 5);
        }

        /// <summary>
        /// On success the add button is hidden and the sender row is narrowed by 42, without
        /// reloading the letter.
        /// </summary>
        private void OnSenderAddToNamebookClickHandler()
        {
            dataProvider.AddContactRequest(model.FromName, (XElement data) => {
                if (data.Attribute("error").Value != "0")
                {
                    messageDisplay.ShowMessage(data.Attribute("error").Value);
                }
                else
                {
                    bindings.SenderAddGroup.gameObject.SetActive(false);
                    bindings.SenderGroup.GetComponent<RectTransform>().sizeDelta = new Vector2(
                        bindings.SenderGroup.GetComponent<RectTransform>().sizeDelta.x - 42,
                        bindings.SenderGroup.GetComponent<RectTransform>().sizeDelta.y
                    );
                }
            });
        }

        /// <summary>
        /// On success the config is reloaded so the wallet bar shows the new balance. The take and
        /// return buttons are hidden, the second button goes back to plain delete, the attachment
        /// sections are hidden, and the player model is refreshed.
        /// </summary>
        private void OnGetButtonClickHandler()
        {
            dataProvider.GetAttachRequest(model.Id, (XElement data) => { 
                if (data.Attribute("error").Value != "0")
                {
                    messageDisplay.ShowMessage(data.Attribute("error").Value);
                }
                else
                {
                    messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.LetterEmptier_emptyOk"));
                    dataProvider.LoadMailConfigData(OnMailConfigLoaded);
                    
                    bindings.GetButton.gameObject.SetActive(false);
                    bindings.GetAndDeleteButtonText.text = localizations.GetLocalizedString("Mail.MailReadView_deleteButton"); ;
                    bindings.BackLetterButton.gameObject.SetActive(false);

                    bindings.AttachedTitle.text = "";
                    bindings.AttachedItemsGroup.SetActive(false);
                    bindings.AttachedMoneyGroup.SetActive(false);
                    bindings.TaxMoneyGroup.SetActive(false);
                    
                    Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                }
            });
        }

        /// <summary>
        /// Asks for confirmation first; the no-callback is null. For a received letter with
        /// attachments or money, the attachments are taken first, and the letter is deleted only if
        /// that request succeeds. Any other letter is deleted directly.
        /// </summary>
        private void OnGetAndDeleteButtonClickHandler()
        {
            yesNowWindow.Show(
                localizations.GetLocalizedString("Mail.Popup_quest_letter_delete"),
                localizations.GetLocalizedString("buttons.follow"),
                localizations.GetLocalizedString("buttons.close"),
                () =>
                {
                    if (model.TabType == LetterTabType.GETTED && (model.Attach || model.Money > 0))
                    {
                        dataProvider.GetAttachRequest(model.Id, (XElement data) => { 
                        if (data.Attribute("error").Value != "0")
                        {
                            messageDisplay.ShowMessage(data.Attribute("error").Value);
                        }
                        else
                        {
                            dataProvider.DeleteLetterRequest(model, OnLetterDeleted);
                            Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                        }
                    });
                    }  
                    else
                    {
                        dataProvider.DeleteLetterRequest(model, OnLetterDeleted);
                    }
                },
                null);
        }

        /// <summary>
        /// The success message depends on the same condition used in
        /// OnGetAndDeleteButtonClickHandler. After it is shown, the view returns to the letter
        /// list.
        /// </summary>
        private void OnLetterDeleted(XElement data)
        {
            if (data.Attribute("error").Value != "0")
            {
                messageDisplay.ShowMessage(data.Attribute("error").Value);
            }
            else
            {
                if (model.TabType == LetterTabType.GETTED && (model.Attach || model.Money > 0))
                    messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.Popup_letter_deleted"));
                else
                    messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.LetterDeleter_deletedOk"));
                OnReturnButtonClickHandler();
            }
        }

        /// <summary>
        /// On success the view returns to the list first and then shows the refund message.
        /// </summary>
        private void OnBackLetterButtonClickHandler()
        {
            dataProvider.ReturnLetterRequest(model.Id, (XElement data) => { 
                if (data.Attribute("error").Value != "0")
                {
                    messageDisplay.ShowMessage(data.Attribute("error").Value);
                }
                else
                {
                    OnReturnButtonClickHandler();
                    messageDisplay.ShowMessage(localizations.GetLocalizedString("Mail.Popup_letter_refunded"));
                }
            });
        }

        /// <summary>
        /// Goes back to the letter list on the same tab the letter was opened from.
        /// </summary>
        private void OnReturnButtonClickHandler()
        {
            Convergence.Ask<MailLettersListStarter>().Show(false, model.TabType);
        }

        /// <summary>
        /// Rebuilds the grid from model.Items. Old models are cleared and old cells destroyed, and
        /// one pooled item per entry is filled from its full data. A cell is created for each
        /// model, then empty cells fill the rest. For example, 5 items give 7 empty cells. With
        /// more than 12 items the count goes negative and no padding is added.
        /// </summary>
        private void UpdateAttachedItems()
        {
            attachedItemsModels.Clear();

            foreach (GameObject item in attachedItemsGO) Object.Destroy(item);
            attachedItemsGO.Clear();

            foreach (Prividex.Code.Common.Data.Item.FullItemData item in model.Items)
            {
                IItem i = itemsFactory.ProduceRegularItemFromPool();
                i.Model = itemsModelsFactory.ProduceEmptyModel();
                i.Model.PopulateFromFullData(item);
                attachedItemsModels.Add(i.Model);
            }

            // This local hides the component's gameObject property, and the loop's model below
            // hides the field, so inside this method both names mean the locals.
            GameObject gameObject;

            foreach (IItemModel model in attachedItemsModels)
            {
                gameObject = Object.Instantiate(bindings.AttachedItem, bindings.AttachedItemsList.transform);
                gameObject.GetComponent<MailAttachedItemCompound>().SetItemModel(model,false, false);
                attachedItemsGO.Add(gameObject);
            }

            int emptyItems = MAX_VISIBLE_ITEMS - attachedItemsGO.Count;

            for (int i = 0; i < emptyItems; i++)
            {
                gameObject = Object.Instantiate(bindings.AttachedItem, bindings.AttachedItemsList.transform);
                gameObject.GetComponent<MailAttachedItemCompound>().SetEmpty();
                attachedItemsGO.Add(gameObject);
            }
        }

        /// <summary>
        /// Sets the tax label, sizes it to its text, shows GetTaxReceive on the tax money bar and
        /// makes the row visible.
        /// </summary>
        private void ShowTaxRow()
        {
            bindings.TaxMoneyTitle.text =
                localizations.GetLocalizedString("Mail.MailReadViewRightPart_attachedTax");
            bindings.TaxMoneyTitle.GetComponent<RectTransform>()
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                    bindings.TaxMoneyTitle.preferredWidth + 5);
            bindings.TaxMoneyBar.GetComponent<IGeneralMoneyView>().UpdateFromValues(GetTaxReceive());
            bindings.TaxMoneyGroup.SetActive(true);
        }

        /// <summary>
        /// Tax applies only to cash-on-delivery or clan letters. Each item adds cost × attachTax ×
        /// amount / 100, rounded up per item, and an amount of 0 counts as 1. For example, cost
        /// 250, tax 5 and amount 3 give 37.5, which rounds to 38. With no loaded attachments the
        /// result is 0.
        /// </summary>
        private int GetTaxReceive()
        {
            double tax = 0;
            if (model.Type == LetterModel.LetterType.COD || model.ClanId > 0)
            {
                foreach (IItemModel item in attachedItemsModels)
                    tax += Math.Ceiling(((double)item.CostCoins * attachTax) * (item.Amount == 0 ? 1 : item.Amount) / 100.0);
            }

            return Convert.ToInt32(tax);
        }

        /// <summary>
        /// Splits the decimal digits of money: the last two are copper, the two before them silver,
        /// and the rest gold. For 1234567 that gives gold 123, silver 45, copper 67. For 345 it
        /// gives silver 3 and copper 45. Below 100 all of it is copper. Gold with more than three
        /// digits drops its last three and gets "k", so 12345 shows as "12k". A null text field is
        /// skipped.
        /// </summary>
        private void UpdateMoneyGroup(int money, TextMeshProUGUI goldTF, TextMeshProUGUI silverTF, TextMeshProUGUI copperTF)
        {
            string moneyStr = money.ToString();
            int gold = moneyStr.Length > 4 ? int.Parse(moneyStr.Substring(0, moneyStr.Length - 4)) : 0;
            int silver = 0;
            if (moneyStr.Length > 4) 
                silver = int.Parse(moneyStr.Substring(moneyStr.Length - 4, 2));
            else if(moneyStr.Length > 2)
                silver = int.Parse(moneyStr.Substring(0, moneyStr.Length - 2));
            int cooper = moneyStr.Length > 2 ? int.Parse(moneyStr.Substring(moneyStr.Length - 2, 2)) : money;

            if (goldTF != null)
            {
                string goldStr = gold.ToString();
                goldTF.text = goldStr.Length > 3 ? goldStr.Substring(0, goldStr.Length - 3) + "k" : goldStr;
                goldTF.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                                goldTF.preferredWidth + 5);
            }
            
            if (silverTF != null)
            {
                silverTF.text = silver.ToString();
                silverTF.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                             silverTF.preferredWidth + 5);
            }

            if (copperTF != null)
            {
                copperTF.text = cooper.ToString();
                copperTF.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                              copperTF.preferredWidth + 5);
            }
        }

        /// <summary>
        /// Converts Unix seconds to the device's local time and builds "day/month/year
        /// hour:minute". Day, month, hour and minute are padded to two digits, so day 5 becomes
        /// "05". The year is written as is.
        /// </summary>
        private string FormatTime(long seconds)
        {
            string result = "";
            DateTimeOffset offset = DateTimeOffset.FromUnixTimeSeconds(seconds);
            DateTime date = offset.LocalDateTime;
            
            result += date.Day < 10 ? "0" + date.Day.ToString() + "/" : date.Day.ToString() + "/";
            result += date.Month < 10 ? "0" + date.Month.ToString() + "/" : date.Month.ToString() + "/";
            result += date.Year.ToString() + " ";
            result += date.Hour < 10 ? "0" + date.Hour.ToString() + ":" : date.Hour.ToString() + ":";
            result += date.Minute < 10 ? "0" + date.Minute.ToString() : date.Minute.ToString();

            return result;
        }
    }
}
