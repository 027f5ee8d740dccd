namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemCustomActionSuccessResponder {
	
		/// <summary>
		/// Called after a custom action on the item succeeds, with the action that was run.
		/// </summary>
		void RespondToItemCustomActionSuccess(
            IItemModel itemModel,
			IItemActionData actionData
		);

	} // end of item custom action success responder interface

} // end of namespace
