/*
 * Drives an in-game editor for ability effect collections: it loads collections from a data
 * provider, lists them as clickable entries and, for the selected collection, lists its effects.
 * Selecting an effect spawns a battlefield prefab for the current race, hands it to every
 * registered new-battlefield responder and plays the effect on it. Input fields, toggles and mouse
 * dragging then edit that effect's data in place and push changes to the live capsule. The two
 * selection properties decide which controls are interactable. Saving serializes all collections
 * to JSON and posts it as a multipart form, and on failure the JSON is shown so it can be copied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor {
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class EffectsEditorCompound : ConvergedMonoBehaviour {
        /// <summary>
        /// Set in Start; BuildCollectionsList unsubscribes itself from its OnReady event after the
        /// first call, so collections are loaded once.
        /// </summary>
        private IBattleAbilityEffectDataProvider dataProvider;
        private List<AbilityEffectsCollection> collections;
        private IBattleAbilityEffectPlayer player;
        /// <summary>
        /// Effect entry objects of the selected collection, kept so ClearEffectsList can destroy
        /// them all when the selection changes.
        /// </summary>
        private List<GameObject> effectEntriesGameObjects;
        /// <summary>
        /// Battlefield instance for the selected effect; destroyed and rebuilt on every effect
        /// selection and by DestroyField.
        /// </summary>
        private GameObject field;
        private EffectsCollectionEntryCompound selectedCollectionCompound;
        private EffectEntryCompound selectedEffectCompound;

        
        /// <summary>
        /// Assigning a different value refreshes both control groups, since effect controls also
        /// depend on a collection being selected; assigning the same value does nothing.
        /// </summary>
        private EffectsCollectionEntryCompound SelectedCollectionCompound {
            get => selectedCollectionCompound;
            set {
                if (value != selectedCollectionCompound) {
                    selectedCollectionCompound = value;
                    UpdateCollectionRelatedInteractivity();
                    UpdateEffectRelatedInteractivity();
                }
            }
        }

        private EffectEntryCompound SelectedEffectCompound {
            get => selectedEffectCompound;
            set {
                if (value != selectedEffectCompound) {
                    selectedEffectCompound = value;
                    UpdateEffectRelatedInteractivity();
                }
            }
        }
        private EffectsEditorBindings bindings;
        private IBattleAbilityEffectCapsule effectCapsule;
        private Races currentRace;
        /// <summary>
        /// True only while a left-button press that began outside UI is held, with an effect
        /// selected.
        /// </summary>
        private bool dragging;
        private Vector3 draggingFrom;
        /// <summary>
        /// Every created collection entry, used by the filter and by collection removal.
        /// </summary>
        private List<EffectsCollectionEntryCompound> collectionEntries;

        /// <summary>
        /// Runs as a coroutine: all listeners are wired and both control groups start disabled,
        /// then after one frame the data provider is subscribed to and readied.
        /// </summary>
        private IEnumerator Start() {
            bindings = GetComponent<EffectsEditorBindings>();
            dataProvider = Convergence.Ask<IBattleAbilityEffectDataProvider>();
            player = GetComponent<IBattleAbilityEffectPlayer>();
            collectionEntries = new List<EffectsCollectionEntryCompound>();
            effectEntriesGameObjects = new List<GameObject>();
            
            bindings.saveFailWindow.SetActive(false);
            bindings.savingMessage.SetActive(false);
            
            bindings.collectionFilterInput.onValueChanged.AddListener(text => FilterCollectionsVisibility()); 
            bindings.collectionNameInput.onValueChanged.AddListener(value => SelectedCollectionCompound.Title = value);
            // Keeps only digits and commas, with dots turned into commas, and writes the cleaned
            // text back without notifying; e.g. "12.a3,,5" becomes "12,3,,5".
            bindings.collectionArticuleInput.onValueChanged.AddListener(value => {
                value = value.Replace('.', ',');
                value = Regex.Replace(value, "[^\\d,]", "");
                bindings.collectionArticuleInput.SetTextWithoutNotify(value);
                // Empty pieces map to 0, so "12,3,,5" yields the ids 12, 3, 0, 5; a fully empty
                // field gives an empty list.
                var articuleIds = string.IsNullOrEmpty(value) ? new List<int>() : 
                    Array.ConvertAll(value.Split(','), oneString => string.IsNullOrEmpty(oneString) ? 0 : Convert.ToInt32(oneString)).ToList();
                
                SelectedCollectionCompound.ArticuleIds = articuleIds;
            }); 
            
            bindings.effectTitleInput.onValueChanged.AddListener(value => selectedEffectCompound.Title = value);
            bindings.effectFilenameInput.onValueChanged.AddListener(HandleEffectFilenameChange);
            // Switching frame mode restarts playback so the effect is rebuilt with the new mode.
            bindings.manyFramesModeToggle.onValueChanged.AddListener(x => {
                EffectsEditorHelper.ChangeManyFramesMode(selectedEffectCompound, bindings.manyFramesModeToggle.isOn);
                Play();
            });
            bindings.showAlwaysToggle.onValueChanged.AddListener(x => EffectsEditorHelper.ChangeShowAlwaysMode(selectedEffectCompound, bindings.showAlwaysToggle.isOn));
            bindings.dwarfToggle.onValueChanged.AddListener(x => EffectsEditorHelper.ChangeRaceCondition(selectedEffectCompound, bindings.humanToggle.isOn, bindings.dwarfToggle.isOn));
            // Added after the race-condition listener, so the condition is written before the
            // toggles are corrected.
            bindings.dwarfToggle.onValueChanged.AddListener(x => ValidateRaceToggles());
            bindings.humanToggle.onValueChanged.AddListener(x => EffectsEditorHelper.ChangeRaceCondition(selectedEffectCompound, bindings.humanToggle.isOn, bindings.dwarfToggle.isOn));
            bindings.humanToggle.onValueChanged.AddListener(x => ValidateRaceToggles());
            bindings.playerToggle.onValueChanged.AddListener(x => EffectsEditorHelper.ChangeParticipantCondition(selectedEffectCompound, bindings.playerToggle.isOn, bindings.opponentToggle.isOn));
            bindings.opponentToggle.onValueChanged.AddListener(x => EffectsEditorHelper.ChangeParticipantCondition(selectedEffectCompound, bindings.playerToggle.isOn, bindings.opponentToggle.isOn));
            // The over and under toggles write the same field: over on means OverChips, under on
            // means UnderChips, and either one off selects the other layer.
            bindings.overLayerToggle.onValueChanged.AddListener(value => selectedEffectCompound.EffectData.Layer = value ? AbilityEffectData.Layers.OverChips : AbilityEffectData.Layers.UnderChips);
            bindings.underLayerToggle.onValueChanged.AddListener(value => selectedEffectCompound.EffectData.Layer = value ? AbilityEffectData.Layers.UnderChips : AbilityEffectData.Layers.OverChips);
            // Parsing uses the current culture. Empty or partial text, for example a lone "-" while
            // typing, is skipped and the stored value is kept.
            bindings.xInput.onValueChanged.AddListener(value => { if (int.TryParse(value, out var v)) selectedEffectCompound.EffectData.Position.x = v; });
            bindings.yInput.onValueChanged.AddListener(value => { if (int.TryParse(value, out var v)) selectedEffectCompound.EffectData.Position.y = v; });
            bindings.sxInput.onValueChanged.AddListener(value => { if (float.TryParse(value, out var v)) selectedEffectCompound.EffectData.Scale.x = v; });
            bindings.syInput.onValueChanged.AddListener(value => { if (float.TryParse(value, out var v)) selectedEffectCompound.EffectData.Scale.y = v; });
            bindings.rInput.onValueChanged.AddListener(value => { if (float.TryParse(value, out var v)) selectedEffectCompound.EffectData.EulerAngles.z = v; });
            bindings.speedInput.onValueChanged.AddListener(value => { if (float.TryParse(value, out var v)) selectedEffectCompound.EffectData.Speed = v; });
            // These are added after the parsing listeners, so the capsule receives the already
            // updated values.
            bindings.xInput.onValueChanged.AddListener(UpdateWhatsPlaying);
            bindings.yInput.onValueChanged.AddListener(UpdateWhatsPlaying);
            bindings.sxInput.onValueChanged.AddListener(UpdateWhatsPlaying);
            bindings.syInput.onValueChanged.AddListener(UpdateWhatsPlaying);
            bindings.rInput.onValueChanged.AddListener(UpdateWhatsPlaying);
            bindings.speedInput.onValueChanged.AddListener(UpdateWhatsPlaying);
            // Flips between Dwarf and Human, with any other value becoming Dwarf; the next
            // listener, added later, rebuilds the field for the new race.
            bindings.changeFieldRaceButton.onClick.AddListener(() => currentRace = currentRace == Races.Dwarf ? Races.Human : Races.Dwarf);
            bindings.changeFieldRaceButton.onClick.AddListener(() => SelectEffectEntry(SelectedEffectCompound));
            
            bindings.addCollectionButton.onClick.AddListener(HandleAddCollectionButtonClick);
            bindings.removeCollectionButton.onClick.AddListener(HandleRemoveCollectionButtonClick);
            bindings.addEffectButton.onClick.AddListener(HandleAddEffectButtonClick);
            bindings.removeEffectButton.onClick.AddListener(HandleRemoveEffectButtonClick);
            bindings.saveButton.onClick.AddListener(HandleSaveButtonClick);
            bindings.saveFailCopyButton.onClick.AddListener(() => Clipboard.Copy(bindings.saveFailInput.text));
            // Closing the failure window is what re-enables the save button after a failed save.
            bindings.saveFailCloseButton.onClick.AddListener(() => {
                bindings.saveFailWindow.SetActive(false);
                bindings.saveButton.interactable = true;
            });

            // So they get warmed-up
            Destroy(Instantiate(bindings.humanFieldPrefab));
            Destroy(Instantiate(bindings.dwarfFieldPrefab));
            
            UpdateCollectionRelatedInteractivity();
            UpdateEffectRelatedInteractivity();
            yield return null;
            // Subscribed before ReadyUp so the OnReady event is not missed if the provider is
            // ready at once.
            dataProvider.OnReady += BuildCollectionsList;
            dataProvider.ReadyUp();
        }

        /// <summary>
        /// The save button stays disabled until the request succeeds or the failure window is
        /// closed.
        /// </summary>
        private void HandleSaveButtonClick() {
            bindings.saveButton.interactable = false;
            bindings.savingMessage.SetActive(true);
            var serialization = new BattleAbilitiesEffectsSerializer();
            var json = serialization.ToJson(collections);

            var pathsProvider = Convergence.Ask<IBattleAbilitiesPathsProvider>();
            var multipartFormDataSections = new List<IMultipartFormSection> {
                new MultipartFormDataSection("abieData", json)
            };
            // The JSON travels as the form field "abieData" to the path the paths provider
            // returns.
            var request = UnityWebRequest.Post(pathsProvider.GetPathToAbilitiesEffectsDescriptorSaveScript(), multipartFormDataSections);
            StartCoroutine(WaitForRequest());

            // Local coroutine capturing request and json; on failure it logs the error and puts
            // the JSON in the failure window for copying, and in every case it disposes the
            // request and hides the saving message.
            IEnumerator WaitForRequest() {
                yield return request.SendWebRequest();
                if (request.result != UnityWebRequest.Result.Success) {
                    Debug.LogError(request.error);
                    bindings.saveFailInput.text = json;
                    bindings.saveFailWindow.SetActive(true);
                }
                else {
                    bindings.saveButton.interactable = true;
                }
                request.Dispose();
                bindings.savingMessage.SetActive(false);            
            }
        }

        /// <summary>
        /// Prevents both race toggles from being off: human is set silently, while dwarf is set
        /// with notify, so its listeners store the condition with both races on and this check runs
        /// again, now finding both on.
        /// </summary>
        private void ValidateRaceToggles() {
            if (!bindings.humanToggle.isOn && !bindings.dwarfToggle.isOn) {
                bindings.humanToggle.SetIsOnWithoutNotify(true);
                bindings.dwarfToggle.isOn = true;
            }
        }

        private void HandleEffectFilenameChange(string newFilename) {
            selectedEffectCompound.EffectData.FileName = newFilename;
            Play();
        }

        /// <summary>
        /// The text argument is ignored; the current effect data is sent to the capsule only while
        /// one is playing.
        /// </summary>
        private void UpdateWhatsPlaying(string x) {
            if (effectCapsule != null) {
                var data = selectedEffectCompound.EffectData;
                effectCapsule.UpdateParameters(data.Position, data.Scale, data.EulerAngles, data.Speed);
            }
        }

        private void UpdateEffectRelatedInteractivity() {
            EffectsEditorHelper.SetEffectRelatedInteractivity(bindings, selectedEffectCompound != null);
        }

        private void UpdateCollectionRelatedInteractivity() {
            bindings.addEffectButton.interactable = SelectedCollectionCompound != null;
            bindings.collectionNameInput.interactable = SelectedCollectionCompound != null;
            bindings.collectionArticuleInput.interactable = SelectedCollectionCompound != null;
            bindings.removeCollectionButton.interactable =  SelectedCollectionCompound != null;
        }

        /// <summary>
        /// Removes the data from the collection, destroys the entry, then clears the field and
        /// selection through SelectEffectEntry(null).
        /// </summary>
        private void HandleRemoveEffectButtonClick() {
            selectedCollectionCompound.Collection.RemoveEffect(selectedEffectCompound.EffectData);
            Destroy(SelectedEffectCompound.gameObject);
            SelectEffectEntry(null);
        }

        /// <summary>
        /// New effects start with unit scale, speed 1 and the over-chips layer, and are selected at
        /// once, which builds a field and plays them.
        /// </summary>
        private void HandleAddEffectButtonClick() {
            var newEffectData = new AbilityEffectData {
                Title = "New Effect Variant",
                Scale = Vector3.one,
                Layer = AbilityEffectData.Layers.OverChips,
                Speed = 1
            };
            
            SelectedCollectionCompound.Collection.AddEffect(newEffectData);
            var effectEntryCompound = MakeEffectEntry(newEffectData);
            SelectEffectEntry(effectEntryCompound);
        }

        /// <summary>
        /// The effect list is cleared before the entry is destroyed, and the selection is set to
        /// null last so the interactivity refresh sees no collection.
        /// </summary>
        private void HandleRemoveCollectionButtonClick() {
            collections.Remove(selectedCollectionCompound.Collection);
            collectionEntries.Remove(selectedCollectionCompound);
            ClearEffectsList();
            Destroy(selectedCollectionCompound.gameObject);
            DestroyField();
            SelectedCollectionCompound = null;
            // Cleared without notify because the name listener writes into the selected
            // collection, which is now null.
            bindings.collectionNameInput.SetTextWithoutNotify(null);
        }

        private void HandleAddCollectionButtonClick() {
            var newCollection = new AbilityEffectsCollection() {
                Title = "New Collection",
                ArticuleIds = new List<int>(),
                EffectDatas = new List<AbilityEffectData>()
            };
            
            collections.Add(newCollection);
            var collectionCompound = MakeCollectionEntry(newCollection);
            SelectCollectionEntry(collectionCompound);
        }
        
        /// <summary>
        /// Entries are created for each loaded collection, then the current filter text is applied.
        /// </summary>
        private void BuildCollectionsList() {
            dataProvider.OnReady -= BuildCollectionsList;
            collections = dataProvider.GetEffectsCollections();
            foreach (var collection in collections) {
                MakeCollectionEntry(collection);
            }
            FilterCollectionsVisibility();
        }

        /// <summary>
        /// An entry stays visible when the filter is empty, when its title contains the filter
        /// ignoring case, or when one id equals the filter exactly; e.g. "12" matches id 12 but not
        /// id 120.
        /// </summary>
        private void FilterCollectionsVisibility() {
            string filter = bindings.collectionFilterInput.text;
            collectionEntries.ForEach(compound => compound.gameObject.SetActive(
                string.IsNullOrEmpty(filter) || compound.Title.ToLowerInvariant().Contains(filter.ToLowerInvariant()) ||
                compound.ArticuleIds.Exists(id => id.ToString() == filter)));
        }

        private void BuildEffectsList(List<AbilityEffectData> effectDatas) {
            foreach (var effectData in effectDatas) {
                MakeEffectEntry(effectData);
            }
        }

        /// <summary>
        /// Each entry is parented to the effects container, tracked for later clearing and wired to
        /// select its effect on click.
        /// </summary>
        private EffectEntryCompound MakeEffectEntry(AbilityEffectData effectData) {
            var newEntry = Instantiate(bindings.entryPrefab, bindings.effectEntriesContainer.transform);
            var compound = newEntry.AddComponent<EffectEntryCompound>();
            compound.SetData(effectData);
            compound.OnClick += HandleEffectEntryClick;
            effectEntriesGameObjects.Add(newEntry);
            return compound;
        }
        
        /// <summary>
        /// Collection entries share the entry prefab with effect entries but go into the collection
        /// container.
        /// </summary>
        private EffectsCollectionEntryCompound MakeCollectionEntry(AbilityEffectsCollection effectsCollection) {
            var newEntry = Instantiate(bindings.entryPrefab, bindings.collectionEntriesContainer.transform);
            var compound = newEntry.AddComponent<EffectsCollectionEntryCompound>();
            collectionEntries.Add(compound);
            compound.Collection = effectsCollection;
            compound.OnClick += HandleCollectionEntryClick;
            return compound;
        }
        
        private void HandleCollectionEntryClick(AbstractEntryCompound abstractEntryCompound) {
            var entry = (EffectsCollectionEntryCompound) abstractEntryCompound;
            SelectCollectionEntry(entry);
        }
        
        /// <summary>
        /// Old effect entries and field are removed first; the inputs are filled without notify so
        /// their listeners do not write back, and the selection is set last.
        /// </summary>
        private void SelectCollectionEntry(EffectsCollectionEntryCompound collectionCompound) {
            ClearEffectsList();
            DestroyField();
            
            bindings.collectionNameInput.SetTextWithoutNotify(collectionCompound.Title);
            bindings.collectionArticuleInput.SetTextWithoutNotify(string.Join(",", collectionCompound.ArticuleIds));
            BuildEffectsList(collectionCompound.GetEffectDatas());
            SelectedCollectionCompound = collectionCompound;
        }

        /// <summary>
        /// Setting the selected effect to null also disables the effect controls.
        /// </summary>
        private void ClearEffectsList() {
            effectEntriesGameObjects.ForEach(Destroy);
            effectEntriesGameObjects.Clear();
            SelectedEffectCompound = null;
        }
        
        private void HandleEffectEntryClick(AbstractEntryCompound abstractEntryCompound) {
            var entry = (EffectEntryCompound) abstractEntryCompound;
            SelectEffectEntry(entry);
        }
        
        /// <summary>
        /// Passing null only destroys the field and clears the selection; otherwise the controls
        /// are loaded from the data, a new field and model are made and every responder is told
        /// about them before playback starts.
        /// </summary>
        private void SelectEffectEntry(EffectEntryCompound entryCompound) {
            DestroyField();
            SelectedEffectCompound = entryCompound;
            if (entryCompound != null) {
                var effectData = entryCompound.EffectData;
                EffectsEditorHelper.SetEffectControlsByData(bindings, effectData);
                // Races.Unset uses the human field as well.
                field = Instantiate(currentRace is Races.Human or Races.Unset ? bindings.humanFieldPrefab : bindings.dwarfFieldPrefab);
                
                // The third argument passed to the responders is null.
                var model = Convergence.Ask<IBattlefieldModelFactory>().CreateModel();
                Convergence.AskAll<INewBattlefieldResponder>().ForEach(responder => responder.RespondToNewBattlefield(field, model, null));
                Play();
            }
        }

        /// <summary>
        /// Any capsule still playing is destroyed first, so one effect plays at a time; it requires
        /// a selected effect.
        /// </summary>
        private void Play() {
            if (effectCapsule != null) {
                effectCapsule.DestroySelf();
                effectCapsule = null;
            }
            
            effectCapsule = player.PlayEffect(selectedEffectCompound.EffectData, true); 
            
            // A capsule that reported an error at creation is dropped at once; otherwise a later
            // error clears the reference so updates stop reaching it.
            if (effectCapsule.Error == null) {
                effectCapsule.OnError += () => effectCapsule = null;
            }
            else {
                effectCapsule = null;
            }
        }

        /// <summary>
        /// The capsule reference is dropped together with the field, without calling DestroySelf on
        /// it.
        /// </summary>
        private void DestroyField() {
            if(field) {
                Destroy(field);
                field = null;
                effectCapsule = null;
            }
        }
        
        private void Update() {
            // Dragging effect field
            if (SelectedEffectCompound != null) {
                // The press check comes first, so a frame with a press starts a drag but does not
                // move the effect.
                if (Input.GetMouseButtonDown(0)) {
                    // Handle mouse over click case (to prevent undesirable drag, for example when user had forgotten to deselect something)
                    if (EventSystem.current.IsPointerOverGameObject() == false) { 
                        dragging = true;
                        draggingFrom = Input.mousePosition;
                    }
                }
                else if (Input.GetMouseButtonUp(0)) {
                    dragging = false;
                }
                else if (Input.GetMouseButton(0)) {
                    if (dragging) {
                        var draggingTo = Input.mousePosition;
                        // The mouse delta since the last frame is added to the position; e.g.
                        // moving from (100, 200) to (110, 195) adds (10, -5).
                        var diff = draggingTo - draggingFrom;

                        var effectData = SelectedEffectCompound.EffectData;
                        effectData.Position += diff;
                        if (effectCapsule != null) {
                            effectCapsule.UpdateParameters(effectData.Position, effectData.Scale, effectData.EulerAngles, effectData.Speed);
                        }

                        draggingFrom = draggingTo;
                        
                        // Setting text fires the x and y listeners. With invariant culture,
                        // fractional positions such as "12.5" fail to parse as integers and are
                        // skipped by those listeners.
                        bindings.xInput.text = effectData.Position.x.ToString(CultureInfo.InvariantCulture);
                        bindings.yInput.text = effectData.Position.y.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }
    }
}
