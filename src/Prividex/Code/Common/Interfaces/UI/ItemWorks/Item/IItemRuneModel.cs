using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// GUI rune state; texture setters raise the matching change event.
	/// </summary>
	public interface IItemRuneModel {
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
		long ArticuleId { get; }
	} // end of implementation interface

} // end of namespace
