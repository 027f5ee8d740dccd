/*
 * Keeps a socket connection open through an `ISocketFacade` component taken from a configured
 * GameObject, retrying whenever the state falls back to NotConnected. It passes connection-state
 * changes and incoming bytes on to subscribers. Socket messages are queued as actions and replayed
 * in the update function that Start registers with the registry asked from convergence, so
 * OnMessageArriveEvent fires from that update loop. Awake must run before ConnectAndMaintain,
 * because Awake wires the socket events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.MyUpdate.Abstractions;
using UnityEngine;
using com.rensavik.Unity.Convergence.Abstractions;

namespace Prividex.Code.Modules.AbstractClient
{
	public abstract class AbstractClientController : MonoBehaviour, IClientController, IServerMessagesDispatcher
	{
		[SerializeField] private GameObject socketFacadeGameObject;
		[SerializeField] protected AbstractConvergence convergence;
		/// <summary>
		/// OnMessage fills this queue and MyUpdate empties it; each entry is a deferred invocation
		/// of OnMessageArriveEvent.
		/// </summary>
		private Queue<Action> messagesQueue;

		private ISocketFacade socket;
		private Coroutine connectionCoroutine;
		public ClientConnectionState CurrentConnectionState { get; private set; }
		public delegate void ConnectionStateChanged(ClientConnectionState newConnectionState);
		public event ConnectionStateChanged OnConnectionStateChangeEvent;
		public event Action<byte[]> OnMessageArriveEvent;
		private IMyUpdateRegistry myUpdate;

		protected virtual void Awake()
		{
			convergence.Register(this);

			messagesQueue = new Queue<Action>();

			socket = socketFacadeGameObject.GetComponent<ISocketFacade>();
			socket.OnOpenEvent += OnOpen;
			socket.OnErrorEvent += OnError;
			socket.OnCloseEvent += OnClose;
			socket.OnMessageEvent += OnMessage;
		}

		protected virtual void Start()
		{
			myUpdate = convergence.Ask<IMyUpdateRegistry>();
			myUpdate.RegisterUpdateFunction(MyUpdate);
		}

		protected void OnDestroy()
		{
			convergence.Unregister(this);

			myUpdate?.UnregisterUpdateFunction(MyUpdate);
		}

		protected void ConnectAndMaintain(string protocol, string host, int port)
		{
			Disconnect();
			// Calling Disconnect first stops any earlier retry coroutine, so only one loop drives
			// the socket.
			connectionCoroutine = StartCoroutine(Connect(protocol, host, port));
		}

		private IEnumerator Connect(string protocol, string host, int port)
		{
			while (true)
			{
				// Only NotConnected starts a new attempt; Connecting and Connected just wait a
				// frame, so a close reported through OnClose leads to the next retry.
				if (CurrentConnectionState == ClientConnectionState.NotConnected)
				{
					ChangeConnectionState(ClientConnectionState.Connecting);
					StartCoroutine(socket.Connect(protocol, host, port));

					// After starting an attempt the loop waits one second of UTC time, so attempts
					// are spaced at least that far apart: an attempt at t=0 that closes at t=0.2
					// is retried only after t=1.
					DateTime lastCheckTime = DateTime.UtcNow;
					while ((DateTime.UtcNow - lastCheckTime).TotalSeconds < 1)
					{
						yield return null;
					}
				}

				yield return null;
			}
		}

		protected void Disconnect()
		{
			if (connectionCoroutine != null)
			{
				StopCoroutine(connectionCoroutine);
				connectionCoroutine = null;
			}

			socket.Disconnect();
		}
		private void ChangeConnectionState(ClientConnectionState newConnectionState)
		{
			// Returning on an equal state stops the event from firing twice, for example when
			// OnClose arrives while already NotConnected.
			if (newConnectionState == CurrentConnectionState)
			{
				return;
			}

			CurrentConnectionState = newConnectionState;
			OnConnectionStateChangeEvent?.Invoke(newConnectionState);
		}

		protected virtual void OnMessage(byte[] bytes)
		{
			messagesQueue.Enqueue(() =>
			{
				OnMessageArriveEvent?.Invoke(bytes);
			});
		}
		protected virtual void OnClose()
		{
			ChangeConnectionState(ClientConnectionState.NotConnected);
		}

		protected virtual void OnError(string errorMessage)
		{
			Debug.Log("Server connection error occured. Message: " + errorMessage);
		}

		protected virtual void OnOpen()
		{
			ChangeConnectionState(ClientConnectionState.Connected);
		}

		public void SendBytes(byte[] bytes)
		{
			// Bytes sent while Connecting or NotConnected are dropped without notice.
			if (CurrentConnectionState == ClientConnectionState.Connected)
			{
				socket.SendBytes(bytes);
			}
		}

		private void MyUpdate()
		{
			// Keeps dequeuing until the queue is empty, so actions queued during this loop also
			// run in the same call.
			while (messagesQueue.Count > 0)
			{
				messagesQueue.Dequeue()();
			}
		}
	}
}
