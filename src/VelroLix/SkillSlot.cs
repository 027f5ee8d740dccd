/*
 * Runs one skill slot in a row of slots. A slot is shown as disabled, closed, ready or occupied,
 * opens the skill selection window when clicked, and accepts dragged skills. SetAvailable hands in
 * the skills the window may offer and the parent SkillSlotsModel. The Set* methods fix the state
 * and the root, hint and skill data that the click, drop and delete paths read. A slot's sibling
 * index is its position in the comma-separated Selected_spells list of the shared root. setSkill
 * and Delete rebuild that list and send it through SaveLnk. On success they store it locally and
 * call the parent model's UpdateModel, and the alreadySetting flag keeps to one save at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Xml;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using VelroLix.SkillTree;
using VelroLix.HttpAnswer;

namespace VelroLix
{
    /// <summary>
    /// The IDragNDropReciever methods handle a dragged skill passing over or landing on this slot;
    /// the pointer handlers drive the cursor, the delete button and the selection window.
    /// </summary>
    public class SkillSlot : ConvergedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IDragNDropReciever
    {
        [SerializeField] Image _frame;
        [SerializeField] Image _graphic;
        /// <summary>
        /// Each Set* method chooses the red or blue set by its isBlue flag; the blank sprites frame
        /// an occupied slot.
        /// </summary>
        [SerializeField] Sprite _blankRed;
        [SerializeField] Sprite _readyRed;
        [SerializeField] Sprite _closedRed;
        [SerializeField] Sprite _disabledRed;
        [SerializeField] Sprite _blankBlue;
        [SerializeField] Sprite _readyBlue;
        [SerializeField] Sprite _closedBlue;
        [SerializeField] Sprite _disabledBlue;
        [SerializeField] GameObject _deleteButton;
        [SerializeField] SkillSlotDeleteButtonController _deleteCtrlr;
        [SerializeField] DragNDropManager _dragNDropManager;
        [SerializeField] SkillNodeModel _skillNodePrefab;
        [SerializeField] LayerMask _uiIgnoredLayer;
        [SerializeField] GameObject _draggedOverFrame;

        /// <summary>
        /// Only Ready and Occupied slots react to clicks, the link cursor and drops; Disabled and
        /// Closed slots ignore them.
        /// </summary>
        [Serializable]
        public enum State
        {
            Disabled = 0,
            Closed,
            Ready,
            Occupied
        }

        State _currentState;

        /// <summary>
        /// _availableConts comes from SetAvailable, _selectedConts holds the skills already placed
        /// in slots, and _cont is this slot's own skill, null unless the slot is occupied.
        /// </summary>
        SkillTree.Cont[] _availableConts;
        SkillTree.Cont[] _selectedConts;
        SkillHintModel _hint;
        SkillTree.Root _root;
        SkillTree.Cont _cont;
        SkillSlotsModel _parentModel;

        //It's not HttpController because it should be accessed from other scene
        XmlDataProvider xmlProvider;
        ITextureProvider textureProvider;

        protected override void Awake()
        {
            base.Awake();

            // Both providers are looked up once here; setSkill, Delete and LoadTextureData use
            // them later.
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            textureProvider = Convergence.Ask<ITextureProvider>();
        }

        /// <summary>
        /// Let slot know which skills user can use
        /// </summary>
        /// <param name="conts">Array of available skills</param>
        public void SetAvailable(SkillTree.Cont[] conts, SkillSlotsModel parentModel)
        {
            // Stores the skills the click window may offer and the parent model whose UpdateModel
            // runs after a successful save.
            _availableConts = conts;
            _parentModel = parentModel;
        }

        /// <summary>
        /// Disable slot
        /// </summary>
        public void SetClosed(bool isBlue)
        {
            _deleteButton.SetActive(false);
            // Clearing _cont stops hover from showing the delete button and stops dragging out;
            // the graphic sprite is not touched.
            _cont = null;
            _frame.sprite = isBlue ? _closedBlue : _closedRed;
            _currentState = State.Closed;
        }

        /// <summary>
        /// Disable slot
        /// </summary>
        public void SetDisabled(bool isBlue)
        {
            _deleteButton.SetActive(false);
            _cont = null;
            _frame.sprite = isBlue ? _disabledBlue : _disabledRed;
            _currentState = State.Disabled;
        }

        /// <summary>
        /// Enable slot
        /// </summary>
        public void SetReady(bool isBlue, SkillTree.Cont[] conts, SkillTree.Root root, SkillHintModel hint)
        {
            _deleteButton.SetActive(false);
            _cont = null;
            // A ready slot still needs the root and hint because a click or drop on it saves
            // through _root.
            _hint = hint;
            _root = root;
            _selectedConts = conts;
            _frame.sprite = isBlue ? _readyBlue : _readyRed;
            _currentState = State.Ready;
        }

        /// <summary>
        /// Show skill which user select for one of his heroes
        /// </summary>
        /// <param name="cont">User`s skill</param>
        public void SetOccupied(bool isBlue, SkillTree.Cont cont, SkillTree.Cont[] conts, SkillTree.Root root, SkillHintModel hint)
        {
            _hint = hint;
            _root = root;
            _selectedConts = conts;
            _cont = cont;
            // Picks the level entry for the current level: Cur_level "3" gives Level[2], while "0"
            // is clamped up to Level[0].
            Level level = _cont.Level[Mathf.Clamp(Convert.ToInt32(cont.Cur_level) - 1, 0, cont.Level.Count)];

            _frame.sprite = isBlue ? _blankBlue : _blankRed;
            _currentState = State.Occupied;

            // The icon loads asynchronously, so _graphic keeps its previous sprite until the
            // texture arrives.
            string path = Path.Combine(_root.Iconspath, level.Pic);
            LoadTextureData(_graphic, path);
        }

        /// <summary>
        /// How to react when pointer is enter
        /// </summary>
        /// <param name="eventData">Mouse info</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            //To prevent drag to self for delete 
            if (_dragNDropManager.IsDragging) return;

            switch (_currentState)
            {
                case State.Ready:
                case State.Occupied:
                    // If no cursor controller is found, the null-conditional call does nothing.
                    Convergence.Ask<IMouseCursorController>()?.SetRegularCursorTo(MouseCursors.Link);
                    break;
            }

            //Delete button only for occupied slot
            if (_cont != null)
            {
                // ParentSlotIsEnter records that the pointer is over the slot, so the button
                // controller keeps the button visible while the pointer moves onto it.
                _deleteButton.SetActive(true);
                _deleteCtrlr.ParentSlotIsEnter();
            }
        }

        /// <summary>
        /// How to react when pointer is exit (move out from area)
        /// </summary>
        /// <param name="eventData">Mouse info</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            // The cursor is always reset, and the controller hides the button a frame later unless
            // the pointer is on the button itself.
            Convergence.Ask<IMouseCursorController>()?.SetRegularCursorTo(MouseCursors.Default);
            _deleteCtrlr.ParentSlotIsExit();
        }

        void OnDisable()
        {
            // OnPointerExit does not read its argument. Calling it here clears the cursor and
            // delete button if the slot is hidden while hovered.
            OnPointerExit(null);
        }

        void OnDestroy()
        {
            OnPointerExit(null);
        }

        /// <summary>
        /// How to react when pointer is just click
        /// </summary>
        /// <param name="eventData">Mouse info</param>
        public void OnPointerClick(PointerEventData eventData)
        {
            //To prevent drag to self for delete 
            if (_dragNDropManager.IsDragging) return;

            if ((_currentState == State.Disabled) || (_currentState == State.Closed)) return;

            // Touch mode has no hover, so tapping an occupied slot removes its skill instead of
            // opening the window.
            if (ApplicationConfig.IsTouchMode && _currentState == State.Occupied)
            {
                Delete();
            }
            else
            {
                IUiManager uiManager = Convergence.Ask<IUiManager>();
                GameObject skillSelectionWindow = uiManager.OpenArbitraryUi(Uis.SkillSelectionWindow);

                // Offers only available skills whose current level has a non-zero Mp1, Mp2 or Mp3.
                SkillTree.Cont[] skills = _availableConts.Where(c =>
                {
                    Level l = c.Level[Mathf.Clamp(c.Cur_level.ToInt32() - 1, 0, c.Level.Count)];
                    return l.Mp1.ToInt32() != 0 || l.Mp2.ToInt32() != 0 || l.Mp3.ToInt32() != 0;
                }).ToArray();

                //To prevent selecting already selected skill if we rewrite it
                if (_currentState == State.Occupied) skills = skills.MergeWith(_selectedConts.Where(c => c.Id != _cont.Id).ToArray());

                // The window's index ii points into skills, not into _availableConts, and this
                // position is where the chosen skill is saved.
                int newSkillsPlace = transform.GetSiblingIndex();

                skillSelectionWindow.GetComponent<SkillSelectionWindow>().Show(skills, _root.Iconspath, _hint, (ii) =>
                {
                    // The replace flag is read when the choice is made, so it reflects the slot's
                    // state at that moment.
                    setSkill(skills[ii], newSkillsPlace, _currentState == State.Occupied);
                });
            }
        }

        /// <summary>
        /// Blocks a second save while one is in flight. It is cleared in both the success and the
        /// error callback of FetchAsync.
        /// </summary>
        private bool alreadySetting = false;

        /// <summary>
        /// Without replace, the id is inserted at position, which must not exceed the list length.
        /// With replace, the old id at position is dropped, and if the chosen id sat elsewhere,
        /// that place gets the old id, so the two swap. Example: "4,7,9", position 1, id "9": index
        /// 2 becomes "7" for "4,7,7", removing index 1 leaves "4,7", and inserting gives "4,9,7".
        /// </summary>
        void setSkill(SkillTree.Cont cont, int position, bool replace)
        {
            // A second call while a save is pending is dropped, not queued.
            if (alreadySetting) return;

            alreadySetting = true;

            string selected = _root.User.Selected_spells;

            List<string> selectedAsList = new List<string>();

            if (!string.IsNullOrEmpty(selected))
            {
                if (!selected.Contains(',')) selectedAsList.Add(selected);
                else
                    selectedAsList.AddRange(selected.Split(','));
            }

            if (replace)
            {
                if (selectedAsList.Contains(cont.Id))
                {
                    int replacedSkillsPosition = selectedAsList.IndexOf(cont.Id);
                    selectedAsList[replacedSkillsPosition] = selectedAsList[position];
                }

                selectedAsList.RemoveAt(position);
            }

            selectedAsList.Insert(position, cont.Id);

            selected = string.Join(",", selectedAsList.ToArray());

            // Sends the whole list each time, for example SaveLnk followed by "&item=4,9,7".
            xmlProvider.FetchAsync($"{_root.SaveLnk}&item={selected}",
            delegate (XDocument xDocument)
            {
                //Take answer for server
                HttpAnswer.Root root = (HttpAnswer.Root)(new XmlSerializer(typeof(HttpAnswer.Root))).Deserialize(xDocument.CreateReader());

                //No error case
                if (string.IsNullOrEmpty(root.Error) || root.Error == "0")
                {
                    // An empty Error or "0" counts as success. Only then is the local list
                    // replaced, so the slots match what the server accepted.
                    _root.User.Selected_spells = selected;
                    _parentModel.UpdateModel();
                }
                else //error!
                {
                    IMessageDisplay messageDisplayer = Convergence.Ask<IMessageDisplay>();
                    messageDisplayer.ShowMessage(root.Error);
                }

                // Cleared on both outcomes so later saves can run.
                alreadySetting = false;
            }, (error) =>
            {
                // A failed request only logs and clears the flag; Selected_spells keeps its old
                // value.
                Debug.LogError("SkillSlot: XML document  failed to load, sorry. " + error); alreadySetting = false; });
        }

        /// <summary>
        /// Method to delete skill from user`s skill tree (rebuild xml request)
        /// </summary>
        public void Delete()
        {
            if (alreadySetting) return;
            alreadySetting = true;

            // Reads _cont.Id below, so it needs a slot filled by SetOccupied.
            string selected = _root.User.Selected_spells;

            if (!string.IsNullOrEmpty(selected))
            {
                // A list with one id becomes empty without comparing that id.
                if (!selected.Contains(',')) selected = string.Empty;
                else
                {
                    string[] selectedAsArray = selected.Split(',');

                    StringBuilder sb = new StringBuilder();

                    // Keeps every id except this slot's: "4,7,9" with _cont.Id "7" becomes "4,9".
                    for (int i = 0; i < selectedAsArray.Length; ++i)
                    {
                        if (selectedAsArray[i] != _cont.Id)
                        {
                            // Commas go only between kept ids, so the result has no leading or
                            // trailing comma.
                            if(sb.Length != 0) sb.Append(',');

                            sb.Append(selectedAsArray[i]);
                        }
                    }

                    selected = sb.ToString();
                }
            }

            // The save request and the handling of its answer match setSkill.
            xmlProvider.FetchAsync($"{_root.SaveLnk}&item={selected}",
            delegate (XDocument xDocument)
            {
                //Take answer for server
                HttpAnswer.Root root = (HttpAnswer.Root)(new XmlSerializer(typeof(HttpAnswer.Root))).Deserialize(xDocument.CreateReader());

                //No error case
                if (string.IsNullOrEmpty(root.Error) || root.Error == "0")
                {
                    _root.User.Selected_spells = selected;
                    _parentModel.UpdateModel();
                }
                else //error!
                {
                    IMessageDisplay messageDisplayer = Convergence.Ask<IMessageDisplay>();
                    messageDisplayer.ShowMessage(root.Error);
                }

                alreadySetting = false;
            }, (error) =>
            {
                Debug.LogError("SkillSlot: XML document  failed to load, sorry. " + error); alreadySetting = false; });
        }

        public void OnDragEvent()
        {
            // Only an occupied slot can be dragged out.
            if (_cont == null) return;

            //Preparing node
            //Initialize skill node clone which will be dragged
            GameObject newObject = Instantiate(_skillNodePrefab.gameObject);
            newObject.SetActive(true);
            // The clone gets _cont as its drag package, which OnDrop casts back to a Cont.
            SkillNodeModel model = newObject.GetComponent<SkillNodeModel>();

            //Form skill node options for clone
            SkillTreeNode options = new SkillTreeNode
            {
                Id = _cont.Id.ToInt32(),
                IconsPath = _root.Iconspath,
                Cont_WhateverThatMeans = _cont
            };

            //Add info and node options for clone
            model.Initialize(options, _root, null, null);
            // Turns a single-bit mask into its layer number: mask 32 gives log2 32 = 5, and a zero
            // mask is raised to 1, which gives layer 0.
            newObject.layer = Mathf.RoundToInt(Mathf.Log(Mathf.Max(_uiIgnoredLayer.value, 1), 2));

            //Make clone transparent
            Image[] images = newObject.GetComponentsInChildren<Image>();
            // Halves the alpha of every image in the clone so it reads as a drag copy.
            for (int i = 0; i < images.Length; ++i)
            {
                Color col = images[i].color;
                col.a = 0.5f;
                images[i].color = col;
            }

            //Setting dragged object and skill description
            _dragNDropManager.DragMe(newObject.GetComponent<RectTransform>(), true).SetPackage(_cont);

            //To prevent delete icon coming back
            OnPointerExit(null);
        }

        public void OnDraggingOver(RectTransform draggable, object package)
        {
            // Highlights only slots that could take the skill; OnStopDraggingOver removes the
            // highlight the same way.
            if (_currentState == State.Ready || _currentState == State.Occupied) _draggedOverFrame.SetActive(true);
        }

        public void OnStopDraggingOver(RectTransform draggable, object package)
        {
            if (_currentState == State.Ready || _currentState == State.Occupied) _draggedOverFrame.SetActive(false);
        }

        public void OnDrop(RectTransform draggable, object package)
        {
            //Prevent touch with empty slot
            if(_currentState == State.Disabled || _currentState == State.Closed) return;

            SkillTree.Cont cont = package as SkillTree.Cont;

            // A ready slot rejects a skill already placed anywhere, and an occupied slot rejects a
            // skill already at its own position. Example: with "4,9" and this slot at index 1,
            // dropping "9" saves nothing, while dropping "4" swaps through setSkill to "9,4".
            string selected = _root.User.Selected_spells;

            //No swapping if same skill
            if (_currentState == State.Ready && !string.IsNullOrEmpty(selected) && (selected.Contains(',') ? selected.Split(',').Contains(cont.Id) : selected == cont.Id)) return;

            int p = transform.GetSiblingIndex();

            //No swapping if same place
            if (_currentState == State.Occupied && !string.IsNullOrEmpty(selected) &&  (selected.Contains(',') ? selected.Split(',').IndexOf(cont.Id) == p : selected == cont.Id ? p == 0 : false)) return;

            // Dropping on an occupied slot replaces its skill, so an already placed skill trades
            // places with it.
            setSkill(cont, transform.GetSiblingIndex(), _currentState == State.Occupied);
        }

        void LoadTextureData(Image img, string path)
        {
            // The callback may run after the slot is destroyed, and the this and img checks skip
            // it then. The sprite spans the whole texture, pivots at its centre and uses one pixel
            // per unit.
            textureProvider.GetRemoteTextureAsync(path, delegate (Texture2D texture)
            {
                if (this != null && img != null)
                {
                    img.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1.0f);
                }
            });
        }
    }
}
