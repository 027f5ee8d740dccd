using Prividex.Code.Common.EnumsAndConstants.Paperdoll;

namespace Prividex.Code.Common.Interfaces.UI.Paperdoll {

	public interface IPaperdoll {

		/// <summary>
		/// The view the doll is showing right now.
		/// </summary>
		PaperdollViews CurrentView { get; }

	} // end of paperdoll interface

} // end of namespace
