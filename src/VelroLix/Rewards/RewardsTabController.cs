/*
 * Shows the medals of one rewards tab in two virtualized lists, drawing pooled medal objects only
 * for list elements that are visible. SetModel registers the two medal prefabs with the pool,
 * subscribes to the model's filter and tab events and runs fillMedals. fillMedals pairs each
 * permanent shop medal with the temporary medal of the same Id, keeps those that fit this tab and
 * the model's filters, writes tab counts back to the model and sizes both lists and the view. The
 * state-change handlers take objects from the pool or return them by list index, tracking them by
 * permanent Id, and HandleUiClose returns every shown object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Interfaces.UI;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Pool.Abstractions;
using VelroLix.Common.UI.OptimizedList;
using UnityEngine;

namespace VelroLix.Rewards {

	internal class RewardsTabController : MonoBehaviour, IUiCloseHandler {

		public event Action<RewardTab> OnTabButtonClick;

		#region inspector assigned

		[SerializeField] private RewardTab _tab;
		[SerializeField] private RewardsTabView _view;

		[SerializeField] private GameObject _allMedalPrefab;
		[SerializeField] private RectTransform _allMedalsParent;

		[SerializeField] private GameObject _topMedalPrefab;
		[SerializeField] private RectTransform _topMedalsParent;

		[SerializeField] private GameObject _scrollViewGo;

		[SerializeField] private OptimizedList _topList;
		[SerializeField] private OptimizedList _bottomList;

		#endregion

		private RewardsModel _model;
		private IConvergence _convergence;
		/// <summary>
		/// Pooled objects now shown in the bottom list, keyed by permanent medal Id; null after
		/// HandleUiClose until fillMedals creates it again.
		/// </summary>
		private Dictionary<int, GameObject> _allMedals;
		private Dictionary<int, GameObject> _topMedals;
		/// <summary>
		/// Filtered pairs keyed by permanent Id; the bottom list's element index counts through
		/// this dictionary in its enumeration order.
		/// </summary>
		private Dictionary<int, (Medal permanent, Medal temporary)> _filteredMedals;

		/// <summary>
		/// Pairs for the top list, indexed by the top list's element index; rebuilt only when this
		/// controller's tab is the temporary one.
		/// </summary>
		private (Medal permanent, Medal temporary)[] _openedTemporaryMedals;

		private IPool _pool;

		/// <summary>
		/// Pairs that fit this tab, sorted by title, before the user filters are applied.
		/// </summary>
		private (Medal permanent, Medal temporary)[] _allMedalsOrdered;

		internal void SetModel(RewardsModel model, IConvergence convergence)
		{
			// The pool is fetched on every call, before any old medals are returned to it.
			_pool = convergence.Ask<IPool>();

			if (_model != null)
			{
				if (_allMedals != null)
				{
					foreach (var (_, go) in _allMedals)
					{
						deinitializeMedal(go);
					}

					_allMedals.Clear();
					_allMedals = null;
				}

				if (_topMedals != null)
				{
					foreach (var (_, go) in _topMedals)
					{
						deinitializeMedal(go);
					}

					_topMedals.Clear();
					_topMedals = null;
				}

				model.OnFiltersChanged -= fillMedals;
				model.OnTabChanged -= onTabChanged;
			}


			// Registration is checked first so that a repeated call does not register the prefab
			// type again.
			if (!_pool.IsPrefabTypeRegistered(MedalPrefabEnum.All))
			{
				_pool.RegisterPrefabType(MedalPrefabEnum.All, _allMedalPrefab);
			}

			if (!_pool.IsPrefabTypeRegistered(MedalPrefabEnum.Top))
			{
				_pool.RegisterPrefabType(MedalPrefabEnum.Top, _topMedalPrefab);
			}

			_convergence = convergence;
			_model = model;


			model.OnFiltersChanged += fillMedals;
			model.OnTabChanged += onTabChanged;

			fillMedals();
		}

		private void onTabChanged(RewardTab tab) { onOurTabActiveChange(tab == _tab); }

		/// <summary>
		/// Rebuilds the shown set: it returns every shown object to the pool, recomputes
		/// _filteredMedals and reinitializes the lists, which then report visible elements again
		/// through the state-change handlers.
		/// </summary>
		private void fillMedals()
		{
			//Filters
			var nameFilter = string.IsNullOrEmpty(_model.NameFilter) ? (Func<Medal, bool>)(m => true) : (m => m.Title.ToLower().Contains(_model.NameFilter.ToLower()));
			// StatFilter is an index into StatsList; a negative value turns the filter off.
			var statFilter = _model.StatFilter < 0 ? (Func<Medal, bool>)(m => true) : (m => m.Stats != null && m.Stats.Where(s => s.Text == _model.StatsList[_model.StatFilter]).Any());
			// The bool argument is true for the permanent tabs, which selects the discounted
			// prices. A permanent medal only needs CanBeBought; any other also needs enough
			// crystals or enough arts. Example on the temporary tab: Price 300 and Crystals 250
			// fail on crystals, but with an art price of 5 and Arts 5 the medal still passes.
			var isBuyableFilter = !_model.IsBuyableOnlyFilter ? (Func<bool, Medal, bool>)((_, m) => true) : ((isPermanent, m) =>
			{
				var price = isPermanent ? m.PriceWithDiscount : m.Price;
				var artPrice = m.ArtData == null ? 0 : (isPermanent ? m.ArtData.PriceWithDiscount : m.ArtData.Price);

				return m.IsPermanent
						   ? m.CanBeBought
						   : m.CanBeBought && (_model.Crystals >= price || (m.ArtData != null && !(_model.Arts < artPrice)));
			});
			var isLevelFitOnlyFilter = !_model.IsLevelFitOblyFilter ? (Func<Medal, bool>)(m => true) : (m => m.BuyLevel <= _model.UserLevel);
			// On the permanent tabs a medal also counts as passed when its AwardTime is above
			// zero.
			var isUnpassedOnlyFilter = !_model.IsUnpassedOnlyFilter ? (Func<Medal, bool>)(m => true) : (m => _tab == RewardTab.TemporaryMedalsAndAchievements? !m.HasPassed : !m.HasPassed && m.AwardTime <= 0);

			var levelWord = _convergence.Ask<Prividex.Code.Common.Interfaces.IRawLocalizationDataProvider>().GetLocalizedString("top.level");
			// On the temporary tab a pair is kept when it is unpassed or still has award time, has
			// a buyable temporary medal, and both the buy level and the first requirement whose
			// text matches the localized level word do not exceed the user's level. On the other
			// tabs only IsAchieve decides between medals and achievements.
			_allMedalsOrdered = _model.PermanentShop.Medals.Select(permanent => (permanent, temporary: _model.TemporaryShop.Medals.Where(m => m.Id == permanent.Id).FirstOrDefault())).Where(m =>
			{
				//Если вкладка временные
				if (_tab == RewardTab.TemporaryMedalsAndAchievements)
				{
					//есть награда которую можно купить и достаточный лвл
					return (!m.permanent.HasPassed || m.permanent.AwardTime > 0) && m.temporary != null && m.temporary.CanBeBought && m.permanent.BuyLevel <= _model.UserLevel &&
						   //и у награды нет требования по уровню или требуемый уровень не больше уровня игрока
						   (m.permanent.Requirements == null || m.permanent.Requirements.Count(m2 => m2.Text == levelWord) == 0 || !(m.permanent.Requirements.Where(m2 => m2.Text == levelWord).First().Need > _model.UserLevel));
				}
				else
				{
					//подходит под свою вкладку
					return m.permanent.IsAchieve == (_tab == RewardTab.PermanentAchievements);
				}
			}).OrderBy(m=> m.permanent.Title).ToArray();


			// Handlers are removed through the previous _filteredMedals, so this teardown has to
			// run before that field is replaced below.
			if (_allMedals != null)
			{
				foreach (var (id, go) in _allMedals)
				{
					if (_filteredMedals != null && _filteredMedals.TryGetValue(id, out var shownPair) && shownPair.temporary != null)
						shownPair.temporary.OnHasPassedChanged -= onHasPassedChanged;
					deinitializeMedal(go);
				}

				_allMedals.Clear();
			}
			else
			{
				_allMedals = new Dictionary<int, GameObject>();
			}

			if (_topMedals != null)
			{
				foreach (var (id, go) in _topMedals)
				{
					if (_filteredMedals != null && _filteredMedals.TryGetValue(id, out var shownPair) && shownPair.temporary != null)
						shownPair.temporary.OnHasPassedChanged -= onHasPassedChanged;
					deinitializeMedal(go);
				}

				_topMedals.Clear();
			}
			else
			{
				_topMedals = new Dictionary<int, GameObject>();
			}

			// ToDictionary throws if two kept medals share a permanent Id.
			_filteredMedals = _allMedalsOrdered.Where(m => isBuyableFilter(!(_tab == RewardTab.TemporaryMedalsAndAchievements), _tab == RewardTab.TemporaryMedalsAndAchievements ? m.temporary : m.permanent)
														   && isUnpassedOnlyFilter(m.permanent)
														   && isLevelFitOnlyFilter(m.permanent)
														   && statFilter(m.permanent)
														   && nameFilter(m.permanent)).ToDictionary(m => m.permanent.Id);


			switch (_tab)
			{
				case RewardTab.PermanentMedals:
					// The opened count always uses the permanent medal's HasPassed, on every tab.
					_model.PermanentMedalsTotalCount = _filteredMedals.Count;
					_model.PermanentMedalsOpenedCount = _filteredMedals.Count(kvp => kvp.Value.permanent.HasPassed);
					break;
				case RewardTab.PermanentAchievements:
					_model.PermanentAchievementsTotalCount = _filteredMedals.Count;
					_model.PermanentAchievementsOpenedCount = _filteredMedals.Count(kvp => kvp.Value.permanent.HasPassed);
					break;
				case RewardTab.TemporaryMedalsAndAchievements:
					_model.TemporaryMedalsAndAchievementsTotalCount = _filteredMedals.Count;
					_model.TemporaryMedalsAndAchievementsOpenedCount = _filteredMedals.Count(kvp => kvp.Value.permanent.HasPassed);
					break;
			}

			_bottomList.Initialize(_filteredMedals.Count, true, false);

			if (_tab == RewardTab.TemporaryMedalsAndAchievements)
			{
				// Only pairs whose temporary medal still has award time go to the top list.
				_openedTemporaryMedals = _filteredMedals.Select(kvp => kvp.Value).Where(m => m.temporary.AwardTime > 0).ToArray();
				_topList.Initialize(_openedTemporaryMedals.Count(), false, false);
			}


			// On the permanent tabs the top count is taken from an array built during an earlier
			// temporary-tab fill, or is zero if there was none.
			_view.SetModel(_filteredMedals.Count, _openedTemporaryMedals == null ? 0 : _openedTemporaryMedals.Count(), _tab == RewardTab.TemporaryMedalsAndAchievements ? _model.TemporaryShop : _model.PermanentShop, _model);

		}


		/// <summary>
		/// Takes an object of the given pool type under the parent, resets its local transform and
		/// binds the temporary or permanent medal depending on the tab; the pointer controller
		/// always gets the whole pair.
		/// </summary>
		private GameObject instantiateMedalPrefab(MedalPrefabEnum type, GameObject medalPrefab, RectTransform medalsParent, (Medal permanent, Medal temporary) modelsPair, RewardTab tab)
		{
			var go = _pool.TakeFromPool(type, medalsParent);
			go.SetActive(true);

			go.SetLocalDefaults(TransformExtensions.TransformProp.All);

			MedalController controller = go.GetComponent<MedalController>();
			controller.Run();

			controller.SetModel(tab == RewardTab.TemporaryMedalsAndAchievements ? modelsPair.temporary : modelsPair.permanent);

			// When a medal's award time runs out, the model is told through FireOnSomeMedalBought.
			controller.OnAwardTimePassed = () => _model.FireOnSomeMedalBought();

			var controllerPointer = controller.GetComponent<MedalPointerInteractionController>();
			controllerPointer.SetModel(modelsPair, _model, tab);


			return controller.gameObject;
		}

		/// <summary>
		/// Any change of a shown temporary medal's passed state rebuilds the whole tab.
		/// </summary>
		private void onHasPassedChanged(bool a) { fillMedals(); }

		public void OnBottomMedalStateChange(OptimizedListElementState state)
		{
			// The pair is read before the guard, so the index must be inside _filteredMedals.
			var pair = _filteredMedals.ElementAt(state.Index).Value;

			// Nothing is drawn after HandleUiClose or for a pair with no permanent medal or with
			// Id 0.
			if (_allMedals == null || (pair.permanent == null && pair.temporary == null) || pair.permanent == null || pair.permanent.Id == 0)
			{
				return;
			}

			if (state.IsVisible)
			{
				if (pair.temporary != null)
					pair.temporary.OnHasPassedChanged += onHasPassedChanged;

				var go = instantiateMedalPrefab(MedalPrefabEnum.All, _allMedalPrefab, _allMedalsParent, pair, _tab);
				RectTransform rect = go.GetComponent<RectTransform>();
				// Both offsets are set to the element's position and the size is then applied
				// through sizeDelta.
				rect.offsetMin = state.Rect.position;
				rect.offsetMax = state.Rect.position;
				rect.sizeDelta = state.Rect.size;

				// Add throws if the same Id is already shown.
				_allMedals.Add(pair.permanent.Id, go);
			}
			else
			{
				if (pair.temporary != null)
					pair.temporary.OnHasPassedChanged -= onHasPassedChanged;

				deinitializeMedal(_allMedals[pair.permanent.Id]);
				_allMedals.Remove(pair.permanent.Id);
			}

		}

		public void OnTopMedalStateChange(OptimizedListElementState state)
		{
			// this == null uses Unity's equality, which is true for a destroyed component.
			if (this == null || gameObject == null || _topMedals == null)
				return;

			var pair = _openedTemporaryMedals[state.Index];

			if (state.IsVisible)
			{
				pair.temporary.OnHasPassedChanged += onHasPassedChanged;

				var go = instantiateMedalPrefab(MedalPrefabEnum.Top, _topMedalPrefab, _topMedalsParent, pair, _tab);
				RectTransform rect = go.GetComponent<RectTransform>();
				rect.offsetMin = state.Rect.position;
				rect.offsetMax = state.Rect.position;
				rect.sizeDelta = state.Rect.size;

				// On a null reference the pair, its parts and the object are logged and the
				// exception is not rethrown.
				try
				{
					_topMedals.Add(pair.permanent.Id, go);
				}
				catch (NullReferenceException)
				{
					Debug.LogError($"OnTopMedalStateChange _topMedals = {_topMedals}");
					Debug.LogError($"OnTopMedalStateChange medal = {pair}");
					Debug.LogError($"OnTopMedalStateChange permanent = {pair.permanent}");
					Debug.LogError($"OnTopMedalStateChange Id = {pair.permanent.Id}");
					Debug.LogError($"OnTopMedalStateChange medalGo = {go}");
				}
			}
			else
			{
				pair.temporary.OnHasPassedChanged -= onHasPassedChanged;

				deinitializeMedal(_topMedals[pair.permanent.Id]);
				_topMedals.Remove(pair.permanent.Id);
			}
		}

		/// <summary>
		/// The click and award-time links are cleared and the object is deactivated before it goes
		/// back to the pool, so a reused object starts unbound.
		/// </summary>
		private void deinitializeMedal(GameObject medalGO)
		{
			var controller = medalGO.GetComponent<MedalController>();
			controller.Deinitialize();

			var controllerPointer = medalGO.GetComponent<MedalPointerInteractionController>();
			controllerPointer.Deinitialize();

			medalGO.SetActive(false);

			controller.OnAwardTimePassed = null;

			_pool.CollectGameObjectToPool(medalGO);
		}

		private void onOurTabActiveChange(bool isActive)
		{
			// The medals are rebuilt before the scroll view is shown.
			if (isActive)
				fillMedals();
			_scrollViewGo.SetActive(isActive);
		}

		void OnEnable() { _view.OnTabButtonClick += onTabButtonClick; }
		void OnDisable() { _view.OnTabButtonClick -= onTabButtonClick; }

		void onTabButtonClick() { OnTabButtonClick?.Invoke(_tab); }

		public void HandleUiClose()
		{
			// Setting both dictionaries to null makes the state-change handlers return early until
			// fillMedals runs again.
			if (_allMedals != null)
			{
				foreach (var (_, go) in _allMedals)
				{
					deinitializeMedal(go);
				}

				_allMedals.Clear();

				_allMedals = null;
			}

			if (_topMedals != null)
			{
				foreach (var (_, go) in _topMedals)
				{
					deinitializeMedal(go);
				}

				_topMedals.Clear();

				_topMedals = null;
			}
		}

		private void Update()
		{
			// Visibility is polled every frame; the top list is refreshed even on tabs where it
			// was never initialized in this class.
			_topList.UpdateElementsVisibility();
			_bottomList.UpdateElementsVisibility();
		}

		/// <summary>
		/// Keys under which the two medal prefabs are registered in the pool and taken from it.
		/// </summary>
		private enum MedalPrefabEnum
		{
			All,
			Top
		}
	}

}
