/*
 * Bridges a Flash-style Server to reactive streams. Initialize stores the server, registers a
 * handler for each server event name, then sets Initialized to true. Each handler turns the
 * event's Args into a struct, or into Unit, and pushes it into a Subject. That Subject is exposed
 * only as an IObservable through an explicit interface member, so consumers must go through
 * ICaCommandsDataProvider, ICeEventsDataProvider or IServerDataProvider. Request methods work the
 * other way and forward to the stored server. The subjects are created once per asset, so
 * subscriptions survive when Initialize is called again with a new server.
 */
using System;

using UnityEngine;

using VelroLix.FlashRewrittenClassStructure.net;
using VelroLix.FlashRewrittenClassStructure.locations;
using com.rensavik.Unity;
using VelroLix.FlashRewrittenClassStructure.locations.data;
using FlashSubstitutes.flash.events;
using FlashSubstitutes;
using UniRx;

namespace VelroLix
{
	[CreateAssetMenu(fileName = "LocationSocketServer", menuName = "TMagic/Location/Server/LocationSocketServer")]
	public partial class LocationSocketServer : EditorBuildSimulatedScriptableObject, ICeEventsDataProvider, ICaCommandsDataProvider, IServerDataProvider, ISocketServer
	{
		/// <summary>
		/// Set by Initialize. Every request method and IsConnected dereference it, so Initialize
		/// must run first.
		/// </summary>
		Server _flashServer;
		
		/// <summary>
		/// Backed by a ReactiveProperty, so a late subscriber still receives the current value. It
		/// starts false and Initialize sets it to true.
		/// </summary>
		public IObservable<bool> Initialized { get; } = new ReactiveProperty<bool>();

		/// <summary>
		/// The observables below are Subjects declared as IObservable, and the handlers downcast
		/// them to push values. A Subject does not replay, so a subscriber only sees events pushed
		/// after it subscribed.
		/// </summary>
		IObservable<MapUpdateStruct> ICaCommandsDataProvider.LocationIdMaps { get; } = new Subject<MapUpdateStruct>();

		IObservable<Unit> ICaCommandsDataProvider.Maps { get; } = new Subject<Unit>();


		IObservable<HandshakeInfoStruct> ICaCommandsDataProvider.Handshakes { get; } = new Subject<HandshakeInfoStruct>();

		IObservable<bool> ICaCommandsDataProvider.SpectatorHandshakes { get; } = new Subject<bool>();

		IObservable<LocationChangeStruct> ICaCommandsDataProvider.LocationChanges { get; } = new Subject<LocationChangeStruct>();

		IObservable<MoveStruct> ICaCommandsDataProvider.Moves { get; } = new Subject<MoveStruct>();

		IObservable<Unit> ICaCommandsDataProvider.LocationIdNpcInfos { get; } = new Subject<Unit>();

		IObservable<Unit> ICaCommandsDataProvider.LocationIdClientsIds { get; } = new Subject<Unit>();

		IObservable<Unit> ICaCommandsDataProvider.LocationIdClientsInfos { get; } = new Subject<Unit>();

		IObservable<Unit> ICaCommandsDataProvider.Noops { get; } = new Subject<Unit>();

		IObservable<PlayerInfoStruct> ICaCommandsDataProvider.Infos { get; } = new Subject<PlayerInfoStruct>();

		IObservable<PlayerStatusStruct> ICaCommandsDataProvider.Statuses { get; } = new Subject<PlayerStatusStruct>();

		IObservable<MapInfoStruct> ICaCommandsDataProvider.MapInfos { get; } = new Subject<MapInfoStruct>();

		IObservable<Unit> ICaCommandsDataProvider.NpcInfos { get; } = new Subject<Unit>();

		IObservable<Unit> ICaCommandsDataProvider.ClientsIds { get; } = new Subject<Unit>();

		IObservable<Unit> ICaCommandsDataProvider.ClientsInfos { get; } = new Subject<Unit>();

		IObservable<Unit> IServerDataProvider.ScriptMoves { get; } = new Subject<Unit>();

		IObservable<Unit> IServerDataProvider.ScriptMoveFails { get; } = new Subject<Unit>();

		IObservable<Unit> IServerDataProvider.ScriptTeleports { get; } = new Subject<Unit>();

		IObservable<Unit> IServerDataProvider.ScriptTeleportFails { get; } = new Subject<Unit>();

		IObservable<Unit> IServerDataProvider.ScriptMapInfos { get; } = new Subject<Unit>();

		IObservable<Unit> IServerDataProvider.ScriptConnectionsParameters { get; } = new Subject<Unit>();

		IObservable<(string host, int port)> IServerDataProvider.ConnectFails { get; } = new Subject<(string host, int port)>();

		IObservable<Unit> IServerDataProvider.ConnectCloses { get; } = new Subject<Unit>();

		IObservable<Unit> IServerDataProvider.Connections { get; } = new Subject<Unit>();

		IObservable<MapUpdateStruct> ICeEventsDataProvider.CeMapUpdates { get; } = new Subject<MapUpdateStruct>();

		IObservable<Unit> ICeEventsDataProvider.CeReloads { get; } = new Subject<Unit>();

		IObservable<Unit> ICeEventsDataProvider.CeStatuses { get; } = new Subject<Unit>();

		IObservable<Unit> ICeEventsDataProvider.CeReconnects { get; } = new Subject<Unit>();

		IObservable<Unit> ICeEventsDataProvider.CeOnMoves { get; } = new Subject<Unit>();

		/// <summary>
		/// Disposes the current server if one was set. The reference itself is kept until the next
		/// Initialize replaces it.
		/// </summary>
		public void DisposeCurrentServer()
		{
			if (_flashServer == null)
				return;
			_flashServer.dispose();
		}


		/// <summary>
		/// All listeners are added before Initialized becomes true, so anything waiting on
		/// Initialized can rely on server events already reaching the subjects.
		/// </summary>
		public void Initialize(Server server)
		{
			_flashServer = server;
			server.addEventListener("CE_MAP_UPDATE", onCeMapUpdate, false, 0, false);
			server.addEventListener("CE_ON_MOVE", onCeOnMove, false, 0, false);
			server.addEventListener("CE_RECONNECT", onCeReconnect, false, 0, false);
			server.addEventListener("CE_RELOAD", onCeReload, false, 0, false);
			server.addEventListener("CE_STATUS", onCeStatus, false, 0, false);
			server.addEventListener("CA_LOCID_MAP_GET", onCaLocidMapGet, false, 0, false);
			server.addEventListener("CA_HANDSHAKE", onCaHandshake, false, 0, false);
			server.addEventListener("CA_HANDSHAKE_SPECTATOR", onCaHandshakeSpectator, false, 0, false);
			server.addEventListener("CA_CHANGE_LOCATION", onCaChangeLocation, false, 0, false);
			server.addEventListener("CA_MOVE", onCaMove, false, 0, false);
			server.addEventListener("CA_LOCID_GET_NPC_INFO", onCaLocidGetNpcInfo, false, 0, false);
			server.addEventListener("CA_LOCID_GET_CLIENT_IDS", onCaLocidGetClientIds, false, 0, false);
			server.addEventListener("CA_LOCID_GET_CLIENT_INFO", onCaLocidGetClientInfo, false, 0, false);
			server.addEventListener("CA_NOOP", onCaNoop, false, 0, false);
			server.addEventListener("CA_MAP_GET", onCaMapGet, false, 0, false);
			server.addEventListener("CA_INFO", onCaInfo, false, 0, false);
			server.addEventListener("CA_STATUS", onCaStatus, false, 0, false);
			server.addEventListener("CA_MAP_INFO", onCaMapInfo, false, 0, false);
			server.addEventListener("CA_GET_NPC_INFO", onCaGetNpcInfo, false, 0, false);
			server.addEventListener("CA_GET_CLIENT_IDS", onCaGetClientIds, false, 0, false);
			server.addEventListener("CA_GET_CLIENT_INFO", onCaGetClientInfo, false, 0, false);
			server.addEventListener("eventScriptMove", onEventScriptMove, false, 0, false);
			server.addEventListener("eventScriptMoveFailed", onEventScriptMoveFailed, false, 0, false);
			server.addEventListener("eventScriptTeleport", onEventScriptTeleport, false, 0, false);
			server.addEventListener("eventScriptTeleportFailed", onEventScriptTeleportFailed, false, 0, false);
			server.addEventListener("eventScriptMapInfo", onEventScriptMapInfo, false, 0, false);
			server.addEventListener("eventScriptConnectionParameters", onEventScriptConnectionParameters, false, 0, false);
			server.addEventListener("eventConnectFailed", onEventConnectFailed, false, 0, false);
			server.addEventListener("eventConnectClose", onEventConnectClose, false, 0, false);
			server.addEventListener("eventConnected", onEventConnected, false, 0, false);

			(Initialized as ReactiveProperty<bool>).Value = true;
		}


		public bool IsConnected
		{
			get
			{
				// Throws if Initialize has not run, because _flashServer is still null.
				return _flashServer.IsConnected();
			}
		}
		
		
		public void Connect()
		{
			_flashServer.connect(false, false);
		}
		
		
		public void Disconnect()
		{
			_flashServer.disconnect();
		}
		
		
		public void Handshake()
		{
			_flashServer.sendHandShake();
		}
		
		
		void ICaCommandsDataProvider.RequestInfo()
		{
			_flashServer.requestPlayerInfo();
		}
		
		
		void ICaCommandsDataProvider.RequestStatus()
		{
			_flashServer.requestPlayerStatus();
		}
		
		
		/// <summary>
		/// Returns the query id the server assigned to this map-info request.
		/// </summary>
		int ICaCommandsDataProvider.RequestMapInfo(int locationId)
		{
			var queryId = _flashServer.requestMapInfo(locationId);
			return queryId;
		}
		
		
		void ICaCommandsDataProvider.RequestMove(int x, int y)
		{
			_flashServer.requestMove(x, formatOutcomingY(y));
		}
		
		
		void ICaCommandsDataProvider.RequestChangeLocation(int locationId, int x, int y)
		{
			_flashServer.sendChangeLocation(locationId, x, formatOutcomingY(y));
		}


		void ICaCommandsDataProvider.RequestMapCellInfosById(int id)
		{
			_flashServer.requestMapCellInfosById(id);
		}
		
		
		void onEventConnected(FlashEvent e)
		{
			(((IServerDataProvider)this).Connections as Subject<Unit>).OnNext(Unit.Default);
		}
		
		
		/// <summary>
		/// Each branch pushes exactly one HandshakeInfoStruct. On success, IsSucceeded copies
		/// IsSuccess, which is true there.
		/// </summary>
		void onCaHandshake(FlashEvent e)
		{
			// Assumes e is a ServerCommandEvent. With any other type the cast yields null and
			// reading IsSuccess throws, and the same holds for every command handler below.
			var commandEvent = e as ServerCommandEvent;

			if (!commandEvent.IsSuccess)
			{
				(((ICaCommandsDataProvider)this).Handshakes as Subject<HandshakeInfoStruct>).OnNext(
					new HandshakeInfoStruct
					{
						IsSucceeded = false,
					});

				return;
			}
			
			(((ICaCommandsDataProvider)this).Handshakes as Subject<HandshakeInfoStruct>).OnNext(new HandshakeInfoStruct
			{
				IsSucceeded = commandEvent.IsSuccess,
			});
		}
		
		
		/// <summary>
		/// Success expects five args: four values converted with Convert.ToInt32, and a fifth that
		/// must be a string or null, since the hard cast throws on any other type. Failure pushes
		/// default(PlayerInfoStruct).
		/// </summary>
		void onCaInfo(FlashEvent e)
		{
			var commandEvent = e as ServerCommandEvent;

			if (!commandEvent.IsSuccess)
			{
				(((ICaCommandsDataProvider)this).Infos as Subject<PlayerInfoStruct>).OnNext(default(PlayerInfoStruct));
				return;
			}

			(((ICaCommandsDataProvider)this).Infos as Subject<PlayerInfoStruct>).OnNext(new PlayerInfoStruct(false,
				Convert.ToInt32(commandEvent.Args[0]),
				Convert.ToInt32(commandEvent.Args[1]),
				Convert.ToInt32(commandEvent.Args[2]),
				Convert.ToInt32(commandEvent.Args[3]),
				(string)commandEvent.Args[4]));
		}
		
		
		/// <summary>
		/// Only the third arg is treated as a Y and converted. For example, Args {3, 10, 7, 0}
		/// gives 3, 10, formatIncomingY(7), 0.
		/// </summary>
		void onCaStatus(FlashEvent e)
		{
			var commandEvent = e as ServerCommandEvent;

			if (!commandEvent.IsSuccess)
			{
				(((ICaCommandsDataProvider)this).Statuses as Subject<PlayerStatusStruct>).OnNext(default(PlayerStatusStruct));
				return;
			}

			(((ICaCommandsDataProvider)this).Statuses as Subject<PlayerStatusStruct>).OnNext(new PlayerStatusStruct(false,
				Convert.ToInt32(commandEvent.Args[0]),
				Convert.ToInt32(commandEvent.Args[1]),
				formatIncomingY(Convert.ToInt32(commandEvent.Args[2])),
				Convert.ToInt32(commandEvent.Args[3])));
		}
		
		
		/// <summary>
		/// Uses "as string" for the second arg, so a non-string gives null instead of throwing. The
		/// event's PacketId is passed ahead of the args.
		/// </summary>
		void onCaMapInfo(FlashEvent e)
		{
			var commandEvent = e as ServerCommandEvent;

			if (!commandEvent.IsSuccess)
			{
				(((ICaCommandsDataProvider)this).MapInfos as Subject<MapInfoStruct>).OnNext(default(MapInfoStruct));
				return;
			}

			(((ICaCommandsDataProvider)this).MapInfos as Subject<MapInfoStruct>).OnNext(new MapInfoStruct(false,
				commandEvent.PacketId,
				Convert.ToInt32(commandEvent.Args[0]),
				commandEvent.Args[1] as string,
				Convert.ToInt32(commandEvent.Args[2])));
		}
		
		
		void onCaMove(FlashEvent e)
		{
			var commandEvent = e as ServerCommandEvent;

			if (!commandEvent.IsSuccess)
			{
				(((ICaCommandsDataProvider)this).Moves as Subject<MoveStruct>).OnNext(default(MoveStruct));
				return;
			}

			// Builds the move from X and the converted Y, with a fixed last argument of 100.
			var moveStruct = new MoveStruct(false,
				Convert.ToInt32(commandEvent.Args[0]),
				formatIncomingY(Convert.ToInt32(commandEvent.Args[1])),
				100);
			
			(((ICaCommandsDataProvider)this).Moves as Subject<MoveStruct>).OnNext(moveStruct);
		}
		
		
		void onCaChangeLocation(FlashEvent e)
		{
			var commandEvent = e as ServerCommandEvent;

			if (!commandEvent.IsSuccess)
			{
				(((ICaCommandsDataProvider)this).LocationChanges as Subject<LocationChangeStruct>).OnNext(default(LocationChangeStruct));
				return;
			}

			// Arg order is location id, X, Y. Only Y is converted, and the last argument is a
			// fixed 1.
			var locationChangeStruct = new LocationChangeStruct(false, Convert.ToInt32(commandEvent.Args[0]),
				Convert.ToInt32(commandEvent.Args[1]),
				formatIncomingY(Convert.ToInt32(commandEvent.Args[2])),
				1);
			
			(((ICaCommandsDataProvider)this).LocationChanges as Subject<LocationChangeStruct>).OnNext(locationChangeStruct);
		}
		
		
		/// <summary>
		/// Both return y unchanged. Every incoming and outgoing Y passes through them, so an axis
		/// conversion between server and client belongs here. The two should stay inverses, so that
		/// a Y read from the server and sent back names the same cell.
		/// </summary>
		int formatIncomingY(int y) => y;
		int formatOutcomingY(int y) => y;

		
		/// <summary>
		/// Unlike the command handlers, this one has no success check. Args[0] is unboxed with
		/// (int), so it must be a boxed int exactly; a long or a string throws
		/// InvalidCastException, unlike the Convert.ToInt32 used elsewhere.
		/// </summary>
		void onCeMapUpdate(FlashEvent e)
		{
			var eventEvent = e as ServerEventEvent;

			var mapUpdateStruct = getMapUpdateStructFromServerCommandEvent((int)eventEvent.Args[0], (object[])eventEvent.Args[1]);
				(((ICeEventsDataProvider)this).CeMapUpdates as Subject<MapUpdateStruct>).OnNext(mapUpdateStruct);;
		}
		
		
		void onCaLocidMapGet(FlashEvent e)
		{
			var commandEvent = e as ServerCommandEvent;

			// Failure is signalled with Failed set to true, rather than with a default struct.
			if (!commandEvent.IsSuccess)
			{
				(((ICaCommandsDataProvider)this).LocationIdMaps as Subject<MapUpdateStruct>).OnNext(new MapUpdateStruct { Failed = true });
				return;
			}

			var mapUpdateStruct = getMapUpdateStructFromServerCommandEvent((int)commandEvent.Args[0], (object[])commandEvent.Args[1]);
			
			(((ICaCommandsDataProvider)this).LocationIdMaps as Subject<MapUpdateStruct>).OnNext(mapUpdateStruct);
		}
		
		
		/// <summary>
		/// Maps each entry of infos to a MapCellInfoStruct, with Y converted and each client copied
		/// into a MapClientInfoStruct. For example, two infos whose first cell has three clients
		/// give Infos of length 2 and Infos[0].Clients of length 3. An empty infos gives an empty,
		/// non-null Infos array.
		/// </summary>
		MapUpdateStruct getMapUpdateStructFromServerCommandEvent(int locationId, object[] infos)
		{
			var mapUpdateStruct = new MapUpdateStruct
			{
				LocationId = locationId
			};

			var mapCellInfoStructs = new MapCellInfoStruct[infos.Length];

			for (var i = 0; i < infos.Length; i++)
			{
				// An entry that is not a MapCellInfo becomes null, and the next member access on
				// it throws.
				var mapCellInfo = infos[i] as MapCellInfo;

				var mapCellInfoStruct = new MapCellInfoStruct
				{
					Position = new Vector2Int(mapCellInfo.X, formatIncomingY(mapCellInfo.Y)),
					Status = (MapCellStatus)Convert.ToInt32(mapCellInfo.Status)
				};

				var mapClientInfoStructs = new MapClientInfoStruct[mapCellInfo.Clients.Count];

				for (var j = 0; j < mapClientInfoStructs.Length; j++)
				{
					// Gender and Race go through Convert.ToSByte before the enum cast, so values
					// outside the sbyte range throw OverflowException. Status uses
					// Convert.ToInt32.
					mapClientInfoStructs[j] = new MapClientInfoStruct()
					{
						Art = mapCellInfo.Clients[j].Art,
						Gender = (Gender)Convert.ToSByte(mapCellInfo.Clients[j].Gender),
						Id = mapCellInfo.Clients[j].Id,
						Level = mapCellInfo.Clients[j].Level,
						Name = mapCellInfo.Clients[j].Name,
						Race = (ActorRace)Convert.ToSByte(mapCellInfo.Clients[j].Race),
						Status = (MapClientStatus)Convert.ToInt32(mapCellInfo.Clients[j].Status),
					};
				}

				mapCellInfoStruct.Clients = mapClientInfoStructs;

				mapCellInfoStructs[i] = mapCellInfoStruct;
			}

			mapUpdateStruct.Infos = mapCellInfoStructs;

			return mapUpdateStruct;
		}
		
		
		/// <summary>
		/// The reload, move, reconnect, status and connect-close handlers ignore the event's
		/// contents and only push Unit.Default.
		/// </summary>
		void onCeReload(FlashEvent e)
		{
			(((ICeEventsDataProvider)this).CeReloads as Subject<Unit>).OnNext(Unit.Default);
		}
		
		
		void onCeOnMove(FlashEvent e)
		{
			(((ICeEventsDataProvider)this).CeOnMoves as Subject<Unit>).OnNext(Unit.Default);
		}
		
		
		void onCeReconnect(FlashEvent e)
		{
			(((ICeEventsDataProvider)this).CeReconnects as Subject<Unit>).OnNext(Unit.Default);
		}
		
		
		void onCeStatus(FlashEvent e)
		{
			(((ICeEventsDataProvider)this).CeStatuses as Subject<Unit>).OnNext(Unit.Default);
		}
		
		
		void onEventConnectClose(FlashEvent e)
		{
			(((IServerDataProvider)this).ConnectCloses as Subject<Unit>).OnNext(Unit.Default);
		}
		
		
		/// <summary>
		/// e.Parameter must be a boxed (string, int) tuple; any other type makes the unboxing cast
		/// throw.
		/// </summary>
		void onEventConnectFailed(FlashEvent e)
		{
			(((IServerDataProvider)this).ConnectFails as Subject<(string host, int port)>).OnNext(((string host, int port))e.Parameter);
		}


		void onCaNoop(FlashEvent e)
		{
		}
}
}
