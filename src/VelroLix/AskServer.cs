/*
 * Sends the hero's next step to the server as an animator state: it clears the responded flag,
 * stamps the request time, asks for either a location change or a plain move, and then finishes.
 */
using System;
using UnityEngine;


namespace VelroLix {
	public class AskServer : ServerAskingServerStateBase {
		[SerializeField] private NewCellValue _nextStep = null;
		[SerializeField] private IntValue _locationId = null;
		[SerializeField] private BoolValue _serverRespondedToMove = null;
		[SerializeField] private DateTimeValue _requestingTime = null;
		


		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			var cell = this._nextStep.Cell;

			// The flag is cleared and the local time recorded before the request goes out, so both
			// already describe this request when any reply is handled.
			this._serverRespondedToMove.Publish(false);
			this._requestingTime.Publish(DateTime.Now);
			// A step into a different location id sends the target location id with the local x
			// and y; a step within the current location sends only the local coordinates.
			if (cell.LocationId != this._locationId.Value)
				this._caCommandsDataProviderContainer.Interface.RequestChangeLocation(
					cell.LocationId,
					cell.LocalCoordinates.x,
					cell.LocalCoordinates.y
				);
			else
				this._caCommandsDataProviderContainer.Interface.RequestMove(
					cell.LocalCoordinates.x,
					cell.LocalCoordinates.y
				);
			this.done();
		}
	}
}
