/*
 * Builds one row of the player list. The row shows a nick with its level, clan and rank icons,
 * mute and combat icons, and a name color that follows the local hero's race. Initialize looks up
 * the host, texture, localization and hint services and then fills the row from an ExtendedUser.
 * Deinitialize drops the row's subscriptions and pending icon loads so the same row can be filled
 * again. GIF icons come from the GIF manager and other icons from LoadTextureData, whose two
 * static dictionaries are shared by every row, so a path is fetched once and every row waiting on
 * it gets the same sprite.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.Hints;
using System;
using System.Collections.Generic;
using TMPro;
using VelroLix.Chat;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class ListOfPlayersRow : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Set by initializeNow and cleared by Deinitialize; the hint, click and color handlers
        /// read it, so they expect a filled row.
        /// </summary>
        public ExtendedUser User { get; private set; }

        private const float _desktopInfoButtonSize = 11.0f;
        private const float _mobileInfoButtonSize = 22.0f;

        [SerializeField]
        private GifTexturesManager _gifManager;

        [SerializeField]
        private TextMeshProUGUI _namePrefab;

        [SerializeField]
        private TextMeshProUGUI _name;

        [SerializeField]
        private RectTransform _nameRectTransform;

        [SerializeField]
        private Image _clan;

        [SerializeField]
        private Image _rank;

        [SerializeField]
        private RectTransform _infoButtonTransform;

        [SerializeField]
        private StringValue _heroNick;

        [SerializeField]
        private ActorRaceReactiveStatefulValue _heroRace;

        [SerializeField]
        private IntReactiveStatelessValue _infoButtonsClicks;

        [SerializeField]
        private Behaviour _pointerCursorBehaviour;

        [SerializeField]
        private Image _rowBackground;

        [SerializeField]
        private GameObject _muteIconGo;

        [SerializeField]
        private GameObject _battleIconGo;

        [SerializeField]
        private RectTransform _everythinElseRect;

        [SerializeField]
        private Color _onlineHereColor;

        [SerializeField]
        private Color _onlineThereColor;

        [SerializeField]
        private Color _onlineHereAndHostileColor;

        [SerializeField]
        private Color _onlineThereAndHostileColor;

        [SerializeField]
        private Color _offlineColor;

        [SerializeField]
        private Sprite _noImageSprite;

        [SerializeField]
        private Sprite _noClanImage;

        [SerializeField]
        private Sprite _noRankImage;

        [SerializeField]
        private Color _rowBgColor = new Color(1f, 1f, 1f, .25f);

        private IDisposable _clanImageCT;
        private IDisposable _rankImageCT;
        private IDisposable _heroRaceCT;

        private ISimpleHintManager _hintsManager;

        /// <summary>
        /// Finished sprites keyed by the full icon path, shared by all rows and never emptied here.
        /// </summary>
        private static Dictionary<string, Sprite> _loadedImagesDict = new Dictionary<string, Sprite>();
        /// <summary>
        /// Images waiting for a path that is still downloading; the presence of a key is what stops
        /// a second request for the same path.
        /// </summary>
        private static Dictionary<string, List<Image>> _loadingImagesDict = new Dictionary<string, List<Image>>();

        private IMainHostNameProvider mainProvider;
        private ITextureProvider textureProvider;
        private IRawLocalizationDataProvider localization;

        /// <summary>
        /// Services must be resolved before initializeNow, because the icon code calls mainProvider
        /// and textureProvider.
        /// </summary>
        internal void Initialize(ExtendedUser user)
        {
            Run();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            textureProvider = Convergence.Ask<ITextureProvider>();
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            _hintsManager = Convergence.Ask<ISimpleHintManager>();
            initializeNow(user);
        }

        private void initializeNow(ExtendedUser user)
        {
            User = user;
            // _namePrefab is only used to measure the text, so its font size must match the touch
            // or desktop mode before GetPreferredValues runs.
            _namePrefab.fontSize = ApplicationConfig.IsTouchMode ? 18 : 12;
            string nick = string.Format("{0} [{1}]", user.Nick, user.Level);
            Vector2 size = _namePrefab.GetPreferredValues(nick);

            _name.text = nick;

            // The guard keeps a row that is filled again without Deinitialize from subscribing
            // twice to the hero race.
            if (_heroRaceCT == null)
                _heroRaceCT = _heroRace.ReactiveValue.Subscribe(onHeroRace);

            _nameRectTransform.sizeDelta = new Vector2(size.x, _nameRectTransform.sizeDelta.y);
            // The info button starts 4 units after the measured nick and is rounded up to whole
            // units; e.g. a name offset of 10 and text width 57.3 give 71.3, so 72.
            _infoButtonTransform.offsetMin = new Vector2(Mathf.CeilToInt(_nameRectTransform.offsetMin.x + size.x + 4f),
                                                         Mathf.CeilToInt(_infoButtonTransform.offsetMin.y));

            _infoButtonTransform.sizeDelta = ApplicationConfig.IsTouchMode ?
                                                    new Vector2(_mobileInfoButtonSize, _mobileInfoButtonSize) :
                                                    new Vector2(_desktopInfoButtonSize, _desktopInfoButtonSize);

            // The pointer cursor is shown only for users with a clan link, matching the early
            // return in OpenClanExternal.
            _pointerCursorBehaviour.enabled = user.ClanLink != null;

            string clanIconUrl = user.ClanIcon;
            // For a GIF, a "/" is put between host and path and the first frame becomes the
            // sprite. Other icons are either the built-in no-clan sprite or a texture loaded from
            // host plus path, with no separator added.
            if (clanIconUrl.Contains(".gif"))
            {
                clanIconUrl = mainProvider.GetMainHostUrl() + "/" + clanIconUrl;
                // The subscription ends itself after the first non-null GIF, so only one frame is
                // assigned; the null check on _clanImageCT stops a second request while one is
                // still pending.
                if (_clanImageCT == null) _clanImageCT = _gifManager.GetGif(clanIconUrl, FilterMode.Bilinear, TextureWrapMode.Clamp, false, false)
                                                                     .Where(gif => gif != null)
                                                                     .Subscribe(gif =>
                                                                     {
                                                                         _clanImageCT?.Dispose();
                                                                         _clanImageCT = null;
                                                                         _clan.sprite = gif.Sprites[0];
                                                                     });
            }
            else
            {
                if (clanIconUrl.Contains("no_clan"))
                {
                    _clan.sprite = _noClanImage;
                }
                else
                {                    
                    LoadTextureData(_clan, mainProvider.GetMainHostUrl() + clanIconUrl);
                }
            }

            string rankIconUrl = user.Rank.Icon;
            // Same three ways as the clan icon, with the no-rank sprite as the fallback.
            if (rankIconUrl.Contains(".gif"))
            {
                rankIconUrl = mainProvider.GetMainHostUrl() + "/" + rankIconUrl;
                if (_rankImageCT == null) _rankImageCT = _gifManager.GetGif(rankIconUrl, FilterMode.Bilinear, TextureWrapMode.Clamp, false, false)
                                                                     .Where(gif => gif != null)
                                                                     .Subscribe(gif =>
                                                                     {
                                                                         _rankImageCT?.Dispose();
                                                                         _rankImageCT = null;
                                                                         _rank.sprite = gif.Sprites[0];
                                                                     });
            }
            else
            {
                if (rankIconUrl.Contains("no_rank"))
                {
                    _rank.sprite = _noRankImage;
                }
                else
                {                    
                    LoadTextureData(_rank, mainProvider.GetMainHostUrl() + rankIconUrl);
                }
            }
           
            _muteIconGo.SetActive(user.GotGag);
            _battleIconGo.SetActive(user.IsInCombat);
            // When the mute icon is shown, the rest of the row moves right by 20 units; otherwise
            // it sits at 0.
            _everythinElseRect.offsetMin = new Vector2(user.GotGag ? 20 : 0, _everythinElseRect.offsetMin.y);
        }

        private void onHeroRace(ActorRace heroRace)
        {
            // Offline users get the offline color. An online user who is a neighbour and not the
            // hero gets a "there" color, and any other online user gets a "here" color. Each of
            // these has a hostile variant, used when the hero's race is a rival of the user's
            // race.
            _name.color = User.IsOnline ? (User.IsNeighbour && User.Nick != _heroNick.Value) ? (heroRace.IsRivalTo(User.Race) ? _onlineThereAndHostileColor : _onlineThereColor) : 
                                                                                                (heroRace.IsRivalTo(User.Race) ? _onlineHereAndHostileColor : _onlineHereColor) : 
                                          _offlineColor;
        }

        public void ShowGagHint()
        {
            // The remaining time is User.GagTime divided by 60 before the minute suffix; e.g. 120
            // is shown as 2.
            _hintsManager.ShowHint($"{User.GagReason}. {localization.GetLocalizedString("ChatList.gag_left")} {User.GagTime / 60}{localization.GetLocalizedString("ChatList.gag_minute")}");
        }

        public void ShowClanHint()
        {
            _hintsManager.ShowHint($"{localization.GetLocalizedString("ChatList.clan_icon_hint_prefix")}{User.Clan}");
        }

        public void ShowRankHint()
        {
            _hintsManager.ShowHint($"{localization.GetLocalizedString("ChatList.rank_icon_hint_prefix")}{User.Rank.Text}");
        }

        public void HideHint()
        {
            _hintsManager.CloseHint();
        }

        public void OpenClanExternal()
        {
            if (User.ClanLink == null)
                return;
            string clanUrl = mainProvider.GetMainHostUrl() + "/" + User.ClanLink;
            // Backslashes are escaped before quotes. In the other order, the backslashes added in
            // front of quotes would be doubled again and the JavaScript string literal would
            // break.
            Application.ExternalEval("window.open(\"" + clanUrl.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\")");
        }

        public void OnInfoButtonClick()
        {
            // Publishes the user id; other code listens on this shared value to show the player's
            // info.
            _infoButtonsClicks.Publish(User.Id);
        }

        public void OnRowOver()
        {
            _rowBackground.color = _rowBgColor;
        }

        public void OnRowNotOver()
        {
            _rowBackground.color = Color.clear;
        }

        /// <summary>
        /// Every subscription is disposed and nulled so the guards in initializeNow allow new ones
        /// when the row is reused.
        /// </summary>
        internal void Deinitialize()
        {
            _clanImageCT?.Dispose();
            _clanImageCT = null;

            _rankImageCT?.Dispose();
            _rankImageCT = null;

            _heroRaceCT?.Dispose();
            _heroRaceCT = null;

            _clan.sprite = null;
            _rank.sprite = null;

            // The row's images are taken off every pending list, so a download that finishes later
            // does not put an old user's icon into a reused row.
            foreach (var loadingImages in _loadingImagesDict.Values)
            {
                loadingImages.Remove(_clan);
                loadingImages.Remove(_rank);
            }
            // LoadTextureData may have hidden these images while they waited, so they are shown
            // again for the next use.
            _clan.enabled = true;
            _rank.enabled = true;

            User = null;
        }

        /// <summary>
        /// Resolves a sprite for img in one of three ways: a cached sprite is used at once; a path
        /// already downloading gets img added to its wait list; otherwise a new download starts
        /// with img as the first waiter.
        /// </summary>
        private void LoadTextureData(Image img, string path)
        {
            if (_loadedImagesDict.ContainsKey(path))
            {
                img.sprite = _loadedImagesDict[path];
                img.enabled = true;
            }
            else if (_loadingImagesDict.ContainsKey(path))
            {
                _loadingImagesDict[path].Add(img);
            }
            else
            {
                _loadingImagesDict[path] = new List<Image>() { img };

                // The image stays hidden until the texture arrives, so no old or empty sprite
                // shows in the meantime.
                img.enabled = false;
                
                textureProvider.GetRemoteTextureAsync(path, (Texture2D texture) =>
                {
                    // The sprite covers the whole texture, with a centered pivot and 1 pixel per
                    // unit.
                    var result = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new Vector2(0.5F, 0.5F), 1f);
                    // The sprite is cached before the waiters are served, so later calls take the
                    // first branch even though the path's key stays in _loadingImagesDict.
                    _loadedImagesDict[path] = result;

                    List<Image> loadingImages = _loadingImagesDict[path];
                    foreach (var uiImage in loadingImages)
                    {
                        // Entries may be null if the Image object was destroyed while the download
                        // ran.
                        if (uiImage != null)
                        {
                            uiImage.sprite = result;
                            uiImage.enabled = true;
                        }
                    }
                    // Emptying the shared list means any late Remove calls from Deinitialize have
                    // nothing left to find.
                    loadingImages.Clear();
                    loadingImages = null;
                }, false);
            }
        }
    }
}
