/*
 * Displays one name book contact. Start gathers services and bindings, loads the clan and rank
 * icons from the statics host, sets hints and the nickname, and wires the delete and nickname
 * clicks to events that MailNameBookCompound subscribes to. UpdateSize may run before Start. It
 * remembers the size in isBigSize, and UpdateView later applies the matching text width.
 */
using UnityEngine;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.Hints;
using UnityEngine.UI;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Элемент списка контактов телефонной книги
    /// </summary>
    public class MailNameBookItemCompound : ConvergedMonoBehaviour
    {
        public delegate void OnContactClickDelegate(ContactModel m);
        /// <summary>
        /// Raised with the contact's model when the nickname is clicked.
        /// </summary>
        public event OnContactClickDelegate OnContactClick;
        
        public delegate void OnDeleteContactButtonClickDelegate(int id);
        /// <summary>
        /// Raised with the contact's FriendId when the delete button is clicked.
        /// </summary>
        public event OnDeleteContactButtonClickDelegate OnDeleteContactButtonClick;

        private MailNameBookItemBindings bindings;
        
        private IRawLocalizationDataProvider localizations;
        private IMainHostNameProvider mainProvider;
        private IStaticsHostUrlProvider _staticsProvider;
        private ITexturesFactory texturesFactory;

        /// <summary>
        /// Widths in pixels. On desktop a big row is 275 wide with a 173 wide name, and a small row
        /// is 255 with 153. On touch the names are 133 and 113.
        /// </summary>
        private bool isBigSize = true;
        private readonly int bigSize = 275;
        private readonly int smallSize = 255;
        private readonly int bigTFSize = ApplicationConfig.IsTouchMode ? 133 : 173;
        private readonly int smallTFSize = ApplicationConfig.IsTouchMode ? 113 : 153;


        //--- Модель
        public ContactModel Model { get; set; }

        /// <summary>
        /// Инициализация ссылок и отображения
        /// </summary>
        private void Start()
        {
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            bindings = GetComponent<MailNameBookItemBindings>();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();

            UpdateView();
        }

        /// <summary>
        /// Установка текстовок окна на соответствующие структуре данных переменные
        /// </summary>
        private void UpdateView()
        {
            //--- загружаем текстуру иконки клана
            LoadTextureData(bindings.clanIcon, Model.FriendClanIcon);
            // The hint on the clan icon shows the clan name, and the hint on the rank icon shows
            // the rank name.
            bindings.clanIcon.GetComponent<ISimpleHintInvoker>().GetModel().Text = Model.FriendClan;
            
            //--- загружаем текстуру иконки ранга
            LoadTextureData(bindings.rankIcon, Model.FriendRankIcon);
            bindings.rankIcon.GetComponent<ISimpleHintInvoker>().GetModel().Text = Model.FriendRank;
            
            //--- устанавливаем никнейм
            bindings.NameText.text = Model.FriendNick;
            
            //--- обработка кликов
            bindings.deleteButton.GetComponent<Button>().onClick
                .AddListener(() => { OnDeleteContactButtonClick?.Invoke(Model.FriendId); });
            
            // The nickname text doubles as the button that selects this contact.
            bindings.NameText.gameObject.GetComponent<Button>().onClick
                .AddListener(() => { OnContactClick?.Invoke(Model); });
            
            //--- устанавливаем размеры текста
            bindings.NameText.gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                RectTransform.Axis.Horizontal, isBigSize ? bigTFSize : smallTFSize);
        }
        
        /// <summary>
        /// Изменение размера объекта
        /// </summary>
        /// <param name="isBig"></param>
        public void UpdateSize(bool isBig)
        {
            // The flag is kept so that UpdateView, if it has not run yet, uses the same width
            // choice.
            isBigSize = isBig;
            gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                RectTransform.Axis.Horizontal,
                isBig ? bigSize : smallSize);

            // Before Start the bindings are not assigned yet, so only the row width is set here
            // and the text width follows in UpdateView.
            if (bindings != null)
                bindings.NameText.gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(
                    RectTransform.Axis.Horizontal,
                    isBig ? bigTFSize : smallTFSize);
        }

        private void LoadTextureData(Image img, string path)
        {
            // The texture URL is the statics host URL followed by the model's icon path, loaded
            // asynchronously.
            texturesFactory.GetRemoteTextureAsync(
                _staticsProvider.GetStaticsHostUrl() + path,
                texture =>
                {
                    // The callback can arrive after the row has been destroyed, and Unity's null
                    // check on the destroyed Image then skips the update.
                    if (img != null)
                    {
                        // The sprite covers the whole texture, with a centered pivot and one pixel
                        // per unit.
                        img.sprite = Sprite.Create(
                            texture,
                            new Rect(0, 0, texture.width, texture.height),
                            new Vector2(0.5f, 0.5f),
                            1f);
                        
                        // Only desktop resizes the icon to the texture's pixel size. Touch keeps
                        // the layout size.
                        if (!ApplicationConfig.IsTouchMode)
                            img.SetNativeSize();
                        
                        img.enabled = true;
                    }
                });
        }
    }
}
