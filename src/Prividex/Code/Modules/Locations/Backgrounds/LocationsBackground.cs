/*
 * Shows one location's image in a tilemap cell, with a clouds tile standing in while it downloads.
 * Run must come first: it stores the run data and resolves the textures factory that Activate,
 * Show and Deactivate all use. Activate puts up the clouds and starts a coroutine that requests
 * the texture; the factory's callback, Show, replaces the clouds with the image. Deactivate undoes
 * whatever stage has been reached, so it is valid at any point after Activate.
 */
using System.Collections;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Locations.Backgrounds.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Prividex.Code.Modules.Locations.Backgrounds {
	/// <summary>
	/// One location's backdrop in the backgrounds tilemap, at the location's first cell: clouds while its image
	/// (files/locations/id.png, or .jpg when not lossless, on the statics host) loads, then the image tinted by the
	/// tile colour.
	/// </summary>
	internal class LocationsBackground : ILocationsBackground {
		private LocationsBackgroundRunData runData;
		private Coroutine activation;
		/// <summary>
		/// -1 means no texture request is pending; Show and Deactivate put it back to -1.
		/// </summary>
		private int textureRequest = -1;
		private ITexturesFactory texturesFactory;
		private Texture2D texture;

		internal int LocationId => runData.Id;
		internal string CacheBreaker => runData.CacheBreaker;
		internal bool IsActive { get; private set; }

		internal void Run(LocationsBackgroundRunData runData) {
			this.runData = runData;
			// The run data's own convergence wins; the shared MainConvergence is asked only when
			// the run data has none.
			texturesFactory = (runData.MainConvergence?.Ask<ITexturesFactory>()) ?? MainConvergence.Ask<ITexturesFactory>();
		}

		internal void Shutdown() {
			Deactivate();
		}

		/// <summary>
		/// Waits the given number of frames first, so backgrounds activated together load one after another.
		/// </summary>
		public void Activate(int delay) {
			// A second Activate while active returns here, so no second coroutine or request is
			// started.
			if (IsActive) {
				return;
			}
			IsActive = true;
			runData.CloudsTilemap?.SetTile(runData.GlobalCellOfLocation, runData.Clouds);
			activation = runData.CoroutineMonoBehaviour.StartCoroutine(Load());

			IEnumerator Load() {
				for (var i = 0; i < delay; i++) {
					yield return null;
				}
				// A statics host URL given in the run data is used as is; only without one is a
				// provider asked.
				var staticsHostUrl = runData.StaticsHostUrl ??
				                     (runData.MainConvergence?.Ask<IStaticsHostUrlProvider>() ?? MainConvergence.Ask<IStaticsHostUrlProvider>()).GetStaticsHostUrl();
				// D8 pads the id to eight digits, so location 42 asks for 00000042.png or
				// 00000042.jpg; the request handle is kept so Deactivate can abort it.
				textureRequest = texturesFactory.GetRemoteTextureAsync(
					$"{staticsHostUrl}files/locations/{runData.Id:D8}.{(runData.IsTextureLossless ? "png" : "jpg")}", Show, runData.CacheBreaker);
			}
		}

		private void Show(Texture2D loaded) {
			textureRequest = -1;
			texture = loaded;
			var tile = ScriptableObject.CreateInstance<Tile>();
			tile.name = $"{runData.Id:D8}";
			// Pivot (0,1) is the sprite's top-left corner, and 1 pixel per unit makes its size in
			// world units equal its size in pixels.
			tile.sprite = Sprite.Create(loaded, new Rect(0, 0, loaded.width, loaded.height), new Vector2(0, 1), 1f);
			tile.color = runData.TileColor ?? Color.white;
			runData.BackgroundsTilemap.SetTile(runData.GlobalCellOfLocation, tile);
			// The clouds are cleared only after the image tile is in place.
			runData.CloudsTilemap?.SetTile(runData.GlobalCellOfLocation, null);
		}

		public void Deactivate() {
			if (!IsActive) {
				return;
			}
			IsActive = false;
			if (activation != null) {
				runData.CoroutineMonoBehaviour.StopCoroutine(activation);
				activation = null;
			}
			// A request still pending when deactivated is aborted.
			if (textureRequest != -1) {
				texturesFactory.AbortGetTexture(textureRequest);
				textureRequest = -1;
			}
			if (texture != null) {
				texturesFactory.ReturnTextureToFactory(texture);
				texture = null;
			}
			runData.BackgroundsTilemap.SetTile(runData.GlobalCellOfLocation, null);
			runData.CloudsTilemap?.SetTile(runData.GlobalCellOfLocation, null);
		}
	}
}
