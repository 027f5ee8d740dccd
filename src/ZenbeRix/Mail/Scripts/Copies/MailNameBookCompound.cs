/*
 * Displays a contact list that is loaded from the server. Start resolves the services and
 * bindings, sets the header texts and the add button, and asks the data provider for the list.
 * Each successful load destroys the previous models and row objects, then rebuilds them. It
 * creates one ContactModel per entry, instantiates one row prefab per model, wires each row's
 * delete and name-click events, and sizes all rows by the final count. Adding and deleting both
 * send a request and then reload the whole list through the same OnNameBookDataLoaded callback.
 * ContactList and ContactListGO are filled and cleared together.
 */
using System;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class MailNameBookCompound : com.rensavik.Unity.Converged.ConvergedMonoBehaviour, IUiCloseHandler
    {
        /// <summary>
        /// Models are created as ScriptableObject instances on each load; they are owned here and
        /// destroyed in ClearContacts.
        /// </summary>
        List<ContactModel> ContactList = new List<ContactModel>();

        /// <summary>
        /// Holds the row objects, one per model in ContactList and in the same order.
        /// </summary>
        List<GameObject> ContactListGO = new List<GameObject>();

        /// <summary>
        /// Rows are wide only while the count is at or below this value. On desktop, 9 contacts
        /// keep wide rows and 10 switch every row to narrow.
        /// </summary>
        readonly int maxContactSizeOnOneScreen = ApplicationConfig.IsTouchMode ? 6 : 9;

        private MailNameBookDataProvider dataProvider;
        private MailNameBookBindings bindings;
        private IRawLocalizationDataProvider localizations;
        private IMessageDisplay messageDisplay;

        /// <summary>
        /// Called with the model of the row whose name was clicked.
        /// </summary>
        public Action<ContactModel> ContactSelectHandler { get; set; }


        delegate void OnAddContactButtonClickDelegate();
        /// <summary>
        /// Raised by the add button's onClick listener; OnAddContactButtonClickHandler is its
        /// subscriber.
        /// </summary>
        event OnAddContactButtonClickDelegate OnAddContactButtonClick;

        /// <summary>
        /// Services and bindings are resolved before UpdateCommonView and the load request, because
        /// both of those use them.
        /// </summary>
        void Start()
        {
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            bindings = GetComponent<MailNameBookBindings>();
            dataProvider = GetComponent<MailNameBookDataProvider>();

            UpdateCommonView();
            dataProvider.LoadNameBookData(OnNameBookDataLoaded);
        }

        /// <summary>
        /// Destroys all models and rows when the UI closes; they are rebuilt on the next load.
        /// </summary>
        public void HandleUiClose()
        {
            ClearContacts();
        }

        void OnNameBookDataLoaded(MailNameBookDataRoot data)
        {
            // Unity's overloaded equality makes this true once the component is destroyed, so a
            // response that arrives after the UI is gone is dropped.
            if (this == null || gameObject == null) return;

            // An Error of "0" means success; any other value is shown to the user as message text
            // and the current list is kept.
            if (data.Error != "0")
            {
                messageDisplay.ShowMessage(data.Error);
            }
            else
            {
                // Clearing first keeps a reload from duplicating rows and from leaving old
                // ScriptableObject instances alive.
                ClearContacts();
                foreach (var newContact in data.Contacts)
                {
                    var contact = ScriptableObject.CreateInstance<ContactModel>();
                    contact.Construct(newContact);
                    ContactList.Add(contact);
                }

                // Rows are created only after every model exists, so UpdateContactSize then sees
                // the final count.
                ContactList.ForEach(AddItemToList);
                UpdateContactSize();

                //Need to forсe update layout
                bindings.CommonContainer.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }

        }

        void UpdateCommonView()
        {
            bindings.Title.text = localizations.GetLocalizedString("Mail.Notebook_title");
            bindings.AddButtonText.text = localizations.GetLocalizedString("Mail.Notebook_button_add");

            // The button only forwards to the private event, which in turn calls
            // OnAddContactButtonClickHandler.
            bindings.AddButton.GetComponent<Button>().onClick.AddListener(() => { OnAddContactButtonClick?.Invoke(); });
            OnAddContactButtonClick += OnAddContactButtonClickHandler;
        }

        void UpdateContactSize()
        {
            // Every row receives the same width flag, computed from the total number of rows.
            foreach (var contact in ContactListGO) contact.GetComponent<MailNameBookItemCompound>().UpdateSize(ContactListGO.Count <= maxContactSizeOnOneScreen);
        }

        void AddItemToList(ContactModel contact)
        {
            // The prefab is chosen by touch mode, and the row is parented under the ContactList
            // container.
            var go = Instantiate(ApplicationConfig.IsTouchMode ? bindings.ContactPrefabMobile : bindings.ContactPrefabDesktop, bindings.ContactList.transform);
            go.GetComponent<MailNameBookItemCompound>().Model = contact;
            go.GetComponent<MailNameBookItemCompound>().OnDeleteContactButtonClick += OnDeleteContactButtonClickHandler;
            // Forwards the clicked row's model to ContactSelectHandler.
            go.GetComponent<MailNameBookItemCompound>().OnContactClick += model => ContactSelectHandler.Invoke(model);

            ContactListGO.Add(go);
        }

        void OnAddContactButtonClickHandler()
        {
            // An empty nickname sends nothing. On success the field is cleared and the full list
            // is reloaded rather than a single row being appended.
            if (bindings.nickNameInputField.text != "")
                dataProvider.AddContactRequest(bindings.nickNameInputField.text, data =>
                {
                    // The server's result is read from the root element's error attribute, where
                    // "0" means success.
                    if (data.Attribute("error").Value != "0")
                        messageDisplay.ShowMessage(data.Attribute("error").Value);
                    else
                    {
                        bindings.nickNameInputField.text = "";
                        dataProvider.LoadNameBookData(OnNameBookDataLoaded);
                    }

                });
        }

        void OnDeleteContactButtonClickHandler(int id)
        {
            // The delete callback carries no data, so the list is reloaded as soon as any response
            // arrives.
            dataProvider.DeleteContactRequest(id.ToString(), () => { dataProvider.LoadNameBookData(OnNameBookDataLoaded); });
        }

        void ClearContacts()
        {
            // Destroy is needed for ScriptableObject instances, since clearing the list alone
            // would not free them.
            foreach (var contact in ContactList)
                Destroy(contact);
            ContactList.Clear();

            foreach (var contactGO in ContactListGO)
                Destroy(contactGO);
            ContactListGO.Clear();
        }
    }
}
