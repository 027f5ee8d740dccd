/*
 * Turns the body of one server command into a battle event object: an event id and, for most ids,
 * a typed data object built from the bytes after it. ProcessCommandBytes reads the id from the
 * inherited CommandReader and picks a layout. For the FieldChanged id it hands off to
 * ProcessFieldChangeEvent, which reads a header and then a run of tagged change entries. Both
 * methods share the reader's position, so the order of the read statements is the byte layout.
 * Some branches check the inherited BytesLeft count to choose between optional or alternative
 * layouts. The results are exposed through EventId and Data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Prividex.Code.Common.Data.Battle.EventDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    /// <summary>
    /// Decodes a server-pushed event: a 16-bit event id followed by a body whose layout depends on
    /// that id. Data stays unset for ids that carry no payload handled here.
    /// </summary>
    public class CommandEvent : AbstractCommand
    {
        /// <summary>
        /// The short is cast straight to the enum, so an id with no named member is still stored.
        /// It then falls to the default branch, which only logs a warning.
        /// </summary>
        public BattleProtocol.EventIds EventId { get; private set; }

        /// <summary>
        /// Its concrete type follows the id: a status, disqualification, game-over, client-list,
        /// client-dead, prompts or field-changed object. Branches that build nothing leave it
        /// unchanged, which is null on a new instance.
        /// </summary>
        public AbstractEventData Data { get; private set; }

        /// <summary>
        /// Each read advances the one shared reader. Reordering any two reads in a branch would
        /// shift every value after them.
        /// </summary>
        protected override void ProcessCommandBytes()
        {
            // The id is read before anything else, so every branch below assumes the reader sits
            // right after these two bytes.
            EventId = (BattleProtocol.EventIds) CommandReader.ReadInt16();

            switch (EventId)
            {
                case BattleProtocol.EventIds.FieldChanged:
                    // The whole field-change body is read by the helper, which sets Data itself or
                    // leaves it untouched when the body is too short.
                    ProcessFieldChangeEvent();
                    break;
                // The body of this event is not read, so its bytes stay unconsumed and Data keeps
                // its previous value.
                case BattleProtocol.EventIds.StatsChanged:
                    Debug.LogWarning($"CommandEvent log. Received event {EventId} is said to be redundant.");
                    break;

                // Handled like StatsChanged: a warning is logged, and nothing is read or assigned.
                case BattleProtocol.EventIds.GameState:
                    Debug.LogWarning($"CommandEvent log. Received event {EventId} is said to be redundant.");
                    break;

                case BattleProtocol.EventIds.Status:
                {
                    // Both objects are created before the flags are read. As a result, even an
                    // event with no opponent yields a StatusEventData, with every field other than
                    // IsOpponentPresent at its default.
                    var data = new StatusEventData();
                    var statusData = new StatusData();
                    data.StatusData = statusData;

                    // Bit 0 says whether an opponent is present; bits 1 to 3 are only meaningful,
                    // and the rest of the body only exists, when it is set.
                    var flags = CommandReader.ReadInt16();
                    // For example, flags 11 (8 + 2 + 1) gives an opponent present, my turn, me not
                    // stunned and the opponent stunned.
                    statusData.IsOpponentPresent = (flags & 1) == 1;

                    if (statusData.IsOpponentPresent)
                    {
                        statusData.IsMyTurn = (flags & 2) == 2;
                        statusData.AmIStunned = (flags & 4) == 4;
                        statusData.IsOpponentStunned = (flags & 8) == 8;
                        // With an opponent present the body after the flags is 14 bytes: battle id
                        // int, timer short, opponent id int and turn number int, in that order.
                        statusData.BattleId = CommandReader.ReadInt32();

                        // A negative timer is clamped to zero, so a reading of -3 becomes 0
                        // seconds remaining.
                        var statusTimer = CommandReader.ReadInt16();
                        // The cast on the zero makes this call use the short overload of Math.Max,
                        // so the result stays a short.
                        statusData.TimerRemainingSeconds = Math.Max((short) 0, statusTimer);

                        statusData.OpponentId = CommandReader.ReadInt32();
                        statusData.TurnNumber = CommandReader.ReadInt32();
                    }

                    // Data is set whether or not the opponent bit was on.
                    Data = data;
                    break;
                }

                case BattleProtocol.EventIds.ClientDisqualified:
                    // The object is created before the length check, so a body with only the id
                    // still produces disqualification data.
                    Data = new ClientDisqualificationData();
                    // The user id is optional on the wire; without trailing bytes UserId keeps its
                    // default value.
                    if (BytesLeft > 0)
                    {
                        var userId = CommandReader.ReadInt32();
                        ((ClientDisqualificationData) Data).UserId = userId;
                    }

                    break;

                case BattleProtocol.EventIds.Shutdown:
                // These four ids share one empty result type. Any body bytes they carry are not
                // read.
                case BattleProtocol.EventIds.GameOver:
                case BattleProtocol.EventIds.Disconnect:
                case BattleProtocol.EventIds.GameDisbanded:
                    Data = new GameOverEventData();
                    break;

                case BattleProtocol.EventIds.ClientList:
                    // The layout is a leading int, the user id int and a type byte, followed by
                    // fields that depend on that type.
                    var clientListData = new ClientListEventData();
                    var clientData = new MainClientData();
                    clientListData.MainClientData = clientData;

                    // This leading int is consumed only to advance the reader; its value is not
                    // stored.
                    var evt = CommandReader.ReadInt32();
                    clientData.UserId = CommandReader.ReadInt32();
                    // Types other than AddNewClient and ClientChange read nothing more. Data then
                    // holds only the user id and the type.
                    clientData.ClientDataType = (BattleProtocol.ClientListEventTypes) CommandReader.ReadByte();

                    if (clientData.ClientDataType == BattleProtocol.ClientListEventTypes.AddNewClient)
                    {
                        // An added participant carries a flags byte, a team byte and a two-byte
                        // nickname length before the nickname itself.
                        clientData.Flags = CommandReader.ReadByte();
                        clientData.TeamId = CommandReader.ReadByte();

                        var len = CommandReader.ReadInt16();
                        // The nickname must be followed by 9 more bytes (a level byte and two
                        // ints). With len 6 at least 15 bytes must remain, otherwise nickname,
                        // level and health are all skipped.
                        if (BytesLeft >= len + (8 + 1))
                        {
                            // The length counts bytes, not characters. A 6-byte UTF-8 nickname may
                            // therefore decode to fewer than 6 characters.
                            var nicknameData = CommandReader.ReadBytes(len);
                            clientData.FailsafeNickname = Encoding.UTF8.GetString(nicknameData);

                            clientData.Level = CommandReader.ReadByte();
                            // Health here is always read as two ints, unlike the ClientChange
                            // branch, which can fall back to shorts.
                            clientData.CurrentHealthPoints = CommandReader.ReadInt32();
                            clientData.MaximumHealthPoints = CommandReader.ReadInt32();
                        }
                        else
                        {
                            Debug.LogError("Participant without nickname received in 'ClientList' event.");
                        }

                        // For an added participant the body should be consumed exactly; leftover
                        // bytes mean the layout did not match.
                        if (BytesLeft != 0)
                        {
                            Debug.LogError($"There are {BytesLeft} bytes left.");
                        }
                    }
                    else if (clientData.ClientDataType == BattleProtocol.ClientListEventTypes.ClientChange)
                    {
                        // A changed participant sends only a flags byte and the two health values.
                        clientData.Flags = CommandReader.ReadByte();

                        // Health values come as two ints when more than 4 bytes remain and as two
                        // shorts otherwise, so 8 bytes left gives ints and 4 gives shorts.
                        if (BytesLeft > 4)
                        {
                            clientData.CurrentHealthPoints = CommandReader.ReadInt32();
                            clientData.MaximumHealthPoints = CommandReader.ReadInt32();
                        }
                        else
                        {
                            // Each short is widened to int, so in this form health can carry only
                            // values from -32768 to 32767.
                            clientData.CurrentHealthPoints = CommandReader.ReadInt16();
                            clientData.MaximumHealthPoints = CommandReader.ReadInt16();
                        }
                    }

                    // The client-list object is assigned for every type byte, including types that
                    // read nothing after it.
                    Data = clientListData;
                    break;

                case BattleProtocol.EventIds.ClientDead:
                    // The body is a single int naming the participant who died.
                    var clientId = CommandReader.ReadInt32();
                    Data = new ClientDeadEventData {UserId = clientId};
                    break;

                case BattleProtocol.EventIds.Prompts:
                    // The count is one byte, so at most 255 cells; each cell is two bytes, x then
                    // y, with z fixed at 0.
                    var cellsCount = CommandReader.ReadByte();
                    // A count of zero yields an empty list rather than null.
                    var cells = new List<Vector3Int>();
                    for (var i = 0; i < cellsCount; i++)
                    {
                        // C# evaluates arguments left to right, so the first byte becomes x and
                        // the second y. Each coordinate lies from 0 to 255. The same rule fixes
                        // the order in every cell read below.
                        var cell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        cells.Add(cell);
                    }

                    Data = new PromptsEventData {CellsList = cells};
                    break;

                default:
                    // Unsupported ids read nothing past the id and leave Data unchanged.
                    Debug.LogWarning($"Event '{EventId}' not yet supported, sorry.");
                    break;
            }
        }

        /// <summary>
        /// Reads a field-change batch: a fixed 18-byte header followed by NumberOfChanges entries,
        /// each tagged with a signed type byte.
        /// </summary>
        private void ProcessFieldChangeEvent()
        {
            // 4 ints and 1 short give 16 + 2 = 18 bytes, matching the reads of the five header
            // fields below.
            var minSize = (sizeof(int)
                           + sizeof(int)
                           + sizeof(int)
                           + sizeof(int)
                           + sizeof(short));

            // A body shorter than the header is ignored, and Data is left untouched.
            if (BytesLeft < minSize)
            {
                // EventId still reads FieldChanged in this case, but Data does not become a
                // FieldChangedEventData.
                return;
            }

            var fieldChanged = new FieldChangedEventData();
            // Header order: index, active client id, the two client change ids, then the entry
            // count.
            fieldChanged.Index = CommandReader.ReadInt32();
            fieldChanged.ActiveClientId = CommandReader.ReadInt32();
            fieldChanged.ActiveClientChangeId = CommandReader.ReadInt32();
            fieldChanged.InactiveClientChangeId = CommandReader.ReadInt32();
            // The count is a signed short. Zero or a negative value skips the loop and leaves
            // Changes empty.
            fieldChanged.NumberOfChanges = CommandReader.ReadInt16();

            fieldChanged.Changes = new List<AbstractFieldChange>();
            // Entries have no length prefix, so every case has to read exactly its own layout. An
            // unknown type in the default branch leaves the reader misaligned for the entries
            // after it.
            for (var i = 0; i < fieldChanged.NumberOfChanges; i++)
            {
                // The tag is a signed byte, so tag values range from -128 to 127.
                var type = (BattleProtocol.FieldChangeTypes) CommandReader.ReadSByte();

                switch (type)
                {
                    case BattleProtocol.FieldChangeTypes.CollectHorizontal:
                        // 4 bytes: leftmost x, y, the run length and the color.
                        var collectHoriz = new CollectHorizontalData();
                        collectHoriz.LeftmostCell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        collectHoriz.Length = CommandReader.ReadByte();
                        collectHoriz.Color = CommandReader.ReadByte();

                        fieldChanged.Changes.Add(collectHoriz);
                        break;

                    case BattleProtocol.FieldChangeTypes.CollectVertical:
                        var collectVert = new CollectVerticalData();
                        // Same 4-byte layout as the horizontal case, anchored at the topmost cell.
                        collectVert.TopmostCell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        collectVert.Length = CommandReader.ReadByte();
                        collectVert.Color = CommandReader.ReadByte();

                        fieldChanged.Changes.Add(collectVert);
                        break;

                    case BattleProtocol.FieldChangeTypes.Explosion:
                        var explosion = new ExplosionData();
                        // 5 bytes: the cell's x and y, the range, then the exploded chip's type
                        // and level.
                        explosion.FromCell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        explosion.Range = CommandReader.ReadByte();

                        explosion.ExplodedChipType = (BattleProtocol.ChipTypes) CommandReader.ReadByte();
                        explosion.ExplodedChipLevel = CommandReader.ReadByte();

                        fieldChanged.Changes.Add(explosion);
                        break;

                    case BattleProtocol.FieldChangeTypes.CollectCustomChips:
                        var collected = new CollectCustomChipsData();
                        // One count byte, then 2 bytes per cell. For example, cnt 3 takes 1 + 6 =
                        // 7 bytes.
                        var cnt = CommandReader.ReadByte();
                        collected.Cells = new List<Vector3Int>();
                        for (var indx = 0; indx < cnt; indx++)
                        {
                            var cell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                            collected.Cells.Add(cell);
                        }

                        fieldChanged.Changes.Add(collected);
                        break;

                    case BattleProtocol.FieldChangeTypes.ChangeChips:
                        var changed = new ChangeChipsData();
                        changed.ChipsToChange = new List<OneChipChangeData>();

                        // One count byte, then 4 bytes per chip (x, y, type, level). For example,
                        // count 2 takes 9 bytes.
                        var count = CommandReader.ReadByte();
                        for (var j = 0; j < count; j++)
                        {
                            var chip = new OneChipChangeData();
                            chip.Cell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);

                            chip.NewType = (BattleProtocol.ChipTypes) CommandReader.ReadByte();
                            chip.NewLevel = CommandReader.ReadByte();
                            changed.ChipsToChange.Add(chip);
                        }

                        fieldChanged.Changes.Add(changed);
                        break;

                    case BattleProtocol.FieldChangeTypes.FallChipsInDirection:
                        var fall = new FallChipsInDirectionData();
                        // The components are signed bytes, so negative directions such as (0, -1)
                        // can be carried.
                        fall.Direction = new Vector3Int(CommandReader.ReadSByte(), CommandReader.ReadSByte(), 0);

                        fieldChanged.Changes.Add(fall);
                        break;

                    case BattleProtocol.FieldChangeTypes.ChangeStateDetails:
                        var sDetails = new ChangeStateDetailsData();
                        // The layout is a user id int, a short count of mana changes, then 6 or 4
                        // bytes per change, depending on useInts.
                        sDetails.UserId = CommandReader.ReadInt32();

                        sDetails.Changes = new List<ManaChangeData>();

                        var changes = CommandReader.ReadInt16();
                        // Values are ints only if every entry fits in 6 bytes (1+1+4) within the
                        // remaining body, otherwise shorts. For example, 3 changes need 18 bytes
                        // left to be read as ints. This check also counts bytes of any later
                        // entries.
                        var useInts = changes * (sizeof(byte) + sizeof(byte) + sizeof(int)) <= BytesLeft;
                        for (var k = 0; k < changes; k++)
                        {
                            var manaData = new ManaChangeData();
                            // Any nonzero byte counts as true, not only 1.
                            manaData.IsMaximumChanged = CommandReader.ReadByte() != 0;
                            manaData.ManaKind = (BattleProtocol.ManaKinds) CommandReader.ReadByte();
                            // The width decided once before the loop applies to every entry of
                            // this batch. The two widths are never mixed.
                            manaData.NewValue = useInts ? CommandReader.ReadInt32() : CommandReader.ReadInt16();

                            sDetails.Changes.Add(manaData);
                        }

                        fieldChanged.Changes.Add(sDetails);
                        break;

                    case BattleProtocol.FieldChangeTypes.SwapChips:
                        var swap = new SwapChipsData();
                        // 4 bytes: the source cell's x and y, then the target cell's x and y.
                        swap.FromCell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        swap.ToCell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        fieldChanged.Changes.Add(swap);
                        break;

                    case BattleProtocol.FieldChangeTypes.FailSwapChips:
                        var fswap = new FailSwapChipsData();
                        // Same 4-byte layout as SwapChips, recorded as a separate type so a
                        // refused swap can be told apart.
                        fswap.FromCell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        fswap.ToCell = new Vector3Int(CommandReader.ReadByte(), CommandReader.ReadByte(), 0);
                        fieldChanged.Changes.Add(fswap);
                        break;

                    case BattleProtocol.FieldChangeTypes.ChipsLevelUpByType:
                        var levelUpByType = new ChipsLevelUpByTypeData();
                        // 2 bytes: the chip type, then the level.
                        levelUpByType.ChipType = (BattleProtocol.ChipTypes) CommandReader.ReadByte();
                        levelUpByType.ChipLevel = CommandReader.ReadByte();
                        fieldChanged.Changes.Add(levelUpByType);
                        break;

                    case BattleProtocol.FieldChangeTypes.InstantNotification:
                        var instant = new InstantNotificationData();
                        // 17 bytes: a type byte, then four ints in the order two user ids, value
                        // and order.
                        instant.Type = (BattleProtocol.InstantNotificationTypes) CommandReader.ReadByte();
                        instant.UserOneId = CommandReader.ReadInt32();
                        instant.UserTwoId = CommandReader.ReadInt32();
                        instant.Value = CommandReader.ReadInt32();
                        instant.Order = CommandReader.ReadInt32();
                        fieldChanged.Changes.Add(instant);
                        break;

                    case BattleProtocol.FieldChangeTypes.BuffEnded:
                        var buffend = new BuffEndedData();
                        // 8 bytes: the owner's user id, then the buff's unique id.
                        buffend.UserId = CommandReader.ReadInt32();
                        buffend.UniqueId = CommandReader.ReadInt32();
                        fieldChanged.Changes.Add(buffend);
                        break;

                    case BattleProtocol.FieldChangeTypes.BuffAdded:
                        var buff = new BuffAddedData();
                        // The fixed part is 22 bytes: user id int, type byte, four ints and a
                        // duration byte. Three length-prefixed blocks follow it.
                        buff.UserId = CommandReader.ReadInt32();
                        buff.BuffData = new BuffData();
                        buff.BuffData.Type = (BattleProtocol.AbilityTypes) CommandReader.ReadByte();
                        buff.BuffData.Id = CommandReader.ReadInt32();
                        buff.BuffData.ArticuleId = CommandReader.ReadInt32();
                        buff.BuffData.OvertimeEffectId = CommandReader.ReadInt32();
                        buff.BuffData.UniqueId = CommandReader.ReadInt32();
                        buff.BuffData.DurationTurns = CommandReader.ReadByte();

                        // The icon, animation and description blocks are read only to move past
                        // them. A short or malformed tail is swallowed, so the buff is still
                        // added.
                        try
                        {
                            // Each block is a short length followed by that many bytes. A block
                            // with length 5 therefore takes 7 bytes in all.
                            var iconLen = CommandReader.ReadInt16();
                            var iconData = CommandReader.ReadBytes(iconLen);

                            var animLen = CommandReader.ReadInt16();
                            var animData = CommandReader.ReadBytes(animLen);

                            var descLen = CommandReader.ReadInt16();
                            var descData = CommandReader.ReadBytes(descLen);

                        }
                        catch (Exception)
                        {
                        }

                        fieldChanged.Changes.Add(buff);
                        break;

                    case BattleProtocol.FieldChangeTypes.SpellCast:
                        var spell = new SpellCastData();
                        // 19 bytes. ManualTarget is a short in this layout, while the Log message
                        // below reads its ManualTarget as an int.
                        spell.UserId = CommandReader.ReadInt32();
                        spell.Type = (BattleProtocol.AbilityTypes) CommandReader.ReadByte();
                        spell.AbilityId = CommandReader.ReadInt32();
                        spell.ArticuleId = CommandReader.ReadInt32();
                        spell.ManualTarget = CommandReader.ReadInt16();
                        spell.TargetData = CommandReader.ReadInt32();
                        fieldChanged.Changes.Add(spell);
                        break;

                    case BattleProtocol.FieldChangeTypes.GlobalChipsReplace:
                        var replaceGlobalChips = new GlobalChipsReplaceData();
                        // 4 bytes: the source chip type and level, then the replacement type and
                        // level.
                        replaceGlobalChips.TypeFrom = (BattleProtocol.ChipTypes) CommandReader.ReadByte();
                        replaceGlobalChips.LevelFrom = CommandReader.ReadByte();
                        replaceGlobalChips.TypeTo = (BattleProtocol.ChipTypes) CommandReader.ReadByte();
                        replaceGlobalChips.LevelTo = CommandReader.ReadByte();
                        fieldChanged.Changes.Add(replaceGlobalChips);
                        break;

                    case BattleProtocol.FieldChangeTypes.GlobalChipsLevelChange:
                        var changeGlobalChips = new GlobalChipsLevelChangeData();
                        // The sign byte comes first and the magnitude second, followed by the chip
                        // type and the level bounds, 5 bytes in all.
                        var negative = CommandReader.ReadByte();
                        var delta = CommandReader.ReadByte();
                        // The delta comes as a magnitude plus a sign byte, and only the value 1
                        // means negative: sign 1 with magnitude 3 gives -3.
                        changeGlobalChips.Delta = delta * (negative == 1 ? -1 : 1);
                        changeGlobalChips.ChipType = (BattleProtocol.ChipTypes) CommandReader.ReadByte();
                        changeGlobalChips.MinimumChipLevel = CommandReader.ReadByte();
                        changeGlobalChips.MaximumChipLevel = CommandReader.ReadByte();
                        fieldChanged.Changes.Add(changeGlobalChips);
                        break;

                    case BattleProtocol.FieldChangeTypes.CustomServerMessage:
                        // The size byte counts the type int as one unit; the payload is size - 1
                        // ints, so size 3 means two ints follow.
                        var size = CommandReader.ReadByte();
                        // The type int is read before the switch, so every message type consumes
                        // it. A type with no case below reads nothing more, and its following ints
                        // are left in place.
                        var typeInt = CommandReader.ReadInt32();
                        var customServerMessageType = (BattleProtocol.CustomServerMessageTypes) typeInt;

                        // The variable stays null unless a case below builds a message. Only a
                        // non-null message is added to Changes.
                        AbstractCustomServerMessageData customServerMessage = null;

                        switch (customServerMessageType)
                        {
                            case BattleProtocol.CustomServerMessageTypes.Unset:
                                // For example, size 2 makes an array of one int.
                                if (size > 1)
                                {
                                    // The values are kept as raw ints with no meaning attached
                                    // here.
                                    var someSecretValues = new int[size - 1];
                                    for (var j = 0; j < size - 1; j++)
                                    {
                                        someSecretValues[j] = CommandReader.ReadInt32();
                                    }

                                    customServerMessage = new TestMessageData(someSecretValues);
                                }

                                break;

                            case BattleProtocol.CustomServerMessageTypes.PlayAnimation:
                                if (size > 1)
                                {
                                    // The initializer runs in the order written, so the effect id
                                    // is read first. Exactly two ints are read whatever the size,
                                    // so size 4 would leave two ints in place.
                                    customServerMessage = new PlayAnimationData
                                    {
                                        AbilityEffectId = CommandReader.ReadInt32(),
                                        UserId = CommandReader.ReadInt32()
                                    };
                                }

                                break;

                            // The payload of these message types is skipped, and nothing is added
                            // to the changes list for them.
                            case BattleProtocol.CustomServerMessageTypes.BattleLogMessage:
                            case BattleProtocol.CustomServerMessageTypes.PlayAbilityAutoAnimation:
                                // A size of 0 or 1 runs no iterations and reads nothing past the
                                // type int.
                                for (var j = 0; j < size - 1; j++)
                                {
                                    CommandReader.ReadInt32();
                                }

                                break;

                            // This layout is read regardless of size, as five consecutive ints.
                            case BattleProtocol.CustomServerMessageTypes.Log:
                                // Initializer order is the wire order. The five ints are read even
                                // when size is smaller than six.
                                customServerMessage = new CustomServerLogMessageData
                                {
                                    UserId = CommandReader.ReadInt32(), 
                                    Type = CommandReader.ReadInt32(),
                                    OvertimeEffectId = CommandReader.ReadInt32(),
                                    ArticuleId = CommandReader.ReadInt32(),
                                    ManualTarget = CommandReader.ReadInt32()
                                };
                                break;
                        }

                        // A message that was not decoded, for example one whose size is 1 or
                        // below, produces no entry at all.
                        if (customServerMessage != null)
                        {
                            fieldChanged.Changes.Add(customServerMessage);
                        }

                        break;

                    case BattleProtocol.FieldChangeTypes.ReplaceWholeField:
                        // The two dimension bytes come before the stride byte, which is read just
                        // before the cells.
                        var width = CommandReader.ReadByte();
                        var height = CommandReader.ReadByte();

                        var replaceWholeField = new ReplaceWholeFieldData();
                        replaceWholeField.BattlefieldData = new BattlefieldData();
                        // The dimensions are stored as sent. The chip list is what the loop fills,
                        // one entry per cell.
                        replaceWholeField.BattlefieldData.FieldWidth = width;
                        replaceWholeField.BattlefieldData.FieldHeight = height;
                        replaceWholeField.BattlefieldData.Chips = new List<ChipData>();

                        // Each cell takes stride bytes. Only the first two, type and level, are
                        // kept and the rest are skipped, so stride 4 consumes 4 bytes per cell. A
                        // stride below 2 still reads 2 bytes per cell.
                        var stride = CommandReader.ReadByte();

                        // Cells are stored in wire order, width times height entries; both are
                        // bytes, so there are at most 65025 cells.
                        for (var j = 0; j < width * height; j++)
                        {
                            var chipType = (BattleProtocol.ChipTypes) CommandReader.ReadByte();
                            var level = CommandReader.ReadByte();

                            // Only type and level survive. Any stride bytes beyond these two never
                            // reach the chip data.
                            var chip = new ChipData {Type = chipType, Level = level};
                            replaceWholeField.BattlefieldData.Chips.Add(chip);

                            // For stride 4 this loop runs for m = 2 and 3, skipping two bytes.
                            for (var m = 2; m < stride; m++)
                            {
                                var unused = CommandReader.ReadByte();
                            }
                        }

                        // A width or height of zero still adds a field with an empty chip list.
                        fieldChanged.Changes.Add(replaceWholeField);
                        break;

                    case BattleProtocol.FieldChangeTypes.StateStorageChange:
                        var storageChange = new StateStorageChangeData();
                        // 16 bytes: user id, effect id, buff type and value, each read as an int.
                        // The type int is cast to the enum.
                        storageChange.UserId = CommandReader.ReadInt32();
                        storageChange.StateEntryData = new StateEntryData();
                        storageChange.StateEntryData.EffectId = CommandReader.ReadInt32();
                        storageChange.StateEntryData.Type = (StateEntryData.BuffType) CommandReader.ReadInt32();
                        storageChange.StateEntryData.Value = CommandReader.ReadInt32();
                        fieldChanged.Changes.Add(storageChange);
                        break;

                    case BattleProtocol.FieldChangeTypes.BlockSpell:
                        var blockSpell = new BlockSpellData();
                        // 13 bytes: caster id, target id and effect id ints, then a one-byte
                        // cooldown.
                        blockSpell.CasterUserId = CommandReader.ReadInt32();
                        blockSpell.TargetUserId = CommandReader.ReadInt32();
                        blockSpell.EffectId = CommandReader.ReadInt32();
                        blockSpell.Cooldown = CommandReader.ReadByte();
                        fieldChanged.Changes.Add(blockSpell);
                        break;

                    default:
                        // Nothing is read for the unknown tag, and the loop goes on with the next
                        // count value.
                        Debug.LogWarning($"Field Change Event {type} not yet supported, sorry.");
                        break;
                }
            }

            // Data is replaced only after the loop finishes, so the header and all entries read so
            // far are published together.
            Data = fieldChanged;
        }
    }
}
