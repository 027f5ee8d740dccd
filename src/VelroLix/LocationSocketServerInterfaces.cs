using System;
using UniRx;

namespace VelroLix
{
    /// <summary>The answers to the client's CA_ commands on the locations socket, and the commands it sends.</summary>
    public interface ICaCommandsDataProvider
    {
        IObservable<MapUpdateStruct> LocationIdMaps { get; }
        IObservable<Unit> Maps { get; }
        IObservable<HandshakeInfoStruct> Handshakes { get; }
        IObservable<bool> SpectatorHandshakes { get; }
        IObservable<LocationChangeStruct> LocationChanges { get; }
        IObservable<MoveStruct> Moves { get; }
        IObservable<Unit> LocationIdNpcInfos { get; }
        IObservable<Unit> LocationIdClientsIds { get; }
        IObservable<Unit> LocationIdClientsInfos { get; }
        IObservable<Unit> Noops { get; }
        IObservable<PlayerInfoStruct> Infos { get; }
        IObservable<PlayerStatusStruct> Statuses { get; }
        IObservable<MapInfoStruct> MapInfos { get; }
        IObservable<Unit> NpcInfos { get; }
        IObservable<Unit> ClientsIds { get; }
        IObservable<Unit> ClientsInfos { get; }

        void RequestInfo();
        void RequestStatus();
        int RequestMapInfo(int locationId);
        void RequestMove(int x, int y);
        void RequestChangeLocation(int locationId, int x, int y);
        void RequestMapCellInfosById(int id);
    }

    /// <summary>The server's CE_ events on the locations socket.</summary>
    public interface ICeEventsDataProvider
    {
        IObservable<MapUpdateStruct> CeMapUpdates { get; }
        IObservable<Unit> CeReloads { get; }
        IObservable<Unit> CeStatuses { get; }
        IObservable<Unit> CeReconnects { get; }
        IObservable<Unit> CeOnMoves { get; }
    }

    /// <summary>The locations connection's state and the script (HTTP) answers the server hands on.</summary>
    public interface IServerDataProvider
    {
        IObservable<Unit> ScriptMoves { get; }
        IObservable<Unit> ScriptMoveFails { get; }
        IObservable<Unit> ScriptTeleports { get; }
        IObservable<Unit> ScriptTeleportFails { get; }
        IObservable<Unit> ScriptMapInfos { get; }
        IObservable<Unit> ScriptConnectionsParameters { get; }
        IObservable<(string host, int port)> ConnectFails { get; }
        IObservable<Unit> ConnectCloses { get; }
        IObservable<Unit> Connections { get; }
    }

    /// <summary>The locations socket server asset as a whole.</summary>
    public interface ISocketServer
    {
        IObservable<bool> Initialized { get; }
    }

    /// <summary>The answer to CA_HANDSHAKE.</summary>
    public struct HandshakeInfoStruct
    {
        public bool IsSucceeded;
    }
}
