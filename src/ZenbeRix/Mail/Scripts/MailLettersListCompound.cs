/*
 * Lists one mail tab's letters as rows and acts on the checked ones. SetCurrentTab wires the
 * buttons, checkboxes and column headers, then ShowTab sets currentTab, switches the action
 * buttons and calls Load for that tab. OnLoaded turns the reply into LetterModel instances, and
 * UpdateList rebuilds the rows from them through the filter checkboxes and the sort state. The
 * bulk actions collect the checked rows' ids and send a request; OnActionDone then reports the
 * result, refreshes the player model and loads the tab again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Таблица писем: the received or sent letters of the current tab (MailLettersListBindings), their filters and
    /// sorting, and the bulk actions on the checked letters (take the attachments, take and delete, delete sent).
    /// </summary>
    public class MailLettersListCompound : ConvergedMonoBehaviour
    {
        private MailLettersListBindings bindings;
        private MailLettersListDataProvider dataProvider;
        private LetterTabType currentTab;
        /// <summary>
        /// Models of the last loaded tab; they are created with ScriptableObject.CreateInstance and
        /// destroyed before each replacement.
        /// </summary>
        private List<LetterModel> letters = new List<LetterModel>();
        /// <summary>
        /// Rows now shown, one per letter that passes the filters, in display order; UpdateList
        /// empties and refills it on each call.
        /// </summary>
        private readonly List<MailLettersListItemCompound> items = new List<MailLettersListItemCompound>();
        /// <summary>
        /// Placeholder row, made only when no letter passes the filters.
        /// </summary>
        private GameObject emptyItem;
        /// <summary>
        /// The list starts sorted by Ctime, descending; SortBy replaces both fields.
        /// </summary>
        private Func<LetterModel, IComparable> sortKey = m => m.Ctime;
        private bool sortDescending = true;

        /// <summary>
        /// Показать таб писем и загрузить его данные
        /// </summary>
        public void SetCurrentTab(LetterTabType tabType)
        {
            Run();
            bindings = GetComponent<MailLettersListBindings>();
            dataProvider = GetComponent<MailLettersListDataProvider>();

            bindings.NewLetterButton.onClick.AddListener(() => Convergence.Ask<MailMainWindowCompound>().ShowWriteLetterWindow());
            bindings.NameBook.onClick.AddListener(() =>
            {
                var nameBookStarter = Convergence.Ask<MailNameBookStarter>();
                nameBookStarter.Show(contact =>
                {
                    nameBookStarter.Close();
                    Convergence.Ask<MailMainWindowCompound>().ShowWriteLetterWindow(contact.FriendNick);
                });
            });
            bindings.checkBoxCOD.onValueChanged.AddListener(isOn => UpdateList());
            bindings.checkBoxAdmin.onValueChanged.AddListener(isOn => UpdateList());
            // The header checkbox checks or unchecks every shown row, and each row reports back
            // through CheckBoxSelectChanged.
            bindings.selectAllHeaderCheckbox.onValueChanged.AddListener(isOn => items.ForEach(item => item.Checked = isOn));
            bindings.getAllButton.onClick.AddListener(() => EmptyChecked(false));
            bindings.getAllAndDeleteButton.onClick.AddListener(() => EmptyChecked(true));
            bindings.deleteSenderButton.onClick.AddListener(() =>
                dataProvider.DeleteSendedLettersRequest(CheckedIds(), data => OnActionDone(data, "Mail.LetterDeleter_deletedOk")));
            bindings.timeHeaderButton.onClick.AddListener(() => SortBy(m => m.Ctime, bindings.timeHeaderButtonArrow));
            bindings.lifeTimeHeaderButton.onClick.AddListener(() => SortBy(m => m.Ltime, bindings.lifeTimeHeaderButtonArrow));
            // A null sender or subject sorts as an empty string, so the sort never compares a null
            // key.
            bindings.authorHeaderButton.onClick.AddListener(() => SortBy(m => m.FromName ?? "", bindings.authorHeaderButtonArrow));
            bindings.topicHeaderButton.onClick.AddListener(() => SortBy(m => m.Subject ?? "", bindings.topicHeaderButtonArrow));
            bindings.TabGroup.OnTabActivation += tab => ShowTab(tab == bindings.SendedTab ? LetterTabType.SENDED : LetterTabType.GETTED);

            (tabType == LetterTabType.SENDED ? bindings.SendedTab : bindings.GettedTab).ActivateWithoutNotify();
            // The tab was activated without notify, so OnTabActivation does not fire, and this
            // call is the only Load for the opening tab.
            ShowTab(tabType);
        }

        private void ShowTab(LetterTabType tabType)
        {
            currentTab = tabType;
            // Taking attachments is for received letters, deleting by this button for sent ones.
            bindings.getAllButton.gameObject.SetActive(tabType == LetterTabType.GETTED);
            bindings.getAllAndDeleteButton.gameObject.SetActive(tabType == LetterTabType.GETTED);
            bindings.deleteSenderButton.gameObject.SetActive(tabType == LetterTabType.SENDED);
            Load();
        }

        private void Load()
        {
            if (currentTab == LetterTabType.GETTED)
                dataProvider.LoadGettedLettersData(data => OnLoaded(LetterTabType.GETTED, data.Error, data.Letters));
            else
                dataProvider.LoadSendedLettersData(data => OnLoaded(LetterTabType.SENDED, data.Error, data.Letters));
        }

        private void OnLoaded(LetterTabType tabType, string error, List<LetterData> data)
        {
            // A reply is dropped if it comes after the component is destroyed (Unity's == null is
            // then true) or after the user has switched tabs; an error of "0" counts as success.
            if (this == null || gameObject == null || tabType != currentTab) return;
            if (!string.IsNullOrEmpty(error) && error != "0")
            {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                return;
            }

            // The old models are Unity objects, so they are destroyed here before the list is
            // replaced.
            letters.ForEach(Destroy);
            // A null letter list yields an empty tab, which shows the placeholder row.
            letters = (data ?? new List<LetterData>()).Select(letter =>
            {
                var model = ScriptableObject.CreateInstance<LetterModel>();
                model.Construct(letter);
                model.TabType = tabType;
                return model;
            }).ToList();
            UpdateList();
        }

        /// <summary>
        /// Rebuilds the rows: the letters the filters let through (cash on delivery, system letters), in the sort order.
        /// </summary>
        private void UpdateList()
        {
            // All rows and the placeholder are destroyed, so each call rebuilds the whole list
            // from letters.
            foreach (var item in items) Destroy(item.gameObject);
            items.Clear();
            if (emptyItem != null) Destroy(emptyItem);

            // Each ticked filter keeps only its own letter type; with both ticked, a letter must
            // match both.
            var shown = letters.Where(m => (!bindings.checkBoxCOD.isOn || m.Type == LetterModel.LetterType.COD)
                                           && (!bindings.checkBoxAdmin.isOn || m.Type == LetterModel.LetterType.ADMIN));
            shown = sortDescending ? shown.OrderByDescending(sortKey) : shown.OrderBy(sortKey);
            foreach (var model in shown)
            {
                // Touch mode picks the mobile row prefab, else the desktop one; the placeholder
                // below is chosen the same way.
                var item = Instantiate(ApplicationConfig.IsTouchMode ? bindings.listContentItemMobile : bindings.listContentItemDesktop,
                    bindings.listContent.transform).GetComponent<MailLettersListItemCompound>();
                item.name = "letter " + model.Id;
                item.Model = model;
                // Row backgrounds alternate: the first row, at index 0, gets true, the second
                // false, and so on.
                item.UpdateBG(items.Count % 2 == 0);
                item.OnLetterClick += letter => Convergence.Ask<MailMainWindowCompound>().ShowReadLetterWindow(letter);
                // The header follows the rows without notify, so its own listener does not set
                // every row again.
                item.CheckBoxSelectChanged += () => bindings.selectAllHeaderCheckbox.SetIsOnWithoutNotify(items.All(i => i.Checked));
                items.Add(item);
            }

            if (items.Count == 0)
                emptyItem = Instantiate(ApplicationConfig.IsTouchMode ? bindings.listContentEmptyItemMobile : bindings.listContentEmptyItemDesktop,
                    bindings.listContent.transform);
            // The header is cleared quietly after every rebuild.
            bindings.selectAllHeaderCheckbox.SetIsOnWithoutNotify(false);
        }

        /// <summary>
        /// Trace: the default key is its own lambda, so the first click on the time header does not
        /// match it and sorts descending; a second click matches and flips to ascending, scaling
        /// the arrow's y to -1.
        /// </summary>
        private void SortBy(Func<LetterModel, IComparable> key, UnityEngine.UI.Image arrow)
        {
            // The same column again turns the order round; the arrow points the way it sorts.
            sortDescending = key.Method == sortKey.Method ? !sortDescending : true;
            sortKey = key;
            arrow.transform.localScale = new Vector3(1f, sortDescending ? 1f : -1f, 1f);
            UpdateList();
        }

        /// <summary>
        /// Ids of the checked rows in display order; the list is empty when nothing is checked.
        /// </summary>
        private List<int> CheckedIds() => items.Where(item => item.Checked).Select(item => item.Model.Id).ToList();

        /// <summary>
        /// Takes the attachments of the checked letters (paying cash on delivery), then deletes them when asked.
        /// </summary>
        private void EmptyChecked(bool delete)
        {
            var ids = CheckedIds();
            // Nothing is sent when no row is checked.
            if (ids.Count == 0) return;
            // The empty request gets a copy of the ids, and the original list is kept for the
            // delete that may follow.
            dataProvider.EmptyLettersRequest(new List<int>(ids), data =>
            {
                // The delete runs only after emptying returns error "0"; otherwise the emptying
                // reply is reported, error included.
                if (delete && data.Attribute("error")?.Value == "0")
                    dataProvider.DeleteGettedLettersRequest(ids, deleted => OnActionDone(deleted, "Mail.Popup_letter_deleted"));
                else
                    OnActionDone(data, "Mail.LetterEmptier_emptyOk");
            });
        }

        private void OnActionDone(XElement data, string doneText)
        {
            if (this == null || gameObject == null) return;
            var error = data.Attribute("error")?.Value;
            // Any error other than "0" is shown as it came; otherwise the localized done text is
            // shown.
            Convergence.Ask<IMessageDisplay>().ShowMessage(error != "0" ? error
                : Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString(doneText));
            // The player's data is refreshed, then the tab is reloaded to show the letters' new
            // state.
            Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
            Load();
        }
    }
}
