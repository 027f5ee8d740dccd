/*
 * Fills the available-spells panel of a skill tree. When the model has a School, it shows either a
 * flat list of its spells or a tree laid out on prefab columns; otherwise both groups are hidden.
 * It refreshes the base spell cell whenever the tree root has one. Each spell cell gets the model,
 * a click handler that forwards to OnAvailableSpellClicked, a timer handler that forwards to
 * OnSpellTimerFinished, and drag settings. As in the item, UpdateView before Start only stores the
 * model, and Start replays it.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using TMPro;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenbeRix.Skills.Scripts
{
	public class SkillsTreeAvailableSpellsCompound: ConvergedMonoBehaviour
	{
		[SerializeField] private GameObject _treeGroup;
		[SerializeField] private GameObject _listGroup;
		
		[SerializeField] private List<Branch> _spellBranchs;
		[SerializeField] private List<Transition> _spellTransitions;
		[SerializeField] private GameObject _selectedSpellsArea;
		
		[SerializeField] private Transform _listContent;
		[SerializeField] private SkillTreeAvailableListedSpellItem _listItem;	// Спеллы "школы древ"
		
		[SerializeField] private TransitionSpritesPack _activatedCommonTreeTransition;
		[SerializeField] private TransitionSpritesPack _activatedElementTreeTransition;
		[SerializeField] private TransitionSpritesPack _deactivatedTransition;
		
		[SerializeField] private SkillsTreeAvailableSpellItem _baseSpell;
		[SerializeField] private TextMeshProUGUI _baseSpellLabel;
		[SerializeField] private TextMeshProUGUI _baseSpellTitle;
		
		[SerializeField] private RectTransform _windowRect;

		public Action<Spell, bool> OnAvailableSpellClicked;
		public Action OnSpellTimerFinished;
		
		/// <summary>
		/// Pool reused across redraws; it grows to the largest spell count seen and surplus items
		/// stay hidden.
		/// </summary>
		private List<SkillTreeAvailableListedSpellItem> _listedItems = new List<SkillTreeAvailableListedSpellItem>();
		private IRawLocalizationDataProvider _localization;

		private SkillTreeModel _model;

		private bool isStarted;

		private void Start()
		{
			_localization = Convergence.Ask<IRawLocalizationDataProvider>();
			
			isStarted = true;
			
			if (_model != null)
				UpdateView(_model);
		}
		
		public void UpdateView(SkillTreeModel model)
		{
			_model = model;
			
			if (!isStarted)
				return;

			if (_model.School != null)
			{
				if (_model.School.IsList)
				{
					_listedItems.ForEach(item => item.gameObject.SetActive(false));

					// Имена древ
					for (var i = 0; i < _model.School.Spells.Spells.Count; i++)
					{
						// Reuses the pooled item at index i or instantiates a new one under
						// _listContent.
						var item = _listedItems.Count > i
							? _listedItems[i]
							: Object.Instantiate(_listItem, _listContent);
						if (!_listedItems.Contains(item))
							_listedItems.Add(item);

						item.Title.text = _model.School.Spells.Spells[i].Title;
						item.Spell.UpdateView(_model, _model.School.Spells.Spells[i], OnSpellClick, () => { OnSpellTimerFinished?.Invoke(); });
						item.Spell.DragTransform = transform.parent;
						item.Spell.GroupArea = _selectedSpellsArea;
						// Only the x scale is used, and the item applies it to both axes.
						item.Spell.WindowScale = _windowRect.localScale.x;
						
						item.gameObject.SetActive(true);
					}

					_treeGroup.SetActive(false);
					_listGroup.SetActive(true);
				}
				else
				{
					// Every tree cell and connector is hidden so nothing from an earlier layout
					// remains.
					_spellBranchs.ForEach(branch => branch.Spells.ForEach(spell => spell.gameObject.SetActive(false)));
					_spellTransitions.ForEach(transition =>
						transition.Transitions.ForEach(trans =>
							trans.transform.parent.gameObject.SetActive(false)));
					
					// Раскидывание в ряд ! Здесь только дерево авайлабла

					_model.School.Slots.Slots.Sort((a, b) =>
					{
						if (a.Dx > b.Dx) return 1; 
						else if (a.Dx < b.Dx) return -1;
						else return 0;
					});
						
					// The in-place sort by Dx (ascending, and List.Sort may reorder equal Dx)
					// keeps siblings in left-to-right order for column assignment; parent 0
					// selects the top row.
					CreateTreeSpell(0, 0, 0);

					_listGroup.SetActive(false);
					_treeGroup.SetActive(true);
				}
				
			}
			else
			{
				_treeGroup.SetActive(false);
				_listGroup.SetActive(false);
			}

			// Базовый спелл
			
			if (_model.TreeRoot.BaseSpell != null)
			{
				_baseSpell.UpdateView(_model, _model.TreeRoot.BaseSpell, OnSpellClick, () => { OnSpellTimerFinished?.Invoke(); });
				_baseSpell.DragTransform = transform.parent;
				_baseSpell.GroupArea = _selectedSpellsArea;
				_baseSpell.WindowScale = _windowRect.localScale.x;
				_baseSpell.gameObject.SetActive(true);

				// Only the label is localized; the title comes straight from the model.
				_baseSpellLabel.text = _localization.GetLocalizedString("spell_tree.base_magic_label");
				_baseSpellTitle.text = _model.TreeRoot.BaseSpell.Title;
			}
			else
			{
				_baseSpell.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Depth-first layout: currentLevel is the row and currentBranch the column. The i-th child
		/// of currentParent goes to column currentBranch+i, and its own children start from that
		/// column. For example, two top slots take columns 0 and 1, and a single child of the
		/// second lands at row 1, column 1. Each branch list must reach the deepest row or
		/// Spells[currentLevel] throws.
		/// </summary>
		private void CreateTreeSpell(int currentLevel, int currentParent, int currentBranch)
		{
			var currentLevelSlots = _model.School.Slots.Slots.FindAll(slot => slot.Parent == currentParent);
			if (currentLevelSlots == null || currentLevelSlots.Count == 0)
				return;

			for (var i = 0; i < currentLevelSlots.Count; i++)
			{
				// Only siblings whose branch index falls within _spellBranchs are drawn; the rest are
				// skipped.
				if (_spellBranchs.Count <= i + currentBranch)
					continue;

				var spell = _model.School.Spells.Spells.Find(spell => spell.Id == currentLevelSlots[i].Id);
				if (spell == null)
					continue;

				_spellBranchs[i + currentBranch].Spells[currentLevel].UpdateView(_model, spell, OnSpellClick, () => { OnSpellTimerFinished?.Invoke(); });
				_spellBranchs[i + currentBranch].Spells[currentLevel].DragTransform = transform.parent;
				_spellBranchs[i + currentBranch].Spells[currentLevel].GroupArea = _selectedSpellsArea;
				_spellBranchs[i + currentBranch].Spells[currentLevel].WindowScale = _windowRect.localScale.x;
				_spellBranchs[i + currentBranch].Spells[currentLevel].gameObject.SetActive(true);
		
				if (currentLevel > 0)
				{
					// The parent sits in column currentBranch one row up. A fully learned parent
					// (CurLevel >= Levels.Count) gives the activated connector.
					var prevSpell = _spellBranchs[currentBranch].Spells[currentLevel - 1].Model;
					var transitionSprite = prevSpell.CurLevel >= prevSpell.Levels.Count ? _activatedCommonTreeTransition : _deactivatedTransition;
					Sprite sprite = null;
					// On row 1 the first two children get the left and right diagonals and any
					// further child gets a null sprite; deeper rows use Down.
					if (currentLevel == 1)
					{
						if (i == 0)
							sprite = transitionSprite.DownLeft;
						else if (i == 1)
							sprite = transitionSprite.DownRight;
					}
					else
						sprite = transitionSprite.Down;
					// Connector images are indexed by row-1 within the child's column.
					_spellTransitions[i + currentBranch].Transitions[currentLevel - 1].sprite = sprite;
					_spellTransitions[i + currentBranch].Transitions[currentLevel - 1].transform.parent.gameObject.SetActive(true);
				}

				CreateTreeSpell(currentLevel + 1, currentLevelSlots[i].Id, (i + currentBranch));
			}
		}

		//Click on available item
		private void OnSpellClick(Spell spell, bool isDouble)
		{
			// isDouble is true for a drop on the selected-spells area and false for a quick tap.
			OnAvailableSpellClicked?.Invoke(spell, isDouble);
		}
	}
}
