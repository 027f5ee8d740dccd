/*
 * Builds one row of the contact list. The parent sets Model and may call UpdateSize before this
 * row's Start runs. Start resolves services and bindings, then UpdateView fills in the icons, the
 * hint texts and the nickname, wires both buttons and applies the name width. UpdateSize stores
 * its flag and resizes the row at once, but it can resize the name text only after bindings exist.
 * An early call is therefore finished later by UpdateView. Icons load asynchronously from the
 * statics host.
 */
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces.UI.Hints;

namespace ZenbeRix.Mail.Scripts
{
    public class MailNameBookItemCompound : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
    {
        /// <summary>
        /// Starts as true and holds the last UpdateSize value so that UpdateView can apply it.
        /// </summary>
        private bool isBigSize = true;
        /// <summary>
        /// Row widths: 275 when the list fits on one screen and 255 otherwise.
        /// </summary>
        readonly int bigSize = 275;
        readonly int smallSize = 255;
        /// <summary>
        /// Name text widths, narrower in touch mode: on desktop they are 173 wide and 153 narrow,
        /// and on touch 133 and 113.
        /// </summary>
        readonly int bigTFSize = ApplicationConfig.IsTouchMode ? 133 : 173;
        readonly int smallTFSize = ApplicationConfig.IsTouchMode ? 113 : 153;
        private MailNameBookItemBindings bindings;
        private IRawLocalizationDataProvider localizations;
        private IMainHostNameProvider mainProvider;
        private IStaticsHostUrlProvider _staticsProvider;
        private ITexturesFactory texturesFactory;

        /// <summary>
        /// Must be set before Start, since UpdateView reads it straight away.
        /// </summary>
        public ContactModel Model { get; set; }

        public delegate void OnContactClickDelegate(ContactModel m);
        public event OnContactClickDelegate OnContactClick;

        public delegate void OnDeleteContactButtonClickDelegate(int id);
        /// <summary>
        /// Raised with the model's FriendId when the delete button is clicked.
        /// </summary>
        public event OnDeleteContactButtonClickDelegate OnDeleteContactButtonClick;

        void Start()
        {
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            bindings = GetComponent<MailNameBookItemBindings>();

            mainProvider = Convergence.Ask<IMainHostNameProvider>();

            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();

            UpdateView();
        }

        void UpdateView()
        {
            LoadTextureData(bindings.clanIcon, Model.FriendClanIcon);
            // The hint text is written into the model returned by the icon's hint invoker.
            bindings.clanIcon.GetComponent<ISimpleHintInvoker>().GetModel().Text = Model.FriendClan;

            LoadTextureData(bindings.rankIcon, Model.FriendRankIcon);
            bindings.rankIcon.GetComponent<ISimpleHintInvoker>().GetModel().Text = Model.FriendRank;

            bindings.NameText.text = Model.FriendNick;

            // The listeners are added here, and UpdateView runs once from Start.
            bindings.deleteButton.GetComponent<Button>().onClick.AddListener(() => { OnDeleteContactButtonClick?.Invoke(Model.FriendId); });
            bindings.NameText.gameObject.GetComponent<Button>().onClick.AddListener(() => { OnContactClick?.Invoke(Model); });
            Debug.LogError(isBigSize);
            bindings.NameText.gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, isBigSize ? bigTFSize : smallTFSize);
        }

        public void UpdateSize(bool isBig)
        {
            isBigSize = isBig;
            gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, isBig ? bigSize : smallSize);

            // Bindings are null until Start runs; in that case only the row is resized now and
            // UpdateView applies the stored flag later.
            if (bindings != null) bindings.NameText.gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, isBig ? bigTFSize : smallTFSize);
        }

        void LoadTextureData(Image img, string path)
        {
            // The texture URL is the statics host URL followed by the model's icon path.
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, texture =>
            {
                // Unity's null check skips the assignment if the image was destroyed before the
                // texture arrived, for example after the list was rebuilt.
                if (img != null)
                {
                    // Uses the whole texture with a centred pivot and 1 pixel per unit.
                    img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                    // Native sizing is applied only on desktop; in touch mode the image keeps its
                    // layout size.
                    if (!ApplicationConfig.IsTouchMode) img.SetNativeSize();
                    img.enabled = true;
                }
            });

        }
    }
}
