/*
 * Displays one participant as a nickname, a level and a tweened health bar, plus either a
 * character info button or a bot info link. Setup must run first: it takes the text already in the
 * nickname and level fields as templates and blanks both fields. Assigning Model subscribes to
 * that participant's data events and redraws at once, and each later event redraws text, health or
 * colors. Health changes after the first reading spawn floating text at the fill edge of the bar.
 * Setting Model to null or destroying the view unsubscribes and empties the display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Interfaces.OpenUrlWorkaround;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using com.rensavik.Unity.Converged;

namespace Prividex.Code.Modules.Battle.Battlefield.Participants
{
    internal class BasicOneBattleParticipantView : ConvergedMonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI nicknameField;

        [SerializeField]
        protected TextMeshProUGUI levelField;

        [SerializeField]
        protected Color aliveFriendlyNicknameColor;

        [SerializeField]
        protected Color defeatedFriendlyNicknameColor;

        [SerializeField]
        protected Color aliveEnemyNicknameColor;

        [SerializeField]
        protected Color defeatedEnemyNicknameColor;

        [SerializeField]
        protected Color notYetLoadedNicknameColor;

        [SerializeField]
        protected FloatingHealthChangeText floatingHealthChangeText;

        [SerializeField]
        protected GameObject floatingTextRestrain;

        [SerializeField]
        private Image healthBarImage;

        [SerializeField]
        private Button characterInfoButton;

        [SerializeField]
        private GameObject botInfoButtonGameObject;

        /// <summary>
        /// Holds the participant being shown. Subclasses read it directly, but only the Model
        /// setter keeps the event subscriptions in step with it.
        /// </summary>
        protected OneBattleParticipantModel ModelBackingField;
        /// <summary>
        /// Health recorded at the previous redraw. Zero means there is no reading yet, which
        /// suppresses the floating text on the first update after a model is assigned.
        /// </summary>
        protected int LastHealthPoints;
        internal ITweener Tweener { private protected get; set; }
        private bool isFriendly;
        private ISimpleHintInvoker healthBarHintInvoker;
        /// <summary>
        /// Template taken from the nickname field in Setup; each redraw replaces its %nick% token
        /// with the participant's nickname.
        /// </summary>
        private string nicknameFieldFormat;
        private string levelFormat;
        /// <summary>
        /// Set at the end of Setup. UpdateClientMainThings asserts it, so assigning a Model before
        /// Setup fails there.
        /// </summary>
        private bool isRun;

        internal event Action<int> OnCharacterInfoButtonClick;

        internal virtual void Setup(bool isFriendly)
        {
            Run();
            this.isFriendly = isFriendly;
            healthBarHintInvoker = GetComponent<ISimpleHintInvoker>();
            MyAssert.IsNotNull(nicknameField, "BasicOneBattleParticipantView, Setup, nicknameField");
            nicknameFieldFormat = nicknameField.text;
            nicknameField.text = null;
            MyAssert.IsNotNull(levelField, "BasicOneBattleParticipantView, Setup, levelField");
            // The text authored in the field becomes the format; for example, "Lv. %level%"
            // becomes "Lv. 12" for level 12.
            levelFormat = levelField.text;
            levelField.text = null;
            if (characterInfoButton != null)
            {
                characterInfoButton.onClick.AddListener(HandleCharacterInfoButtonClick);
                // The info button stays hidden until a model shows whether the participant is a
                // bot.
                characterInfoButton.gameObject.SetActive(false);
            }
            if (botInfoButtonGameObject != null)
                botInfoButtonGameObject.SetActive(false);
            isRun = true;
        }

        private void HandleCharacterInfoButtonClick()
        {
            if (Model != null)
                OnCharacterInfoButtonClick?.Invoke(Model.UserId);
        }

        public virtual OneBattleParticipantModel Model
        {
            get => ModelBackingField;
            set
            {
                // Old subscriptions are removed before the field changes, because
                // UnsubscribeFromEvents works on the current backing field.
                if (ModelBackingField != null)
                    UnsubscribeFromEvents();

                ModelBackingField = value;
                if (ModelBackingField == null)
                {
                    Clear();
                }
                else
                {
                    // Resetting to zero makes the first health update for the new model record a
                    // baseline, instead of showing a floating change measured from the previous
                    // participant.
                    LastHealthPoints = 0;
                    MyAssert.IsNotNull(ModelBackingField, "BasicOneBattleParticipantView, Model, ModelBackingField");
                    ModelBackingField.OnMainDataChange += UpdateClientMainThings;
                    ModelBackingField.OnManaChange += UpdateClientHealth;
                    ModelBackingField.OnExtendedDataChange += UpdateNicknameAndLevelColor;
                    // UpdateClientMainThings ends by calling UpdateClientHealth, so the next call
                    // finds LastHealthPoints equal to current health and spawns no floating text.
                    UpdateClientMainThings();
                    UpdateClientHealth();
                    if (characterInfoButton != null)
                        characterInfoButton.gameObject.SetActive(!IsBotHuman(ModelBackingField.UserId));
                    if (botInfoButtonGameObject != null)
                    {
                        bool isBot = IsBotHuman(ModelBackingField.UserId);
                        botInfoButtonGameObject.SetActive(isBot);
                        if(isBot)
                        {
                            IOpenUrlButtonWorkaround workaround = botInfoButtonGameObject.GetComponent<IOpenUrlButtonWorkaround>();
                            MyAssert.IsNotNull(Convergence, "BasicOneBattleParticipantView, OneBattleParticipantModel, Convergence");
                            IMainHostNameProvider hostnameProvider = Convergence.Ask<IMainHostNameProvider>();
                            MyAssert.IsNotNull(hostnameProvider, "BasicOneBattleParticipantView, OneBattleParticipantModel, hostnameProvider");
                            string hostname = hostnameProvider.GetMainHostUrl();
                            MyAssert.IsNotNull(workaround, "BasicOneBattleParticipantView, OneBattleParticipantModel, workaround");
                            // The link is the main host URL followed by the bot info page, with
                            // the user id as the bid query value and "_blank" as the window
                            // target.
                            workaround.SetUrl($"{hostname}info/botinfo.php?bid={ModelBackingField.UserId}", "_blank");
                        }
                    }
                }
            }
        }

        private void UnsubscribeFromEvents()
        {
            if (ModelBackingField != null)
            {
                ModelBackingField.OnMainDataChange -= UpdateClientMainThings;
                ModelBackingField.OnManaChange -= UpdateClientHealth;
                ModelBackingField.OnExtendedDataChange -= UpdateNicknameAndLevelColor;
            }
        }

        protected virtual void UpdateClientMainThings()
        {
            MyAssert.IsTrue(isRun, "BasicOneBattleParticipantView, UpdateClientMainThings, isRun");

            MyAssert.IsNotNull(nicknameField, "BasicOneBattleParticipantView, UpdateClientMainThings, nicknameField");
            MyAssert.IsNotNull(nicknameFieldFormat, "BasicOneBattleParticipantView, UpdateClientMainThings, nicknameFieldFormat");
            MyAssert.IsNotNull(ModelBackingField, "BasicOneBattleParticipantView, UpdateClientMainThings, ModelBackingField");
            nicknameField.text = nicknameFieldFormat.Replace("%nick%", ModelBackingField.Nickname);
            if (levelField != null)
            {
                MyAssert.IsNotNull(levelFormat, "BasicOneBattleParticipantView, UpdateClientMainThings, levelFormat");
                levelField.text = levelFormat.Replace("%level%", ModelBackingField.Level.ToString());
            }
            UpdateClientHealth();
        }

        protected virtual void UpdateClientHealth()
        {
            MyAssert.IsNotNull(Tweener, "BasicOneBattleParticipantView, UpdateClientHealth, Tweener");
            MyAssert.IsNotNull(healthBarImage, "BasicOneBattleParticipantView, UpdateClientHealth, healthBarImage");
            // Running fill tweens are killed first so that an older tween cannot finish after the
            // new one and leave a stale fill.
            Tweener.KillTweensOf(healthBarImage, false);

            MyAssert.IsNotNull(ModelBackingField, "BasicOneBattleParticipantView, UpdateClientHealth, ModelBackingField");
            PerformFloatingHealth();
            // Fill is current health over maximum health; for example, 30 of 120 gives 0.25.
            Tweener.TweenFillAmountOfImage(healthBarImage, (float)ModelBackingField.CurrentHealthPoints / (float)ModelBackingField.MaximumHealthPoints, Timings.HealthBarFill);

            if (healthBarHintInvoker != null)
            {
                ISimpleHintModel simpleHintModel = healthBarHintInvoker.GetModel();
                MyAssert.IsNotNull(simpleHintModel, "BasicOneBattleParticipantView, UpdateClientHealth, simpleHintModel");
                // The hint shows current health over maximum health, for example "30 / 120".
                simpleHintModel.Text = ModelBackingField.CurrentHealthPoints.ToString() + " / " + ModelBackingField.MaximumHealthPoints.ToString();
            }
            UpdateNicknameAndLevelColor();
        }

        private void UpdateNicknameAndLevelColor()
        {
            MyAssert.IsNotNull(nicknameField, "BasicOneBattleParticipantView, UpdateClientHealth, nicknameField");
            // Until extended data arrives, the not-yet-loaded color is used whatever the health.
            // After that, health above zero picks the alive color and zero or less the defeated
            // color, each by side.
            if (ModelBackingField.IsExtendedClientDataSet)
                nicknameField.color = ModelBackingField.CurrentHealthPoints > 0 ?
                (isFriendly ? aliveFriendlyNicknameColor : aliveEnemyNicknameColor) :
                (isFriendly ? defeatedFriendlyNicknameColor : defeatedEnemyNicknameColor);
            else
                nicknameField.color = notYetLoadedNicknameColor;
            MyAssert.IsNotNull(levelField, "BasicOneBattleParticipantView, UpdateClientHealth, levelField");
            // The level text always takes the same color as the nickname.
            levelField.color = nicknameField.color;
        }

        protected virtual void PerformFloatingHealth()
        {
            int deltaHealthPoints = ModelBackingField.CurrentHealthPoints - LastHealthPoints;
            // No floating text appears on the first reading (LastHealthPoints 0), without a
            // prefab, or when health is unchanged; a drop from 80 to 50 shows a change of -30.
            if (LastHealthPoints != 0 && floatingHealthChangeText != null && deltaHealthPoints != 0)
            {
                RectTransform parent = floatingTextRestrain.GetComponent<RectTransform>();
                Rect rect = parent.rect;
                FloatingHealthChangeText instance = Instantiate(floatingHealthChangeText, parent, false);
                RectTransform rectTransform = instance.GetComponent<RectTransform>();
                float healthRatio = (float)ModelBackingField.CurrentHealthPoints / (float)ModelBackingField.MaximumHealthPoints;
                instance.Run();
                instance.Setup(deltaHealthPoints);
                // Pivot x and position both use the health ratio so the text sits at the bar's
                // fill edge: a ratio of 0.25 with xMax 200 places it at x 50, with its pivot a
                // quarter of the way in.
                rectTransform.pivot = new Vector2(healthRatio, rectTransform.pivot.y);
                rectTransform.localPosition = new Vector3(rect.xMax * healthRatio, 0);
                instance.Animate();
            }
            // Recorded even when no text is shown, so the next change is measured from this
            // redraw.
            LastHealthPoints = ModelBackingField.CurrentHealthPoints;
        }

        public virtual void Clear()
        {
            MyAssert.IsNotNull(Tweener, "BasicOneBattleParticipantView, Clear, Tweener");
            MyAssert.IsNotNull(healthBarImage, "BasicOneBattleParticipantView, Clear, healthBarImage");
            Tweener.KillTweensOf(healthBarImage, false);
            // Fill is set straight to zero after the tweens are killed, so no running tween can
            // refill the bar.
            healthBarImage.fillAmount = 0;

            MyAssert.IsNotNull(nicknameField, "BasicOneBattleParticipantView, Clear, nicknameField");
            nicknameField.text = null;
            levelField.text = null;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnsubscribeFromEvents();
            // Setting Model to null runs Clear, which asserts that a tweener and health image are
            // still present: the tweener comes when the field is run, so a view that never showed a
            // model (a field destroyed unrun, as the effects editor's warm-up) has nothing to clear.
            if (ModelBackingField != null)
                Model = null;
        }

        internal static bool IsBotHuman(int userId)
        {
            // True only when bit 30 of the user id is set: 0x40000005 gives true and 5 gives
            // false.
            return (userId & 0x40000000) == 0x40000000;
        }
    }
}
