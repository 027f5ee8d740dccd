/*
 * Decodes a battlefield snapshot. It reads a status and, on success, a turn number, a
 * length-prefixed UTF-8 description, a width and a height, and a per-cell byte stride. It then
 * reads width times height cells, each starting with a type byte and a level byte.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandGetField : AbstractCommand
    {
        public BattlefieldData FieldData { get; private set; }

        protected override void ProcessCommandBytes()
        {
            CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();
            // On failure FieldData is never assigned, so it is null on a fresh instance and
            // callers should check CommandStatus before using it.
            if (CommandStatus != BattleProtocol.CommandStatuses.Success)
            {
                Debug.LogWarning($"Command {CommandId} got status {CommandStatus}.");
                return;
            }

            FieldData = new BattlefieldData();
            // The turn value is read only to move past it and is not stored.
            var turn = CommandReader.ReadInt32();
            var descLen = CommandReader.ReadInt16();
            FieldData.Description = Encoding.UTF8.GetString(CommandReader.ReadBytes(descLen));
            FieldData.FieldWidth = CommandReader.ReadByte();
            FieldData.FieldHeight = CommandReader.ReadByte();
            // Stride is the byte size of one cell record. For example, a stride of 4 reads type
            // and level and then skips 2 bytes, while a stride of 2 or less skips nothing.
            var stride = CommandReader.ReadByte();
            var count = FieldData.FieldWidth * FieldData.FieldHeight;
            FieldData.Chips = new List<ChipData>(count);
            for (var field = 0; field < count; field++)
            {
                var chip = new ChipData {Type = (BattleProtocol.ChipTypes) CommandReader.ReadByte(), Level = CommandReader.ReadByte()};
                FieldData.Chips.Add(chip);

                for (var i = 2; i < stride; i++)
                {
                    var unused = CommandReader.ReadByte();
                }
            }
        }
    }
}
