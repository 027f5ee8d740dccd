namespace Prividex.Code.Modules.UI.Paperdoll {
	public partial class PaperdollCompound {
		/// <summary>
		/// The window closes: its items go back to the pool, and answers that arrive later are dropped.
		/// </summary>
		public void HandleUiClose() {
			isClosed = true;
			itemsList.ForEach(item => itemsFactory.ReturnItemToPool(item));
			itemsList.Clear();
		}
	}
}
