/*
 * Turns open-URL chat commands into HTTP GET requests against the main host. The component
 * registers with the convergence on Awake, and a command reaches OpenUrl only after HandleAllReady
 * has fetched the host provider.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using UnityEngine;
using UnityEngine.Networking;

namespace Prividex.Code.Modules.OpenUrlChatActionHandler
{
	class OpenUrlChatActionHandler : MonoBehaviour, IOpenUrlChatCommandResponder, IAllReadyHandler
	{
		[SerializeField] AbstractConvergence convergence;

		IMainHostNameProvider hostNameProvider;
		
		event Action<string> OnOpenUrlCommand;
		
		void Awake() {
			convergence.Register(this);
		}

		void OnDestroy() {
			convergence?.Unregister(this);
		}

		public void HandleAllReady(){
			hostNameProvider = convergence.Ask<IMainHostNameProvider>();
			OnOpenUrlCommand += OpenUrl;
		}

		public void RespondToOpenUrlChatCommand(string urlSuffix) {
			// Before HandleAllReady the event has no subscribers, so commands are dropped.
			OnOpenUrlCommand?.Invoke(urlSuffix);
		}

		void OpenUrl(string urlSuffix) {
			// The suffix is appended directly, with no separator added between it and the host
			// URL.
			var request = UnityWebRequest.Get(hostNameProvider.GetMainHostUrl() + urlSuffix);
			request.SendWebRequest();
		}
	}
}
