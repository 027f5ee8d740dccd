/*
 * Loads the current player's paperdoll items. It fetches an XML document from the URL built by
 * PaperdollPathsProvider and deserializes each item element under the root's items element into
 * FullItemData. It then populates a fresh model from the models factory for each one and passes
 * the whole list to the caller's handler. A missing root or items element yields an empty list,
 * while a fetch error is only logged and the handler is not called.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.Paperdoll;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;
using XContainer = System.Xml.Linq.XContainer;
using XDocument = System.Xml.Linq.XDocument;
using XElement = System.Xml.Linq.XElement;
using XName = System.Xml.Linq.XName;

namespace Prividex.Code.Modules.UI.Paperdoll {
	internal class PaperdollCurrentPlayerItemModelsProviderProxy : MonoBehaviour, IPaperdollItemModelsProvider {
		private IItemModelsFactory itemModelsFactory;
		private bool isDestroyed;

		private void Awake() {
			MainConvergence.Register(this);
		}

		private void Start() {
			itemModelsFactory = MainConvergence.Ask<IItemModelsFactory>();
		}

		/// <summary>
		/// Each call starts a new fetch, and the handler runs once for each successful fetch.
		/// </summary>
		public void GetItemModelsAsync(Action<List<IItemModel>> handler) {
			string pathToPaperdollData = MainConvergence.Ask<PaperdollPathsProvider>().GetPathToPaperdollData();

			MainConvergence.Ask<IXmlLoader>().FetchAsync(pathToPaperdollData, HandleDataFetchOk, HandleDataFetchError, false);

			void HandleDataFetchOk(XDocument xDocument) {
				// A response arriving after destruction is dropped without calling the handler.
				if (isDestroyed) {
					return;
				}

				List<IItemModel> itemModelsList = new();

				IEnumerable<XElement> itemXmlElements = xDocument.Root?.Element("items")?.Elements("item");
				if (itemXmlElements != null) {
					foreach (XElement xElement in itemXmlElements) {
						XmlSerializer deserializer = new(typeof(FullItemData));
						FullItemData fullItemData = (FullItemData)deserializer.Deserialize(xElement.CreateReader());
						IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();
						itemModel.PopulateFromFullData(fullItemData);
						itemModelsList.Add(itemModel);
					}
				}

				handler.Invoke(itemModelsList);
			}
		}

		/// <summary>
		/// On this path the handler is not invoked, so the requesting paperdoll stays without
		/// items.
		/// </summary>
		internal static void HandleDataFetchError(string error) {
			Debug.LogError($"Paperdoll data load failure, sorry. Not fatal, but paperdoll won't show. Error text: '{error}'.");
		}

		private void OnDestroy() {
			MainConvergence.Unregister(this);
			isDestroyed = true;
		}
	}
}
