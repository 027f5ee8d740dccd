/*
 * Drives the player nameplate from an IGameModel and an IPlayerModel. It shows or hides the panel
 * by game state, fills the health, experience and valor bars with their hint texts, and sets the
 * nickname, level, clan, rank, frame and avatar images. Setup has two halves that may arrive in
 * either order: Start caches the hint templates and resets the visuals, and SetModels supplies the
 * models. Whichever of the two happens second calls OkGo, which subscribes to model events and
 * performs a full refresh. The avatar comes either from a texture or from a video URL, played
 * through a managed video player into a render texture.
 */
using System.Collections.Generic;
using System.Globalization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using Prividex.Code.Common.Interfaces.PlayerData;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Prividex.Code.Modules.UI.Frame.PlayerNameplate
{
public class PlayerNameplateView : ConvergedMonoBehaviour
{
    [SerializeField] private PlayerNameplateBindings bindings;

    private IPlayerModel currentPlayerModel;

    private IGameModel gameModel;
    private bool started;

    /// <summary>
    /// Game states in which the nameplate root is hidden; in any state not listed, it is shown.
    /// </summary>
    private List<GameStates> invisibilityList;

    private string healthHintFormat;
    private string experienceHintFormat;
    private string valorHintFormat;

    private IManagedManualVideoPlayer avatarVideoPlayer;

    private void Start()
    {
        invisibilityList = new List<GameStates>
        {
            GameStates.MainMenu,
            GameStates.Loader,
            GameStates.Battle,
            GameStates.Undefined,
            GameStates.Auction
        };

        // The hint texts authored in the scene are read once and kept as templates containing
        // %current% and %total%. The hinters' texts are later overwritten with filled-in copies,
        // so the templates have to be captured here, before any update runs.
        healthHintFormat = bindings.HealthHinter.GetModel().Text;
        experienceHintFormat = bindings.ExpirienceHinter.GetModel().Text;
        valorHintFormat = bindings.ValorHinter.GetModel().Text;

        bindings.AvatarImage.enabled = false;
        bindings.ClanImage.color = Color.clear;
        bindings.NameplateRoot.SetActive(false);
        bindings.RankPanelRoot.SetActive(false);

        started = true;

        // Covers the case where SetModels ran before Start.
        if (gameModel != null && currentPlayerModel != null)
        {
            OkGo();
        }
    }

    public void SetModels(IGameModel newGameModel, IPlayerModel newCurrentPlayerModel)
    {
        gameModel = newGameModel;
        currentPlayerModel = newCurrentPlayerModel;

        // Before Start has run, the models are only stored, and Start completes the setup.
        if (started)
        {
            OkGo();
        }
    }

    private void OkGo()
    {
        // Health, avatar, frame, clan and rank have dedicated events; all other fields are
        // refreshed only through OnAllChanged.
        gameModel.OnGameStateChange += UpdateRootVisibility;

        currentPlayerModel.OnCurrentHealthChange += UpdateHealthBar;

        currentPlayerModel.OnAllChanged += UpdateFromModels;
        currentPlayerModel.OnCombatAvatarChange += UpdateAvatar;
        currentPlayerModel.OnAccountFrameTextureChange += UpdateFrame;
        currentPlayerModel.OnClanTextureChange += UpdateClan;
        currentPlayerModel.OnRankTextureChange += UpdateRank;

        UpdateFromModels();
    }

    private void UpdateFromModels()
    {
        // The frame image is not part of this refresh; it changes only on
        // OnAccountFrameTextureChange.
        UpdateRootVisibility();
        UpdateAvatar();
        UpdateClan();
        UpdateRank();
        UpdateTexts();
        UpdateBars();
    }

    private void UpdateRank()
    {
        bindings.RankHinter.GetModel().Text = currentPlayerModel.RankName;

        if (currentPlayerModel.RankTexture != null)
        {
            bindings.RankImage.texture = currentPlayerModel.RankTexture;
            bindings.RankPanelRoot.SetActive(true);
        }
        else
        {
            bindings.RankPanelRoot.SetActive(false);
        }
    }

    private void UpdateClan()
    {
        bindings.ClanHinter.GetModel().Text = currentPlayerModel.ClanName;

        if (currentPlayerModel.ClanTexture != null)
        {
            bindings.ClanImage.texture = currentPlayerModel.ClanTexture;
            bindings.ClanImage.color = Color.white;
        }
        else
        {
            bindings.ClanImage.color = Color.clear;
        }
    }

    private void UpdateBars()
    {
        UpdateHealthBar();

        // The float cast keeps the division fractional: current 250 and maximum 1000 give a fill
        // of 0.25.
        bindings.ExperienceBar.fillAmount =
            (float) currentPlayerModel.CurrentExperience / currentPlayerModel.MaximumExperience;
        // With a template such as "%current%/%total%", the values 250 and 1000 produce "250/1000".
        bindings.ExpirienceHinter.GetModel().Text = experienceHintFormat
            .Replace("%current%", currentPlayerModel.CurrentExperience.ToString())
            .Replace("%total%", currentPlayerModel.MaximumExperience.ToString());

        bindings.ValorBar.fillAmount = (float) currentPlayerModel.CurrentValor / currentPlayerModel.MaximumValor;
        bindings.ValorHinter.GetModel().Text = valorHintFormat
            .Replace(
                "%current%",
                currentPlayerModel.CurrentValor.ToString(CultureInfo.InvariantCulture)
            )
            .Replace("%total%", currentPlayerModel.MaximumValor.ToString());
    }

    private void UpdateHealthBar()
    {
        // Same scheme as the experience bar: 30 of 120 health gives a fill of 0.25.
        bindings.HealthBar.fillAmount = (float) currentPlayerModel.CurrentHealth / currentPlayerModel.MaximumHealth;
        bindings.HealthHinter.GetModel().Text = healthHintFormat.Replace(
                "%current%",
                currentPlayerModel.CurrentHealth.ToString(CultureInfo.InvariantCulture)
            )
            .Replace("%total%", currentPlayerModel.MaximumHealth.ToString());
    }


    private void UpdateTexts()
    {
        UpdateNickname();
        UpdateLevel();
    }

    private void UpdateLevel()
    {
        bindings.Level.text = currentPlayerModel.Level.ToString();
    }

    private void UpdateNickname()
    {
        bindings.Nickname.text = currentPlayerModel.Nickname;
    }

    private void UpdateRootVisibility()
    {
        // During GameStates.Battle, for example, the root is deactivated, and moving to any state
        // outside the list reactivates it.
        bindings.NameplateRoot.SetActive(!invisibilityList.Contains(gameModel.GameState));
    }

    private void UpdateFrame()
    {
        if (currentPlayerModel.AccountFrameTexture != null)
        {
            bindings.FrameImage.texture = currentPlayerModel.AccountFrameTexture;
            bindings.FrameImage.enabled = true;
        }
        else
        {
            bindings.FrameImage.enabled = false;
        }
    }

    /// <summary>
    /// A texture takes precedence over a video URL; with neither, the avatar is hidden. The previous
    /// video player and its render texture are released first.
    /// </summary>
    private void UpdateAvatar()
    {
        if (avatarVideoPlayer != null)
        {
            avatarVideoPlayer.Stop();
            avatarVideoPlayer.DestroySelf();
            avatarVideoPlayer = null;
        }
        // Any RenderTexture currently on the image is destroyed, which includes one created by
        // PlayVideo for an earlier video.
        if (bindings.AvatarImage.texture is RenderTexture renderTexture)
        {
            Destroy(renderTexture);
        }

        if (currentPlayerModel.CombatAvatarTexture != null)
        {
            bindings.AvatarImage.texture = currentPlayerModel.CombatAvatarTexture;
            bindings.AvatarImage.enabled = true;
        }
        else if (currentPlayerModel.CombatAvatarVideoUrl != null)
        {
            // The image stays hidden until preparation completes and a render texture has been
            // attached.
            bindings.AvatarImage.enabled = false;

            // Each call with a video URL creates another player on this object; the earlier one
            // and its render texture were released above.
            var videoPlayer = avatarVideoPlayer = Convergence.Ask<IManagedVideoPlayerFactory>()
                .ProduceManualVideoPlayer(gameObject);
            videoPlayer.OnPrepareComplete += PlayVideo;
            videoPlayer.Source = VideoSource.Url;
            videoPlayer.Url = currentPlayerModel.CombatAvatarVideoUrl;
            videoPlayer.Prepare();

            // A local function captures this particular player and then unsubscribes itself, so it
            // runs once per prepare.
            void PlayVideo()
            {
                videoPlayer.OnPrepareComplete -= PlayVideo;
                videoPlayer.Play();

                // The render texture uses the video's own width and height, which are known only
                // after preparation, and has no depth buffer (0).
                var rt = new RenderTexture(
                    (int) videoPlayer.Width, (int) videoPlayer.Height,
                    0);
                videoPlayer.TargetTexture = rt;
                bindings.AvatarImage.texture = rt;
                bindings.AvatarImage.enabled = true;
            }
        }
        else
        {
            bindings.AvatarImage.enabled = false;
        }
    }
}
}
