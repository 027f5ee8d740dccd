/*
 * Forwards eight kinds of cell mouse interaction (click, right click, over, down, right down, up,
 * right up, exit), each carrying six values, from inbound Switch reactive values to matching
 * outbound reactive values. A value reaches its outbound value only through that kind's
 * replaceable filter delegate. Start subscribes to all 48 inbound streams once. Each handler calls
 * the kind's filter with a MouseInteractionInfoPhase naming which of the six values is pending,
 * plus a closure that publishes it. The filters are public fields that default to publishing
 * immediately, so the component passes everything through until another component assigns a filter
 * that drops or holds back publications.
 */
using System;
using UniRx;
using UnityEngine;

namespace VelroLix {
	public class CellsInteractionsFilter : MonoBehaviour {
		/// <summary>
		/// Outbound left-click values, written only by the closures MouseClickFilter receives;
		/// consumers read these rather than the Switch fields. Every group of six below keeps the
		/// same order (global grid coordinates, world position, location id, index, local grid
		/// coordinates, world rotation), matching the six MouseInteractionInfoPhase cases used in
		/// Start.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseClickGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseClickWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseClickLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseClickIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseClickLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseClickWorldRotation = default;
		/// <summary>
		/// Outbound right-click values, published only when MouseRightClickFilter calls the action
		/// it is given.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightClickGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightClickWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightClickLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightClickIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightClickLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightClickWorldRotation = default;
		/// <summary>
		/// Outbound hover values, published only through MouseOverFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseOverWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseOverLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseOverIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseOverWorldRotation = default;
		/// <summary>
		/// Outbound press values, published only through MouseDownFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseDownWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseDownLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseDownIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseDownWorldRotation = default;
		/// <summary>
		/// Outbound right-press values, published only through MouseRightDownFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightDownGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightDownWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightDownLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightDownIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightDownLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightDownWorldRotation = default;
		/// <summary>
		/// Outbound release values, published only through MouseUpFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseUpGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseUpWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseUpLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseUpIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseUpLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseUpWorldRotation = default;
		/// <summary>
		/// Outbound right-release values, published only through MouseRightUpFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightUpGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightUpWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightUpLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightUpIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightUpLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightUpWorldRotation = default;
		/// <summary>
		/// Outbound exit values, published only through MouseExitFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseExitGlobalGridCoords = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseExitWorldPos = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseExitLocationIdValue = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseExitIndex = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseExitLocalGridCoordsValue = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseExitWorldRotation = default;
		/// <summary>
		/// Inbound side. Each Switch field pairs with the outbound field of the same name without
		/// the suffix, and has the same value type. A value arriving here is never changed, only
		/// passed on, delayed or withheld by the filter. Adding a value to a group means adding
		/// both fields, a subscription in Start and a phase tag for it.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseClickGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseClickWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseClickLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseClickIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseClickLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseClickWorldRotationSwitch = default;
		/// <summary>
		/// Inbound right-click values, routed in Start to MouseRightClickFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightClickGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightClickWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightClickLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightClickIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightClickLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightClickWorldRotationSwitch = default;
		/// <summary>
		/// Inbound hover values, routed in Start to MouseOverFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseOverWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseOverLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseOverIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseOverLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseOverWorldRotationSwitch = default;
		/// <summary>
		/// Inbound press values, routed in Start to MouseDownFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseDownWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseDownLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseDownIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseDownLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseDownWorldRotationSwitch = default;
		/// <summary>
		/// Inbound right-press values, routed in Start to MouseRightDownFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightDownGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightDownWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightDownLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightDownIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightDownLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightDownWorldRotationSwitch = default;
		/// <summary>
		/// Inbound release values, routed in Start to MouseUpFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseUpGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseUpWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseUpLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseUpIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseUpLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseUpWorldRotationSwitch = default;
		/// <summary>
		/// Inbound right-release values, routed in Start to MouseRightUpFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightUpGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseRightUpWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightUpLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseRightUpIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseRightUpLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseRightUpWorldRotationSwitch = default;
		/// <summary>
		/// Inbound exit values, routed in Start to MouseExitFilter.
		/// </summary>
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseExitGlobalGridCoordsSwitch = default;
		[SerializeField] private Vector3ReactiveStatelessValue _cellMouseExitWorldPosSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseExitLocationIdValueSwitch = default;
		[SerializeField] private IntReactiveStatelessValue _cellMouseExitIndexSwitch = default;
		[SerializeField] private Vector2IntReactiveStatelessValue _cellMouseExitLocalGridCoordsValueSwitch = default;
		[SerializeField] private QuaternionReactiveStatelessValue _cellMouseExitWorldRotationSwitch = default;

		/// <summary>
		/// Each handler reads its filter field when a value arrives, not when subscribing, so a
		/// filter assigned before or after Start applies to every later value. Each closure
		/// captures its own emission's value, so a filter that stores the action and calls it later
		/// still publishes the value it was handed. Calling the action twice publishes twice. If a
		/// filter field is set to null, the ?. call skips it and the value is silently dropped.
		/// </summary>
		private void Start() {
			// Left-click group. All six phases share MouseClickFilter, so the phase argument is
			// the only thing a filter can tell them apart by; it receives the publish action,
			// never the value. Example: with MouseClickFilter = (phase, a) => { if (phase !=
			// MouseInteractionInfoPhase.WorldRotation) a(); }, a click emitting all six values
			// publishes five, and _cellMouseClickWorldRotation receives nothing.
			_cellMouseClickGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseClickFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseClickGlobalGridCoords.Publish( value ) ) );
			_cellMouseClickWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseClickFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseClickWorldPos.Publish( value ) ) );
			_cellMouseClickLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseClickFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseClickLocationIdValue.Publish( value ) ) );
			_cellMouseClickIndexSwitch.ReactiveValue
				.Subscribe( value => MouseClickFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseClickIndex.Publish( value ) ) );
			_cellMouseClickLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseClickFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseClickLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseClickWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseClickFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseClickWorldRotation.Publish( value ) ) );
			// Right-click group, the same shape as the left-click group but gated by
			// MouseRightClickFilter, so a filter that suppresses left clicks leaves right clicks
			// untouched.
			_cellMouseRightClickGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseRightClickFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseRightClickGlobalGridCoords.Publish( value ) ) );
			_cellMouseRightClickWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseRightClickFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseRightClickWorldPos.Publish( value ) ) );
			_cellMouseRightClickLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseRightClickFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseRightClickLocationIdValue.Publish( value ) ) );
			_cellMouseRightClickIndexSwitch.ReactiveValue
				.Subscribe( value => MouseRightClickFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseRightClickIndex.Publish( value ) ) );
			_cellMouseRightClickLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseRightClickFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseRightClickLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseRightClickWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseRightClickFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseRightClickWorldRotation.Publish( value ) ) );
			// Hover group, gated by MouseOverFilter; each hover emission goes through the filter
			// on its own, with no merging of repeated values.
			_cellMouseOverGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseOverFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseOverGlobalGridCoords.Publish( value ) ) );
			_cellMouseOverWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseOverFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseOverWorldPos.Publish( value ) ) );
			_cellMouseOverLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseOverFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseOverLocationIdValue.Publish( value ) ) );
			_cellMouseOverIndexSwitch.ReactiveValue
				.Subscribe( value => MouseOverFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseOverIndex.Publish( value ) ) );
			_cellMouseOverLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseOverFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseOverLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseOverWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseOverFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseOverWorldRotation.Publish( value ) ) );
			// Press group, gated by MouseDownFilter, which is separate from the click and release
			// filters; blocking presses does not block the click values.
			_cellMouseDownGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseDownFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseDownGlobalGridCoords.Publish( value ) ) );
			_cellMouseDownWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseDownFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseDownWorldPos.Publish( value ) ) );
			_cellMouseDownLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseDownFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseDownLocationIdValue.Publish( value ) ) );
			_cellMouseDownIndexSwitch.ReactiveValue
				.Subscribe( value => MouseDownFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseDownIndex.Publish( value ) ) );
			_cellMouseDownLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseDownFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseDownLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseDownWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseDownFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseDownWorldRotation.Publish( value ) ) );
			// Right-press group, gated by MouseRightDownFilter.
			_cellMouseRightDownGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseRightDownFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseRightDownGlobalGridCoords.Publish( value ) ) );
			_cellMouseRightDownWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseRightDownFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseRightDownWorldPos.Publish( value ) ) );
			_cellMouseRightDownLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseRightDownFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseRightDownLocationIdValue.Publish( value ) ) );
			_cellMouseRightDownIndexSwitch.ReactiveValue
				.Subscribe( value => MouseRightDownFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseRightDownIndex.Publish( value ) ) );
			_cellMouseRightDownLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseRightDownFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseRightDownLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseRightDownWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseRightDownFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseRightDownWorldRotation.Publish( value ) ) );
			// Release group, gated by MouseUpFilter.
			_cellMouseUpGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseUpFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseUpGlobalGridCoords.Publish( value ) ) );
			_cellMouseUpWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseUpFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseUpWorldPos.Publish( value ) ) );
			_cellMouseUpLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseUpFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseUpLocationIdValue.Publish( value ) ) );
			_cellMouseUpIndexSwitch.ReactiveValue
				.Subscribe( value => MouseUpFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseUpIndex.Publish( value ) ) );
			_cellMouseUpLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseUpFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseUpLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseUpWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseUpFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseUpWorldRotation.Publish( value ) ) );
			// Right-release group, gated by MouseRightUpFilter.
			_cellMouseRightUpGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseRightUpFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseRightUpGlobalGridCoords.Publish( value ) ) );
			_cellMouseRightUpWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseRightUpFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseRightUpWorldPos.Publish( value ) ) );
			_cellMouseRightUpLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseRightUpFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseRightUpLocationIdValue.Publish( value ) ) );
			_cellMouseRightUpIndexSwitch.ReactiveValue
				.Subscribe( value => MouseRightUpFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseRightUpIndex.Publish( value ) ) );
			_cellMouseRightUpLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseRightUpFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseRightUpLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseRightUpWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseRightUpFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseRightUpWorldRotation.Publish( value ) ) );
			// Exit group, gated by MouseExitFilter. Withholding these while letting hover values
			// through leaves consumers of the hover fields without the matching exit values.
			_cellMouseExitGlobalGridCoordsSwitch.ReactiveValue
				.Subscribe( value => MouseExitFilter?.Invoke( MouseInteractionInfoPhase.GlobalGridCoords, () => _cellMouseExitGlobalGridCoords.Publish( value ) ) );
			_cellMouseExitWorldPosSwitch.ReactiveValue
				.Subscribe( value => MouseExitFilter?.Invoke( MouseInteractionInfoPhase.WorldPos, () => _cellMouseExitWorldPos.Publish( value ) ) );
			_cellMouseExitLocationIdValueSwitch.ReactiveValue
				.Subscribe( value => MouseExitFilter?.Invoke( MouseInteractionInfoPhase.LocationId, () => _cellMouseExitLocationIdValue.Publish( value ) ) );
			_cellMouseExitIndexSwitch.ReactiveValue
				.Subscribe( value => MouseExitFilter?.Invoke( MouseInteractionInfoPhase.Index, () => _cellMouseExitIndex.Publish( value ) ) );
			_cellMouseExitLocalGridCoordsValueSwitch.ReactiveValue
				.Subscribe( value => MouseExitFilter?.Invoke( MouseInteractionInfoPhase.LocalGridCoords, () => _cellMouseExitLocalGridCoordsValue.Publish( value ) ) );
			_cellMouseExitWorldRotationSwitch.ReactiveValue
				.Subscribe( value => MouseExitFilter?.Invoke( MouseInteractionInfoPhase.WorldRotation, () => _cellMouseExitWorldRotation.Publish( value ) ) );
		}

		/// <summary>
		/// Default left-click filter: runs the publish action at once, making the left-click path a
		/// plain pass-through. A replacement must call the action to let a value through. Not
		/// calling it drops that value, and calling it later delays it. The ?. guard only matters
		/// when some other caller invokes this delegate with a null action, since Start always
		/// passes a lambda.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseClickFilter = ( phase, action ) => { action?.Invoke(); };

		/// <summary>
		/// Default right-click filter; publishes immediately, like the left-click default.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseRightClickFilter = ( phase, action ) => { action?.Invoke(); };

		/// <summary>
		/// Default hover filter; publishes immediately.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseOverFilter = ( phase, action ) => { action?.Invoke(); };

		/// <summary>
		/// Default press filter; publishes immediately.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseDownFilter = ( phase, action ) => { action?.Invoke(); };

		/// <summary>
		/// Default right-press filter; publishes immediately.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseRightDownFilter = ( phase, action ) => { action?.Invoke(); };

		/// <summary>
		/// Default release filter; publishes immediately.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseUpFilter = ( phase, action ) => { action?.Invoke(); };

		/// <summary>
		/// Default right-release filter; publishes immediately.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseRightUpFilter = ( phase, action ) => { action?.Invoke(); };

		/// <summary>
		/// Default exit filter; publishes immediately. Like every filter here, it is a field
		/// initializer, so it is set before Awake and Start and another component can replace it at
		/// any point.
		/// </summary>
		public Action<MouseInteractionInfoPhase, Action> MouseExitFilter = ( phase, action ) => { action?.Invoke(); };
	}
}
