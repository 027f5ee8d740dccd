/*
 * Shows a hover popup describing an ability or buff. SetModel is the entry point: BuildFromModel
 * fills the title, description, mana requirements, cooldown and amount; DelayAndGo reveals the
 * popup after a short wait; and Clear fades it out. Shared flags link these stages. Clear sets
 * fadingOut, and a model that arrives during that fade is parked with pendingModel and built in
 * the fade's completion callback. While a model is set, FollowMouse runs every frame to keep the
 * popup beside the cursor and inside the screen. Tweener is asserted non-null before Clear or
 * DelayAndGo use it, so it has to be injected first.
 */
using System.Collections;
using System.Collections.Generic;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using TMPro;
using VelroLix;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities.Hint {
    /// <summary>
    /// Displays a hint for an ability or a buff.
    /// </summary>
    [RequireComponent(typeof(BattleAbilityAndBuffHintBindings))]
    internal class BattleAbilityAndBuffHintView : MonoBehaviour {
        /// <summary>
        /// Last saved bindings to save a bit of CPU time.
        /// </summary>
        private BattleAbilityAndBuffHintBindings bindings;

        /// <summary>
        /// Currently displayed model.
        /// </summary>
        private IBattleAbilobuffModel currentModel;

        /// <summary>
        /// Cached label requirements data
        /// </summary>
        private Dictionary<ManaKinds, ManaKindBindingData> requirementsBindingDataMap;

        /// <summary>
        /// A time after which a hint shows up.
        /// </summary>
        private WaitForSeconds delay;

        /// <summary>
        /// Coroutine that waits for a mouse overlapping a target button.
        /// </summary>
        private IEnumerator delayCoroutine;

        /// <summary>
        /// Coroutine that is responsible for moving the popup to the mouse cursor's position.
        /// </summary>
        private IEnumerator followMouseCoroutine;

        /// <summary>
        /// Fading out animation flag.
        /// </summary>
        private bool fadingOut;

        /// <summary>
        /// Pending model flag.
        /// </summary>
        private bool pendingModel;

        /// <summary>
        /// Injected tweener.
        /// </summary>
        internal ITweener Tweener { private get; set; }

        /// <summary>
        /// Caches the bindings and builds the mana-kind map, then hides the popup so nothing shows
        /// until a model is built and the delay has passed.
        /// </summary>
        private void Awake() {
            // Every DelayAndGo run reuses this one WaitForSeconds, so each reveal waits 0.25 s
            // without allocating a new yield instruction.
            delay = new WaitForSeconds(0.25f);
            bindings = GetComponent<BattleAbilityAndBuffHintBindings>();

            // Maps each mana kind to its requirement row, and BuildFromModel looks rows up here. A
            // kind with no entry never appears in the hint. The Orange, Cyan and White entries are
            // bound to the Pink, Yellow and Violet fields.
            requirementsBindingDataMap = new Dictionary<ManaKinds, ManaKindBindingData>();
            requirementsBindingDataMap.Add(ManaKinds.Red, new ManaKindBindingData {
                RequirementGroup = bindings.RedRequirementGroup,
                RequirementValueField = bindings.RedRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.SuperRed, new ManaKindBindingData {
                RequirementGroup = bindings.SuperRedRequirementGroup,
                RequirementValueField = bindings.SuperRedRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.Green, new ManaKindBindingData {
                RequirementGroup = bindings.GreenRequirementGroup,
                RequirementValueField = bindings.GreenRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.SuperGreen, new ManaKindBindingData {
                RequirementGroup = bindings.SuperGreenRequirementGroup,
                RequirementValueField = bindings.SuperGreenRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.Blue, new ManaKindBindingData {
                RequirementGroup = bindings.BlueRequirementGroup,
                RequirementValueField = bindings.BlueRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.SuperBlue, new ManaKindBindingData {
                RequirementGroup = bindings.SuperBlueRequirementGroup,
                RequirementValueField = bindings.SuperBlueRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.Orange, new ManaKindBindingData {
                RequirementGroup = bindings.PinkRequirementGroup,
                RequirementValueField = bindings.PinkRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.Cyan, new ManaKindBindingData {
                RequirementGroup = bindings.YellowRequirementGroup,
                RequirementValueField = bindings.YellowRequirementValueField
            });
            requirementsBindingDataMap.Add(ManaKinds.White, new ManaKindBindingData {
                RequirementGroup = bindings.VioletRequirementGroup,
                RequirementValueField = bindings.VioletRequirementValueField
            });

            MyAssert.IsNotNull(bindings, $"{nameof(BattleAbilityAndBuffHintView)}, Awake, bindings");
            MyAssert.IsNotNull(
                bindings.HintGameObject, $"{nameof(BattleAbilityAndBuffHintView)}, Awake, HintGameObject");

            // The popup starts inactive, and only DelayAndGo activates it.
            bindings.HintGameObject.SetActive(false);
        }

        /// <summary>
        /// Sets an ability model.
        /// </summary>
        /// <param name="newModel">New model.</param>
        internal void SetModel(IBattleAbilobuffModel newModel) {
            // Replacing or removing a model always goes through Clear, which sets fadingOut. As a
            // result, a replacement model is never built at once: it is parked as pending and
            // built when the fade-out completes.
            if (currentModel != null) {
                Clear();
                currentModel = null;
                // Cleared here so that, when newModel is null, the fade's completion stops the
                // follow coroutine instead of rebuilding.
                pendingModel = false;
            }

            if (newModel != null) {
                currentModel = newModel;

                // True when a fade is running, including the one Clear just started above. A first
                // model with no fade in progress is built immediately.
                if (fadingOut) {
                    pendingModel = true;
                } else {
                    BuildFromModel();
                }

                MyAssert.IsNotNull(bindings, $"{nameof(BattleAbilityAndBuffHintView)}, Awake, bindings");
                MyAssert.IsNotNull(
                    bindings.HintGameObject, $"{nameof(BattleAbilityAndBuffHintView)}, Awake, HintGameObject");
                MyAssert.IsNotNull(
                    bindings.HintGameObject.transform, $"{nameof(BattleAbilityAndBuffHintView)}, Awake, transform");

                // Moving the popup to the end of its parent's children makes Unity UI draw it
                // above its siblings.
                bindings.HintGameObject.transform.SetAsLastSibling();

                // A follow coroutine is started on every non-null model; the previous one is stopped
                // first, so only one runs.
                if (followMouseCoroutine != null) {
                    StopCoroutine(followMouseCoroutine);
                }
                followMouseCoroutine = FollowMouse();
                StartCoroutine(followMouseCoroutine);
            }
        }

        /// <summary>
        /// Moves the hint to the mouse. Doesn't let it overflow the screen though.
        /// </summary>
        private IEnumerator FollowMouse() {
            // Runs once per frame until SetModel or Clear's completion callback stops it.
            while (true) {
                MyAssert.IsNotNull(bindings, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(FollowMouse)}, bindings");
                MyAssert.IsNotNull(
                    bindings.HintGameObject, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(FollowMouse)}, HintGameObject");
                var rectTransform = bindings.HintGameObject.GetComponent<RectTransform>();
                MyAssert.IsNotNull(
                    rectTransform, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(FollowMouse)}, rectTransform");

                // Mouse coordinates are in screen pixels. Dividing them by lossyScale converts
                // them into the canvas units that anchoredPosition uses.
                var scale = rectTransform.lossyScale;
                var newPosition = new Vector3(
                    Input.mousePosition.x / scale.x,
                    Input.mousePosition.y / scale.y
                );

                // The pivot is in the top left corner.
                var rect = rectTransform.rect;
                // Example at scale 1 on a 1920-wide screen. Mouse x 1800 with a 300-wide hint
                // gives overflow.x 180, which moves x to 1620 so the right edge meets the screen
                // edge. Mouse y 100 with a 250-tall hint gives overflow.y 150, which raises y to
                // 250 so the bottom edge sits at 0. The int cast truncates toward zero.
                var overflow = new Vector2Int(
                    (int) (newPosition.x + rect.width - Screen.width / scale.x),
                    (int) -(newPosition.y - rect.height)
                );

                // Zero or negative overflow means the hint already fits, so that axis stays at the
                // cursor.
                if (overflow.x > 0) {
                    newPosition.x -= overflow.x;
                }

                if (overflow.y > 0) {
                    newPosition.y += overflow.y;
                }

                rectTransform.anchoredPosition = newPosition;

                yield return null;
            }
            // ReSharper disable once IteratorNeverReturns
        }

        /// <summary>
        /// Builds the hint from the current model.
        /// </summary>
        private void BuildFromModel() {
            // SetModel and Clear's callback call this only after currentModel has been assigned.
            MyAssert.IsNotNull(currentModel, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, currentModel");
            MyAssert.IsNotNull(bindings, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, bindings");
            MyAssert.IsNotNull(
                bindings.TitleTextField, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, TitleTextField");
            MyAssert.IsNotNull(
                bindings.DescriptionTextField, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, DescriptionTextField");

            bindings.TitleTextField.text = currentModel.Title ?? "";
            // Turns the two-character sequence backslash-n into real line breaks. A null title or
            // description becomes empty text.
            bindings.DescriptionTextField.text = currentModel.Description?.Replace("\\n", "\n") ?? "";

            var anySet = false;
            // Only kinds listed in ManaPointsByKind with a positive count are shown; groups for
            // kinds left out are hidden.
            foreach (var groupData in requirementsBindingDataMap.Values) {
                // Every row is hidden first so rows from the previous model don't linger.
                groupData.RequirementGroup.SetActive(false);
            }
            if (currentModel.ManaPointsByKind != null) {
                foreach ((ManaKinds kind, int count) in currentModel.ManaPointsByKind) {
                    // A kind missing from the map leaves data null and is skipped.
                    requirementsBindingDataMap.TryGetValue(kind, out var data);
                    if (data != null) {
                        if (count > 0) {
                            anySet = true;
                            data.RequirementGroup.SetActive(true);
                            data.RequirementValueField.text = count.ToString();
                        } else {
                            data.RequirementGroup.SetActive(false);
                        }
                    }
                }
            }
            // The whole requirements section hides when no kind has a positive count, including
            // when ManaPointsByKind is null.
            bindings.RequirementsRoot.SetActive(anySet);

            MyAssert.IsNotNull(
                bindings.CooldownCurrentGroup, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, CooldownCurrentGroup");
            MyAssert.IsNotNull(
                bindings.CooldownTotalGroup, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, CooldownTotalGroup");
            MyAssert.IsNotNull(
                bindings.OncePerBattleLabel, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, OncePerBattleLabel");

            // A value of 255 in either cooldown field replaces both counters with the
            // once-per-battle label.
            if (currentModel.CooldownMaximum == 255 || currentModel.CooldownCurrent == 255) {
                bindings.CooldownCurrentGroup.SetActive(false);
                bindings.CooldownTotalGroup.SetActive(false);
                bindings.OncePerBattleLabel.SetActive(true);
            } else {
                bindings.OncePerBattleLabel.SetActive(false);

                // A positive current cooldown wins over the maximum. With current 2 and maximum 5,
                // only 2 shows. With current 0 and maximum 5, only 5 shows. When both are 0, both
                // groups hide.
                if (currentModel.CooldownCurrent > 0) {
                    bindings.CooldownCurrentGroup.SetActive(true);
                    bindings.CooldownTotalGroup.SetActive(false);

                    MyAssert.IsNotNull(
                        bindings.CooldownCurrentField, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, CooldownCurrentField");

                    bindings.CooldownCurrentField.text = currentModel.CooldownCurrent.ToString();
                } else if (currentModel.CooldownMaximum > 0) {
                    bindings.CooldownCurrentGroup.SetActive(false);
                    bindings.CooldownTotalGroup.SetActive(true);

                    MyAssert.IsNotNull(
                        bindings.CooldownTotalField, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(BuildFromModel)}, CooldownTotalField");

                    bindings.CooldownTotalField.text = currentModel.CooldownMaximum.ToString();
                } else {
                    bindings.CooldownCurrentGroup.SetActive(false);
                    bindings.CooldownTotalGroup.SetActive(false);
                }
            }

            // The amount row appears only for IOneAbilityModel instances whose Amount is at least
            // 1000. For example, 999 hides the row and 1000 shows "1000".
            if (currentModel is IOneAbilityModel abilityModel && abilityModel.Amount >= 1000) {
                bindings.AmountGroup.SetActive(true);
                bindings.AmountField.text = abilityModel.Amount.ToString();
            } else {
                bindings.AmountGroup.SetActive(false);
            }

            // Restarting the delay makes each build wait the full 0.25 s before the reveal, even
            // if an earlier delay was still running.
            if (delayCoroutine != null) {
                StopCoroutine(delayCoroutine);
            }
            delayCoroutine = DelayAndGo();
            StartCoroutine(delayCoroutine);
        }

        /// <summary>
        /// Cleans up the popup window and ultimately kills it.
        /// </summary>
        private void Clear() {
            // Stopping the pending delay keeps a hint that has not appeared yet from popping up
            // after it was dismissed.
            if (delayCoroutine != null) {
                StopCoroutine(delayCoroutine);
                delayCoroutine = null;
            }

            // SetModel reads this flag to defer a new model until the fade finishes.
            fadingOut = true;

            MyAssert.IsNotNull(Tweener, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(Clear)}, {nameof(Tweener)}");
            MyAssert.IsNotNull(bindings, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(Clear)}, {nameof(bindings)}");
            MyAssert.IsNotNull(bindings.CanvasGroup, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(Clear)}, {nameof(bindings.CanvasGroup)}");

            // Tweens the canvas group's alpha over 0.25 s. The popup is deactivated only in the
            // completion callback.
            Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, -2, 0.25f)
                .OnComplete(() => {
                    fadingOut = false;

                    MyAssert.IsNotNull(bindings, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(Tweener.TweenCanvasGroupAlphaTo)}, {nameof(bindings)}");
                    MyAssert.IsNotNull(bindings.CanvasGroup, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(Tweener.TweenCanvasGroupAlphaTo)}, {nameof(bindings.CanvasGroup)}");
                    MyAssert.IsNotNull(bindings.HintGameObject, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(Tweener.TweenCanvasGroupAlphaTo)}, {nameof(bindings.HintGameObject)}");
                    bindings.HintGameObject.SetActive(false);

                    // A model set during the fade is built here, which restarts the delay and
                    // later shows the popup again.
                    if (pendingModel) {
                        BuildFromModel();
                    }
                    // The follow coroutine is stopped only when no pending model was built, so the
                    // rebuilt hint keeps following the mouse.
                    else if (followMouseCoroutine != null) {
                        StopCoroutine(followMouseCoroutine);
                        followMouseCoroutine = null;
                    }
                });
        }

        /// <summary>
        /// Waits for a little while and shows the hint.
        /// </summary>
        private IEnumerator DelayAndGo() {
            // Waits the cached 0.25 s. Clear can stop this coroutine during the wait, in which
            // case nothing is shown.
            yield return delay;

            MyAssert.IsNotNull(Tweener, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(DelayAndGo)}, {nameof(Tweener)}");
            MyAssert.IsNotNull(bindings, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(DelayAndGo)}, {nameof(bindings)}");
            MyAssert.IsNotNull(bindings.CanvasGroup, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(DelayAndGo)}, {nameof(bindings.CanvasGroup)}");

            // Kills any alpha tween still running on the canvas group before the fade-in starts.
            Tweener.KillTweensOf(bindings.CanvasGroup);
            Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, 1, 0.25f);
            
            MyAssert.IsNotNull(bindings.HintGameObject, $"{nameof(BattleAbilityAndBuffHintView)}, {nameof(DelayAndGo)}, {nameof(bindings.HintGameObject)}");
            bindings.HintGameObject.SetActive(true);

            // Cleared so that a later Clear or BuildFromModel does not try to stop a coroutine
            // that has already finished.
            delayCoroutine = null;
        }
    }
}
