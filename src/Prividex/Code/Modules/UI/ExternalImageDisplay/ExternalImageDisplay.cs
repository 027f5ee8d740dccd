/*
 * Displays a remote image or video in a RawImage. URLs ending in ".webm" are played as video into
 * a RenderTexture, and every other URL is fetched as a texture. Both paths wrap the load in the
 * global preloader's LoadBegin/LoadEnd. OnDestroy sets isDestroyed so late callbacks discard their
 * results, and it destroys whichever texture is being shown.
 */
using UnityEngine.UI;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.ExternalImageDisplay.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Abstractions.TexturesFactory;
using System;
using UnityEngine;
using UnityEngine.Video;

namespace Prividex.Code.Modules.UI.ExternalImageDisplay
{
	internal class ExternalImageDisplay: AbstractUiConfig
	{
		[SerializeField] private RawImage image;

		private string url;
		private IGlobalPreloader globalPreloader;
		private Boolean isDestroyed;
		private Texture shownTexture;

		internal void Show(string url)
		{
			this.url = url;
			// The image stays hidden until SetTexture assigns a loaded texture, so nothing empty
			// or stale is shown while loading.
			image.enabled = false;

			globalPreloader = MainConvergenceShortcut.MainConvergence.Ask<IGlobalPreloader>();

			// The suffix test is case-sensitive and checks the whole string, so "a.WEBM" or
			// "a.webm?x=1" take the texture path.
			if (url.EndsWith(".webm"))
			{
				GoWebm();
			}
			else
			{
				GoRegular();
			}
		}

		private void GoRegular()
		{
			globalPreloader.LoadBegin();

			MainConvergenceShortcut.MainConvergence.Ask<ITexturesFactory>().GetRemoteTextureAsync(new RunData {
				Url = url,
				TextureHandler = texture => {
					globalPreloader.LoadEnd();
					// A texture that arrives after OnDestroy never reaches shownTexture, so it is
					// destroyed here rather than left alive.
					if (isDestroyed)
					{
						Destroy(texture);
						return;
					}
					SetTexture(texture);
				},
				ErrorHandler = () => {
					// LoadEnd also runs on failure, which keeps it paired with the earlier
					// LoadBegin.
					globalPreloader.LoadEnd();
					MainConvergenceShortcut.MainConvergence.Ask<IMessageDisplay>().ShowMessage(MainConvergenceShortcut.MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
				},
				DontManageTexture = true
			});
		}

		private void GoWebm()
		{
			globalPreloader.LoadBegin();

			var videoPlayer = MainConvergenceShortcut.MainConvergence.Ask<IManagedVideoPlayerFactory>().ProduceManualVideoPlayer(gameObject);
			videoPlayer.OnPrepareComplete += OnPlayerOnPrepareComplete;
			videoPlayer.Source = VideoSource.Url;
			videoPlayer.Url = url;
			videoPlayer.Prepare();

			return;

			void OnPlayerOnPrepareComplete()
			{
				globalPreloader.LoadEnd();
				if (isDestroyed) return;
				videoPlayer.OnPrepareComplete -= OnPlayerOnPrepareComplete;
				videoPlayer.Play();
				// The video's width and height are only known after preparation, so the render
				// texture is created here. As shownTexture, it is released in OnDestroy.
				var renderTexture = new RenderTexture((int)videoPlayer.Width, (int)videoPlayer.Height, 0);
				videoPlayer.TargetTexture = renderTexture;
				SetTexture(renderTexture);
			}
		}

		private void SetTexture(Texture texture)
		{
			shownTexture = texture;
			image.texture = texture;
			image.enabled = true;
			// Resizes the image's rect to the texture's pixel size.
			image.SetNativeSize();
		}

		private void OnDestroy()
		{
			isDestroyed = true;
			if (shownTexture != null) Destroy(shownTexture);
		}
	}
}
