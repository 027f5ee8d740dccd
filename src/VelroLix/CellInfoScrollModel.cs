/*
 * Turns a click on a grid cell into an actor info panel. It collects the actor views standing on
 * the clicked global grid cell and copies them into snapshot structs. It then publishes the
 * snapshot array and the clicked coordinates, and opens the cell info UI through the manager
 * obtained from the convergence connector. Right clicks always trigger this; plain clicks do so
 * only in touch mode.
 */
using System.Linq;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.UI;
using UniRx;
using UnityEngine;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace VelroLix
{
	public class CellInfoScrollModel : MonoBehaviour
	{
		[SerializeField]
		private CellInfoActorStructArrayValue _data;
		[SerializeField]
		private ActorViewWrapperEnumerableValue _actorViews;
		[SerializeField]
		private Vector2IntReactiveStatelessValue _cellMouseRightClickGlobalGridCoords;
		[SerializeField]
		private Vector2IntReactiveStatelessValue _cellMouseClickGlobalGridCoords;
		[SerializeField]
		private Vector2IntValue  _rightClickedGlobalPosition;
		[SerializeField]
		private ConvergenceConnectorValue _convergence;

		void Start()
		{
			// Each right click is handled on its own; a cell with no actors publishes nothing and
			// opens no UI.
			_cellMouseRightClickGlobalGridCoords.ReactiveValue.Subscribe((Vector2Int coords) =>
			{
				// The query is lazy, so Any and Select below each rerun the position filter over
				// all views.
				var views = _actorViews.Value.Where(w => w.GetGlobalGridPosition() == coords);
				if (!views.Any())
					return;

				// Copying into structs fixes the values at click time, so later changes to the
				// views do not alter the published array.
				var data = views.Select(w => new CellInfoActorStruct(w.Id, w.Level, w.Name, w.Race)).ToArray();
				_data.Publish(data);
				_rightClickedGlobalPosition.Publish(coords);
				var ui = _convergence.Value.Ask<IUiManager>();
				ui.OpenArbitraryUi(Uis.CellInfo);
			});

			// Touch mode has no right click, so a plain click runs the same steps.
			if (ApplicationConfig.IsTouchMode)
			{
				_cellMouseClickGlobalGridCoords.ReactiveValue.Subscribe(coords =>
				{
					var views = _actorViews.Value.Where(w => w.GetGlobalGridPosition() == coords);
					if (!views.Any())
						return;

					var data = views.Select(w => new CellInfoActorStruct(w.Id, w.Level, w.Name, w.Race)).ToArray();
					_data.Publish(data);
					_rightClickedGlobalPosition.Publish(coords);
					var ui = _convergence.Value.Ask<IUiManager>();
					ui.OpenArbitraryUi(Uis.CellInfo);
				});
			}
		}
	}
}
