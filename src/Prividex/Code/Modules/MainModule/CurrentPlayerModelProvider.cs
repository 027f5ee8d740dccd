using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.MainData;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Modules.Restart.RestartAbstractions;
using UnityEngine;
using PlayerDataAbstractions = Prividex.Code.Common.Abstractions.PlayerData;

namespace Prividex.Code.Modules.MainModule
{
    /// <summary>
    /// Keeps the model of the signed-in player: loads the player data once signed in, again when asked
    /// (after a purchase, a soft restart or another sign-in), and the textures the data name from the
    /// statics host. It is ready, for the application start, once the model is first populated.
    /// </summary>
    internal class CurrentPlayerModelProvider : MonoBehaviour, ICurrentPlayerModelProvider, PlayerDataAbstractions.ICurrentPlayerModelProvider,
        IUncertainPlayerModelProvider, PlayerDataAbstractions.IUncertainPlayerModelProvider, ICurrentPlayerModelUpdater,
        PlayerDataAbstractions.ICurrentPlayerModelUpdater, IMustReadyOnApplicationStart, ISoftRestartInstructionResponder
    {
        [SerializeField]
        private AbstractConvergence convergence;

        private readonly PlayerModel model = new PlayerModel();

        /// <summary>The image path each texture was last asked for, so an unchanged one is not loaded again.</summary>
        private readonly Dictionary<Action<Texture2D, string>, string> shownImages = new Dictionary<Action<Texture2D, string>, string>();

        public event Action OnReady;

        public bool IsReady { get; private set; }

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        public PlayerModel GetPlayerModel() => model;

        IPlayerModel ICurrentPlayerModelProvider.GetPlayerModel() => model;

        IPlayerModel IUncertainPlayerModelProvider.GetPlayerModel() => model;

        PlayerDataAbstractions.IPlayerModel PlayerDataAbstractions.ICurrentPlayerModelProvider.GetPlayerModel() => model;

        PlayerDataAbstractions.IPlayerModel PlayerDataAbstractions.IUncertainPlayerModelProvider.GetPlayerModel() => model;

        public void ReadyUp()
        {
            StartCoroutine(ReadyUpCoroutine());
        }

        /// <summary>
        /// Waits for the main data provider, which is ready once signed in, loads the top data (whose
        /// AccIco is the account frame) and the player data, and is ready when the model is populated.
        /// </summary>
        private IEnumerator ReadyUpCoroutine()
        {
            var mainDataProvider = convergence.Ask<IMainDataProvider>();
            while (!mainDataProvider.IsReady)
            {
                yield return null;
            }

            // A later sign-in (after a logout) may be another player's.
            convergence.Ask<IAuthentication>().OnAuthenticated += LoadAll;
            LoadAll();

            while (!model.IsPopulated)
            {
                yield return null;
            }

            IsReady = true;
            OnReady?.Invoke();
        }

        private void LoadAll()
        {
            convergence.Ask<IMainDataProvider>().LoadTopDataAsync(data => ShowImage(data.AccountFrameImagePath, model.SetAccountFrameTexture));
            UpdateCurrentPlayerModel();
        }

        public void UpdateCurrentPlayerModel()
        {
            var url = convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/persxml.php?mode=user_info";
            convergence.Ask<IXmlLoader>().FetchAsync(url, HandlePlayerData, error => Debug.LogError("Player data failed to load. " + error), false);
        }

        public void RespondToSoftRestartInstruction() => UpdateCurrentPlayerModel();

        private void HandlePlayerData(XDocument data)
        {
            model.Populate(data);
            ShowImage(model.AvatarImageName, model.SetAvatar);
            ShowImage(model.CombatAvatarImageName, model.SetCombatAvatar);
            ShowImage(model.ClanImagePath, model.SetClanTexture);
            ShowImage(model.RankImagePath, model.SetRankTexture);
            convergence.AskAll<ICurrentPlayerModelChangeResponder>().ForEach(responder => responder.RespondToCurrentPlayerModelChange());
            convergence.AskAll<PlayerDataAbstractions.ICurrentPlayerModelChangeResponder>().ForEach(responder => responder.RespondToCurrentPlayerModelChange());
        }

        /// <summary>
        /// Hands the texture at the statics host's path to show, once loaded, when the path changed. As
        /// with the battle's avatars, a .swf or .webm name is a video: its .webm url is handed instead. An
        /// empty path or a failed load hands nothing (null).
        /// </summary>
        private void ShowImage(string path, Action<Texture2D, string> show)
        {
            if (shownImages.TryGetValue(show, out var shownPath) && shownPath == path)
            {
                return;
            }

            shownImages[show] = path;
            if (string.IsNullOrEmpty(path))
            {
                show(null, null);
                return;
            }

            var url = convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl() + path;
            if (url.Contains(".swf") || url.Contains(".webm"))
            {
                show(null, url.Replace(".swf", ".webm"));
                return;
            }

            // A texture that arrives after the path changed again is dropped.
            convergence.Ask<ITexturesFactory>().GetRemoteTextureAsync(new RunData
            {
                Url = url,
                TextureHandler = texture => { if (shownImages[show] == path) show(texture, null); },
                ErrorHandler = () => { if (shownImages[show] == path) show(null, null); }
            });
        }
    }
}
