/*
 * Holds a texture together with a hash of its size and pixel contents, and a component that resets
 * the in-game editor state when it starts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix
{

	/// <summary>
	/// Hash sums width plus height, each column index, and for every pixel its row index and RGBA
	/// channels into a float. It then takes that float's hash code. Every pixel is read with
	/// GetPixel, so cost grows with width times height.
	/// </summary>
	internal class Texture2DHashPair
	{
		public readonly int Hash;
		public readonly Texture2D Texture;

		public Texture2DHashPair(Texture2D texture)
		{
			Texture = texture;
			// A 1×1 opaque white texture gives 2 for the size, 0 and 0 for the indices and 4 for
			// the channels, so 6f.
			var hash = 0f;
			var width = texture.width;
			var height = texture.height;
			hash += width + height;
			for (var x = 0; x < width; x++)
			{
				hash += x;
				for (var y = 0; y < height; y++)
				{
					hash += y;
					var color = texture.GetPixel(x, y);
					hash += color.r;
					hash += color.g;
					hash += color.b;
					hash += color.a;
				}
			}

			Hash = hash.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			var other = obj as Texture2DHashPair;
			// Matching hashes alone are not enough; both pairs must also refer to the same texture
			// under the default comparer.
			return other != null && Hash == other.Hash && EqualityComparer<Texture2D>.Default.Equals(Texture, other.Texture);
		}

		public override int GetHashCode()
		{
			return Hash;
		}
	}


	/// <summary>
	/// At start, clears the edited graphic by publishing null and publishes the default editor's
	/// interface as the active in-game editor.
	/// </summary>
	public class LoadableGrapgicInspectorInitializer : MonoBehaviour
	{
		[SerializeField]
		private IInGameEditorInterfaceContainer _defaultEditor;
		[SerializeField]
		private IInGameEditorValue _inGameEditorValue;
		[SerializeField]
		private LoadableGraphicValue _editedGraphic;

		private void Start()
		{
			_editedGraphic.Publish(null);
			_inGameEditorValue.Publish(_defaultEditor.Interface);
		}
	}
}
