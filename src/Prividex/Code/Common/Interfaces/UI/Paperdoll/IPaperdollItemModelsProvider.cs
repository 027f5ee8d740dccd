using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.Paperdoll {

	public interface IPaperdollItemModelsProvider {

		/// <summary>
		/// Delivers the equipped item models through the handler once they are loaded.
		/// </summary>
		void GetItemModelsAsync( System.Action<List<IItemModel>> handler );

	} // end of paperdoll item models provider interface

} // end of namespace
