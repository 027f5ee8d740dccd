/*
 * Runs the name book window. Start collects the services and bindings, sets the texts and the Add
 * button, then asks MailNameBookDataProvider for the contact list. Each successful load clears and
 * rebuilds both the ContactModel list and one item prefab per contact. An error code other than
 * "0" goes to the message display instead. Adding or deleting a contact goes through the data
 * provider and, on success, reloads the whole list rather than editing it in place. A click on a
 * contact passes its model to ContactSelectHandler.
 */
using Prividex.Code.Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Linq;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using com.rensavik.Unity.Converged;
#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    public class MailNameBookCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        /// <summary>
        /// The Add button listener raises this private event, and the event calls
        /// OnAddContactButtonClickHandler.
        /// </summary>
        private delegate void OnAddContactButtonClickDelegate();
        private event OnAddContactButtonClickDelegate OnAddContactButtonClick;
                
        /// <summary>
        /// MailNameBookStarter.Show sets this right after opening the window, and it is read each
        /// time a contact is clicked.
        /// </summary>
        public Action<ContactModel> ContactSelectHandler { get; set; }

        private MailNameBookDataProvider dataProvider;
        private MailNameBookBindings bindings;

        
        private IRawLocalizationDataProvider localizations;        
        private IMessageDisplay messageDisplay;

        /// <summary>
        /// Models and their GameObjects are kept in parallel lists, and ClearContacts destroys both
        /// of them.
        /// </summary>
        private List<ContactModel> ContactList = new List<ContactModel>();
        private List<GameObject> ContactListGO = new List<GameObject>();
        
        /// <summary>
        /// With up to 9 contacts on desktop (6 on touch) every row gets the big width. A tenth
        /// desktop contact switches every row to the small width.
        /// </summary>
        private readonly int maxContactSizeOnOneScreen = ApplicationConfig.IsTouchMode ? 6 : 9;
        
        /// <summary>
        /// Ожидаем загрузку всех провайдеров и запускаем инициализацию окна
        /// </summary>
        private void Start()
        {
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();

            //--- получаем ссылки на основные компоненты
            bindings = GetComponent<MailNameBookBindings>();
            dataProvider = GetComponent<MailNameBookDataProvider>();

            // UpdateCommonView needs both bindings and localizations, so it must run after they
            // are assigned.
            UpdateCommonView();

            //--- запрашиваем данные
            dataProvider.LoadNameBookData(OnNameBookDataLoaded);
        }

        /// <summary>
        /// Очистка контактов при закрытии окна
        /// </summary>
        public void HandleUiClose()
        {
            ClearContacts();
        }

        /// <summary>
        /// Обработчик успешной загрузки данных
        /// </summary>
        /// <param name="data">Документ данных</param>
        private void OnNameBookDataLoaded(MailNameBookDataRoot data)
        {
            //--- Если не закрыли в момент загрузки документа
            if (this == null || gameObject == null)
                return;

            // The data root carries an error code, and "0" means the list is valid.
            if (data.Error != "0")
            {
                messageDisplay.ShowMessage(data.Error);
            }
            else
            {
                // Clearing first keeps the reloads after an add or a delete from duplicating rows.
                ClearContacts();
                
                //--- формируем Модели полученных контактов
                foreach (var contact in data.Contacts)
                {
                    // ContactModel is a ScriptableObject, so it is made with CreateInstance, and
                    // ClearContacts has to Destroy it.
                    ContactModel model = ScriptableObject.CreateInstance<ContactModel>();
                    model.Construct(contact);

                    ContactList.Add(model);
                }

                //--- и добавляем их в отображение
                ContactList.ForEach(AddItemToList);
                
                // Row width depends on the final row count, so it is set only after all items have
                // been added.
                UpdateContactSize();

                // The container is set to full scale only after a successful load.
                bindings.CommonContainer.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// Обновление окна телефонной книжки
        /// </summary>
        private void UpdateCommonView()
        {
            //--- устанавливаем текстовки в окне
            bindings.Title.text = localizations.GetLocalizedString("Mail.Notebook_title");
            bindings.AddButtonText.text = localizations.GetLocalizedString("Mail.Notebook_button_add");
            
            //---регистрируем обработку нажатия на кнопку Add
            bindings.AddButton.GetComponent<Button>().onClick.AddListener(() => { OnAddContactButtonClick?.Invoke(); });
            
            //---регистрируем обработку для кнопки Add
            OnAddContactButtonClick += OnAddContactButtonClickHandler;
        }

        /// <summary>
        /// Изменение размеров объектов контактов
        /// </summary>
        private void UpdateContactSize()
        {
            // This runs before each new item's Start. The item stores the flag and applies the
            // matching text width when its view is built.
            foreach (var contact in ContactListGO)
                contact.GetComponent<MailNameBookItemCompound>()
                    .UpdateSize(ContactListGO.Count <= maxContactSizeOnOneScreen);
        }

        /// <summary>
        /// Обработчик объекта контакта
        /// </summary>
        /// <param name="contact"></param>
        private void AddItemToList(ContactModel contact)
        {
            GameObject bookElement = Instantiate(
                ApplicationConfig.IsTouchMode ? bindings.ContactPrefabMobile : bindings.ContactPrefabDesktop,
                bindings.ContactList.transform);

            // The model must be set here, before the item's Start, because its UpdateView reads
            // it.
            bookElement.GetComponent<MailNameBookItemCompound>().Model = contact;
            bookElement.GetComponent<MailNameBookItemCompound>().OnDeleteContactButtonClick += OnDeleteContactButtonClickHandler;
            // The lambda reads ContactSelectHandler at click time, so a handler set after this row
            // was made is still used.
            bookElement.GetComponent<MailNameBookItemCompound>().OnContactClick += m => ContactSelectHandler(m);

            ContactListGO.Add(bookElement);
        }
        
        /// <summary>
        /// Добавление контакта в телефонную книгу
        /// </summary>
        private void OnAddContactButtonClickHandler()
        {
            // An empty nickname sends no request.
            if (bindings.nickNameInputField.text != "")
                dataProvider.AddContactRequest(bindings.nickNameInputField.text,
                    (XElement data) =>
                    {
                        // The response root's error attribute decides the result. On success the
                        // input is cleared and the list is reloaded.
                        if (data.Attribute("error").Value != "0")
                        {
                            messageDisplay.ShowMessage(data.Attribute("error").Value);
                        }
                        else
                        {
                            bindings.nickNameInputField.text = "";
                            dataProvider.LoadNameBookData(OnNameBookDataLoaded);
                        }
                    });
        }

        /// <summary>
        /// Удаление контакта из телефонной книги
        /// </summary>
        /// <param name="id"></param>
        private void OnDeleteContactButtonClickHandler(int id)
        {
            // The delete callback gets no document, so the list is reloaded whenever the request
            // succeeds, whatever the response holds.
            dataProvider.DeleteContactRequest(id.ToString(), () =>
            {
                dataProvider.LoadNameBookData(OnNameBookDataLoaded);
            });
        }

        /// <summary>
        /// Очистка таблицы контактов
        /// </summary>
        private void ClearContacts()
        {
            //--- удаляем все модели контактов
            foreach (var contact in ContactList)
                Destroy(contact);
            ContactList.Clear();
            
            //--- удаляем все объекты контактов
            foreach (var contact in ContactListGO)
                Destroy(contact);
            ContactListGO.Clear();
        }
    }
}
