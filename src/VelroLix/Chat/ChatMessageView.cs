/*
 * Turns one chat message into a TextMeshPro rich-text line and measures its height. Initialize
 * fetches services, shows clan and rank icons, shifts the text right by LeftIndent, and converts
 * the body according to the message type. It then swaps ":code:" smile tokens for a no-break-space
 * placeholder plus a space tag and wraps the result in time, coloured nick links and a copy link.
 * Link objects collect in _links as the tags are written. Update later spawns smile objects at the
 * placeholders once TextMeshPro has laid the text out, UpdateOnRectResize re-measures and moves
 * them, and Deinitialize clears everything so the view can be initialized again. Icon sprites are
 * cached in static dictionaries shared by every view, so concurrent requests for one URL wait on a
 * single download.
 */
using UnityEngine;
using ZenbeRix.Common.Smiles.Scripts;
using Prividex.Code.Common.Interfaces;
using TMPro;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using VelroLix.Markup;
using System;
using Prividex.Code.Common.Interfaces.UI.Hints;

namespace VelroLix.Chat
{
    public class ChatMessageView : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
    {
        [SerializeField]
        private ColorValue _defaultColor;
        [SerializeField]
        private ColorValue _commonMessagesColor;
        [SerializeField]
        private ColorValue _tradeMessagesColor;
        [SerializeField]
        private ColorValue _clanMessagesColor;
        [SerializeField]
        private ColorValue _privateMessagesColor;
        [SerializeField]
        private ColorValue _raceMessagesColor;
        [SerializeField]
        private ColorValue _systemMessagesColor;
        [SerializeField]
        private ColorValue _adminMessagesColor;

        [SerializeField]
        private RectTransform _rectTransform;
        public RectTransform RectTransform { get => _rectTransform; }

        [SerializeField]
        private TextMeshProUGUI _mainText;
        public TextMeshProUGUI Text { get => _mainText; }

        [SerializeField]
        private TextMeshProUGUI _materialHolder;

        /// <summary>
        /// Y is whatever Initialize or UpdateOnRectResize was given. Height is the rounded-up
        /// preferred text height, raised to the tallest smile.
        /// </summary>
        public int Y { get; private set; }
        public int Height { get; private set; }
        /// <summary>
        /// Pixels the text is pushed right to make room for icons: 54 with clan and rank, 22 with
        /// clan only, 45 with rank only, 0 with neither or with no sender.
        /// </summary>
        public int LeftIndent { get; private set; }

        [SerializeField]
        private IntStringDictionaryValue _clans;

        [SerializeField]
        private IntStringDictionaryValue _humanRanks;

        [SerializeField]
        private IntStringDictionaryValue _gnomeRanks;

        [SerializeField]
        private GameObject _clanIconObject;

        [SerializeField]
        private GameObject _rankIconObject;

        [SerializeField]
        private UnityEngine.UI.Image _clanIconImage;

        [SerializeField]
        private UnityEngine.UI.Image _rankIconImage;

        private ISimpleHintManager _hintsManager;

        private IMainHostNameProvider _mainProvider;

        private ITextureProvider _textureProvider;
        private IRawLocalizationDataProvider _localization;

        /// <summary>
        /// hasSmiles is set once any smile code matches. Together with wasShowed it limits the
        /// smile spawning in Update to one pass per Initialize, and Deinitialize resets both flags.
        /// </summary>
        private bool hasSmiles = false;
        private bool wasShowed = false;

        /// <summary>
        /// Filled by ParseMessage, URL wrapping, formatNick and getCopyCode. Initialize never
        /// clears it; only Deinitialize does.
        /// </summary>
        private List<MarkupLinkBase> _links = new List<MarkupLinkBase>();
        public MarkupLinkBase this[int index] { get => _links[index]; }

        private StringBuilder _messageBuilder = new StringBuilder();

        /// <summary>
        /// Smiles in the order they were matched. Update pairs the n-th placeholder character in
        /// the laid-out text with smileList[n], and smileGOList holds the spawned objects in the
        /// same order.
        /// </summary>
        private List<Smile> smileList = new List<Smile>();
        private List<GameObject> smileGOList = new List<GameObject>();

        [SerializeField]
        private Transform smilesContainer;

        public void Initialize(int y, float frameWidth, ChatMessage message, ChatChannelSettings settings)
        {
            Run();
            _mainProvider = Convergence.Ask<IMainHostNameProvider>();
            _textureProvider = Convergence.Ask<ITextureProvider>();
            _localization = Convergence.Ask<IRawLocalizationDataProvider>();
            _hintsManager = Convergence.Ask<ISimpleHintManager>();
            // Deinitialize deactivates the object, so every reuse has to switch it back on here.
            gameObject.SetActive(true);

            _mainText.fontSize = settings.FontSize;
            _materialHolder.fontSize = settings.FontSize;

            // message.Time is read as seconds since the Unix epoch in UTC and then shifted to
            // local time; for example, 3600 means 01:00 UTC.
            System.DateTime dtDateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(message.Time).ToLocalTime();

            LeftIndent = 0;
            _clanIconObject.SetActive(false);
            _rankIconObject.SetActive(false);
            // Resets any indent left over from a previous message before the new one is chosen.
            _mainText.rectTransform.offsetMin = new Vector2(0, _mainText.rectTransform.offsetMin.y);

            if (message.From != null)
            {
                _raceId = message.From.RaceId;
                _clanId = message.From.Clan;
                _rankId = message.From.Rank;

                // A zero clan or rank id means there is no icon. When both are zero, LeftIndent
                // stays at zero.
                if (_clanId != 0)
                    LoadTextureData(_clanIconObject, _clanIconImage, _mainProvider.GetMainHostUrl() + "files/clans/" + StringExtensions.Zerofy(_clanId, 8) + ".png");

                if (_rankId != 0)
                    LoadTextureData(_rankIconObject, _rankIconImage, _mainProvider.GetMainHostUrl() + "img/ranks/" + _raceId.ToString() + "/" + _rankId.ToString() + "_small.png");

                if (_clanId != 0 && _rankId != 0)
                    LeftIndent = 54;
                else if (_clanId != 0 && _rankId == 0)
                    LeftIndent = 22;
                else if (_clanId == 0 && _rankId != 0)
                    LeftIndent = 45;

                RectTransform textTransform = _mainText.GetComponent<RectTransform>();
                textTransform.offsetMin = new Vector2(LeftIndent, textTransform.offsetMin.y);
                textTransform.offsetMax = new Vector2(textTransform.offsetMax.x, textTransform.offsetMax.y);
            }

            string messageText = null;

            // Positions of the current pair of colons, used to pull ":code:" candidates out of the
            // text.
            int countIndexFirst = 0;
            int countIndexLast = 0;
            List<string> tempList = new List<string>();

            Color color = _defaultColor.Value;

            switch (message.Type)
            {
                case ChatMessageType.System:
                case ChatMessageType.Admin:
                case ChatMessageType.Popup:
                case ChatMessageType.Cron:
                    // Service-type text is markup-parsed with the flag false and is not wrapped in
                    // noparse.
                    messageText = MarkupTextParser.ParseMessage(message.Text, false, _links, _clans);

                    // Turns literal backslash-n sequences into real line breaks, repeating until
                    // none remain.
                    do
                    {
                        messageText = messageText.Replace(@"\n", "\n");
                    } while (!(messageText.IndexOf(@"\n") < 0));

                    break;
                case ChatMessageType.Log:
                    messageText = message.Text;
                    break;
                case ChatMessageType.Private:
                default:
                    // User text: any "</noparse" is escaped first so the text cannot close the
                    // noparse block around it, then parsed with the flag true.
                    string s = MarkupTextParser.ParseMessage(escapeNoparseClose(message.Text), true, _links, _clans);
                    MatchCollection mcol = _httpRegex.Matches(s);
                    // URLs are wrapped from the last match to the first, so the indices of earlier
                    // matches stay valid while the string grows. Each Insert(0) puts the link
                    // object in front, so after the loop the URL links sit at the head of _links
                    // in text order.
                    for (int i = mcol.Count - 1; i >= 0; i--)
                    {
                        Match match = mcol[i];
                        s = s.Substring(0, match.Index) + "</noparse><link=a|_blank||" + match.Value + ">" + match.Value + "</link><noparse>" + s.Substring(match.Index + match.Length);
                        _links.Insert(0, new MarkupALink("_blank", match.Value));
                    }
                    // Everything outside the URL links is shown literally.
                    messageText = "<noparse>" + s + "</noparse>";
                    break;
            }

            // Each pair of neighbouring colons yields a candidate, and the closing colon opens the
            // next one. For "a:x:b:y:" the candidates are ":x:", ":b:" and ":y:".
            for (int a = 0; a < messageText.Length; a++)
            {
                if (messageText[a] == ':')
                {
                    if (countIndexFirst == 0)
                        countIndexFirst = a;
                    else
                        countIndexLast = a;

                    if (countIndexFirst != 0 && countIndexLast != 0)
                    {
                        tempList.Add(messageText.Substring(countIndexFirst, countIndexLast - countIndexFirst + 1));
                        countIndexFirst = countIndexLast;
                        countIndexLast = 0;
                    }
                }
            }

            tempList.ForEach(match =>
            {
                // Without a loaded smile list no codes are replaced, and the text keeps its
                // ":code:" tokens.
                if (SmilesManager.Instance == null || SmilesManager.Instance.SmilesList == null)
                    return;

                // The candidate is looked up by its code without colons; codes with no matching
                // smile are skipped.
                Smile smile = SmilesManager.Instance.SmilesList.Find(s => s.Code == match.Replace(":", ""));
                if (smile == null)
                {
                    return;
                }

                smileList.Add(smile);
                hasSmiles = true;

                // In noparse-wrapped user text, the placeholder and the <space> tag must step
                // outside noparse, or the tag would be shown as literal text. Replace changes
                // every occurrence of the token.
                if (messageText.IndexOf("<noparse>") == 0)
                    messageText = messageText.Replace(match, string.Format("</noparse>{0}<space={1}><noparse>", _smilePlacer, smile.Width));
                else
                    messageText = messageText.Replace(match, string.Format("{0}<space={1}>", _smilePlacer, smile.Width));
            });

            // Channels not listed keep _defaultColor. The Admin type then overrides the channel
            // colour.
            switch (message.Channel)
            {
                case ChatChannel.Common:
                    color = _commonMessagesColor.Value;
                    break;
                case ChatChannel.Clan:
                    color = _clanMessagesColor.Value;
                    break;
                case ChatChannel.Trade:
                    color = _tradeMessagesColor.Value;
                    break;
                case ChatChannel.Private:
                    color = _privateMessagesColor.Value;
                    break;
                case ChatChannel.Race:
                    color = _raceMessagesColor.Value;
                    break;
                case ChatChannel.System:
                    color = _systemMessagesColor.Value;
                    break;
            }
            if (message.Type == ChatMessageType.Admin)
                color = _adminMessagesColor.Value;

            // Short-time pattern of the ru-RU culture whatever the device locale, for example
            // "14:05".
            String preparedTime = dtDateTime.ToString("t", CultureInfo.CreateSpecificCulture("ru-RU"));

            // Channel is a flag set. Any message with a Logs bit gets only its text, with no time
            // and no nick.
            if ((message.Channel & ChatChannel.Logs) != 0)
            {
                _messageBuilder.Append(messageText ?? "");
            }
            else
            if (message.Channel == ChatChannel.System || message.Type == ChatMessageType.Cron)
            {
                _messageBuilder.Append(preparedTime + " <color=#" + ColorUtility.ToHtmlStringRGBA(_defaultColor.Value) + ">" + messageText + "</color>");
            }
            else
            if (message.Type == ChatMessageType.Admin)
            {
                _messageBuilder.Append(preparedTime + " <color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + formatNick(message.From.Id, message.From.Nick, message.Channel, 0) + " »</color> <color=#"
                    + ColorUtility.ToHtmlStringRGBA(_defaultColor.Value) + ">" + messageText + "</color>");
            }
            else
            if (message.To.Length != 0)
            {
                _messageBuilder.Append(preparedTime + " <color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + formatNick(message.From.Id, message.From.Nick, message.Channel, 0) + " »</color> <color=#"
                    + ColorUtility.ToHtmlStringRGBA(color) + ">" + formatNick(message.To[0].Id, message.To[0].Nick, message.Channel, 2) + ":</color> <color=#"
                    + ColorUtility.ToHtmlStringRGBA(_defaultColor.Value) + ">" + messageText + "</color>");
            }
            else
            {
                _messageBuilder.Append(preparedTime + " <color=#" + ColorUtility.ToHtmlStringRGBA(color) + ">" + formatNick(message.From.Id, message.From.Nick, message.Channel, 0) + " »</color> <color=#"
                    + ColorUtility.ToHtmlStringRGBA(_defaultColor.Value) + ">" + messageText + "</color>");
            }

            // Only Private, Addressed, Public and Admin get a copy icon. Its plain text is rebuilt
            // from the nicks and the raw message.Text, not from the markup.
            switch (message.Type)
            {
                case ChatMessageType.Private:
                case ChatMessageType.Addressed:
                case ChatMessageType.Public:
                case ChatMessageType.Admin:
                    _messageBuilder.Append(' ');
                    if (message.To.Length != 0)
                        _messageBuilder.Append(getCopyCode(message.Channel, message.Id, preparedTime + " " + message.From.Nick + " » " + message.To[0].Nick + ": " + message.Text));
                    else
                        _messageBuilder.Append(getCopyCode(message.Channel, message.Id, preparedTime + " " + message.From.Nick + " » " + message.Text));
                    break;
                case ChatMessageType.Popup:
                    break;
                case ChatMessageType.Cron:
                    break;
                case ChatMessageType.Log:
                    break;
            }

            string res = _messageBuilder.ToString();
            _messageBuilder.Clear();
            // Measured on the separate _materialHolder at the width left after the indent; for
            // example, a frame of 400 with indent 54 wraps at 346.
            Vector2 newSize = _materialHolder.GetPreferredValues(res, frameWidth - LeftIndent, float.MaxValue);
            _mainText.text = res;
            _mainText.alignment = TextAlignmentOptions.BottomLeft;

            Y = y;
            Height = Mathf.CeilToInt(newSize.y);

            smileList.ForEach(s => Height = s.Height > Height ? s.Height : Height);
        }

        /// <summary>
        /// TextMeshPro fills textInfo only after layout, so spawning waits until characterCount is
        /// non-zero. The counter stops once every smile in smileList has an object. Each smile is
        /// centred on its placeholder: with topLeft.x 10 and width 20, x is 20; with baseLine 5 and
        /// height 24, y is ceil(17) - 6 = 11.
        /// </summary>
        private void Update()
        {
            if (!wasShowed && hasSmiles && _mainText.textInfo.characterCount > 0)
            {
                int counter = 0;
                for (int i = 0; i < _mainText.textInfo.characterCount; i++)
                {
                    if (_mainText.textInfo.characterInfo[i].character == _smilePlacer && counter < smileList.Count)
                    {
                        TMP_CharacterInfo ch = _mainText.textInfo.characterInfo[i];
                        var smileObject = Instantiate(SmilesManager.Instance.SmileOrigin, smilesContainer);
                        smileGOList.Add(smileObject);
                        var smileComp = smileObject.GetComponent<SmileItemCompound>();
                        smileComp.Create(SmileItemType.Chat, smileList[counter], null);
                        SmilesManager.Instance.LoadSmile(smileList[counter], smileComp.PvrImageSequence, smileComp.Raw);

                        Vector3 pos = ch.topLeft;
                        pos.x = Mathf.CeilToInt(pos.x + smileList[counter].Width / 2f);
                        pos.y = Mathf.CeilToInt(ch.baseLine + smileList[counter].Height / 2f) - 6;

                        smileObject.transform.localPosition = pos;

                        counter++;
                    }
                }
                wasShowed = true;
            }
        }

        /// <summary>
        /// Re-measures the text already shown at the new width and moves existing smile objects
        /// using the current character positions. If Update has not spawned any smiles yet, only
        /// the size is updated.
        /// </summary>
        public void UpdateOnRectResize(int y, float frameWidth)
        {
            Vector2 newSize = _materialHolder.GetPreferredValues(_mainText.text, frameWidth - LeftIndent, float.MaxValue);
            Y = y;
            Height = Mathf.CeilToInt(newSize.y);
            smileList.ForEach(s => Height = s.Height > Height ? s.Height : Height);

            if (smileGOList.Count == 0)
                return;

            int counter = 0;
            for (int i = 0; i < _mainText.textInfo.characterCount; i++)
                if (_mainText.textInfo.characterInfo[i].character == _smilePlacer && counter < smileList.Count)
                {
                    TMP_CharacterInfo ch = _mainText.textInfo.characterInfo[i];

                    Vector3 pos = ch.topLeft;
                    pos.x = Mathf.CeilToInt(pos.x + smileList[counter].Width / 2f);
                    pos.y = Mathf.CeilToInt(ch.baseLine + smileList[counter].Height / 2f) - 6;

                    smileGOList[counter].transform.localPosition = pos;

                    counter++;
                }
        }

        /// <summary>
        /// Smile codes in the copy text become a single space. The copy link object goes to the end
        /// of _links, and the returned tag carries the channel number and message id and shows
        /// sprite 8.
        /// </summary>
        private string getCopyCode(ChatChannel channel, int messageId, string str)
        {
            if (hasSmiles)
                smileList.ForEach(s => { str = str.Replace(":" + s.Code + ":", " "); });
            _links.Add(new MarkupCopyMessageLink(str));
            return string.Format("<link=copy|{0}|{1}><sprite={2}/></link>", (int)channel, messageId, 8);
        }

        /// <summary>
        /// Writes an action link and then a user link, both with the nick. The private bit chooses
        /// "prv" over "to", and the shown nick is escaped inside noparse. The two link objects are
        /// inserted at actionIndex and actionIndex + 1.
        /// </summary>
        private string formatNick(int id, string nick, ChatChannel channel, int actionIndex)
        {
            var preparedNick = string.Format(@"{0}", nick);
            String result = null;
            if ((channel & ChatChannel.Private) != 0)
            {
                result = string.Format("<b><link=prv|{0}> <sprite={1}/> </link><link=user|{2}><noparse>{3}</noparse></link></b>", nick, 3, preparedNick, escapeNoparseClose(preparedNick));
                _links.Insert(actionIndex, new MarkupPrivateMessageLink(nick));
            }
            else
            {
                result = string.Format("<b><link=to|{0}> <sprite={1}/> </link><link=user|{2}><noparse>{3}</noparse></link></b>", nick, 3, preparedNick, escapeNoparseClose(preparedNick));
                _links.Insert(actionIndex, new MarkupAddressedMessageLink(nick));
            }

            _links.Insert(actionIndex + 1, new MarkupUserLink(id, nick));
            return result;
        }

        private static readonly Regex _httpRegex = new Regex(@"https?:\/\/(www\.)?[-a-zA-Z0-9@:%._\+~#=]{1,256}\.[a-zA-Z0-9()]{1,6}\b([-a-zA-Z0-9()@:%_\+.~#?&//=]*)");
        private static readonly char _smilePlacer = '\u00A0';
        /// <summary>
        /// Matches "&lt;/" only when it is followed by optional whitespace and "noparse", in any
        /// case.
        /// </summary>
        private static readonly Regex _noparseCloseRegex = new Regex(@"</(?=\s*noparse)", RegexOptions.IgnoreCase);

        private static string escapeNoparseClose(string text)
        {
            // Putting a zero-width space between '<' and '/' keeps the text looking the same while
            // stopping TextMeshPro from reading it as a closing tag. Null passes through
            // unchanged.
            return text == null ? null : _noparseCloseRegex.Replace(text, "<\u200B/");
        }

        /// <summary>
        /// Destroys spawned smiles, clears links, smiles and flags, and hides the view. Icons,
        /// indent and Y/Height are reset by the next Initialize instead.
        /// </summary>
        public void Deinitialize()
        {
            _links.Clear();
            foreach (var go in smileGOList)
                if (go != null)
                    Destroy(go);
            smileGOList.Clear();
            smileList.Clear();
            hasSmiles = false;
            wasShowed = false;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Set by Initialize from the sender and read later by the hint methods.
        /// </summary>
        private int _clanId = 0;
        private int _rankId = 0;
        private int _raceId = 0;

        public void ShowClanHint()
        {
            _hintsManager.ShowHint(_localization.GetLocalizedString("ChatList.clan_icon_hint_prefix") + _clans.Value[_clanId]);
        }

        public void ShowRankHint()
        {
            // Race id 2 uses the human rank table; any other race id uses the gnome table.
            var tempString = _raceId == 2 ? _humanRanks.Value[_rankId] : _gnomeRanks.Value[_rankId];
            _hintsManager.ShowHint(_localization.GetLocalizedString("ChatList.rank_icon_hint_prefix") + tempString);
        }

        public void HideHint()
        {
            _hintsManager.CloseHint();
        }

        public void OpenClanExternal()
        {
        }

        /// <summary>
        /// Shared by every view: finished sprites by URL, and for downloads in progress, the images
        /// and containers waiting for them.
        /// </summary>
        private static Dictionary<string, Sprite> _loadedImagesDict = new Dictionary<string, Sprite>();
        private static Dictionary<string, List<UnityEngine.UI.Image>> _loadingImagesDict = new Dictionary<string, List<UnityEngine.UI.Image>>();
        private static Dictionary<string, List<GameObject>> _loadingContainersDict = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// A cached sprite is applied and shown at once. A URL already downloading only queues this
        /// image and container. Otherwise a new pending entry is made and one download starts.
        /// </summary>
        private void LoadTextureData(GameObject container, UnityEngine.UI.Image img, string path)
        {
            if (_loadedImagesDict.ContainsKey(path))
            {
                img.sprite = _loadedImagesDict[path];
                container.SetActive(true);
                return;
            }
            else if (_loadingImagesDict.ContainsKey(path))
            {
                _loadingImagesDict[path].Add(img);
                _loadingContainersDict[path].Add(container);
                return;
            }
            else
            {
                _loadingImagesDict[path] = new List<UnityEngine.UI.Image>() { img };
                _loadingContainersDict[path] = new List<GameObject>() { container };
            }

            // The icon stays hidden until its sprite arrives.
            container.SetActive(false);
            _textureProvider.GetRemoteTextureAsync(path, (UnityEngine.Texture2D texture) =>
            {
                // Sprite over the whole texture, centred pivot, one pixel per unit.
                Sprite s = Sprite.Create(texture, new Rect(0f, 0f, (float)texture.width, (float)texture.height), new Vector2(0.5f, 0.5f), 1f);
                _loadedImagesDict[path] = s;
                List<UnityEngine.UI.Image> imgs = _loadingImagesDict[path];
                foreach (var im in imgs)
                    if (im != null)
                    {
                        im.sprite = s;
                    }
                // The containers of the requesting view and of every queued view are activated.
                List<GameObject> containers = _loadingContainersDict[path];
                foreach (var c in containers)
                    if (c != null)
                        c.SetActive(true);
                // The pending lists are emptied, but later calls for this URL find
                // _loadedImagesDict first and never reach them.
                containers.Clear();
                imgs.Clear();
                imgs = null;
            }, false);
        }
    }
}
