/*
 * Keeps the battle screen's ability buttons in step with the models. For the left and right fore
 * participants it builds one instantiated prefab per ability under the matching container, passes
 * each button's click and long press upward, and hides buttons that are used up or not allowed in
 * the current game mode. SetModels must run before anything else: it subscribes to the ability,
 * participant and battlefield models and does the first build, and Shutdown detaches those same
 * handlers. The per-side lists and dictionaries created in Awake are the shared state. A rebuild
 * empties them, destroys the old objects and refills them, while a single removal updates them in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities {
    internal class AbilitiesView : MonoBehaviour {
        [SerializeField] private GameObject leftAbilitiesContainer;
        [SerializeField] private GameObject rightAbilitiesContainer;
        [SerializeField] private GameObject abilityPrefab;
        [SerializeField] private GameObject consumablesContainer;
        [SerializeField] private GameObject consumablePrefab;
        [SerializeField] private GameObject consumablesScrollContent;
        [SerializeField] private GameObject abilitiesScrollContent;
        [SerializeField] private GameObject abilitiesScrollViewport;
        [SerializeField] private Button abilitiesUpScrollButton;
        [SerializeField] private Button abilitiesDownScrollButton;
        [SerializeField] private Button consumablesLeftScrollButton;
        [SerializeField] private Button consumablesRightScrollButton;
        /// <summary>
        /// Distance, in local units, that one click of a consumables arrow moves the consumables
        /// content along x; nothing bounds the total offset.
        /// </summary>
        [SerializeField] private int consumablesScrollStepSize;
        [SerializeField] private int abilitiesScrollStepSize;
        [SerializeField] private GameObject targetHint;
        /// <summary>
        /// Every live button of a side, in creation order. The left list also holds the left
        /// participant's consumables, because they are created by the same rebuild.
        /// </summary>
        private List<GameObject>  leftAbilitiesGameObjects;
        private List<GameObject> rightAbilitiesGameObjects;
        /// <summary>
        /// Finds the object built for a given model, so that one removal can destroy just that
        /// button. Each map is kept in sync with the list for the same side.
        /// </summary>
        private Dictionary<OneAbilityModel, GameObject> leftAbilityModelToGameObject;
        private Dictionary<OneAbilityModel, GameObject> rightAbilityModelToGameObject;
        /// <summary>
        /// Raised after a button's own event fires; listeners receive that button's OneAbilityView.
        /// </summary>
        internal event Action<OneAbilityView> OnAbilityClick;
        internal event Action<OneAbilityView> OnAbilityLongPress;
        private IAllBattleParticipantsModel participantsModel;
        private AbilitiesModel allAbilitiesModel;
        private IBattlefieldModel battlefieldModel;
        /// <summary>
        /// Creates the collections before SetModels can fill them, and starts with the hint hidden.
        /// Each arrow button is optional and is wired only if assigned. The left consumables arrow
        /// calls ScrollConsumablesRight, which moves the content toward +x, and the up abilities
        /// arrow calls ScrollAbilitiesDown, which moves it toward +y.
        /// </summary>
        private void Awake() {
            HideTargetHint();
            leftAbilitiesGameObjects = new List<GameObject>();
            rightAbilitiesGameObjects = new List<GameObject>();
            leftAbilityModelToGameObject = new Dictionary<OneAbilityModel, GameObject>();
            rightAbilityModelToGameObject = new Dictionary<OneAbilityModel, GameObject>();
            if (consumablesLeftScrollButton != null) {
                consumablesLeftScrollButton.onClick.AddListener(ScrollConsumablesRight);
            }
            if (consumablesRightScrollButton != null) {
                consumablesRightScrollButton.onClick.AddListener(ScrollConsumablesLeft);
            }
            if (abilitiesUpScrollButton != null) {
                abilitiesUpScrollButton.onClick.AddListener(ScrollAbilitiesDown);
            }
            if (abilitiesDownScrollButton != null) {
                abilitiesDownScrollButton.onClick.AddListener(ScrollAbilitiesUp);
            }
        }
        /// <summary>
        /// Stores the three models, subscribes to them, then brings the view up to date at once,
        /// since the events only report later changes. A game-mode change rebuilds both sides and
        /// then reapplies visibility. A side is built here only if the participants model reports
        /// its id as good.
        /// </summary>
        internal void SetModels(AbilitiesModel battleAbilitiesModel ,
                    IAllBattleParticipantsModel allBattleParticipantsModel, 
                        IBattlefieldModel battlefieldMainModel) {
            allAbilitiesModel = battleAbilitiesModel;
            MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesView, SetModels, allAbilitiesModel");
            allAbilitiesModel.OnAbilitiesSetForParticipant += HandleAbilitiesSetForParticipant;
            allAbilitiesModel.OnAbilityRemoved += HandleAbilityRemove;
            participantsModel = allBattleParticipantsModel;
            MyAssert.IsNotNull(participantsModel, "AbilitiesView, SetModels, participantsModel");
            participantsModel.OnLeftForeParticipantIdChange += UpdateLeftAbilities;
            participantsModel.OnRightForeParticipantIdChange += UpdateRightAbilities;
            battlefieldModel = battlefieldMainModel;
            MyAssert.IsNotNull(participantsModel, "AbilitiesView, SetModels, participantsModel");
            battlefieldModel.OnGameModeChange += UpdateLeftAbilities;
            battlefieldModel.OnGameModeChange += UpdateRightAbilities;
            battlefieldModel.OnGameModeChange += UpdateAbilitiesActivityState;
            // Runs before the first build, while both lists are still empty; UpdateAbilities calls
            // it again after building.
            UpdateAbilitiesActivityState();
            if (participantsModel.IsLeftParticipantIdGood) {
                UpdateLeftAbilities();
            }
            if (participantsModel.IsRightParticipantIdGood) {
                UpdateRightAbilities();
            }
        }
        /// <summary>
        /// Destroys the button of one removed ability without rebuilding the side. The id is
        /// matched against the left fore participant first, so if both sides hold the same id only
        /// the left side is touched. Removals for participants not in front, or for models that
        /// never got a button, are ignored.
        /// </summary>
        private void HandleAbilityRemove(int participantId, OneAbilityModel abilityModel) {
            Dictionary<OneAbilityModel, GameObject> abilityModelToGameObject = null;
            List<GameObject> abilitiesGameObjects = null;
            MyAssert.IsNotNull(participantsModel, "AbilitiesView, HandleAbilityRemove, participantsModel");
            if (participantId == participantsModel.LeftForeParticipantId) {
                abilityModelToGameObject = leftAbilityModelToGameObject;
                abilitiesGameObjects = leftAbilitiesGameObjects;
            } else if (participantId == participantsModel.RightForeParticipantId) {
                abilityModelToGameObject = rightAbilityModelToGameObject;
                abilitiesGameObjects = rightAbilitiesGameObjects;
            }
            if (abilityModelToGameObject != null) {
                if (abilityModelToGameObject.ContainsKey(abilityModel)) {
                    GameObject abilityGameObject = abilityModelToGameObject[abilityModel];
                    RemoveAbilityGameObject(abilityGameObject);
                    abilityModelToGameObject.Remove(abilityModel);
                    MyAssert.IsNotNull(abilitiesGameObjects, "AbilitiesView, HandleAbilityRemove, abilitiesGameObjects");
                    // Keeps the list in step with the map, so later rebuilds and visibility passes
                    // do not touch the destroyed object.
                    abilitiesGameObjects.Remove(abilityGameObject);
                }
            }
        }
        /// <summary>
        /// Rebuilds only the side whose fore participant received a new ability set. Sets for
        /// participants not in front, or ids the participants model does not return, are ignored.
        /// </summary>
        private void HandleAbilitiesSetForParticipant(int participantid) {
            MyAssert.IsNotNull(participantsModel, "AbilitiesView, HandleAbilitiesSetForParticipant, participantsModel");
            IOneBattleParticipantModel participantModel = participantsModel.GetParticipantById(participantid);
            if (participantModel != null) {
                if (participantid == participantsModel.LeftForeParticipantId) {
                    UpdateLeftAbilities();
                } else if (participantid == participantsModel.RightForeParticipantId) {
                    UpdateRightAbilities();
                }
            }
        }
        private void UpdateLeftAbilities() {
            MyAssert.IsNotNull(participantsModel, "AbilitiesView, UpdateLeftAbilities, participantsModel");
            UpdateAbilities(leftAbilitiesGameObjects, leftAbilityModelToGameObject, 
                participantsModel.LeftForeParticipantId, leftAbilitiesContainer, consumablesContainer);
        }
        /// <summary>
        /// In the MobPts mode the right side is not rebuilt; its existing objects are only
        /// deactivated, and UpdateAbilitiesActivityState skips them so they stay hidden. In other
        /// modes the right side is rebuilt with no consumables container, so right-side consumables
        /// get no button.
        /// </summary>
        private void UpdateRightAbilities() {
            MyAssert.IsNotNull(battlefieldModel, "AbilitiesView, UpdateRightAbilities, battlefieldModel");
            if (battlefieldModel.GameMode != GameModes.MobPts) {
                MyAssert.IsNotNull(participantsModel, "AbilitiesView, UpdateRightAbilities, participantsModel");
                UpdateAbilities(rightAbilitiesGameObjects, rightAbilityModelToGameObject, 
                    participantsModel.RightForeParticipantId, rightAbilitiesContainer, null);
            } else {
                MyAssert.IsNotNull(rightAbilitiesGameObjects, "AbilitiesView, UpdateRightAbilities, rightAbilitiesGameObjects");
                foreach (GameObject ability in rightAbilitiesGameObjects) {
                    MyAssert.IsNotNull(ability, "AbilitiesView, UpdateRightAbilities, ability");
                    ability.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Full rebuild of one side. It destroys and forgets the old buttons, sorts the
        /// participant's abilities, and instantiates a prefab for each spell under
        /// abilitiesContainer and for each consumable under possibleConsumablesContainer when one
        /// is given. It ends by reapplying visibility to both sides. Types other than spell and
        /// consumable get no button.
        /// </summary>
        private void UpdateAbilities(List<GameObject> listToUpdate, IDictionary<OneAbilityModel, GameObject> modelToGameObjectMapToUpdate,
                        int participantId, GameObject abilitiesContainer, GameObject possibleConsumablesContainer) {
            MyAssert.IsNotNull(listToUpdate, "AbilitiesView, UpdateAbilities, listToUpdate");
            // Every old button is unsubscribed and destroyed before the list and map are cleared,
            // so no handler stays attached to a discarded view.
            listToUpdate.ForEach(RemoveAbilityGameObject);
            listToUpdate.Clear();
            MyAssert.IsNotNull(modelToGameObjectMapToUpdate, "AbilitiesView, UpdateAbilities, modelToGameObjectMapToUpdate");
            modelToGameObjectMapToUpdate.Clear();
            MyAssert.IsNotNull(participantsModel, "AbilitiesView, UpdateAbilities, participantsModel");
            IOneBattleParticipantModel participant = participantsModel.GetParticipantById(participantId);
            MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesView, UpdateAbilities, allAbilitiesModel");
            List<OneAbilityModel> abilitiesOfParticipant = allAbilitiesModel.GetAbilitiesOfParticipant(participantId).ToList();
            MyAssert.IsNotNull(abilitiesOfParticipant, "AbilitiesView, UpdateAbilities, abilitiesOfParticipant");
            List<OneAbilityModel> sortedAbilities = abilitiesOfParticipant.ToList();
            // Orders by SortIndex and breaks ties by Id, so each rebuild gives the same order.
            // SortIndex 2 and 1 put the second ability first; two abilities with SortIndex 3 and
            // Ids 7 and 4 come out as 4, then 7.
            sortedAbilities.Sort((x, y) => {
                MyAssert.IsNotNull(x, "AbilitiesView, Compare, x");
                MyAssert.IsNotNull(y, "AbilitiesView, Compare, y");
                int diff = x.SortIndex > y.SortIndex ? 1 : x.SortIndex < y.SortIndex ? -1 : 0;
                if (diff == 0) {
                    diff = x.Id > y.Id ? 1 : x.Id < y.Id ? -1 : 0;
                }
                return diff;
            });
            foreach (OneAbilityModel oneAbilityModel in sortedAbilities) {
                MyAssert.IsNotNull(oneAbilityModel, "AbilitiesView, Compare, oneAbilityModel");
                GameObject parent = null;
                switch (oneAbilityModel.Type) {
                    case AbilityTypes.Spell: {
                        parent = abilitiesContainer;
                        break;
                    }
                    case AbilityTypes.Consumable: {
                        if (possibleConsumablesContainer != null) {
                            parent = possibleConsumablesContainer;
                        }
                        break;
                    }
                }
                if (parent != null) {
                    // Consumables use their own prefab; spells use abilityPrefab.
                    GameObject prefab = (oneAbilityModel.Type == AbilityTypes.Consumable) ? consumablePrefab : abilityPrefab;
                    MyAssert.IsNotNull(prefab, "AbilitiesView, UpdateAbilities, prefab");
                    GameObject abilityGameObject = Instantiate(prefab, parent.transform);
                    MyAssert.IsNotNull(abilityGameObject, "AbilitiesView, UpdateAbilities, abilityGameObject");
                    OneAbilityView abilityView = abilityGameObject.GetComponent<OneAbilityView>();
                    MyAssert.IsNotNull(abilityView, "AbilitiesView, UpdateAbilities, abilityView");
                    // The view gets its model and participant before OkGo is called, and the click
                    // and long-press handlers are attached only after that.
                    abilityView.AbilityModel = oneAbilityModel;
                    abilityView.ParticipantModel = participant;
                    abilityView.OkGo();
                    abilityView.OnClick += HandleAbilityClick;
                    abilityView.OnLongPress += HandleAbilityLongPress;
                    listToUpdate.Add(abilityGameObject);
                    // The map holds one entry per model, so the same model object appearing twice
                    // in one participant's list would make Add throw.
                    modelToGameObjectMapToUpdate.Add(oneAbilityModel, abilityGameObject);
                }
            }
            UpdateAbilitiesActivityState();
        }
        /// <summary>
        /// Detaches this class's handlers from the button before destroying it, so a destroyed
        /// button can no longer raise clicks through this class.
        /// </summary>
        private void RemoveAbilityGameObject(GameObject abilityGameObject) {
            MyAssert.IsNotNull(abilityGameObject, "AbilitiesView, RemoveAbilityGameObject, abilityGameObject");
            OneAbilityView abilityView = abilityGameObject.GetComponent<OneAbilityView>();
            MyAssert.IsNotNull(abilityView, "AbilitiesView, RemoveAbilityGameObject, abilityView");
            abilityView.OnClick -= HandleAbilityClick;
            abilityView.OnLongPress -= HandleAbilityLongPress;
            Destroy(abilityGameObject); 
        }
        /// <summary>
        /// Shows or hides each built button from its model alone. The right list is skipped in
        /// MobPts so the buttons hidden there are not shown again. A button is active only when it
        /// is a spell or has a nonzero Amount, and its GameModeBitMask shares a bit with the
        /// current mode's value. Mask 6 with a mode value of 2 gives 6 &amp; 2 = 2, so it is shown;
        /// with a mode value of 1 it gives 0, so it is hidden.
        /// </summary>
        private void UpdateAbilitiesActivityState() {
            IEnumerable<GameObject> abilities = leftAbilitiesGameObjects;
            MyAssert.IsNotNull(battlefieldModel, "AbilitiesView, UpdateAbilitiesActivityState, battlefieldModel");
            MyAssert.IsNotNull(abilities, "AbilitiesView, UpdateAbilitiesActivityState, abilities");
            if (battlefieldModel.GameMode != GameModes.MobPts) {
                abilities = abilities.Concat(rightAbilitiesGameObjects);
            }
            foreach (GameObject abilityGameObject in abilities) {
                MyAssert.IsNotNull(abilityGameObject, "AbilitiesView, UpdateAbilitiesActivityState, abilityGameObject");
                OneAbilityView oneAbilityView = abilityGameObject.GetComponent<OneAbilityView>();
                MyAssert.IsNotNull(oneAbilityView, "AbilitiesView, UpdateAbilitiesActivityState, oneAbilityView");
                OneAbilityModel abilityModel = oneAbilityView.AbilityModel;
                MyAssert.IsNotNull(abilityModel, "AbilitiesView, UpdateAbilitiesActivityState, abilityModel");
                // Spells stay visible at Amount 0, while any other type disappears once its Amount
                // reaches 0.
                bool hideAbilityByAmount = abilityModel.Type != AbilityTypes.Spell && abilityModel.Amount == 0;
                bool isRightGameMode = (abilityModel.GameModeBitMask & (int)battlefieldModel.GameMode) > 0;
                abilityGameObject.SetActive(!hideAbilityByAmount & isRightGameMode);
            }
        }
        /// <summary>
        /// Relays a button's click to this view's own listeners, of which there may be none.
        /// </summary>
        private void HandleAbilityClick(OneAbilityView abilityView) {
            OnAbilityClick?.Invoke(abilityView);
        }
        private void HandleAbilityLongPress(OneAbilityView abilityView) {
            OnAbilityLongPress?.Invoke(abilityView);
        }
        /// <summary>
        /// Tolerates a missing hint: with no hint object assigned, both hide and show do nothing.
        /// </summary>
        internal void HideTargetHint() {
            if (targetHint != null) {
                targetHint.SetActive(false);
            }
        }
        internal void ShowTargetHint() {
            if (targetHint != null) {
                targetHint.SetActive(true);
            }
        }
        private void ScrollConsumablesRight() {
            MyAssert.IsNotNull(consumablesScrollContent, "AbilitiesView, ScrollConsumablesRight, consumablesScrollContent");
            MyAssert.IsNotNull(consumablesScrollContent.transform, "AbilitiesView, ScrollConsumablesRight, transform");
            consumablesScrollContent.transform.localPosition += Vector3.right * consumablesScrollStepSize;
        }
        private void ScrollConsumablesLeft() {
            MyAssert.IsNotNull(consumablesScrollContent, "AbilitiesView, ScrollConsumablesLeft, consumablesScrollContent");
            MyAssert.IsNotNull(consumablesScrollContent.transform, "AbilitiesView, ScrollConsumablesLeft, transform");
            consumablesScrollContent.transform.localPosition += Vector3.left * consumablesScrollStepSize;
        }
        /// <summary>
        /// Moves the abilities content by abilitiesScrollStepSize along +y each call, with no limit
        /// on the total offset.
        /// </summary>
        private void ScrollAbilitiesDown() {
            MyAssert.IsNotNull(consumablesScrollContent, "AbilitiesView, ScrollAbilitiesDown, consumablesScrollContent");
            MyAssert.IsNotNull(consumablesScrollContent.transform, "AbilitiesView, ScrollAbilitiesDown, transform");
            abilitiesScrollContent.transform.localPosition += Vector3.up * abilitiesScrollStepSize;
        }
        /// <summary>
        /// Moves the abilities content by abilitiesScrollStepSize along −y; the down arrow button
        /// is wired to this.
        /// </summary>
        private void ScrollAbilitiesUp() {
            MyAssert.IsNotNull(consumablesScrollContent, "AbilitiesView, ScrollAbilitiesUp, consumablesScrollContent");
            MyAssert.IsNotNull(consumablesScrollContent.transform, "AbilitiesView, ScrollAbilitiesUp, transform");
            abilitiesScrollContent.transform.localPosition += Vector3.down * abilitiesScrollStepSize;
        }
        /// <summary>
        /// Removes every handler that SetModels added and drops the model references, so SetModels
        /// must have run first. The built buttons are left in place, and a later SetModels call
        /// would subscribe again from the start.
        /// </summary>
        internal void Shutdown() {
            MyAssert.IsNotNull(allAbilitiesModel, "AbilitiesView, Shutdown, allAbilitiesModel");
            allAbilitiesModel.OnAbilitiesSetForParticipant -= HandleAbilitiesSetForParticipant;
            allAbilitiesModel.OnAbilityRemoved -= HandleAbilityRemove;
            allAbilitiesModel = null;
            MyAssert.IsNotNull(participantsModel, "AbilitiesView, Shutdown, participantsModel");
            participantsModel.OnLeftForeParticipantIdChange -= UpdateLeftAbilities;
            participantsModel.OnRightForeParticipantIdChange -= UpdateRightAbilities;
            participantsModel = null;
            MyAssert.IsNotNull(battlefieldModel, "AbilitiesView, Shutdown, battlefieldModel");
            battlefieldModel.OnGameModeChange -= UpdateLeftAbilities;
            battlefieldModel.OnGameModeChange -= UpdateRightAbilities;
            battlefieldModel.OnGameModeChange -= UpdateAbilitiesActivityState;
            battlefieldModel = null;
        }
    }
}
