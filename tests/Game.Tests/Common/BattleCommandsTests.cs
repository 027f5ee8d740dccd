/*
 * Checks how battle server commands parse from raw bytes. Each test writes a command id and a body
 * with a BinaryWriter through Put, passes the bytes to a fresh command's ProcessBytes, and asserts
 * on the fields it fills. Parse is the single entry point: the generic overload casts its result,
 * and Event wraps a body in command 4 (CommandEvent), with an EventIds value first, and checks the
 * type of the data built. Logs records the Unity log types raised during a step, so tests can
 * require a given warning or error or none at all. Bodies must follow the exact order in which
 * each command reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.Data.Battle.EventDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;
using UnityEngine;
using Xunit;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using LogType = UnityEngine.LogType;

namespace Game.Tests.Common
{
    /// <summary>Server commands built byte by byte in the layout the battle server writes (after the seqId the dispatcher strips).</summary>
    public class BattleCommandsTests : EngineTest
    {
        /// <summary>
        /// Short alias for the status that most bodies start with.
        /// </summary>
        private const CommandStatuses Ok = CommandStatuses.Success;
        /// <summary>
        /// An int literal would be boxed as int and written as four bytes; B and S cast it so Put
        /// writes one or two bytes.
        /// </summary>
        private static byte B(int v) => (byte)v;
        private static short S(int v) => (short)v;

        /// <summary>Writes values little-endian as BinaryWriter does; a string goes as int16 length + UTF-8, an enum as its underlying type.</summary>
        private static void Put(BinaryWriter w, object value)
        {
            // Matches on the boxed runtime type; a value of a type with no case, such as long or
            // bool, falls through and writes nothing.
            switch (value)
            {
                // Converts an enum to its underlying type and recurses, so an enum backed by byte
                // writes one byte and one backed by int writes four.
                case Enum e: Put(w, Convert.ChangeType(e, Enum.GetUnderlyingType(e.GetType()))); break;
                case byte v: w.Write(v); break;
                case sbyte v: w.Write(v); break;
                case short v: w.Write(v); break;
                case int v: w.Write(v); break;
                case float v: w.Write(v); break;
                // The length is the UTF-8 byte count, not the character count: "Бор" has 3
                // characters, but its length is written as 6.
                case string v: var bytes = Encoding.UTF8.GetBytes(v); w.Write((short)bytes.Length); w.Write(bytes); break;
                // Flattens nested arrays, so a shared group such as the effect array in
                // FieldAndSpellsParse is written inline; the params body itself arrives here as
                // one object[].
                case object[] many: foreach (var one in many) Put(w, one); break;
            }
        }

        /// <summary>
        /// The id is written as a short ahead of the body, so every command sees its id in its
        /// first two bytes.
        /// </summary>
        private static AbstractCommand Parse(Type type, short id, params object[] body)
        {
            var stream = new MemoryStream();
            // Disposing the writer flushes it before the bytes are taken; MemoryStream.ToArray
            // still works after the stream has been closed.
            using (var w = new BinaryWriter(stream)) { w.Write(id); Put(w, body); }
            // Requires each command type to have a public parameterless constructor.
            var command = (AbstractCommand)Activator.CreateInstance(type);
            command.ProcessBytes(stream.ToArray());
            // Confirms that the command took its id from the bytes.
            Assert.Equal(id, command.CommandId);
            return command;
        }

        private static T Parse<T>(short id, params object[] body) where T : AbstractCommand => (T)Parse(typeof(T), id, body);

        private static T Event<T>(EventIds id, params object[] body) where T : AbstractEventData
            => Assert.IsType<T>(Parse<CommandEvent>(4, id, body).Data);

        /// <summary>
        /// Unsubscribing in finally keeps the handler out of later tests even when the action
        /// throws; only the log types are kept.
        /// </summary>
        private static List<LogType> Logs(Action action)
        {
            var logs = new List<LogType>();
            Application.LogCallback onLog = (_, _, type) => logs.Add(type);
            Application.logMessageReceived += onLog;
            try { action(); }
            finally { Application.logMessageReceived -= onLog; }
            return logs;
        }

        /// <summary>
        /// A Failed status makes each command report once, at the level listed for it, and stop
        /// reading, so the body needs nothing after the status.
        /// </summary>
        [Theory]
        [InlineData(typeof(CommandHandshake), 1, LogType.Error)]
        [InlineData(typeof(CommandNoop), 2, LogType.Error)]
        [InlineData(typeof(CommandStatus), 5, LogType.Error)]
        [InlineData(typeof(CommandClientList), 7, LogType.Warning)]
        [InlineData(typeof(CommandMove), 10, LogType.Error)]
        [InlineData(typeof(CommandCastSpell), 11, LogType.Warning)]
        [InlineData(typeof(CommandNoop2), 13, LogType.Error)]
        [InlineData(typeof(CommandSpellsList), 14, LogType.Log)]
        [InlineData(typeof(CommandClientInfo), 15, LogType.Warning)]
        [InlineData(typeof(CommandGetField), 16, LogType.Warning)]
        [InlineData(typeof(CommandInit), 18, LogType.Warning)]
        [InlineData(typeof(CommandGetBotType), 19, LogType.Warning)]
        public void AFailedStatusIsReportedAndNothingMoreIsRead(Type type, short id, LogType report)
        {
            AbstractCommand command = null;
            // Exactly one log entry, of exactly the listed type, is allowed.
            Assert.Equal(new[] { report }, Logs(() => command = Parse(type, id, CommandStatuses.Failed)));
            Assert.Equal(CommandStatuses.Failed, command.CommandStatus);
        }

        [Fact]
        public void StatusOnlyRepliesAcceptSuccessAndNoopAlsoPendingEnd()
        {
            var logs = Logs(() =>
            {
                // Id 1 is written for all of these types; the check inside Parse still passes
                // because CommandId is whatever was read.
                foreach (var type in new[] { typeof(CommandHandshake), typeof(CommandNoop), typeof(CommandNoop2), typeof(CommandMove), typeof(CommandCastSpell), typeof(CommandInit) })
                    Assert.Equal(Ok, Parse(type, 1, Ok).CommandStatus);
                // Noop also accepts PendingEnd without logging anything.
                Parse<CommandNoop>(2, CommandStatuses.PendingEnd);
            });
            Assert.Empty(logs);
            // TurnsLeft reads an int straight after the id, with no status in front.
            Assert.Equal(3, Parse<CommandTurnsLeft>(17, 3).TurnsLeft);
        }

        [Fact]
        public void PlayerRepliesParse()
        {
            // Each client is read as user id, team byte, flags byte, nick, level byte, then
            // current and maximum health ints; the first entry traces to "7 1 4 Ann 10 50 60".
            var list = Parse<CommandClientList>(7, Ok, 99, 7, B(1), B(4), "Ann", B(10), 50, 60, 8, B(2), B(0), "Бор", B(12), 70, 80).ClientDatas;
            Assert.Equal(new[] { "7 1 4 Ann 10 50 60", "8 2 0 Бор 12 70 80" },
                list.Select(c => $"{c.UserId} {c.TeamId} {c.Flags} {c.FailsafeNickname} {c.Level} {c.CurrentHealthPoints} {c.MaximumHealthPoints}"));

            var info = Parse<CommandClientInfo>(15, Ok, 40, 7, B(1), "Ann", B(0), B(5), 10, 20, 30, 40, 50, 100, 200, 300, 400, 500, "ava.png", B(1),
                S(1), (sbyte)1, 11, 12, 13, 14, B(255), "a", "", "c", S(1), S(2), S(3), 1f, 2f, B(0),
                S(1), 21, 2, -5);
            var data = info.ClientDataExtended;
            Assert.True(info.IsComplete);
            Assert.Equal((7, 40, 400, "ava.png"), (data.UserId, data.CurrentHealthPoints, data.MaximumHealthPoints, data.AvatarName));
            // The two runs of five ints map to mana kinds by position, so 30 is the third current
            // value and 500 the fifth maximum value.
            Assert.Equal((30, 500), (data.CurrentManaPointsByKind[ManaKinds.Blue], data.MaximumManaPointsByKind[ManaKinds.SuperRed]));
            var buff = Assert.Single(data.Buffs);
            Assert.Equal((AbilityTypes.Consumable, 11, 12, 13, 14, true), (buff.Type, buff.Id, buff.ArticuleId, buff.OvertimeEffectId, buff.UniqueId, buff.IsPerpetual));
            var entry = Assert.Single(data.StateEntries);
            Assert.Equal((21, StateEntryData.BuffType.Consumable, -5), (entry.EffectId, entry.Type, entry.Value));

            var bot = Parse<CommandGetBotType>(19, Ok, 5, 9);
            Assert.Equal((5, 9), (bot.UserId, bot.BotTypeId));

            // Flags 3 set both IsOpponentPresent and IsMyTurn, and a remaining time of -3 is read
            // as 0.
            var status = Parse<CommandStatus>(5, Ok, S(3), S(30), 77, S(-3), 8, 4).StatusData;
            Assert.Equal((true, true, 77, (short)30, (short)0, 8, 4),
                (status.IsOpponentPresent, status.IsMyTurn, status.BattleId, status.TimerTotalSeconds, status.TimerRemainingSeconds, status.OpponentId, status.TurnNumber));
            // With flags 2, the opponent is absent and the body ends after the total time, yet it
            // still parses.
            Assert.False(Parse<CommandStatus>(5, Ok, S(2), S(30)).StatusData.IsOpponentPresent);
        }

        [Fact]
        public void FieldAndSpellsParse()
        {
            // A 2 by 1 field yields two chips, each read as a type followed by a level.
            var field = Parse<CommandGetField>(16, Ok, 3, "duel", B(2), B(1), B(3), ChipTypes.Green, B(0), B(9), ChipTypes.Skull, B(2), B(9)).FieldData;
            Assert.Equal(("duel", 2, 1), (field.Description, (int)field.FieldWidth, (int)field.FieldHeight));
            Assert.Equal(new[] { "Green0", "Skull2" }, field.Chips.Select(c => $"{c.Type}{c.Level}"));

            // Shared effect group: position shorts 10 and 20 give (10, 20, 0), rotation 90 comes
            // back as -90 on z, floats 1.5 and 2 give scale (1.5, 2, 1), and byte 1 gives the
            // OverChips layer.
            var effect = new object[] { S(10), S(20), S(90), 1.5f, 2f, B(1) };
            // The short 1 after 7 and 20 is the spell count, and the short 1 that opens the third
            // row is the consumable count; within the spell, B(2) followed by 5 and 6 becomes two
            // mana entries.
            var spells = Parse<CommandSpellsList>(14, Ok, 7, 20, S(1),
                101, 102, B(3), S(16), B(2), 5, 6, B(1), 3, 0, "x", "y", "z", effect, S(4), B(2),
                S(1), 201, 202, B(1), S(1), S(5), B(3), B(0), 9, 1, "", "", "", effect);
            var spell = Assert.Single(spells.SpellsList);
            Assert.Equal((7, AbilityTypes.Spell, 101, 102, (short)16, (byte)1, 3, (short)4, (byte)2), (spells.UserId, spell.Type, spell.Id, spell.EffectId,
                spell.ManualTargetFlags, spell.CooldownCurrent, spell.GameModesBitMask, spell.CooldownGroup, spell.CooldownMaximum));
            Assert.Equal(new Dictionary<ManaKinds, int> { [ManaKinds.Red] = 5, [ManaKinds.Green] = 6 }, spell.ManaPointsByKind);
            Assert.Equal((new Vector3(10, 20, 0), -90f, new Vector3(1.5f, 2f, 1), AbilityEffectData.Layers.OverChips),
                (spell.EffectData.Position, spell.EffectData.EulerAngles.z, spell.EffectData.Scale, spell.EffectData.Layer));
            var consumable = Assert.Single(spells.ConsumablesList);
            Assert.Equal((AbilityTypes.Consumable, 201, (short)5, (byte)3, 9, -90f), (consumable.Type, consumable.Id, consumable.CooldownGroup,
                consumable.CooldownMaximum, consumable.Amount, consumable.EffectData.EulerAngles.z));
        }

        [Fact]
        public void EventsParse()
        {
            // Flags 1|2|8 yield IsMyTurn and IsOpponentStunned true and AmIStunned false.
            var status = Event<StatusEventData>(EventIds.Status, S(1 | 2 | 8), 5, S(12), 6, 2).StatusData;
            Assert.Equal((true, false, true, 5, (short)12, 6, 2), (status.IsMyTurn, status.AmIStunned, status.IsOpponentStunned, status.BattleId,
                status.TimerRemainingSeconds, status.OpponentId, status.TurnNumber));
            Assert.Equal(9, Event<ClientDisqualificationData>(EventIds.ClientDisqualified, 9).UserId);
            // A disqualification with no body reads as user 0 rather than failing.
            Assert.Equal(0, Event<ClientDisqualificationData>(EventIds.ClientDisqualified).UserId);
            // All four of these ids produce game-over data.
            foreach (var over in new[] { EventIds.Shutdown, EventIds.GameOver, EventIds.Disconnect, EventIds.GameDisbanded })
                Event<GameOverEventData>(over);
            Assert.Equal(3, Event<ClientDeadEventData>(EventIds.ClientDead, 3).UserId);
            // A count byte of 2 followed by coordinate pairs gives the cells (1,2) and (3,4).
            Assert.Equal(new[] { new Vector3Int(1, 2, 0), new Vector3Int(3, 4, 0) }, Event<PromptsEventData>(EventIds.Prompts, B(2), B(1), B(2), B(3), B(4)).CellsList);

            var added = Event<ClientListEventData>(EventIds.ClientList, 0, 7, ClientListEventTypes.AddNewClient, B(4), B(1), "Ann", B(10), 50, 60).MainClientData;
            Assert.Equal((7, 4, 1, "Ann", 10, 50, 60), (added.UserId, (int)added.Flags, (int)added.TeamId, added.FailsafeNickname, (int)added.Level,
                added.CurrentHealthPoints, added.MaximumHealthPoints));
            var changed = Event<ClientListEventData>(EventIds.ClientList, 0, 7, ClientListEventTypes.ClientChange, B(2), 500000, 600000).MainClientData;
            Assert.Equal((2, 500000, 600000), ((int)changed.Flags, changed.CurrentHealthPoints, changed.MaximumHealthPoints));
            // The same change also parses when the health values are sent as shorts.
            changed = Event<ClientListEventData>(EventIds.ClientList, 0, 7, ClientListEventTypes.ClientChange, B(2), S(50), S(60)).MainClientData;
            Assert.Equal((50, 60), (changed.CurrentHealthPoints, changed.MaximumHealthPoints));
        }

        [Fact]
        public void FieldChangedEventParsesEveryChange()
        {
            // The header ints 1, 7, 2 and 3 fill Index, ActiveClientId, ActiveClientChangeId and
            // InactiveClientChangeId, and S(22) announces the 22 changes that follow.
            var data = Event<FieldChangedEventData>(EventIds.FieldChanged, 1, 7, 2, 3, S(22),
                FieldChangeTypes.CollectHorizontal, B(1), B(2), B(3), B(4),
                FieldChangeTypes.CollectVertical, B(5), B(6), B(3), B(2),
                FieldChangeTypes.Explosion, B(3), B(3), B(1), ChipTypes.Red, B(2),
                FieldChangeTypes.CollectCustomChips, B(2), B(0), B(1), B(6), B(7),
                FieldChangeTypes.ChangeChips, B(1), B(2), B(3), ChipTypes.Blue, B(1),
                FieldChangeTypes.FallChipsInDirection, (sbyte)0, (sbyte)-1,
                FieldChangeTypes.ChangeStateDetails, 7, S(1), B(1), ManaKinds.HealthPoints, 100000,
                FieldChangeTypes.SwapChips, B(0), B(0), B(0), B(1),
                FieldChangeTypes.FailSwapChips, B(1), B(1), B(2), B(1),
                FieldChangeTypes.ChipsLevelUpByType, ChipTypes.Green, B(3),
                FieldChangeTypes.InstantNotification, InstantNotificationTypes.Stun, 7, 8, 1, 2,
                FieldChangeTypes.BuffEnded, 7, 14,
                FieldChangeTypes.BuffAdded, 8, AbilityTypes.Spell, 1, 2, 3, 15, B(2), "i", "a", "d",
                FieldChangeTypes.SpellCast, 7, AbilityTypes.Consumable, 4, 5, S(16), 8,
                FieldChangeTypes.GlobalChipsReplace, ChipTypes.Red, B(1), ChipTypes.Skull, B(2),
                FieldChangeTypes.GlobalChipsLevelChange, B(1), B(3), ChipTypes.Blue, B(1), B(4),
                FieldChangeTypes.CustomServerMessage, B(3), CustomServerMessageTypes.PlayAnimation, 31, 7,
                FieldChangeTypes.CustomServerMessage, B(6), CustomServerMessageTypes.Log, 7, 1, 2, 3, 4,
                FieldChangeTypes.CustomServerMessage, B(3), CustomServerMessageTypes.Unset, 5, 6,
                FieldChangeTypes.ReplaceWholeField, B(1), B(2), B(4), ChipTypes.Green, B(1), B(0), B(0), ChipTypes.Red, B(2), B(0), B(0),
                FieldChangeTypes.StateStorageChange, 7, 40, 1, -2,
                FieldChangeTypes.BlockSpell, 7, 8, 41, B(3));
            Assert.Equal((1, 7, 2, 3, (short)22), (data.Index, data.ActiveClientId, data.ActiveClientChangeId, data.InactiveClientChangeId, data.NumberOfChanges));
            var c = data.Changes;
            // Changes come out in the order they were written; the Unset server message yields
            // TestMessageData.
            Assert.Equal(new[] { typeof(CollectHorizontalData), typeof(CollectVerticalData), typeof(ExplosionData), typeof(CollectCustomChipsData),
                typeof(ChangeChipsData), typeof(FallChipsInDirectionData), typeof(ChangeStateDetailsData), typeof(SwapChipsData), typeof(FailSwapChipsData),
                typeof(ChipsLevelUpByTypeData), typeof(InstantNotificationData), typeof(BuffEndedData), typeof(BuffAddedData), typeof(SpellCastData),
                typeof(GlobalChipsReplaceData), typeof(GlobalChipsLevelChangeData), typeof(PlayAnimationData), typeof(CustomServerLogMessageData),
                typeof(TestMessageData), typeof(ReplaceWholeFieldData), typeof(StateStorageChangeData), typeof(BlockSpellData) }, c.Select(x => x.GetType()));
            var h = (CollectHorizontalData)c[0];
            Assert.Equal((new Vector3Int(1, 2, 0), 3, 4), (h.LeftmostCell, (int)h.Length, (int)h.Color));
            var e = (ExplosionData)c[2];
            Assert.Equal((new Vector3Int(3, 3, 0), 1, ChipTypes.Red, 2), (e.FromCell, (int)e.Range, e.ExplodedChipType, (int)e.ExplodedChipLevel));
            Assert.Equal(new Vector3Int(6, 7, 0), ((CollectCustomChipsData)c[3]).Cells[1]);
            Assert.Equal(ChipTypes.Blue, ((ChangeChipsData)c[4]).ChipsToChange[0].NewType);
            Assert.Equal(new Vector3Int(0, -1, 0), ((FallChipsInDirectionData)c[5]).Direction);
            var mana = ((ChangeStateDetailsData)c[6]).Changes.Single();
            Assert.Equal((true, ManaKinds.HealthPoints, 100000), (mana.IsMaximumChanged, mana.ManaKind, mana.NewValue));
            Assert.Equal(new Vector3Int(0, 1, 0), ((SwapChipsData)c[7]).ToCell);
            var n = (InstantNotificationData)c[10];
            Assert.Equal((InstantNotificationTypes.Stun, 7, 8, 1, 2), (n.Type, n.UserOneId, n.UserTwoId, n.Value, n.Order));
            Assert.Equal(15, ((BuffAddedData)c[12]).BuffData.UniqueId);
            var cast = (SpellCastData)c[13];
            Assert.Equal((AbilityTypes.Consumable, 4, 5, (short)16, 8), (cast.Type, cast.AbilityId, cast.ArticuleId, cast.ManualTarget, cast.TargetData));
            Assert.Equal(-3, ((GlobalChipsLevelChangeData)c[15]).Delta);
            Assert.Equal(31, ((PlayAnimationData)c[16]).AbilityEffectId);
            Assert.Equal(4, ((CustomServerLogMessageData)c[17]).ManualTarget);
            Assert.Equal(new[] { 5, 6 }, ((TestMessageData)c[18]).Parameters);
            Assert.Equal(new[] { "Green1", "Red2" }, ((ReplaceWholeFieldData)c[19]).BattlefieldData.Chips.Select(x => $"{x.Type}{x.Level}"));
            Assert.Equal(-2, ((StateStorageChangeData)c[20]).StateEntryData.Value);
            var block = (BlockSpellData)c[21];
            Assert.Equal((7, 8, 41, 3), (block.CasterUserId, block.TargetUserId, block.EffectId, (int)block.Cooldown));
        }

        [Fact]
        public void ASkippedServerMessageLeavesTheChangesAfterItInPlace()
        {
            // The byte after CustomServerMessage counts the message type plus its ints (3 for
            // type, 5, 6), so a message type with no data class is stepped over and BuffEnded is
            // still read at the right place.
            var data = Event<FieldChangedEventData>(EventIds.FieldChanged, 1, 7, 2, 3, S(2),
                FieldChangeTypes.CustomServerMessage, B(3), CustomServerMessageTypes.BattleLogMessage, 5, 6,
                FieldChangeTypes.BuffEnded, 7, 14);
            Assert.Equal(14, Assert.IsType<BuffEndedData>(Assert.Single(data.Changes)).UniqueId);
        }

        [Fact]
        public void ShortMessagesTakeTheirErrorPaths()
        {
            // A header with no change count leaves Data null.
            Assert.Null(Parse<CommandEvent>(4, EventIds.FieldChanged, 1, 7, 2, 3).Data);
            // Mana values sent as shorts are also read: 5 and 9 here.
            var mana = Event<FieldChangedEventData>(EventIds.FieldChanged, 1, 7, 2, 3, S(1), FieldChangeTypes.ChangeStateDetails, 7, S(2),
                B(0), ManaKinds.Red, S(5), B(1), ManaKinds.Red, S(9)).Changes.Cast<ChangeStateDetailsData>().Single().Changes;
            Assert.Equal(new[] { 5, 9 }, mana.Select(m => m.NewValue));
            // A SpellList event with no body logs one warning and yields no data.
            Assert.Equal(new[] { LogType.Warning }, Logs(() => Assert.Null(Parse<CommandEvent>(4, EventIds.SpellList).Data)));
            // An AddNewClient cut off before its health values logs two errors and leaves the
            // nickname null.
            Assert.Equal(new[] { LogType.Error, LogType.Error },
                Logs(() => Assert.Null(Event<ClientListEventData>(EventIds.ClientList, 0, 7, ClientListEventTypes.AddNewClient, B(4), B(1), "Ann", B(10)).MainClientData.FailsafeNickname)));

            // A client list cut off in the middle of an entry is not caught, so the reader's
            // EndOfStreamException reaches the test.
            Assert.Throws<EndOfStreamException>(() => Parse<CommandClientList>(7, Ok, 99, 7, B(1), B(4), "Ann", B(10), 50));
            // Client info that ends early yields an empty state entry list.
            Assert.Empty(Parse<CommandClientInfo>(15, Ok, 40, 7, B(1), "Ann", B(0), B(0), "ava", B(1), S(0), S(2), 1, 2, 3).ClientDataExtended.StateEntries);
            Assert.Empty(Parse<CommandSpellsList>(14, Ok, 7, 20, S(0)).ConsumablesList);
            // A consumable count followed by a cut-off entry throws an Exception whose message
            // quotes the item id '201'.
            var broken = Assert.Throws<Exception>(() => Parse<CommandSpellsList>(14, Ok, 7, 20, S(0), S(1), 201, 202, B(1), S(1), S(5), B(3), B(0), 9, 1));
            Assert.Contains("'201'", broken.Message);
        }
    }
}
