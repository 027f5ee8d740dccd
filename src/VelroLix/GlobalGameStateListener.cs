/*
 * Bridges game state and settings from the connector into shared value assets. Start requests a
 * connection, subscribes to game state changes and to the map grid setting, and publishes that
 * setting's current value. Each state change publishes whether to stay connected and whether the
 * map is interactable, then the state itself; each fast update publishes whether the hero's
 * current map cell has a battle.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;

namespace VelroLix
{
	public class GlobalGameStateListener : FastUpdatableMonoBehaviour
	{
		#region SerializedData

		[SerializeField] private ConvergenceConnectorValue _convergenceConnector;
		[SerializeField] private GameStateReactiveStatefulValue _gameStates;
		[SerializeField] private BoolValue _needToConnect;
		[SerializeField] private BoolValue _isInteractable;
		[SerializeField] private BoolValue _thereIsBattleInCurrentCell;
		[SerializeField] private BoolValue _connected;
		[SerializeField] private IActorViewReactiveStatefulValue _heroView;
		[SerializeField] private NewLocationGraphValue _mapGraph;
		[SerializeField] private BoolReactiveStatefulValue _gridIsOn;
		[SerializeField] private BoolValue _unloadLocationsWhileInBattleUserSetting;

		#endregion

		#region UnityCallbacks

		private void Start()
		{
			_needToConnect.Publish(true);
			_convergenceConnector.Value.Ask<IGameStateChangeNotifier>().OnGameStateChange += onGameStateChange;
			ISettings settings = _convergenceConnector.Value.Ask<ISettings>();
			settings.AddSettingChangeHandler(BoolSettings.MapGrid, (value) => onGridToggle(value));
			_gridIsOn.Publish(settings.GetSetting(BoolSettings.MapGrid));
		}

		#endregion

		#region Private

		private void onGridToggle(bool value)
		{
			_gridIsOn.Publish(value);
		}

		private void onGameStateChange(GameStates stateWas, GameStates stateNow)
		{
			Debug.Log($"GlobalGameStateListener state = {stateNow}");
			switch (stateNow)
			{
				case GameStates.Battle:
				case GameStates.Cemetery:
				{
					// Cemetery always drops the connection; Battle drops it only when the
					// unload-in-battle user setting is on, otherwise the connection stays
					// requested.
					if (_unloadLocationsWhileInBattleUserSetting.Value || stateNow == GameStates.Cemetery)
					{
						_needToConnect.Publish(false);
						_connected.Publish(false);
					}
					else
					{
						_needToConnect.Publish(true);
					}

					break;
				}
				case GameStates.LoginScreen:
				{
					_needToConnect.Publish(false);
					_connected.Publish(false);
					break;
				}
				default:
				{
					_needToConnect.Publish(true);
					break;
				}
			}

			// Chaos keeps the connection requested by the first switch but still blocks
			// interaction, like Battle and Cemetery.
			switch (stateNow)
			{
				case GameStates.Battle:
				case GameStates.Chaos:
				case GameStates.Cemetery:
				{
					_isInteractable.Publish(false);
					break;
				}
				default:
				{
					_isInteractable.Publish(true);
					break;
				}
			}

			// The state is published last, after the connection and interaction flags are already
			// set.
			_gameStates.Publish(stateNow);
		}

		protected override void FastUpdate()
		{
			if(_heroView.Value == null) return;
			// Skips positions missing from the map graph, leaving the last published battle flag
			// in place.
			if(!_mapGraph.Value.ContainsCellGlobalCoordinates(_heroView.Value.GetGlobalGridPosition())) return;
			NewLocationGraph.Cell currentCell = _mapGraph.Value.GetCellByCellGlobalCoordinates(_heroView.Value.GetGlobalGridPosition());
			_thereIsBattleInCurrentCell.Publish(currentCell.Battle);
		}

		#endregion
	}
}
