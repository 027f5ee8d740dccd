using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemStatData {

		string Title { get; }
		string Value { get; }
		long AbilityId { get; }
		string ImprovementValue { get; }
		/// <summary>
		/// A list of ints for improvement pictures.
		/// </summary>
		List<int> ImprovementPicturesListing { get; }

	} // end of item stat data interface

} // end of namespace
