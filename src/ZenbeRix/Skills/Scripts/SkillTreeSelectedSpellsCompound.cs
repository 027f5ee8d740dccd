/*
 * Shows the user's selected spells in a pooled grid of slot items, followed by empty slots and
 * flagged slots up to the model's point limits. Clicks, deletions and drag reorders are forwarded
 * to the owner through the public Action fields. UpdateView stores the model but only rebuilds
 * after Start has run, and Start replays the stored model, so either call order works.
 * _poolUsedObjects mirrors the grid's sibling order, and the delete and drag handlers index into
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Skills.Scripts
{
    public class SkillTreeSelectedSpellsCompound : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _content;
        [SerializeField]
        private GridLayoutGroup _grid;
        [SerializeField]
        private RectTransform _viewport;
        [SerializeField]
        private SkillTreeSelectedSpellItem _item;
        [SerializeField]
        private ScrollRect _scrollRect;
        [SerializeField]
        private Scrollbar _scrollBar;
        [SerializeField]
        private Button _upArrow;
        [SerializeField]
        private Button _downArrow;
        [SerializeField]
        private Image _upArrowImg;
        [SerializeField]
        private Image _downArrowImg;
        [SerializeField]
        private RectTransform _windowRect;

        public Action<Spell, bool> OnSelectedSpellClicked;
        public Action OnAddButtonClicked;
        public Action<int, int> OnSelectedSpellQueueChanged;

        /// <summary>
        /// Used items, kept in display order; unused items are inactive and waiting to be reused.
        /// </summary>
        private List<SkillTreeSelectedSpellItem> _poolUsedObjects = new List<SkillTreeSelectedSpellItem>();
        private List<SkillTreeSelectedSpellItem> _poolUnusedObjects = new List<SkillTreeSelectedSpellItem>();

        private SkillTreeModel _model;
        /// <summary>
        /// Computed once, after the first layout; later updates reuse it.
        /// </summary>
        private bool _isNeedArrows;
        private bool _isFirstUpdate = true;

        private bool isStarted;


        private void Start()
        {
            // Each arrow shifts the content by one row, in the direction -1 or +1.
            _upArrow.onClick.AddListener(() => OnArrowClick(-1));
            _downArrow.onClick.AddListener(() => OnArrowClick(1));
            isStarted = true;
            if (_model != null)
                UpdateView(_model);
        }


        public void UpdateView(SkillTreeModel model)
        {
            _model = model;
            if (!isStarted) 
                return;

            // Hides every shown item and moves it to the unused pool before the rebuild.
            _poolUsedObjects.ForEach(item => { item.gameObject.SetActive(false); _poolUnusedObjects.Add(item); });
            _poolUsedObjects.Clear();

            // A missing model, TreeRoot, User or empty string gives no ids, but the code below
            // still needs _model.TreeRoot to be non-null.
            string[] abiIds = String.IsNullOrEmpty(_model?.TreeRoot?.User?.SelectedSpells) 
                ? new string[0]
                : _model.TreeRoot.User.SelectedSpells.Split(',');
            foreach (string abbId in abiIds)
            {
                // Compares the string form of AbiId with each comma-separated entry as-is, without
                // trimming; an id with no matching spell takes no slot.
                Spell spell = _model.TreeRoot.SelectedSpells.Spells.Find(s => s.AbiId.ToString() == abbId);
                if (spell != null)
                {
                    SkillTreeSelectedSpellItem item = GetOrCreateItem();
                    item.UpdateView(_model.TreeRoot.Iconspath, spell, false);
                    
                    SetItem(item);
                }
            }

            int combatPoints = _model.TreeRoot.CombatPoints;
            int maxCombatPoints = _model.TreeRoot.MaxCombatPoints;
            // Starts counting at the number of spell items, so with 2 spells and CombatPoints 4 it
            // adds 2 empty slots, and none if the spells already reach CombatPoints.
            for (int i = _poolUsedObjects.Count; i < combatPoints; i++)
            {
                SkillTreeSelectedSpellItem item = GetOrCreateItem();
                item.UpdateView(_model.TreeRoot.Iconspath, null, false);

                SetItem(item);
            }

            // Adds one slot with the fourth flag set only while MaxCombatPoints exceeds
            // CombatPoints.
            if(maxCombatPoints > combatPoints)
            {
                SkillTreeSelectedSpellItem item = GetOrCreateItem();
                item.UpdateView(_model.TreeRoot.Iconspath, null, false, true);

                SetItem(item);
            }

            // Tops up to MaxCombatPoints: with 2 spells, CombatPoints 4 and max 6, the count is 5
            // here, so one item with the third flag is added.
            for (int i = _poolUsedObjects.Count; i < maxCombatPoints; i++)
            {
                SkillTreeSelectedSpellItem item = GetOrCreateItem();
                item.UpdateView(_model.TreeRoot.Iconspath, null, true);

                SetItem(item);
            }

            // On the first update, measurement is deferred one frame so the grid has laid out the
            // new items; the scrollbar listener is also added only here, once.
            if (_isFirstUpdate)
            {
                StartCoroutine(
                WaitFrames(1, () =>
                {
                    GridLayoutGroup layout = _content.GetComponent<GridLayoutGroup>();
                    // Estimates content height as (cellY*count + spacingY*(count - columns)) /
                    // columns: cell 100, spacing 10, 8 items and 4 columns give (800+40)/4 = 210,
                    // which is two rows plus one gap.
                    _isNeedArrows = (layout.cellSize.y * _poolUsedObjects.Count + layout.spacing.y * (_poolUsedObjects.Count - layout.constraintCount)) / layout.constraintCount > _viewport.rect.height;
                    _scrollBar.value = 1;
                    OnScrollBarValueChanged(1);
                    _scrollBar.onValueChanged.AddListener(OnScrollBarValueChanged);
                }));
            }
            else
            {
                // Later updates keep the scroll position and only refresh the arrows.
                OnScrollBarValueChanged(_scrollBar.value);
            }
            
            _isFirstUpdate = false;
        }


        private void SetItem(SkillTreeSelectedSpellItem item)
        {
            // Callbacks and drag settings are reassigned on every placement because pooled items
            // move between rebuilds.
            item.OnSpellButtonClick = OnDelClick;
            item.OnAddButtonClick = OnAddClick;
            item.OnMoveToAnotherCell = OnSpellMoved;
            item.OnDragStateChanged = OnDragStateChanged;
            item.DragTransform = transform.parent;
            item.GroupArea = gameObject;
            item.WindowScale = _windowRect.localScale.x;

            item.gameObject.SetActive(true);
            _poolUsedObjects.Add(item);
        }

        private IEnumerator WaitFrames(int count, Action OnComplete)
        {
            while (count > 0)
            {
                // Each null yield waits one frame.
                yield return null;
                count--;
            }
            OnComplete?.Invoke();
        }

        private SkillTreeSelectedSpellItem GetOrCreateItem()
        {
            // Reuses the first unused item; new items are instantiated under the content.
            if (_poolUnusedObjects.Count > 0)
            {
                SkillTreeSelectedSpellItem item = _poolUnusedObjects[0];
                _poolUnusedObjects.RemoveAt(0);
                return item;
            }
            else
            {
                return Instantiate(_item, _content.transform);
            }
        }

        private void OnScrollBarValueChanged(float value)
        {
            // The 0.99 and 0.01 thresholds treat values near either end as that end, and neither
            // arrow shows unless _isNeedArrows is set.
            if (value > 0.99f)
            {
                _upArrowImg.enabled = false;
                _downArrowImg.enabled = _isNeedArrows;
            }
            else if (value < 0.01f)
            {
                _upArrowImg.enabled = _isNeedArrows;
                _downArrowImg.enabled = false;
            }
            else
            {
                _upArrowImg.enabled = _isNeedArrows;
                _downArrowImg.enabled = _isNeedArrows;
            }
        }

        private void OnArrowClick(int direction)
        {
            Vector2 vector = _content.offsetMax;
            // Steps by one row (item height plus spacing), then clamps between 0 and content
            // height minus viewport height; with a row of 110, content 500 and viewport 300, a
            // step from 150 gives 260, which is clamped to 200.
            vector.y += direction * (_item.GetComponent<RectTransform>().rect.height + _grid.spacing.y);
            if(vector.y < 0)
            {
                vector.y = 0;
            }
            else if (vector.y > _content.rect.height - _viewport.rect.height)
            {
                vector.y = _content.rect.height - _viewport.rect.height;
            }
            _content.offsetMax = vector;
        }



        private void OnDelClick(SkillTreeSelectedSpellItem item, Spell spell, bool isDouble)
        {
            // Clears the slot and moves it right after the selected ids. With 3 ids and the item
            // at 0, Insert at 3 and then Remove of the first occurrence leave it at 2, matching
            // sibling index 2. The ids are read before the owner is notified.
            if (isDouble || spell == _model.SelectedSpell)
            {
                item.UpdateView(_model.TreeRoot.Iconspath, null, false);
                string[] abiIds = String.IsNullOrEmpty(_model?.TreeRoot?.User?.SelectedSpells) 
                    ? new string[0]
                    : _model.TreeRoot.User.SelectedSpells.Split(',');
                item.gameObject.transform.SetSiblingIndex(abiIds.Length - 1);
                _poolUsedObjects.Insert(abiIds.Length, item);
                _poolUsedObjects.Remove(item);
            }

            OnSelectedSpellClicked?.Invoke(spell, isDouble);
        }

        private void OnAddClick()
        {
            OnAddButtonClicked?.Invoke();
        }

        private void OnDragStateChanged(bool isDragged)
        {
            // Turns off vertical scrolling while an item is dragged, so the drag does not scroll
            // the grid.
            _scrollRect.vertical = !isDragged;
        }



        private void OnSpellMoved(SkillTreeSelectedSpellItem spell, SkillTreeSelectedSpellItem target)
        {
            // Indices are taken before the owner is notified and before the list is reordered.
            int spellIndex = _poolUsedObjects.IndexOf(spell);
            int targetIndex = _poolUsedObjects.IndexOf(target);

            OnSelectedSpellQueueChanged?.Invoke(spellIndex, targetIndex);
            string[] abiIds = String.IsNullOrEmpty(_model?.TreeRoot?.User?.SelectedSpells) 
                ? new string[0]
                : _model.TreeRoot.User.SelectedSpells.Split(',');

            // A target past the last selected id moves the spell to the last selected position
            // instead.
            if (targetIndex > abiIds.Length - 1)
            {
                spell.gameObject.transform.SetSiblingIndex(abiIds.Length - 1);
                _poolUsedObjects.Insert(abiIds.Length, spell);
                _poolUsedObjects.RemoveAt(spellIndex);
            }
            else
            {
                spell.gameObject.transform.SetSiblingIndex(targetIndex);

                // Moving forward inserts after the target and then removes the original: [a,b,c,d]
                // with a moved onto c becomes [b,c,a,d]. Moving back removes first, then inserts
                // at the target. Equal indices change nothing.
                if (spellIndex < targetIndex)
                {
                    _poolUsedObjects.Insert(targetIndex + 1, spell);
                    _poolUsedObjects.RemoveAt(spellIndex);
                }
                else if (spellIndex > targetIndex)
                {
                    _poolUsedObjects.RemoveAt(spellIndex);
                    _poolUsedObjects.Insert(targetIndex, spell);
                }
            }
        }
    }
}
