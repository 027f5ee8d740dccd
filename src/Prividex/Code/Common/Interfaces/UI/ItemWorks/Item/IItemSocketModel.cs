using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// GUI socket state shaped like IItemRuneModel, but keyed by IncArtId rather than ArticuleId.
	/// </summary>
	public interface IItemSocketModel {
		event System.Action OnBackTextureChange;
		event System.Action OnFrontTextureChange;

		string BackImageName { get; }
		Texture2D BackTexture { get; set; }

		Texture2D FrontTexture { get; set; }

		/// <summary>
		/// Only used for loading textures.
		/// </summary>
		string FrontImageName { get; }

		string LabelText { get; }
		int ExpiresIn { get; }
		long IncArtId { get; }
	} // end of implementation interface

} // end of namespace
