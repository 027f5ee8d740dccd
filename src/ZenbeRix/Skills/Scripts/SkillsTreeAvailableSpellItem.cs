/*
 * A Unity UI cell for one spell. It loads the spell's icon remotely, picks the active or inactive
 * frame, shows the selection decor and level pips, and counts down from the spell's TimeLeft
 * seconds. It also lets the player press and drag a faded copy of the icon. UpdateView stores the
 * model and callbacks but draws only after Start has fetched the services from Convergence, and
 * Start replays a call that arrived earlier. UpdateView then calls OnEnable to restart the
 * countdown. Update follows the drag each frame and, on release, reports a tap and/or a drop
 * through the one click callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenbeRix.Skills.Scripts
{
	public class SkillsTreeAvailableSpellItem: ConvergedMonoBehaviour, IPointerDownHandler
	{
		[SerializeField] private Button _button;
		[SerializeField] private GameObject _selectedDecorGroup;
		[SerializeField] private Image _icon;
		[SerializeField] private Image _upperImage;
		[SerializeField] private List<Image> _levels;

		[SerializeField] private Sprite _levelActiveSprite;
		[SerializeField] private Sprite _levelInactiveSprite;
		[SerializeField] private Sprite _activeUpperSprite;
		[SerializeField] private Sprite _inactiveUpperSprite;

		[SerializeField] private GameObject _timeLeftGroup;
		[SerializeField] private TextMeshProUGUI _timeLeftLabel;

		private ITexturesFactory _texturesFactory;
		private IRawLocalizationDataProvider _localizer;

		private SkillTreeModel _model;
		private Spell _spellModel;
		private bool _isSelectedAvailableSpell;

		private Action<Spell, bool> _onSpellClick;
		private Action _onSpellTimerFinished;
		
		private TimeSpan _timeLeft;
		private DateTime _endDateTime;

		/// <summary>
		/// Set only by Start; before then _texturesFactory and _localizer are null, so UpdateView
		/// just records its arguments.
		/// </summary>
		private bool isStarted = false;

		private StringBuilder _sb = new StringBuilder();

		public Spell Model => _spellModel;

		/// <summary>
		/// Fetches services first, then redraws if UpdateView already supplied a spell.
		/// </summary>
		private void Start()
		{
			_texturesFactory = Convergence.Ask<ITexturesFactory>();
			_localizer = Convergence.Ask<IRawLocalizationDataProvider>();
			
			isStarted = true;
			
			if (_spellModel != null)
				UpdateView(_model, _spellModel, _onSpellClick, _onSpellTimerFinished);
		}
		
		/// <summary>
		/// If this spell is the tree's AvailableSpell, icon and flags come from level _model.Level;
		/// otherwise they come from level CurLevel-1 clamped at 0 (CurLevel 0 uses level 0,
		/// CurLevel 3 uses level 2).
		/// </summary>
		public void UpdateView(SkillTreeModel model, Spell spellModel, Action<Spell, bool> onSpellClick, Action onSpellTimerFinished)
		{
			_model = model;
			_spellModel = spellModel;
			_onSpellClick = onSpellClick;
			_onSpellTimerFinished = onSpellTimerFinished;
			
			if (!isStarted)
				return;

			if (_model.AvailableSpell == spellModel)
			{
				LoadTextureData(_icon, _model.TreeRoot.Iconspath + _spellModel.Levels[_model.Level].Pic);

				// Example: with _model.Level 2, CurLevel 3 is active and CurLevel 2 is not, unless
				// the spell has a single level costing 0; IsInactive or NoActive equal to "1"
				// overrides either way.
				var active = _spellModel.CurLevel > _model.Level || (_spellModel.Levels.Count == 1 && _spellModel.Levels[0].Cost == 0);
				if (!string.IsNullOrEmpty(_spellModel.IsInactive) && _spellModel.IsInactive == "1")
					active = false;
				if (!string.IsNullOrEmpty(_spellModel.Levels[_model.Level].NoActive) && _spellModel.Levels[_model.Level].NoActive == "1")
					active = false;
				_upperImage.sprite = active ? _activeUpperSprite : _inactiveUpperSprite;

				if (active)
				{
					// Selection decor appears only for an active spell whose AbiId is among the
					// tree's selected spells.
					var existsSelectedSpell = _model.TreeRoot.SelectedSpells.Spells.Find(s => s.AbiId == _spellModel.AbiId);
					_selectedDecorGroup.SetActive(existsSelectedSpell != null);
				}
				else
				{
					_selectedDecorGroup.SetActive(false);
				}
			}
			else
			{
				LoadTextureData(_icon, _model.TreeRoot.Iconspath + _spellModel.Levels[Mathf.Max(0, _spellModel.CurLevel - 1)].Pic);
				var active = _spellModel.CurLevel > 0 || (_spellModel.Levels.Count == 1 && _spellModel.Levels[0].Cost == 0);
				if (!string.IsNullOrEmpty(_spellModel.IsInactive) && _spellModel.IsInactive == "1")
					active = false;
				if (!string.IsNullOrEmpty(_spellModel.Levels[Mathf.Max(0, _spellModel.CurLevel - 1)].NoActive) && _spellModel.Levels[Mathf.Max(0, _spellModel.CurLevel - 1)].NoActive == "1")
					active = false;
				_upperImage.sprite = active ? _activeUpperSprite : _inactiveUpperSprite;
				
				if (active)
				{
					var existsSelectedSpell = _model.TreeRoot.SelectedSpells.Spells.Find(s => s.AbiId == _spellModel.AbiId);
					_selectedDecorGroup.SetActive(existsSelectedSpell != null);
				}
				else
				{
					_selectedDecorGroup.SetActive(false);
				}
			}
			
			// All pips are hidden first so a spell with fewer levels leaves none from a previous
			// one; a single free level shows no pips, and _levels must hold at least Levels.Count
			// images or indexing throws.
			_levels.ForEach(lvl => lvl.gameObject.SetActive(false));
			if (!(_spellModel.Levels.Count == 1 && _spellModel.Levels[0].Cost == 0))
			{
				for (var i = 0; i < _spellModel.Levels.Count; i++)
				{
					// Pip i is lit when i < CurLevel, so CurLevel 2 of 3 lights the first two.
					_levels[i].sprite = i < _spellModel.CurLevel ? _levelActiveSprite : _levelInactiveSprite;
					_levels[i].gameObject.SetActive(true);
				}
			}

			// Called directly so new spell data restarts the countdown even though the object
			// stayed enabled.
			OnEnable();
		}

		/// <summary>
		/// Runs on Unity enable and from UpdateView; an inactive GameObject cannot start a
		/// coroutine, hence the hierarchy check.
		/// </summary>
		private void OnEnable()
		{
			if (_spellModel == null)
				return;
			
			if (!gameObject.activeInHierarchy)
				return;
			
			// Prevents a second timer from running alongside the previous one on repeated calls.
			StopAllCoroutines();

			if (!string.IsNullOrEmpty(_spellModel.TimeLeft))
			{
				// TimeLeft is a count of seconds in text form; Convert.ToInt32 throws on
				// non-numeric text.
				var timeLeftSeconds = Convert.ToInt32(_spellModel.TimeLeft);

				_endDateTime = DateTime.Now.AddSeconds(timeLeftSeconds);

				// Zero or negative seconds make the end not later than now, so the finish callback
				// fires at once and no timer starts.
				if (_endDateTime > DateTime.Now)
				{
					_timeLeft = _endDateTime - DateTime.Now;

					StartCoroutine(StartTimer());
					_timeLeftGroup.SetActive(true);
				}
				else
				{
					_onSpellTimerFinished?.Invoke();
				}
			}
			else
			{
				_timeLeftGroup.SetActive(false);
			}
		}

		private void OnDisable()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Remaining time is recomputed from the fixed _endDateTime each second, so delays in
		/// WaitForSeconds do not accumulate. At zero it hides the group, waits one more second and
		/// then fires the finish callback.
		/// </summary>
		private IEnumerator StartTimer()
		{
			while (_timeLeft.TotalSeconds > 0)
			{
				_timeLeftLabel.text = GetStringTimer(_timeLeft);

				yield return new WaitForSeconds(1);

				_timeLeft = _endDateTime - DateTime.Now;
			}

			_timeLeftGroup.SetActive(false);

			yield return new WaitForSeconds(1);

			_onSpellTimerFinished?.Invoke();
			
			StopAllCoroutines();
		}

		/// <summary>
		/// Uses 365-day years and shows the two largest units starting from the first nonzero one:
		/// 3725 s gives hour 1, minute 2 and prints "1" + h + " 2" + m with localized suffixes.
		/// Under one second yields an empty string. The shared builder is cleared after each use.
		/// </summary>
		private string GetStringTimer(TimeSpan timespan)
		{
			var totalSeconds = (long) timespan.TotalSeconds;

			var second = totalSeconds % 60;
			var minute = totalSeconds / 60 % 60;
			var hour = totalSeconds / 60 / 60 % 24;
			var day = totalSeconds / 60 / 60 / 24 % 365;
			var year = totalSeconds / 60 / 60 / 24 / 365;

			if (year > 0)
			{
				_sb.Append($"{year}{_localizer.GetLocalizedString("rssNews.year")} {day}{_localizer.GetLocalizedString("timeEndings.d")}");
			}
			else if (day > 0)
			{
				_sb.Append($"{day}{_localizer.GetLocalizedString("timeEndings.d")} {hour}{_localizer.GetLocalizedString("timeEndings.h")}");
			}
			else if (hour > 0)
			{
				_sb.Append($"{hour}{_localizer.GetLocalizedString("timeEndings.h")} {minute}{_localizer.GetLocalizedString("timeEndings.m")}");
			}
			else if (minute > 0)
			{
				_sb.Append($"{minute}{_localizer.GetLocalizedString("timeEndings.m")} {second}{_localizer.GetLocalizedString("timeEndings.s")}");
			}
			else if (second > 0)
			{
				_sb.Append($"{second}{_localizer.GetLocalizedString("timeEndings.s")}");
			}

			var timeString = _sb.ToString();
			_sb.Clear();
            
			return timeString;
		}

		/// <summary>
		/// The callback may arrive after the Image was destroyed; Unity's overloaded null check
		/// then skips it. The sprite is centred at 1 pixel per unit and then sized natively.
		/// </summary>
		void LoadTextureData(Image img, string path, Action callback = null)
		{
			_texturesFactory.GetRemoteTextureAsync(path, texture =>
			{
				if (img == null)
					return;

				img.sprite = Sprite.Create(texture,
					new Rect(0, 0, texture.width, texture.height),
					new Vector2(0.5f, 0.5f), 1f);

				img.SetNativeSize();
				
				callback?.Invoke();
			});
		}

		private bool _dragging = false;
		private DateTime _draggingStart;
		private Vector3 _lastPosition;
		private GameObject _iconCopy;

		/// <summary>
		/// Set by the compound panel each time it draws this cell.
		/// </summary>
		public Transform DragTransform { get; set; }
		public GameObject GroupArea { get; set; }
		public float WindowScale { get; set; }
		/// <summary>
		/// The icon is briefly moved under DragTransform, with the same world position and outside
		/// the layout, so the copy is created there. The copy is made semi-transparent and needs a
		/// CanvasGroup, while the icon needs a LayoutElement. The icon then returns to this cell.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			if (_spellModel == null)
				return;
			
			_dragging = true;
			_draggingStart = DateTime.Now;
			
			_icon.GetComponent<LayoutElement>().ignoreLayout = true;
			_icon.transform.SetParent(DragTransform, true);

			_iconCopy = Instantiate(_icon.gameObject, _icon.transform.parent);
			_iconCopy.GetComponent<Image>().SetNativeSize();
			_iconCopy.GetComponent<CanvasGroup>().alpha = 0.4f;
			// SetParent with true kept the world position, so this local position matches the
			// icon's on-screen spot inside DragTransform.
			_iconCopy.transform.localPosition = _icon.transform.localPosition;
			
			_icon.transform.SetParent(transform, true);
			_icon.GetComponent<LayoutElement>().ignoreLayout = false;

			_lastPosition = Input.mousePosition;
		}

		public void Update()
		{
			if (_spellModel == null)
				return;

			if (_dragging)
			{
				// Screen deltas are divided by the window scale so the copy tracks the cursor: at
				// scale 0.5, a 10 px move becomes 20 local units.
				var deltaPos = Input.mousePosition - _lastPosition;
				deltaPos.x /= WindowScale;
				deltaPos.y /= WindowScale;
				deltaPos.z /= WindowScale;
				_iconCopy.transform.localPosition += deltaPos;
				_lastPosition = Input.mousePosition;

				// Release is detected by polling the left button each frame rather than by a
				// pointer-up event.
				if (!Input.GetMouseButton(0))
				{
					// A press shorter than 200 ms counts as a tap (false). The drop test below
					// runs regardless, so a quick tap released over GroupArea fires both calls.
					if ((DateTime.Now - _draggingStart).TotalMilliseconds < 200)
						_onSpellClick?.Invoke(_spellModel, false);
					
					_dragging = false;
					
					Destroy(_iconCopy);
					_iconCopy = null;
						
					var results = new List<RaycastResult>();
					// Raycasts at the release point; only a hit on the GroupArea object itself
					// counts, not on its children.
					EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = Input.mousePosition }, results);
					bool _mouseOverGroupArea = false;
					foreach (var raycast in results)
					{
						if (raycast.gameObject == GroupArea)
							_mouseOverGroupArea = true;
					}

					if (_mouseOverGroupArea)
						_onSpellClick?.Invoke(_spellModel, true);
				}
			}
		}
	}
}
