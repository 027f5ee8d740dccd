// Stand-in for the game's locations server: a TCP server on 127.0.0.1 speaking the locations protocol (each message a
// 2-byte little-endian length, then a 4-byte sequence id, a 2-byte command id and its data), answered from the files in
// data/locations (world.xml, one <login>.xml a player) and the maps in data/www/files/locations.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private enum Command : short { Handshake = 1, Noop = 2, Event = 4, Status = 7, Move = 12, GetLocationMap = 14, ChangeLocation = 19 }

        /// <summary>A client of the locations server: the signed-in login once its handshake is taken, and the locations whose updates it asked for.</summary>
        private sealed class LocationsClient
        {
            public NetworkStream Stream;
            public string Login;
            public readonly HashSet<int> Watched = new HashSet<int>();
        }

        private readonly List<LocationsClient> locationsClients = new List<LocationsClient>();
        private TcpListener locationsListener;

        /// <summary>The locations server's port, which the map's params give the client.</summary>
        public int LocationsPort => ((IPEndPoint)locationsListener.LocalEndpoint).Port;

        private void StartLocations() =>
            locationsListener = Listen("Locations", tcp => ServeLocations(tcp, new LocationsClient { Stream = tcp.GetStream() }));

        /// <summary>A socket server on a free local port: each client is served on its own thread.</summary>
        private static TcpListener Listen(string name, Action<TcpClient> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient tcp;
                    try { tcp = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    new Thread(() => serve(tcp)) { IsBackground = true, Name = name }.Start();
                }
            }) { IsBackground = true, Name = name + "Listener" }.Start();
            return listener;
        }

        private void StopLocations()
        {
            locationsListener.Stop();
            lock (locationsClients) locationsClients.ForEach(client => client.Stream.Close());
        }

        /// <summary>The session's id as the map's auth_id: what the handshake must bring back.</summary>
        private static uint AuthId(string sid) => Convert.ToUInt32(sid.Substring(0, 7), 16);

        private void ServeLocations(TcpClient tcp, LocationsClient client)
        {
            var reader = new BinaryReader(client.Stream);
            try
            {
                while (true)
                {
                    var message = reader.ReadBytes(reader.ReadUInt16());
                    var command = (Command)BitConverter.ToInt16(message, 4);
                    Log?.Invoke($"locations {client.Login ?? "?"}: {command}");
                    lock (locationsClients) HandleLocations(client, command, new BinaryReader(new MemoryStream(message, 6, message.Length - 6)));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is EndOfStreamException) { }
            lock (locationsClients)
            {
                locationsClients.Remove(client);
                // The others see the player leave the cell.
                if (client.Login != null && !locationsClients.Any(c => c.Login == client.Login)) Leave(client.Login, false);
            }
            tcp.Close();
        }

        private void HandleLocations(LocationsClient client, Command command, BinaryReader data)
        {
            if (command == Command.Handshake)
            {
                var uid = data.ReadInt32().ToString();
                var authId = data.ReadUInt32();
                string login;
                lock (sessions) login = sessions.FirstOrDefault(s => AuthId(s.Key) == authId && ReadAccounts().Any(a => a.login == s.Value && a.uid == uid)).Value;
                client.Login = login;
                if (login != null) locationsClients.Add(client);
                SendLocations(client, Command.Handshake, Int16(login != null ? 1 : 0));
                return;
            }
            if (client.Login == null) return;
            var player = LocationsPlayer(client.Login);
            var (location, cell) = Position(player);
            switch (command)
            {
                case Command.Status:
                    SendLocations(client, Command.Status, Int16(1), BitConverter.GetBytes(location), new[] { (byte)cell.x, (byte)cell.y }, Int16(0));
                    break;
                case Command.GetLocationMap:
                    var watched = data.ReadInt32();
                    client.Watched.Add(watched);
                    SendLocations(client, Command.GetLocationMap, Int16(1), BitConverter.GetBytes(watched), Cells(LocationCells(watched), 1));
                    break;
                case Command.Move:
                    Step(client, Command.Move, player, location, cell, location, (data.ReadByte(), data.ReadByte()));
                    break;
                case Command.ChangeLocation:
                    Step(client, Command.ChangeLocation, player, location, cell, data.ReadInt32(), (data.ReadByte(), data.ReadByte()));
                    break;
            }
        }

        /// <summary>
        /// One step of the hero: to a cell beside its own (in the same location, or across the border into the
        /// neighbouring one) that the map's surface lets through and that is not locked; anything else is refused.
        /// </summary>
        private void Step(LocationsClient client, Command command, XDocument player, int location, (int x, int y) cell, int target, (int x, int y) targetCell)
        {
            var locations = LocationsIndex();
            var from = locations[location];
            var global = (x: from.x * 13 + cell.x, y: from.y * 10 + cell.y);
            var to = locations.TryGetValue(target, out var t) ? t : (x: int.MinValue, y: 0);
            var targetGlobal = (x: to.x * 13 + targetCell.x, y: to.y * 10 + targetCell.y);
            var allowed = targetCell.x < 13 && targetCell.y < 10 && (command == Command.Move) == (target == location)
                          && Neighbours(global).Contains(targetGlobal) && Passable(target, targetCell)
                          && !World().Root.Elements("cell").Any(c => (int)c.Attribute("location") == target && Cell(c) == targetCell);
            if (!allowed)
            {
                SendLocations(client, command, Int16(2));
                return;
            }
            player.Root.SetAttributeValue("location", target);
            player.Root.SetAttributeValue("cell", $"{targetCell.x},{targetCell.y}");
            player.Save(Path.Combine(DataDir, "locations", client.Login + ".xml"));
            var xy = new[] { (byte)targetCell.x, (byte)targetCell.y };
            SendLocations(client, command, Int16(1), command == Command.Move ? xy : BitConverter.GetBytes(target).Concat(xy).ToArray());
            Leave(client.Login, true, location, cell);
            MapUpdate(target, Cells(LocationCells(target).Where(c => c.cell == targetCell), 1));
            AttackOnMap(client.Login, target, targetCell);
        }

        /// <summary>
        /// Tells the watchers that the player left its cell: as deleted when it went on to another cell; when it left
        /// the map, by the cell's list without it (overwritten), or an emptied cell naming it.
        /// </summary>
        private void Leave(string login, bool moved, int location = 0, (int x, int y) cell = default)
        {
            if (!moved) (location, cell) = Position(LocationsPlayer(login));
            var rest = LocationCells(location).Where(c => c.cell == cell).SelectMany(c => c.clients).ToList();
            var clients = moved || rest.Count == 0 ? new List<byte[]> { LocationsClientData(login, (byte)(moved ? 2 : 0)) } : rest;
            MapUpdate(location, Cells(new[] { (cell, (byte)(rest.Count > 0 ? 1 : 0), clients) }, 0));
        }

        private void MapUpdate(int location, byte[] cells)
        {
            foreach (var watcher in locationsClients.Where(c => c.Watched.Contains(location)).ToList())
                SendLocations(watcher, Command.Event, Int16(4), BitConverter.GetBytes(location), cells);
        }

        /// <summary>Tells the player's client to load its game data again (an event CE_RELOAD), as after a change of state.</summary>
        private void ReloadLocationsClient(string login)
        {
            lock (locationsClients)
                foreach (var client in locationsClients.Where(c => c.Login == login).ToList())
                    SendLocations(client, Command.Event, Int16(6));
        }

        /// <summary>The location's cells that hold something: the signed-in players, the bots, the fights and the locked cells.</summary>
        private List<((int x, int y) cell, byte status, List<byte[]> clients)> LocationCells(int location)
        {
            var cells = new List<((int x, int y) cell, byte status, List<byte[]> clients)>();
            void Add((int x, int y) cell, byte status, byte[] client)
            {
                var index = cells.FindIndex(c => c.cell == cell);
                if (index < 0) cells.Add((cell, status, new List<byte[]>()));
                else if (status > cells[index].status) cells[index] = (cell, status, cells[index].clients);
                if (client != null) cells[index < 0 ? cells.Count - 1 : index].clients.Add(client);
            }
            foreach (var login in locationsClients.Select(c => c.Login).Distinct())
            {
                var (at, cell) = Position(LocationsPlayer(login));
                if (at == location) Add(cell, 1, LocationsClientData(login, 255));
            }
            foreach (var element in World().Root.Elements().Where(e => (int?)e.Attribute("location") == location))
            {
                switch (element.Name.LocalName)
                {
                    case "bot":
                        Add(Cell(element), 1, ClientData(255, (int)element.Attribute("id"), (string)element.Attribute("name"), element));
                        break;
                    case "fight":
                        Add(Cell(element), 2, null);
                        foreach (var fighter in element.Elements("client"))
                            Add(Cell(element), 2, ClientData(255, (int)fighter.Attribute("id"), (string)fighter.Attribute("name"), fighter));
                        break;
                    case "cell":
                        Add(Cell(element), 3, null);
                        break;
                }
            }
            return cells;
        }

        /// <summary>Cells as the protocol lists them; every client takes the given status unless it has one.</summary>
        private static byte[] Cells(IEnumerable<((int x, int y) cell, byte status, List<byte[]> clients)> cells, byte clientStatus)
        {
            var list = cells.ToList();
            var bytes = new List<byte>(BitConverter.GetBytes((ushort)list.Count));
            foreach (var (cell, status, clients) in list)
            {
                bytes.AddRange(new[] { (byte)cell.x, (byte)cell.y, status, (byte)clients.Count });
                foreach (var client in clients) bytes.AddRange(client[0] == 255 ? new[] { clientStatus }.Concat(client.Skip(1)) : client);
            }
            return bytes.ToArray();
        }

        private byte[] LocationsClientData(string login, byte status)
        {
            var player = LocationsPlayer(login).Root;
            var uid = ReadAccounts().First(a => a.login == login).uid;
            return ClientData(status, int.Parse(uid), login, player);
        }

        /// <summary>A client: its status (255: the one the list gives), id, name, articule id, race, level and gender.</summary>
        private static byte[] ClientData(byte status, int id, string name, XElement data)
        {
            var nameBytes = Encoding.UTF8.GetBytes(name);
            return new[] { status }.Concat(BitConverter.GetBytes(id)).Concat(BitConverter.GetBytes((ushort)nameBytes.Length)).Concat(nameBytes)
                .Concat(BitConverter.GetBytes((int?)data.Attribute("actor") ?? 0))
                .Concat(new[] { (byte)((int?)data.Attribute("race") ?? 0), (byte)((int?)data.Attribute("level") ?? 1), (byte)((int?)data.Attribute("gender") ?? 0) })
                .ToArray();
        }

        private static void SendLocations(LocationsClient client, Command command, params byte[][] parts)
        {
            var payload = new byte[4].Concat(BitConverter.GetBytes((short)command)).Concat(parts.SelectMany(p => p)).ToArray();
            var message = BitConverter.GetBytes((ushort)payload.Length).Concat(payload).ToArray();
            try { client.Stream.Write(message, 0, message.Length); }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
        }

        private static byte[] Int16(int value) => BitConverter.GetBytes((short)value);

        private static (int x, int y) Cell(XElement element)
        {
            var xy = ((string)element.Attribute("cell")).Split(',');
            return (int.Parse(xy[0]), int.Parse(xy[1]));
        }

        private static (int location, (int x, int y) cell) Position(XDocument player) => ((int)player.Root.Attribute("location"), Cell(player.Root));

        /// <summary>The hex cells beside a global cell: even rows take their diagonals on the left, odd rows on the right.</summary>
        private static (int x, int y)[] Neighbours((int x, int y) c) => c.y % 2 == 0
            ? new[] { (c.x, c.y + 1), (c.x + 1, c.y), (c.x, c.y - 1), (c.x - 1, c.y - 1), (c.x - 1, c.y), (c.x - 1, c.y + 1) }
            : new[] { (c.x, c.y + 1), (c.x + 1, c.y + 1), (c.x + 1, c.y), (c.x + 1, c.y - 1), (c.x, c.y - 1), (c.x - 1, c.y) };

        /// <summary>The map's Surface block: a cell with no viscosity (the byte's low seven bits) lets nobody through.</summary>
        private bool Passable(int location, (int x, int y) cell)
        {
            var path = Path.Combine(DataDir, "www", "files", "locations", $"{location:D8}.map");
            if (!File.Exists(path)) return false;
            using var inflated = new MemoryStream();
            using (var zlib = new ZLibStream(File.OpenRead(path), CompressionMode.Decompress)) zlib.CopyTo(inflated);
            var reader = new BinaryReader(new MemoryStream(inflated.ToArray()));
            reader.ReadUInt32();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var block = reader.ReadBytes((int)reader.ReadUInt32());
                if (block[0] == 2) return (block[1 + cell.y * 13 + cell.x] & 127) > 0;
            }
            return true;
        }

        private Dictionary<int, (int x, int y)> LocationsIndex() => XDocument.Load(Path.Combine(DataDir, "www", "files", "locations", "locations.xml"))
            .Root.Elements("location").ToDictionary(l => (int)l.Attribute("id"), l => ((int)l.Attribute("x"), (int)l.Attribute("y")));

        private XDocument World() => XDocument.Load(Path.Combine(DataDir, "locations", "world.xml"));

        /// <summary>Read under the lock the locations server writes it in (the scripts read it on another thread).</summary>
        private XDocument LocationsPlayer(string login) { lock (locationsClients) return XDocument.Load(Path.Combine(DataDir, "locations", login + ".xml")); }
    }
}
