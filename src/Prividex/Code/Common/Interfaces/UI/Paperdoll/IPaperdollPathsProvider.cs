namespace Prividex.Code.Common.Interfaces.UI.Paperdoll {

	public interface IPaperdollPathsProvider {

		/// <summary>
		/// Path for fetching the doll's data.
		/// </summary>
		string GetPathToPaperdollData();

	} // end of paperdoll paths provider interface
} // end of namespace
