/*
 * Requests a location's name and build time over the command channel once the controller's id
 * becomes positive, and publishes them as reactive properties. The file loaders on the same object
 * key their downloads on this name. Deinitialize sets the name back to null and the build time to
 * 0.
 */
using System;
using UnityEngine;
using UniRx;


namespace VelroLix {
	public class MapInfoLoader : MonoBehaviour, IService, ILoader, IMapInfoProvider {
		public LoaderState State { get; private set; }
		[SerializeField] private UniRx.StringReactiveProperty _name = new UniRx.StringReactiveProperty();
		public UniRx.StringReactiveProperty Name => this._name;
		[SerializeField] private UniRx.IntReactiveProperty _buildTime = new UniRx.IntReactiveProperty();
		public UniRx.IntReactiveProperty BuildTime => this._buildTime;
		public string WhatWeAreRequestingFor { get; private set; }


		[SerializeField] private CaCommandsDataProviderContainer _caCommandsProvider = null;


		private IDisposable _ct = null;
		private IDisposable _ct1 = null;

		public void Initialize(Action onFinishCallback = null, params object[] arguments) {
			this.State = LoaderState.WaitingForRequiredData;
			var idHolder = this.GetComponent<LocationController>();
			this._ct1 = idHolder.Id.Where((id) => id > 0).Subscribe((id) => {
				this.State = LoaderState.Requesting;
				this.WhatWeAreRequestingFor = "ws:RequestMapInfo";
				// The answer stream is subscribed before RequestMapInfo is sent, so an immediate
				// reply is not missed; answers for other location ids are filtered out.
				this._ct = this._caCommandsProvider.Interface.MapInfos.Where((info) => info.LocationId == id).Subscribe((MapInfoStruct data) => {
					this.Name.Value = data.LocationName;
					this.BuildTime.Value = data.BuildTime;
					this.State = LoaderState.Loaded;
					onFinishCallback?.Invoke();
				}, (e) => Debug.LogError(e.Message));
				this._caCommandsProvider.Interface.RequestMapInfo(id);
			});
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments) {
			this._ct?.Dispose();
			this._ct1?.Dispose();
			this.State = LoaderState.Disabled;
			this.WhatWeAreRequestingFor = null;
			this.Name.Value = null;
			this.BuildTime.Value = 0;
			this._ct1 = null;
			this._ct = null;
			if (onFinishCallback != null) onFinishCallback();
		}
	}
}
