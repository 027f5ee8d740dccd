/*
 * Connects the hero's movement to server replies and to the location state machine. Initialize
 * subscribes to move and location-change replies, creates the hero actor and starts the state
 * machine; cell clicks then set the target pointB. Both reply kinds funnel into one handler that
 * publishes the new location id, local and global coordinates, brings the neighbour-location
 * collection in line with the graph, and flags that the server answered. Responsibility moves the
 * hero actor to the stored coordinates, and Deinitialize waits until the state machine allows
 * destruction before releasing the subscriptions.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using Prividex.Code.Common;
using UnityEngine;

namespace VelroLix
{
	public class HeroActorMovementService : MonoBehaviour, ISingleResponsibilityService
	{
		[SerializeField] private CaCommandsDataProviderContainer _caCommandsDataProviderContainer;
		[SerializeField] private NewLocationGraphValue _mapGraph;
		[SerializeField] private IntValue _locationId;
		[SerializeField] private IntReactiveCollectionValue _neighbourLocations;
		[SerializeField] private IntReactiveStatefulValue _locationIdReactiveStateful;
		[SerializeField] private Vector2IntValue _localCoordinates;
		[SerializeField] private Vector2IntValue _globalCoordinates;
		[SerializeField] private Vector2IntValue _previousGlobalCoordinates;
		[SerializeField] private Vector2IntValue _viewGlobalCoordinates;
		[SerializeField] private Vector2IntReactiveStatefulValue _reactiveViewGlobalCoordinates;
		[SerializeField] private Vector3ReactiveStatefulValue _heroMapOffsetResult;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private IntValue _heroId;
		[SerializeField] private StringValue _heroNick;
		[SerializeField] private GenderValue _heroGender;
		[SerializeField] private ActorRaceValue _heroRace;
		[SerializeField] private IntValue _heroLevel;
		[SerializeField] private LocationStateMachineController _stateMachine;
		[SerializeField] private ActorsService _actorsService;
		[SerializeField] private BoolValue _interactionsOn;
		[SerializeField] private BoolValue _thereIsBattleInCurrentCell;
		[SerializeField] private BoolValue _serverRespondedToMove;
		[SerializeField] private bool _verbose;
		[SerializeField] private BoolValue _verboseValue;
		[SerializeField] private DateTimeValue _requestingTime;
		[SerializeField] private OnlyLocValue _onlyLoc;
		[SerializeField] private BoolValue _playerKnowsThatHeIsGoingToFight;
		[SerializeField] private ActorViewWrapperEnumerableValue _actorsViews;

		private IDisposable _movesCT;
		private IDisposable _changeLocationCT;
		private IDisposable _cellClicksCT;
		private IDisposable _mapOffsetCT;
		/// <summary>
		/// Scratch buffer for neighbour ids to add; filled and emptied within each reply, so it is
		/// empty between calls.
		/// </summary>
		private System.Collections.Generic.List<int> _neighboursUtilityList = new System.Collections.Generic.List<int>();

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			_movesCT = _caCommandsDataProviderContainer.Interface.Moves.Subscribe(onMoveResponse);
			_changeLocationCT = _caCommandsDataProviderContainer.Interface.LocationChanges.Subscribe(onLocationChangeResponse);

			// The actor id is read from the ActorId parameter of the left frame; First throws if
			// no parameter has that name.
			MapClientInfoStruct heroMapClientInfo = new MapClientInfoStruct(MapClientStatus.Add, _heroId.Value, _heroNick.Value, StringExtensions.ToInt32(_onlyLoc
				.Value
				.Left_frame
				.Fv
				.Param
				.Where(p => p.Name == "ActorId")
				.First()
				.Value), _heroRace.Value, _heroLevel.Value, _heroGender.Value);
			_actorsService.CreateHero(_heroId.Value,
			                          _locationId.Value,
			                          _localCoordinates.Value,
			                          _heroMapOffsetResult,
			                          _viewGlobalCoordinates,
			                          _reactiveViewGlobalCoordinates,
			                          heroMapClientInfo
				);

			// The state machine starts only after the reply subscriptions are in place and the
			// hero actor exists.
			_stateMachine.Initialize();

			if (_verbose || _verboseValue.Value) Debug.LogError("HeroActorMovementService initialized.");

			if (onFinishCallback == null)
				return;
			onFinishCallback.Invoke();
		}

		public void OnCellMouseDown(Vector2Int pointB)
		{
			// Clicks are ignored while interactions are off or a battle is running in the current
			// cell.
			if (_interactionsOn.Value && !_thereIsBattleInCurrentCell.Value)
				onMoveRequested(pointB);
		}

		private void onMoveRequested(Vector2Int pointB)
		{
			bool hasActorsOnGrid = _actorsViews.Value.Where(view => view.GetGlobalGridPosition() == pointB && view.Race.IsRivalTo(_heroRace.Value)).Any();

			// Outside touch mode every click sets the target; in touch mode a click on a cell held
			// by an actor of a rival race is ignored.
			if (!Prividex.Code.Common.ApplicationConfig.IsTouchMode || (Prividex.Code.Common.ApplicationConfig.IsTouchMode && !hasActorsOnGrid))
			{
				// The fight flag is published first, so it already holds its new value when pointB
				// changes.
				_playerKnowsThatHeIsGoingToFight.Publish(hasActorsOnGrid);
				_pointB.Publish(pointB);
			}
		}

		private void onMoveResponse(MoveStruct response)
		{
			// A move reply stays inside the current location, so the stored location id is passed
			// on; a location-change reply carries its own id.
			onGeneralResponse(response.Failed, _locationId.Value, response.X, response.Y);
		}

		private void onLocationChangeResponse(LocationChangeStruct response)
		{
			onGeneralResponse(response.Failed, response.LocationId, response.X, response.Y);
		}

		private void onGeneralResponse(Boolean failed, int locId, int x, int y)
		{
			if (_verbose || _verboseValue.Value) Debug.LogWarning($"Answer time from server: {DateTime.Now.Subtract(_requestingTime.Value).TotalMilliseconds} milliseconds.");
			// Failed replies and replies with location id 0 change nothing; only the failed case
			// is logged.
			if (failed || locId == 0)
			{
				if (failed) Debug.LogError("onGeneralResponse failed!");
				return;
			}

			Vector2Int localCoords = new Vector2Int(x, y);

			_locationId.Publish(locId);
			_locationIdReactiveStateful.Publish(locId);
			_localCoordinates.Publish(localCoords);
			// The old global position is saved before it is overwritten on the next line.
			_previousGlobalCoordinates.Publish(_globalCoordinates.Value);
			_globalCoordinates.Publish(_mapGraph.Value.GetCellByCellLocalCoordinates(locId, localCoords).GlobalCoordinates);

			// Calculate neighbour locations
            int[] neighbourLocs = _mapGraph.Value.GetAllNeightboursOf(locId);

            // The collection is updated in place by difference rather than rebuilt, so entries
            // present in both lists stay untouched. Example: stored {3, 5}, fresh {5, 7, 0}: 0 is
            // skipped, 7 goes to the buffer, 3 is removed, then 7 is added, giving {5, 7}.
            ReactiveCollection<int> collection = _neighbourLocations.Value;

	        for (int i = 0; i < neighbourLocs.Length; i++) // Go through all neighbour locs
	        {
	            if (neighbourLocs[i] == 0) continue; // Just in case there is a null int in _neighbourLocs array

	            if (!collection.Contains(neighbourLocs[i])) // If there is no such neighbour loc in neighbourLocations
	                _neighboursUtilityList.Add(neighbourLocs[i]); // Add it to utility list
	        }

	        // Walking backwards keeps the remaining indices valid while items are removed.
	        for (int i = collection.Count - 1; i >= 0; i--) // Go through all currently saved neighbourlocations
	        {
	            if (!neighbourLocs.Contains(collection[i])) // If there is no such neighbour location in a fresh list
                    _neighbourLocations.Value.Remove(collection[i]); // - remove it!
            }

	        for (int i = 0; i < _neighboursUtilityList.Count; i++) // Go through all left over to add neighbours
	            _neighbourLocations.Value.Add(_neighboursUtilityList[i]);

	        _neighboursUtilityList.Clear();

			// Published last, after every location and neighbour value has been updated.
			_serverRespondedToMove.Publish(true);
		}

		public void Responsibility(Action onFinishCallback = null, params object[] arguments)
		{
			Debug.Log("MoveHero!");
			// Moves the hero actor to the location and local cell last stored by a server reply.
			_actorsService.MoveHero(_heroId.Value,
			                        _locationId.Value,
			                        _localCoordinates.Value
				);

			if (onFinishCallback == null)
				return;
			onFinishCallback.Invoke();
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			// The callback passed on is built by InvokeAfter from the caller's callback and a
			// verbose log, and the teardown runs as a micro coroutine on the main thread
			// dispatcher.
			MainThreadDispatcher.StartUpdateMicroCoroutine(waitHeroForStateMachineToDeinitialize(onFinishCallback.InvokeAfter(() =>
			                                                                                                                 {
				                                                                                                                 if (_verbose || _verboseValue.Value) Debug.LogError("HeroActorMovementService deinitialized.");
			                                                                                                                 }
				                                                                                                )));
		}

		private System.Collections.IEnumerator waitHeroForStateMachineToDeinitialize(Action onFinishCallback = null)
		{
			// Polls once per frame until the state machine reports it may be destroyed; only then
			// is it deinitialized and the subscriptions released.
			while (!_stateMachine.SaveToDestroy)
				yield return null;
			_stateMachine.Deinitialize();
            _cellClicksCT?.Dispose();
			_cellClicksCT = null;
			destroyHeroActor();
            _movesCT?.Dispose();
			_movesCT = null;
			_changeLocationCT?.Dispose();
			_changeLocationCT = null;
			// The callback runs only after all subscriptions have been disposed.
			onFinishCallback?.Invoke();
		}

        private void destroyHeroActor()
		{
			_mapOffsetCT?.Dispose();
			_mapOffsetCT = null;
		}
	}
}
