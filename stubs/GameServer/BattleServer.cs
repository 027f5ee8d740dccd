// Stand-in for the game's battle server: a TCP server on 127.0.0.1, and its web-socket form on another port, speaking
// the battle protocol (each message a 2-byte little-endian length, then a 4-byte sequence id, a 2-byte command id and
// its data). The battle of an account comes from data/battle/<login>.xml: the two sides, the field, the spells and
// the damage a move or a cast deals; the opponent answers each turn with its own blow. When a side's health reaches 0
// the battle ends, the account's state goes back to the map and the chat tells the client (its "battle_ended" command).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using WebSocketSharp.Server;

namespace GameServer
{
    public sealed partial class Server
    {
        private enum BattleCommand : short
        {
            Handshake = 1, Noop = 2, Event = 4, Status = 5, ClientList = 7, Move = 10, CastSpell = 11, Noop2 = 13, SpellsList = 14,
            ClientInfo = 15, GetField = 16, TurnsLeft = 17, Init = 18,
        }

        private enum BattleEvent : short { Status = 3, ClientList = 4, FieldChanged = 5, GameOver = 8, ClientDead = 10 }

        private enum Change : byte
        {
            CollectHorizontal = 1, CollectVertical = 2, ChangeChips = 5, FallChipsInDirection = 6, SwapChips = 8, FailSwapChips = 9,
            InstantNotification = 11, BuffAdded = 13, SpellCast = 14, CustomServerMessage = 17,
        }

        private const short Success = 1, Failed = 2;
        private const byte ApplyDamage = 22;

        /// <summary>One account's battle as it goes: the sides' health, the field, the turn.</summary>
        private sealed class Battle
        {
            public XElement Data;
            public string Login;
            public int MyId, OpponentId, MyHp, OpponentHp, Turn = 1, Width, Height;
            public bool MyTurn = true, Over;
            public int[] Chips;
            public int Changes;
            /// <summary>The opponent's buffs (the spells cast on it): each a ClientInfo buff record.</summary>
            public readonly List<byte[]> OpponentBuffs = new List<byte[]>();
        }

        /// <summary>A connection to the battle server (a socket or a web socket): the bytes it sends come in pieces.</summary>
        private sealed class BattleConnection
        {
            public Action<byte[]> Write;
            public Battle Battle;
            public int SeqId;
            public byte[] Buffer = new byte[0];
        }

        private readonly Dictionary<string, Battle> battles = new Dictionary<string, Battle>();
        private TcpListener battleListener;
        private WebSocketServer battleWebSocket;

        /// <summary>The battle server's port, and that of its web-socket form, which the battle's params give the client.</summary>
        public int BattlePort => ((IPEndPoint)battleListener.LocalEndpoint).Port;
        public int BattleWebSocketPort { get; private set; }

        private void StartBattle()
        {
            battleListener = Listen("Battle", ServeBattle);
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BattleWebSocketPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            battleWebSocket = new WebSocketServer(IPAddress.Loopback, BattleWebSocketPort);
            battleWebSocket.AddWebSocketService("/", () => new BattleWebSocketSession(this));
            battleWebSocket.Start();
        }

        private void StopBattle()
        {
            battleListener.Stop();
            battleWebSocket.Stop();
        }

        private void ServeBattle(TcpClient tcp)
        {
            var stream = tcp.GetStream();
            var connection = new BattleConnection { Write = bytes => stream.Write(bytes, 0, bytes.Length) };
            var buffer = new byte[4096];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0) ReceiveBattle(connection, buffer[..count]);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            tcp.Close();
        }

        private sealed class BattleWebSocketSession : WebSocketBehavior
        {
            private readonly Server server;
            private readonly BattleConnection connection;

            public BattleWebSocketSession(Server server)
            {
                this.server = server;
                connection = new BattleConnection { Write = Send };
            }

            protected override void OnMessage(WebSocketSharp.MessageEventArgs e) => server.ReceiveBattle(connection, e.RawData);
        }

        /// <summary>Takes the whole messages out of the bytes come so far and answers each.</summary>
        private void ReceiveBattle(BattleConnection connection, byte[] bytes)
        {
            connection.Buffer = connection.Buffer.Concat(bytes).ToArray();
            while (connection.Buffer.Length >= 2 && connection.Buffer.Length >= 2 + BitConverter.ToUInt16(connection.Buffer, 0))
            {
                var length = BitConverter.ToUInt16(connection.Buffer, 0);
                var message = connection.Buffer[2..(2 + length)];
                connection.Buffer = connection.Buffer[(2 + length)..];
                var command = (BattleCommand)BitConverter.ToInt16(message, 4);
                Log?.Invoke($"battle {connection.Battle?.Login ?? "?"}: {command}");
                lock (battles) HandleBattle(connection, command, new BinaryReader(new MemoryStream(message, 6, message.Length - 6)));
            }
        }

        private void HandleBattle(BattleConnection connection, BattleCommand command, BinaryReader data)
        {
            if (command == BattleCommand.Handshake)
            {
                var gameId = data.ReadInt32();
                var uid = data.ReadInt32().ToString();
                var authId = data.ReadUInt32();
                string login;
                lock (sessions) login = sessions.FirstOrDefault(s => AuthId(s.Key) == authId && ReadAccounts().Any(a => a.login == s.Value && a.uid == uid)).Value;
                connection.Battle = login == null ? null : BattleOf(login);
                var valid = connection.Battle != null && (int)connection.Battle.Data.Attribute("game_id") == gameId;
                if (!valid) connection.Battle = null;
                SendBattle(connection, command, Int16(valid ? Success : Failed));
                return;
            }
            var battle = connection.Battle;
            if (battle == null) return;
            var me = battle.Data.Element("me");
            var opponent = battle.Data.Element("opponent");
            switch (command)
            {
                case BattleCommand.Noop:
                case BattleCommand.Noop2:
                case BattleCommand.Init:
                    SendBattle(connection, command, Int16(Success));
                    break;
                case BattleCommand.ClientList:
                    SendBattle(connection, command, Int16(Success), BitConverter.GetBytes(0),
                        ClientRecord(battle.MyId, 1, battle.Login, me, battle.MyHp), ClientRecord(battle.OpponentId, 2, (string)opponent.Attribute("nick"), opponent, battle.OpponentHp));
                    break;
                case BattleCommand.GetField:
                    SendBattle(connection, command, Int16(Success), BitConverter.GetBytes(battle.Turn), String16((string)battle.Data.Attribute("description") ?? ""),
                        new[] { (byte)battle.Width, (byte)battle.Height, (byte)2 }, battle.Chips.SelectMany(type => new[] { (byte)type, (byte)0 }).ToArray());
                    break;
                case BattleCommand.Status:
                    SendBattle(connection, command, Int16(Success), Int16((short)(battle.Over ? 0 : 1 | (battle.MyTurn ? 2 : 0))), Int16(Timer(battle)),
                        StatusBody(battle));
                    break;
                case BattleCommand.TurnsLeft:
                    SendBattle(connection, command, BitConverter.GetBytes((int)battle.Data.Attribute("turns") - battle.Turn / 2));
                    break;
                case BattleCommand.ClientInfo:
                {
                    var id = data.ReadInt32();
                    var side = id == battle.MyId ? me : opponent;
                    var hp = id == battle.MyId ? battle.MyHp : battle.OpponentHp;
                    var name = id == battle.MyId ? battle.Login : (string)opponent.Attribute("nick");
                    var buffs = id == battle.OpponentId ? battle.OpponentBuffs : new List<byte[]>();
                    SendBattle(connection, command, Int16(Success), BitConverter.GetBytes(0), BitConverter.GetBytes(id), new byte[] { 0 }, String16(name), new byte[] { 0, 4 },
                        Ints(0, 0, 0, hp, 0, 0, 0, (int)side.Attribute("hp")), String16((string)side.Attribute("avatar")), new byte[] { 1 },
                        Int16((short)buffs.Count), buffs.SelectMany(buff => buff).ToArray(), Int16(0));
                    break;
                }
                case BattleCommand.SpellsList:
                {
                    var id = data.ReadInt32();
                    var spells = id == battle.MyId ? battle.Data.Elements("spell").ToList() : new List<XElement>();
                    SendBattle(connection, command, Int16(Success), BitConverter.GetBytes(id), BitConverter.GetBytes((int)Timer(battle)), Int16((short)spells.Count),
                        spells.SelectMany(spell => new[]
                        {
                            Ints((int)spell.Attribute("id"), (int)spell.Attribute("effect")), new byte[] { 0 }, Int16(1), new byte[] { 0, 0 },
                            Ints(int.MaxValue, 0), Int16(0), Int16(0), Int16(0), Int16(0), Int16(0), Int16(0), BitConverter.GetBytes(1f), BitConverter.GetBytes(1f),
                            new byte[] { 1 }, Int16(0), new byte[] { 0 }
                        }.SelectMany(part => part)).ToArray(), Int16(0));
                    break;
                }
                case BattleCommand.Move:
                    data.ReadInt32();
                    Move(connection, battle, (data.ReadByte(), data.ReadByte()), (data.ReadByte(), data.ReadByte()));
                    break;
                case BattleCommand.CastSpell:
                {
                    data.ReadInt32();
                    var type = data.ReadByte();
                    var spellId = data.ReadInt32();
                    var spell = battle.Data.Elements("spell").FirstOrDefault(s => (int)s.Attribute("id") == spellId);
                    if (spell == null || !battle.MyTurn || battle.Over)
                    {
                        SendBattle(connection, command, Int16(Failed));
                        break;
                    }
                    SendBattle(connection, command, Int16(Success));
                    var effect = (int)spell.Attribute("effect");
                    var damage = (int)battle.Data.Attribute("cast_damage");
                    var unique = ++battle.Changes;
                    battle.OpponentBuffs.Add(new[] { type }.Concat(Ints((int)spell.Attribute("id"), effect, effect, unique)).Concat(new byte[] { 2 })
                        .Concat(Int16(0)).Concat(Int16(0)).Concat(Int16(0)).Concat(Int16(0)).Concat(Int16(0)).Concat(Int16(0))
                        .Concat(BitConverter.GetBytes(1f)).Concat(BitConverter.GetBytes(1f)).Concat(new byte[] { 0 }).ToArray());
                    FieldChanged(connection, battle,
                        Bytes(Change.SpellCast, BitConverter.GetBytes(battle.MyId), new[] { type }, Ints((int)spell.Attribute("id"), effect), Int16(1), Ints(battle.MyId)),
                        Bytes(Change.CustomServerMessage, new byte[] { 3 }, Ints(1, effect, battle.MyId)),
                        Bytes(Change.BuffAdded, BitConverter.GetBytes(battle.OpponentId), new[] { type }, Ints((int)spell.Attribute("id"), effect, effect, unique),
                            new byte[] { 2 }, String16((string)spell.Attribute("icon") ?? ""), String16(""), String16("")),
                        Damage(battle.MyId, battle.OpponentId, damage));
                    Hit(connection, battle, damage);
                    break;
                }
            }
        }

        /// <summary>
        /// The player's swap: refused (a failed swap) when the cells are no neighbours or make no row of three; else
        /// the rows are collected, the chips fall, new ones fill the top, and the opponent takes the move's damage.
        /// </summary>
        private void Move(BattleConnection connection, Battle battle, (int x, int y) from, (int x, int y) to)
        {
            SendBattle(connection, BattleCommand.Move, Int16(battle.MyTurn && !battle.Over ? Success : Failed));
            if (!battle.MyTurn || battle.Over) return;
            var neighbours = Math.Abs(from.x - to.x) + Math.Abs(from.y - to.y) == 1 && InField(battle, from) && InField(battle, to);
            if (neighbours) Swap(battle, from, to);
            var rows = neighbours ? Rows(battle) : new List<(int x, int y, int length, bool horizontal)>();
            if (rows.Count == 0)
            {
                if (neighbours) Swap(battle, from, to);
                FieldChanged(connection, battle, Bytes(Change.FailSwapChips, Cell(from), Cell(to)));
                return;
            }
            var changes = new List<byte[]> { Bytes(Change.SwapChips, Cell(from), Cell(to)) };
            foreach (var row in rows)
                changes.Add(Bytes(row.horizontal ? Change.CollectHorizontal : Change.CollectVertical, Cell((row.x, row.y)), new[] { (byte)row.length, (byte)At(battle, (row.x, row.y)) }));
            foreach (var row in rows)
                for (var i = 0; i < row.length; i++) battle.Chips[Index(battle, row.horizontal ? (row.x + i, row.y) : (row.x, row.y + i))] = 0;
            changes.Add(Bytes(Change.FallChipsInDirection, new byte[] { 0, unchecked((byte)-1) }));
            var refill = new List<byte[]>();
            for (var x = 1; x <= battle.Width; x++)
            {
                var column = Enumerable.Range(1, battle.Height).Select(y => At(battle, (x, y))).Where(type => type != 0).ToList();
                for (var y = 1; y <= battle.Height; y++)
                {
                    var type = y <= column.Count ? column[y - 1] : 1 + (x * 7 + y * 3 + battle.Turn) % 3;
                    battle.Chips[Index(battle, (x, y))] = type;
                    if (y > column.Count) refill.Add(new[] { (byte)x, (byte)y, (byte)type, (byte)0 });
                }
            }
            changes.Add(Bytes(Change.ChangeChips, new[] { (byte)refill.Count }, refill.SelectMany(chip => chip).ToArray()));
            var damage = (int)battle.Data.Attribute("move_damage");
            changes.Add(Damage(battle.MyId, battle.OpponentId, damage));
            FieldChanged(connection, battle, changes.ToArray());
            Hit(connection, battle, damage);
        }

        /// <summary>
        /// The opponent loses the blow's health; at 0 it is dead and the battle over, else the turn goes to it, it
        /// strikes back at once and the turn comes back (each turn a status event).
        /// </summary>
        private void Hit(BattleConnection connection, Battle battle, int damage)
        {
            battle.OpponentHp = Math.Max(0, battle.OpponentHp - damage);
            SendBattle(connection, BattleCommand.Event, Int16((short)BattleEvent.ClientList), ClientChange(battle.OpponentId, battle.OpponentHp, (int)battle.Data.Element("opponent").Attribute("hp")));
            if (battle.OpponentHp == 0)
            {
                EndBattle(connection, battle, battle.OpponentId);
                return;
            }
            battle.MyTurn = false;
            battle.Turn++;
            SendStatusEvent(connection, battle);
            var blow = (int)battle.Data.Attribute("opponent_damage");
            battle.MyHp = Math.Max(0, battle.MyHp - blow);
            FieldChanged(connection, battle, Damage(battle.OpponentId, battle.MyId, blow));
            SendBattle(connection, BattleCommand.Event, Int16((short)BattleEvent.ClientList), ClientChange(battle.MyId, battle.MyHp, (int)battle.Data.Element("me").Attribute("hp")));
            if (battle.MyHp == 0)
            {
                EndBattle(connection, battle, battle.MyId);
                return;
            }
            battle.MyTurn = true;
            battle.Turn++;
            SendStatusEvent(connection, battle);
        }

        /// <summary>The dead side's event, the end of the game; the account is back on the map, and the chat tells its client so.</summary>
        private void EndBattle(BattleConnection connection, Battle battle, int dead)
        {
            battle.Over = true;
            battles.Remove(battle.Login);
            SendBattle(connection, BattleCommand.Event, Int16((short)BattleEvent.ClientDead), BitConverter.GetBytes(dead));
            SendBattle(connection, BattleCommand.Event, Int16((short)BattleEvent.GameOver));
            var player = LoadPlayer(battle.Login);
            player.Root.Element("main").SetAttributeValue("state", "MainObject");
            player.Save(PlayerPath(battle.Login), SaveOptions.DisableFormatting);
            Tell(battle.Login, "<jsaction|battle_ended>");
        }

        /// <summary>The account's battle going on, else a new one from its data file (null without one).</summary>
        private Battle BattleOf(string login)
        {
            if (battles.TryGetValue(login, out var battle)) return battle;
            var path = Path.Combine(DataDir, "battle", login + ".xml");
            if (!File.Exists(path)) return null;
            var data = XDocument.Load(path).Root;
            battle = new Battle
            {
                Data = data, Login = login, MyId = int.Parse(ReadAccounts().First(a => a.login == login).uid),
                OpponentId = (int)data.Element("opponent").Attribute("id"), MyHp = (int)data.Element("me").Attribute("hp"),
                OpponentHp = (int)data.Element("opponent").Attribute("hp"), Width = (int)data.Attribute("width"), Height = (int)data.Attribute("height"),
                Chips = data.Element("field").Value.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray(),
            };
            return battles[login] = battle;
        }

        private static bool InField(Battle battle, (int x, int y) cell) => cell.x >= 1 && cell.y >= 1 && cell.x <= battle.Width && cell.y <= battle.Height;

        /// <summary>The field's chips go row by row from the bottom, left to right; cells count from (1, 1).</summary>
        private static int Index(Battle battle, (int x, int y) cell) => (cell.y - 1) * battle.Width + cell.x - 1;

        private static int At(Battle battle, (int x, int y) cell) => battle.Chips[Index(battle, cell)];

        private static void Swap(Battle battle, (int x, int y) from, (int x, int y) to)
            => (battle.Chips[Index(battle, from)], battle.Chips[Index(battle, to)]) = (At(battle, to), At(battle, from));

        /// <summary>The rows of three or more chips of one kind: horizontal ones from their left end, vertical ones from their bottom.</summary>
        private static List<(int x, int y, int length, bool horizontal)> Rows(Battle battle)
        {
            var rows = new List<(int x, int y, int length, bool horizontal)>();
            foreach (var horizontal in new[] { true, false })
            for (var a = 1; a <= (horizontal ? battle.Height : battle.Width); a++)
            {
                var run = 1;
                var length = horizontal ? battle.Width : battle.Height;
                for (var b = 2; b <= length + 1; b++)
                {
                    (int x, int y) Cell(int i) => horizontal ? (i, a) : (a, i);
                    if (b <= length && At(battle, Cell(b)) != 0 && At(battle, Cell(b)) == At(battle, Cell(b - 1))) { run++; continue; }
                    if (run >= 3) rows.Add((Cell(b - run).x, Cell(b - run).y, run, horizontal));
                    run = 1;
                }
            }
            return rows;
        }

        private static short Timer(Battle battle) => (short)(int)battle.Data.Attribute("timer");

        private static byte[] StatusBody(Battle battle)
            => Ints((int)battle.Data.Attribute("game_id")).Concat(Int16(Timer(battle))).Concat(Ints(battle.OpponentId, battle.Turn)).ToArray();

        private void SendStatusEvent(BattleConnection connection, Battle battle)
            => SendBattle(connection, BattleCommand.Event, Int16((short)BattleEvent.Status), Int16((short)(1 | (battle.MyTurn ? 2 : 0))), StatusBody(battle));

        private void FieldChanged(BattleConnection connection, Battle battle, params byte[][] changes)
            => SendBattle(connection, BattleCommand.Event, Int16((short)BattleEvent.FieldChanged), Ints(++battle.Changes, battle.MyTurn ? battle.MyId : battle.OpponentId, 0, 0),
                Int16((short)changes.Length), changes.SelectMany(change => change).ToArray());

        private static byte[] Damage(int from, int to, int value) => Bytes(Change.InstantNotification, new[] { ApplyDamage }, Ints(from, to, value, 1));

        private static byte[] ClientChange(int id, int hp, int maxHp) => Ints(0, id).Concat(new byte[] { 1, 0 }).Concat(Ints(hp, maxHp)).ToArray();

        private static byte[] ClientRecord(int id, byte team, string nick, XElement side, int hp)
            => Ints(id).Concat(new byte[] { team, 0 }).Concat(String16(nick)).Concat(new[] { (byte)(int)side.Attribute("level") }).Concat(Ints(hp, (int)side.Attribute("hp"))).ToArray();

        private static byte[] Cell((int x, int y) cell) => new[] { (byte)cell.x, (byte)cell.y };

        private static byte[] Bytes(Change change, params byte[][] parts) => new[] { (byte)change }.Concat(parts.SelectMany(part => part)).ToArray();

        private static byte[] Ints(params int[] values) => values.SelectMany(BitConverter.GetBytes).ToArray();

        private static byte[] String16(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            return Int16((short)bytes.Length).Concat(bytes).ToArray();
        }

        private void SendBattle(BattleConnection connection, BattleCommand command, params byte[][] parts)
        {
            var body = BitConverter.GetBytes(connection.SeqId++).Concat(Int16((short)command)).Concat(parts.SelectMany(part => part)).ToArray();
            try { connection.Write(BitConverter.GetBytes((ushort)body.Length).Concat(body).ToArray()); }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
        }
    }
}
