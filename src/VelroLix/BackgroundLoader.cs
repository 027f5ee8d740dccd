/*
 * Loads the location's background image over HTTP and exposes it as a reactive texture. Initialize
 * waits for BackgroundTime from LocationTimeInfoLoader on the same object to become non-zero. It
 * then fetches the image, decodes it into a point-filtered texture and swaps it into Background,
 * destroying the old one. Shared counters of started and finished graphics loads are kept in step,
 * and a superseded or cancelled request takes back its start. FogMayBeReleased turns true once a
 * background is in place or the loader is shut down.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.Networking;


namespace VelroLix {
	public class BackgroundLoader : MonoBehaviour, IService, ILoader {
		[SerializeField] private StringValue _locationDataPath = null;
		[SerializeField] private IHttpServerContainer _server = null;
		[SerializeField] private StringValue _httpHost = null;

		[SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsStarted = null;
		[SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsFinished = null;
		[SerializeField] private MyStopwatchValue _loadingTimeDiagnosticsStopwatch = null;

		public LoaderState State { get; private set; }
		public string WhatWeAreRequestingFor { get; private set; }



		/// <summary>
		/// Owned by this loader: a replaced texture is destroyed with Destroy, and Deinitialize
		/// destroys the last one with DestroyImmediate.
		/// </summary>
		public ReactiveProperty<Texture2D> Background = new ReactiveProperty<Texture2D>();
		public BoolReactiveProperty FogMayBeReleased = new BoolReactiveProperty();


		private IDisposable _ct = null;
		private IDisposable _bytesLoadingCT = null;

		public void Initialize(Action onFinishCallback = null, params object[] arguments) {
			this.FogMayBeReleased.Value = false;
			this.State = LoaderState.WaitingForRequiredData;
			var nameHolder = this.GetComponent<IMapInfoProvider>();
			var timeInfoLoader = this.GetComponent<LocationTimeInfoLoader>();
			// Every non-zero time starts a new request, so onFinishCallback runs after each
			// completed load, not only the first. Example: host "h/", path "p/", name "Town" and
			// time 42 give "h/p/Town.jpg?42".
			this._ct = timeInfoLoader.BackgroundTime.Where((time) => time != 0).Subscribe((time) => {
				this.State = LoaderState.Requesting;
				var url = UnityWebRequest.UnEscapeURL($"{this._httpHost.Value}{this._locationDataPath.Value}{nameHolder.Name.Value}.jpg?{time}");
				this.WhatWeAreRequestingFor = url;
				// A new time supersedes a pending download. That download is dropped and its start
				// is withdrawn, so started minus finished stays the number of loads in flight.
				if (this._bytesLoadingCT != null) {
					this._bytesLoadingCT.Dispose();
					this._bytesLoadingCT = null;
					this._numberOfGraphicsLoadingsStarted.Publish(this._numberOfGraphicsLoadingsStarted.Value - 1);
				}
				this._numberOfGraphicsLoadingsStarted.Publish(this._numberOfGraphicsLoadingsStarted.Value + 1);
				this._bytesLoadingCT = this._server.Interface.GetRequestBytesObservable(url).Where((bin) => bin != null && bin.Length != 0).Subscribe((bin) => {
					// Drops bytes whose URL was built for a location name that has since changed.
					if (!url.Contains(this.GetComponent<IMapInfoProvider>().Name.Value + ".jpg?")) return;
					this._bytesLoadingCT?.Dispose();
					this._bytesLoadingCT = null;
					// The 1x1 size is only a starting point, because LoadImage resizes the texture
					// to the decoded image; passing true makes the texture non-readable after
					// upload.
					var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
					this._loadingTimeDiagnosticsStopwatch.Value.Start("Location backgrounds instantiating");
					if (!texture.LoadImage(bin, true)) Debug.LogError($"Loaction background {url} ({bin.Length} bytes) can't be loaded.");
					this._loadingTimeDiagnosticsStopwatch.Value.Stop("Location backgrounds instantiating");
					texture.filterMode = FilterMode.Point;
					var previousTexture = this.Background.Value;
					this.Background.Value = texture;
					if (previousTexture != null && previousTexture != texture) UnityEngine.Object.Destroy(previousTexture);
					this.State = LoaderState.Loaded;
					this._numberOfGraphicsLoadingsFinished.Publish(this._numberOfGraphicsLoadingsFinished.Value + 1);
					this.FogMayBeReleased.Value = true;
					onFinishCallback?.Invoke();
				});
			});
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments) {
			this._ct?.Dispose();
			this._ct = null;
			if (this._bytesLoadingCT != null) {
				this._bytesLoadingCT?.Dispose();
				this._bytesLoadingCT = null;
				this._numberOfGraphicsLoadingsStarted.Publish(this._numberOfGraphicsLoadingsStarted.Value - 1);
			}
			this.State = LoaderState.Disabled;
			this.WhatWeAreRequestingFor = null;
			if (this.Background.Value != null) {
				UnityEngine.Object.DestroyImmediate(this.Background.Value);
				this.Background.Value = null;
			}
			// Released on shutdown as well, so nothing waits on the fog while this loader is
			// disabled.
			this.FogMayBeReleased.Value = true;
			if (onFinishCallback != null) onFinishCallback();
		}
	}
}
