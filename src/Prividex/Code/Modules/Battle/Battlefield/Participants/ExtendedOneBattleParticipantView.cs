/*
 * Extends the basic battle participant display with a nameplate, an avatar that is either a still
 * texture or a video, health text with a hover hint, and per-kind mana counters that tween between
 * values. The Model setter moves event subscriptions from the old model to the new one and
 * redraws, and the GameMode setter clears and redraws everything. While the mode is NotSet, the
 * update methods return early and the avatar stays hidden, so nothing is drawn until a mode is
 * assigned. Setup must run before any mana update because it builds the lookup tables that
 * UpdateClientManas and Clear use. Start captures the base hint texts that the health and mana
 * hints later extend with numbers.
 */
using System;
using System.Collections.Generic;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Prividex.Code.Modules.Battle.Battlefield.Participants
{
    internal class ExtendedOneBattleParticipantView : BasicOneBattleParticipantView
    {
        [SerializeField] private GameObject nameplateGroup = null;
        [SerializeField] private RawImage avatarImage = null;
        [SerializeField] private TextMeshProUGUI healthPointsField = null;
        /// <summary>
        /// When true, the health text goes through NumbersAbbreviator; when false it shows the full
        /// integer.
        /// </summary>
        [SerializeField] private bool abbreviateHealthPoints = false;
        [SerializeField] private GameObject healthOrbHinterGameObject = null;
        /// <summary>
        /// The three base mana kinds and their Super variants share these ruby, aqua and emerald
        /// fields, and the game mode decides which of each pair writes to them.
        /// </summary>
        [SerializeField] private TextMeshProUGUI manaRubyField = null;
        [SerializeField] private TextMeshProUGUI manaAquaField = null;
        [SerializeField] private TextMeshProUGUI manaEmeraldField = null;
        [SerializeField] private TextMeshProUGUI manaYellowField = null;
        [SerializeField] private TextMeshProUGUI manaVioletField = null;
        [SerializeField] private TextMeshProUGUI manaPinkField = null;
        [SerializeField] private GameObject redManaHinterGameObject = null;
        [SerializeField] private GameObject blueManaHinterGameObject = null;
        [SerializeField] private GameObject greenManaHinterGameObject = null;
        
        /// <summary>
        /// Holds the value each mana field currently shows. The tween getter reads it and the
        /// setter writes it, so a new tween always starts from what is on screen. Clear does not
        /// reset it.
        /// </summary>
        private Dictionary<ManaKinds, int> manaKindToValueForTween;
        /// <summary>
        /// Holds at most one running tween per kind. An entry is killed and removed when a newer
        /// value arrives, or removed by the tween's own completion callback.
        /// </summary>
        private Dictionary<ManaKinds, ITween> manaKindToTween;
        private Dictionary<ManaKinds, TextMeshProUGUI> manaKindToTextField;
        /// <summary>
        /// Only Red, Blue and Green have hinters, so the other kinds get no hint text updates.
        /// </summary>
        private Dictionary<ManaKinds, ISimpleHintInvoker> manaKindToHinter;
        /// <summary>
        /// Filled in Start with each hinter's original text, which the mana setter uses as the
        /// prefix before appending an exact value.
        /// </summary>
        private Dictionary<ManaKinds, string> manaKindToHinterPreText;

        /// <summary>
        /// Each read calls GetComponent again and yields null when the game object is unassigned.
        /// </summary>
        private ISimpleHintInvoker HealthOrbHinter =>
            healthOrbHinterGameObject ? healthOrbHinterGameObject.GetComponent<ISimpleHintInvoker>() : null;
        
        private ISimpleHintInvoker RedManaHinter =>
            redManaHinterGameObject ? redManaHinterGameObject.GetComponent<ISimpleHintInvoker>() : null;
        
        private ISimpleHintInvoker BlueManaHinter =>
            blueManaHinterGameObject ? blueManaHinterGameObject.GetComponent<ISimpleHintInvoker>() : null;
        
        private ISimpleHintInvoker GreenManaHinter =>
            greenManaHinterGameObject ? greenManaHinterGameObject.GetComponent<ISimpleHintInvoker>() : null;

        /// <summary>
        /// The health hint's original text, read once in Start and used as the prefix for the
        /// current/maximum readout.
        /// </summary>
        private string healthOrbHinterPreText;

        private IManagedManualVideoPlayer avatarVideoPlayer;

        private GameModes gameMode;
        /// <summary>
        /// The mode before the most recent change. PerformFloatingHealth checks it to skip the
        /// floating number on the first health draw after leaving NotSet, then sets it to the
        /// current mode.
        /// </summary>
        private GameModes lastGameMode;
        
        /// <summary>
        /// Builds the per-kind tables. The hinters are resolved here, so the hinter game objects
        /// must already be assigned when Setup runs.
        /// </summary>
        internal override void Setup(bool isFriendly)
        {
            base.Setup(isFriendly);
            manaKindToTween = new Dictionary<ManaKinds, ITween>();
            // All nine kinds are seeded with 0 so the tween getter's indexer always finds a key,
            // and the first real value tweens up from zero.
            manaKindToValueForTween = new Dictionary<ManaKinds, int>
            {
                { ManaKinds.Red, 0 },
                { ManaKinds.Blue, 0 },
                { ManaKinds.Green, 0 },
                { ManaKinds.SuperRed, 0 },
                { ManaKinds.SuperBlue, 0 },
                { ManaKinds.SuperGreen, 0 },
                { ManaKinds.Yellow, 0 },
                { ManaKinds.Violet, 0 },
                { ManaKinds.Pink, 0 }
            };
            manaKindToTextField = new Dictionary<ManaKinds, TextMeshProUGUI>
            {
                { ManaKinds.Red, manaRubyField },
                { ManaKinds.Blue, manaAquaField },
                { ManaKinds.Green, manaEmeraldField },
                { ManaKinds.SuperRed, manaRubyField },
                { ManaKinds.SuperBlue, manaAquaField },
                { ManaKinds.SuperGreen, manaEmeraldField },
                { ManaKinds.Yellow, manaYellowField },
                { ManaKinds.Violet, manaVioletField },
                { ManaKinds.Pink, manaPinkField }
            };
            manaKindToHinter = new Dictionary<ManaKinds, ISimpleHintInvoker>
            {
                { ManaKinds.Red, RedManaHinter },
                { ManaKinds.Blue, BlueManaHinter },
                { ManaKinds.Green, GreenManaHinter }
            };
        }

        /// <summary>
        /// Hides the nameplate until UpdateClientMainThings shows it under a set game mode.
        /// </summary>
        private void Start()
        {
            if (nameplateGroup != null)
            {
                nameplateGroup.SetActive(false);
            }
            
            // The hint texts are read once here, before any numbers are appended, so later updates
            // can rebuild each text from the clean prefix instead of extending it again.
            healthOrbHinterPreText = HealthOrbHinter?.GetModel().Text;
            manaKindToHinterPreText = new Dictionary<ManaKinds, string>
            {
                { ManaKinds.Red, RedManaHinter?.GetModel()?.Text },
                { ManaKinds.Blue, BlueManaHinter?.GetModel()?.Text },
                { ManaKinds.Green, GreenManaHinter?.GetModel()?.Text }
            };
        }

        public override OneBattleParticipantModel Model
        {
            // Unsubscribes from the previous model before the base swaps it, so that model's
            // events no longer redraw this view.
            set
            {
                if (ModelBackingField != null)
                {
                    ModelBackingField.OnExtendedDataChange -= UpdateClientExtendedThings;
                    ModelBackingField.OnManaChange -= UpdateClientManas;
                    ModelBackingField.OnAvatarChange -= UpdateAvatar;
                }

                base.Model = value;
                
                // A null model clears the whole view and leaves no subscriptions in place.
                if (ModelBackingField == null)
                {
                    Clear();
                    return;
                }
                
                ModelBackingField.OnExtendedDataChange += UpdateClientExtendedThings;
                ModelBackingField.OnManaChange += UpdateClientManas;
                ModelBackingField.OnAvatarChange += UpdateAvatar;
                
                // Draws manas and the avatar for the new model right away, without waiting for its
                // next change event.
                UpdateClientExtendedThings();
            }
        }

        internal GameModes GameMode
        {
            // Setting the same mode again is ignored, so no redraw and no change to lastGameMode
            // happen.
            set
            {
                if (gameMode == value)
                {
                    return;
                }

                lastGameMode = gameMode;
                gameMode = value;
                UpdateGameMode();
            }
        }

        /// <summary>
        /// The avatar is rebuilt on every change and the previous video player and its render texture
        /// are always destroyed first. A still texture takes precedence over a video URL.
        /// </summary>
        private void UpdateAvatar()
        {
            if (avatarVideoPlayer != null)
            {
                avatarVideoPlayer.Stop();
                avatarVideoPlayer.DestroySelf();

                avatarVideoPlayer = null;
            }
            
            MyAssert.IsNotNull(ModelBackingField, "ExtendedOneBattleParticipantView, UpdateAvatar, ModelBackingField");
            MyAssert.IsNotNull(avatarImage, "ExtendedOneBattleParticipantView, UpdateAvatar, avatarImage");
            // Frees the render texture left by a previous video avatar before the image gets a new
            // source.
            if (avatarImage.texture is RenderTexture renderTexture)
            {
                Destroy(renderTexture);
            }
            
            // With mode NotSet, or with neither a texture nor a URL, the avatar is hidden.
            if ((ModelBackingField.AvatarTexture != null || ModelBackingField.AvatarVideoUrl != null) && gameMode != GameModes.NotSet)
            {
                if (ModelBackingField.AvatarTexture != null)
                {
                    avatarImage.texture = ModelBackingField.AvatarTexture;
                    avatarImage.SetNativeSize();
                    avatarImage.enabled = true;
                    return;
                }

                if (ModelBackingField.AvatarVideoUrl != null)
                {
                    // The image stays hidden until the video finishes preparing and has a render
                    // texture to show.
                    avatarImage.enabled = false;
                    
                    // Convergence.Ask supplies the video player factory, and the player it
                    // produces is attached to this view's game object.
                    MyAssert.IsNotNull(Convergence, "ExtendedOneBattleParticipantView, UpdateAvatar, avatarImage");
                    var playerFactory = Convergence.Ask<IManagedVideoPlayerFactory>();
                    MyAssert.IsNotNull(playerFactory, "ExtendedOneBattleParticipantView, UpdateAvatar, playerFactory");

                    avatarVideoPlayer = playerFactory.ProduceManualVideoPlayer(gameObject);
                    MyAssert.IsNotNull(avatarVideoPlayer, "ExtendedOneBattleParticipantView, UpdateAvatar, avatarVideoPlayer");

                    // The handler is attached before Prepare is called, so the completion event
                    // reaches it.
                    avatarVideoPlayer.OnPrepareComplete += VideoAvatarPlayerTextureHandler;
                    avatarVideoPlayer.Source = VideoSource.Url;
                    avatarVideoPlayer.Url = ModelBackingField.AvatarVideoUrl;
                    avatarVideoPlayer.Prepare();
                }
                else
                {
                    avatarImage.enabled = false;
                }
            }
            else
            {
                avatarImage.enabled = false;
            }
        }


        /// <summary>
        /// Runs when preparation completes. It unsubscribes so it handles only this one
        /// preparation, starts playback, and creates a render texture the size of the video with no
        /// depth buffer. That texture is destroyed by the next UpdateAvatar or Clear.
        /// </summary>
        private void VideoAvatarPlayerTextureHandler()
        {
            MyAssert.IsNotNull(avatarVideoPlayer, "ExtendedOneBattleParticipantView, UpdateAvatar, avatarVideoPlayer 2");
            avatarVideoPlayer.OnPrepareComplete -= VideoAvatarPlayerTextureHandler;
            avatarVideoPlayer.Play();
            
            var texture = new RenderTexture((int) avatarVideoPlayer.Width, (int) avatarVideoPlayer.Height, 0);
            avatarVideoPlayer.TargetTexture = texture;
            MyAssert.IsNotNull(avatarImage, "ExtendedOneBattleParticipantView, UpdateAvatar, avatarImage 2");
            avatarImage.texture = texture;
            avatarImage.SetNativeSize();
            avatarImage.enabled = true;
        }

        /// <summary>
        /// Clears everything first, then redraws the main, extended and health parts for the new
        /// mode when a model is present.
        /// </summary>
        private void UpdateGameMode()
        {
            Clear();
            if (ModelBackingField != null)
            {
                UpdateClientMainThings();
                UpdateClientExtendedThings();
                UpdateClientHealth();
            }
        }

        public override void Clear()
        {
            // Stops and destroys the video player, then kills every mana tween, before resetting
            // the texts and the avatar.
            base.Clear();
            if (avatarVideoPlayer != null)
            {
                avatarVideoPlayer.Stop();
                avatarVideoPlayer.DestroySelf();

                avatarVideoPlayer = null;
            }
            if (nameplateGroup != null)
            {
                nameplateGroup.SetActive(false);
            }
            // The tween table is null until Setup has run, hence the check.
            if (manaKindToTween != null)
            {
                foreach (var v in manaKindToTween.Values)
                {
                    v.Kill();
                }
                manaKindToTween.Clear();
            }
            MyAssert.IsNotNull(healthPointsField, "ExtendedOneBattleParticipantView, Clear, healthPointsField");
            MyAssert.IsNotNull(manaRubyField, "ExtendedOneBattleParticipantView, Clear, manaRubyField");
            MyAssert.IsNotNull(manaAquaField, "ExtendedOneBattleParticipantView, Clear, manaAquaField");
            MyAssert.IsNotNull(manaEmeraldField, "ExtendedOneBattleParticipantView, Clear, manaEmeraldField");
            // Only health and the ruby, aqua and emerald fields are reset here.
            healthPointsField.text = manaRubyField.text = manaAquaField.text = manaEmeraldField.text = null;
            MyAssert.IsNotNull(avatarImage, "ExtendedOneBattleParticipantView, Clear, avatarImage");
            if (avatarImage.texture is RenderTexture renderTexture)
            {
                Destroy(renderTexture);
            }
            avatarImage.texture = null;
            avatarImage.enabled = false;
        }

        /// <summary>
        /// With no mode set, the base drawing is skipped and the nameplate stays hidden.
        /// </summary>
        protected override void UpdateClientMainThings()
        {
            if (gameMode == GameModes.NotSet) return;
            base.UpdateClientMainThings();
            if (nameplateGroup != null)
            {
                nameplateGroup.SetActive(true);
            }
        }
        
        /// <summary>
        /// Refreshes both the mana counters and the avatar, and is also the handler for the model's
        /// extended-data event.
        /// </summary>
        private void UpdateClientExtendedThings()
        {
            if (gameMode == GameModes.NotSet || ModelBackingField == null)
            {
                return;
            }
            UpdateClientManas();
            UpdateAvatar();
        }

        protected override void PerformFloatingHealth()
        {
            // Example: last 500, current 430 gives -70, and a floating text set up with -70 is
            // spawned inside floatingTextRestrain's RectTransform.
            var deltaValue = ModelBackingField.CurrentHealthPoints - LastHealthPoints;
            // No floating text appears when the previous mode was NotSet, when LastHealthPoints is
            // 0, when no prefab is assigned, or when the value did not change.
            if (lastGameMode != GameModes.NotSet && LastHealthPoints != 0
                                                  && floatingHealthChangeText != null && deltaValue != 0)
            {
                var restrainRect = floatingTextRestrain.GetComponent<RectTransform>();

                var floatingHealthText =
                    Instantiate(floatingHealthChangeText, restrainRect, false);
                floatingHealthText.Run();
                floatingHealthText.Setup(deltaValue);
                floatingHealthText.Animate();
            }

            // The stored values are updated whether or not a floating text was shown, so the next
            // delta is measured from here.
            LastHealthPoints = ModelBackingField.CurrentHealthPoints;
            lastGameMode = gameMode;
        }

        private void UpdateClientManas()
        {
            if (gameMode == GameModes.NotSet)
            {
                return;
            }
            
            MyAssert.IsNotNull(ModelBackingField, "ExtendedOneBattleParticipantView, UpdateClientManas, ModelBackingField");
            MyAssert.IsNotNull(manaKindToTextField, "ExtendedOneBattleParticipantView, UpdateClientManas, manaKindToTextField");
            MyAssert.IsNotNull(manaKindToTween, "ExtendedOneBattleParticipantView, UpdateClientManas, manaKindToTween");
            MyAssert.IsNotNull(Tweener, "ExtendedOneBattleParticipantView, UpdateClientManas, Tweener");
            MyAssert.IsNotNull(manaKindToValueForTween, "ExtendedOneBattleParticipantView, UpdateClientManas, manaKindToValueForTween");
            MyAssert.IsNotNull(manaKindToHinter, "ExtendedOneBattleParticipantView, UpdateClientManas, manaKindToHinter");
            MyAssert.IsNotNull(manaKindToHinterPreText, "ExtendedOneBattleParticipantView, UpdateClientManas, manaKindToHinterPreText");
            
            if (ModelBackingField.CurrentManaPointsByKind != null)
            {
                foreach (var kindToManaPair in ModelBackingField.CurrentManaPointsByKind)
                {
                    // Classic mode skips the three Super kinds and Advanced mode skips the three
                    // base kinds, so each shared field is driven by one kind only. For example, in
                    // Classic with Red 5 and SuperRed 2, only Red's 5 reaches the ruby field. Any
                    // mode other than Classic or Advanced throws, because NotSet already returned
                    // above.
                    switch (gameMode)
                    {
                        case GameModes.Classic when kindToManaPair.Key == ManaKinds.SuperRed
                                                    || kindToManaPair.Key == ManaKinds.SuperBlue
                                                    || kindToManaPair.Key == ManaKinds.SuperGreen:
                        case GameModes.Advanced when kindToManaPair.Key == ManaKinds.Red
                                                     || kindToManaPair.Key == ManaKinds.Blue
                                                     || kindToManaPair.Key == ManaKinds.Green:
                            continue;
                        case GameModes.Classic:
                        case GameModes.Advanced:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    // Kinds with no table entry are skipped, and so are kinds whose field is
                    // unassigned or destroyed, through Unity's object-to-bool check.
                    if (manaKindToTextField.TryGetValue(kindToManaPair.Key, out var text) && text)
                    {
                        // A running tween for this kind is killed and dropped, so the new tween
                        // starts from the value the old one last wrote.
                        if (manaKindToTween.ContainsKey(kindToManaPair.Key))
                        {
                            manaKindToTween[kindToManaPair.Key].Kill();
                            MyAssert.IsTrue(manaKindToTween.ContainsKey(kindToManaPair.Key), "ExtendedOneBattleParticipantView, UpdateClientManas, manaKindToTween");
                            manaKindToTween.Remove(kindToManaPair.Key);
                        }

                        // The getter and setter capture this iteration's pair, so each tween reads
                        // and writes only its own kind.
                        int TweenerGetter()
                        {
                            MyAssert.IsTrue(manaKindToValueForTween.ContainsKey(kindToManaPair.Key), "ExtendedOneBattleParticipantView, Getter, manaKindToValueForTween");
                            return manaKindToValueForTween[kindToManaPair.Key];
                        }

                        void TweenerSetter(int newValue)
                        {
                            MyAssert.IsTrue(manaKindToTextField.ContainsKey(kindToManaPair.Key), "ExtendedOneBattleParticipantView, Setter, manaKindToTextField");
                            // The setter writes the abbreviated text and stores the raw value, so
                            // the getter reports the tween's progress.
                            manaKindToTextField[kindToManaPair.Key].text = NumbersAbbreviator.Abbreviate(newValue, false);
                            manaKindToValueForTween[kindToManaPair.Key] = newValue;
                            
                            manaKindToHinter.TryGetValue(kindToManaPair.Key, out var hinter);
                            manaKindToHinterPreText.TryGetValue(kindToManaPair.Key, out var hinterPreText);
                            if (hinter != null)
                            {
                                var simpleHintModel = hinter.GetModel();
                                MyAssert.IsNotNull(simpleHintModel, "ExtendedOneBattleParticipantView, Setter, simpleHintModel");
                                // At 1000 or more the field shows an abbreviation, so the hint
                                // appends the exact number. For example, 1500 becomes the prefix
                                // followed by ": 1500", while 999 shows the bare prefix.
                                if (newValue >= 1000)
                                {
                                    simpleHintModel.Text = hinterPreText + $": {newValue}";
                                }
                                else
                                {
                                    simpleHintModel.Text = hinterPreText;
                                }
                            }
                        }

                        // When the shown value already matches, the setter is called directly to
                        // refresh the text and hint without starting a tween.
                        if (TweenerGetter() == kindToManaPair.Value)
                        {
                            TweenerSetter(kindToManaPair.Value);
                            continue;
                        }

                        // Tweens from the shown value to the new one over
                        // Timings.ManaPointsUpdate. The completion callback removes the finished
                        // tween from the table.
                        var tween = Tweener.TweenAnythingTo(TweenerGetter, TweenerSetter, kindToManaPair.Value, Timings.ManaPointsUpdate);
                        tween.OnComplete(() => manaKindToTween.Remove(kindToManaPair.Key));
                        
                        MyAssert.IsFalse(manaKindToTween.ContainsKey(kindToManaPair.Key), "ExtendedOneBattleParticipantView, UpdateClientManas, manaKindToTween 2");
                        manaKindToTween.Add(kindToManaPair.Key, tween);
                    }
                }
            }
        }

        protected override void UpdateClientHealth()
        {
            if (gameMode == GameModes.NotSet) return;
            
            base.UpdateClientHealth();
            MyAssert.IsNotNull(healthPointsField, "ExtendedOneBattleParticipantView, UpdateClientHealth, healthPointsField");
            MyAssert.IsNotNull(ModelBackingField, "ExtendedOneBattleParticipantView, UpdateClientHealth, ModelBackingField");
            // Shows the abbreviated or the full current health, depending on
            // abbreviateHealthPoints.
            healthPointsField.text = abbreviateHealthPoints 
                ? NumbersAbbreviator.Abbreviate(ModelBackingField.CurrentHealthPoints, false) 
                : ModelBackingField.CurrentHealthPoints.ToString();
            if (healthOrbHinterGameObject != null)
            {
                MyAssert.IsNotNull(HealthOrbHinter, "ExtendedOneBattleParticipantView, UpdateClientHealth, HealthOrbHinter");
                var simpleHintModel = HealthOrbHinter.GetModel();
                MyAssert.IsNotNull(simpleHintModel, "ExtendedOneBattleParticipantView, UpdateClientHealth, simpleHintModel");
                // The exact readout appears when either current or maximum health is at least
                // 1000. For example, 800 of 1200 gives the prefix followed by ": 800 / 1200",
                // while 800 of 900 leaves just the prefix.
                if (ModelBackingField.CurrentHealthPoints >= 1000 || !(ModelBackingField.MaximumHealthPoints < 1000))
                {
                    simpleHintModel.Text = $"{healthOrbHinterPreText}: {ModelBackingField.CurrentHealthPoints} / {ModelBackingField.MaximumHealthPoints}";
                }
                else
                {
                    simpleHintModel.Text = healthOrbHinterPreText;
                }
            }
        }
    }
}
