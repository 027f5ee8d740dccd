/*
 * Fetches a location's info file once the location name is known and publishes the size and time
 * values for the current location id. Each non-empty name builds "<host><path><name>.lif?<id>".
 * The bytes are decompressed and read as UTF-8 XML, and every info element under locinfo becomes a
 * LifStruct in Lifs. The entry whose id matches the controller's id fills BackgroundTime,
 * BackgroundSize, DataTime and DataSize, which BackgroundLoader and other loaders watch.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;


namespace VelroLix {
	public class LocationTimeInfoLoader : MonoBehaviour, IService, ILoader {
		[SerializeField] private StringValue _locationDataPath = null;
		[SerializeField] private IHttpServerContainer _server = null;
		[SerializeField] private StringValue _httpHost = null;

		public LoaderState State { get; private set; }
		public string WhatWeAreRequestingFor { get; private set; }
		public readonly List<LifStruct> Lifs = new List<LifStruct>();
		public IntReactiveProperty BackgroundTime = new IntReactiveProperty();
		public IntReactiveProperty BackgroundSize = new IntReactiveProperty();
		public IntReactiveProperty DataTime = new IntReactiveProperty();
		public IntReactiveProperty DataSize = new IntReactiveProperty();

		private IDisposable _nameCT = null;
		private IDisposable _ct = null;

		public void Initialize(Action onFinishCallback = null, params object[] arguments) {
			this.State = LoaderState.WaitingForRequiredData;
			var idHolder = this.GetComponent<LocationController>();
			var nameHolder = this.GetComponent<IMapInfoProvider>();
			this._nameCT = nameHolder.Name.Where((locationName) => !String.IsNullOrEmpty(locationName)).Subscribe((locationName) => {
				this.State = LoaderState.Requesting;
				var url = UnityWebRequest.UnEscapeURL($"{this._httpHost.Value}{this._locationDataPath.Value}{nameHolder.Name.Value}.lif?{idHolder.Id.Value}");
				this.WhatWeAreRequestingFor = url;
				this._ct = this._server.Interface.GetRequestBytesObservable(url).Subscribe((bin) => {
					byte[] decompressedBin = bin.Decompress();
					string str = System.Text.Encoding.UTF8.GetString(decompressedBin);
					var docLIF = new XmlDocument();
					// A null resolver stops the XML parser from fetching external resources that
					// the document refers to.
					docLIF.XmlResolver = null;
					docLIF.LoadXml(str);
					XmlNode locinfoNode = docLIF.SelectSingleNode("locinfo");
					var infoNode = locinfoNode.SelectNodes("info");
					foreach (XmlNode info in infoNode) {
						// Each of id, itime, isize, mtime and msize must be present and numeric. A
						// missing attribute or a non-integer value throws inside the subscription.
						var lif = new LifStruct(
							Convert.ToInt32(info.Attributes["id"].Value),
							Convert.ToInt32(info.Attributes["itime"].Value),
							Convert.ToInt32(info.Attributes["isize"].Value),
							Convert.ToInt32(info.Attributes["mtime"].Value),
							Convert.ToInt32(info.Attributes["msize"].Value)
						);
						this.Lifs.Add(lif);
						// Only the matching entry updates the reactive values; with no match they
						// keep their previous values.
						if (lif.Id == idHolder.Id.Value) {
							this.BackgroundTime.Value = lif.BackgroundTime;
							this.BackgroundSize.Value = lif.BackgroundSize;
							this.DataTime.Value = lif.DataTime;
							this.DataSize.Value = lif.DataSize;
						}
					}
					this.State = LoaderState.Loaded;
					onFinishCallback?.Invoke();
				});
			});
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments) {
			this._ct?.Dispose();
			this._nameCT?.Dispose();
			this.State = LoaderState.Disabled;
			this.WhatWeAreRequestingFor = null;
			// Zero is the reset value, and BackgroundLoader filters zero out, so this reset starts
			// no download.
			this.BackgroundTime.Value = 0;
			this.BackgroundSize.Value = 0;
			this.DataTime.Value = 0;
			this.DataSize.Value = 0;
			this.Lifs.Clear();
			this._ct = null;
			this._nameCT = null;
			if (onFinishCallback != null) onFinishCallback();
		}
	}
}
