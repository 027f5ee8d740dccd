/*
 * Starts the location server once the convergence connector reports readiness, and again on each
 * hot swap after disposing the previous server. Load publishes the HTTP host and fetches the main
 * XML. It publishes that XML both as an XmlDocument and as a deserialized model. onGamePhpLoaded
 * then combines it with the raw localization XML to build a server and hands the server to
 * LocationSocketServer.Initialize. It also relays each reload event to every
 * IClientEventReloadResponder.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using VelroLix.FlashRewrittenClassStructure.net;
using UniRx;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.HotSwap;

namespace VelroLix
{
	public class ServerInitializer : MonoBehaviour
	{
		[SerializeField] ScriptableObject _connector;
		[SerializeField] ConvergenceConnectorValue _convergenceConnector;
		[SerializeField] FlashLocationServerInitializer _flashServerInitializer;
		[SerializeField] LocationSocketServer _server;
		[SerializeField] StringValue _httpHost;
		[SerializeField] HttpServer _httpServer;
		[SerializeField] XmlNodeValue _onlyLoc;
		[SerializeField] OnlyLocValue _onlyLocValue;
		
		void Start()
		{
			// This must happen first, because every Ask below goes through
			// _convergenceConnector.Value. A _connector that is not an IConvergence publishes
			// null.
			_convergenceConnector.Publish(_connector as IConvergence);
			
			var onAllReadyNotifier = _convergenceConnector.Value.Ask<IOnAllReadyNotifier>();
			
			if (onAllReadyNotifier.IsReady)
				onAllReady();
			else
				onAllReadyNotifier.OnAllReady += onAllReady;
			
			var hotSwap = _convergenceConnector.Value.Ask<IHotSwap>();
			
			hotSwap.OnHotSwap += () =>
			{
				if (_server != null)
				{
					_server.DisposeCurrentServer();
				}

				Load();
			};
		}
		
		
		void OnDestroy()
		{
			_convergenceConnector?.Publish(null);
		}
		
		
		void onAllReady()
		{
			var onAllReadyNotifier = _convergenceConnector.Value.Ask<IOnAllReadyNotifier>();
			// Unsubscribes itself, so one ready notification triggers only one Load.
			onAllReadyNotifier.OnAllReady -= onAllReady;
			
			Load();
		}
		
		
		void Load()
		{
			var mainHostNameProvider = _convergenceConnector.Value.Ask<IMainHostNameProvider>();
			var http = mainHostNameProvider.GetMainHostUrl();
			// Drops the URL's final character, so "abc/" becomes "abc" before the path is
			// appended. An empty string makes Substring throw.
			http = http.Substring(0, http.Length - 1);
			_httpHost.Publish(http);
			(_httpServer.IsInitialized as ReactiveProperty<bool>).Value = true;

			var mainPhpUrl = _httpHost.Value + "/game_unity.php?mode=xml&flName=main&onlyLoc";
			
			mainPhpUrl.GetRequest()
				.Select(bin => Encoding.UTF8.GetString(bin.Data))
				.Select(xmlText =>
					{
						var domXmlDoc = new XmlDocument();
						// A null XmlResolver stops the parser from resolving external resources
						// the document references.
						domXmlDoc.XmlResolver = null;
						domXmlDoc.LoadXml(xmlText);
						_onlyLoc.Publish(domXmlDoc);
						
						_onlyLocValue.Publish(xmlText.ToXml<XmlModels.OnlyLoc.Root>());
						return domXmlDoc;
					}
				)
				.Subscribe(xml => onGamePhpLoaded(xml));
		}
		
		
		void onGamePhpLoaded(XmlDocument mainPhpXmlDoc)
		{
			var serverConfigDataProvider = _convergenceConnector.Value.Ask<IRawLocalizationDataProvider>();

			XDocument serverConfigData = serverConfigDataProvider.RawLocalizationData;
				
			var serverConfigDataXml = new XmlDocument();
			serverConfigDataXml.XmlResolver = null;
			// The XDocument is converted through its string form into the XmlDocument passed to
			// the server initializer.
			serverConfigDataXml.LoadXml(serverConfigData.ToString());
			
			var server = _flashServerInitializer.Initialize(mainPhpXmlDoc, serverConfigDataXml);

			_server.Initialize(server);

			(_server as ICeEventsDataProvider).CeReloads.Subscribe(_ =>
				{
					_convergenceConnector.Value.AskAll<IClientEventReloadResponder>().ForEach(responder => responder.RespondToClientEventReload());
				}
			);
		}
	}
}
