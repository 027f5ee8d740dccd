/*
 * Holds one static object read from a binary record. A fixed head comes first, then optional
 * groups that are each read only while bytes remain, so shorter records load with default values
 * for the missing tail. The type is found through the shared StaticObjectTypesManager: an existing
 * entry, else a newly created one for the read id, else the default type 0. WriteDataForSave
 * always writes every group in the same order, so its output is the longest form of the record.
 */
using System;
using FlashSubstitutes;
using FlashSubstitutes.flash.geom;
using FlashSubstitutes.flash.utils;
using UnityEngine;

namespace VelroLix.FlashRewrittenClassStructure.locations.statics
{
    public class StaticObjectInfo
    {
        /// <summary>
        /// An ActionId of zero marks an animation. This decides which block StaticObjectsManager
        /// writes the object into and what the record's leading uint holds.
        /// </summary>
        public bool IsAnimation => ActionId == 0;

        public uint Id;
        public string Name = "noname";
        public string Description = "noname";
        public StaticObjectType Type;
        public int LocationId;
        public int X;
        public int Y;
        public uint Width;
        public uint Height;
        public uint Rotation;
        public uint ActionId;
        public bool AlwaysShowAnimation;

        public StaticObjectAccessType AccessType;
        /// <summary>
        /// Keyed by "x_y", so a cell listed twice in a record is stored once.
        /// </summary>
        public FlashObject AccessZone;

        public byte LayerId;

        [Obsolete] public object ObjectLink;
        public StaticObjectTypesManager StaticObjectTypesManager;

        public byte RepeatDelayMin;
        public byte RepeatDelayMax;
        public byte InitDelayMin;
        public byte InitDelayMax;

        public uint PathIconId;
        public uint LinkObjectId;
        public byte LinkObjectAction;

        public bool AllowHide;
        public ActorRace RaceId;

        /// <summary>
        /// With null data, only the manager link, location id and empty zone are set. Type then
        /// stays null, and WriteDataForSave dereferences it.
        /// </summary>
        public StaticObjectInfo(FlashByteArray data, StaticObjectTypesManager staticObjectTypesManager)
        {
            StaticObjectTypesManager = staticObjectTypesManager;
            LocationId = staticObjectTypesManager.LocationId;
            AccessZone = new FlashObject();

            if (data != null) parseBinaryData(data);
        }

        private void parseBinaryData(FlashSubstitutes.flash.utils.FlashByteArray data)
        {
            Id = data.ReadUnsignedInt();
            ActionId = data.ReadUnsignedInt();

            Name = data.ReadUTF();
            Description = data.ReadUTF();

            // The object URL is read only to advance past it. WriteDataForSave puts an empty
            // string in its place.
            var objectUrl = data.ReadUTF();

            X = data.ReadInt();
            Y = data.ReadInt();

            AccessType = (StaticObjectAccessType) (sbyte) data.ReadUnsignedByte();
            if (AccessType == StaticObjectAccessType.Area)
            {
                // The count is in bytes, two per cell, so the loop steps by 2. Example: 6 means
                // three cells.
                var zoneLength = data.ReadUnsignedByte();
                uint index = 0;
                while (index < zoneLength)
                {
                    var cellX = data.ReadUnsignedByte();
                    var cellY = data.ReadUnsignedByte();
                    AccessZone[$"{cellX}_{cellY}"] = new Vector2Int(cellX, cellY);
                    index += 2;
                }
            }

            if (data.BytesAreAvailable) LayerId = data.ReadUnsignedByte();

            if (data.BytesAreAvailable)
            {
                var typeId = data.ReadUnsignedInt();
                Type = StaticObjectTypesManager.GetObjectType(typeId);
                if (Type == null) Type = StaticObjectTypesManager.CreateObjectType(typeId);
            }

            // Reached only when the record ended before the type id, so every parsed object ends
            // up with a type.
            if (Type == null) Type = StaticObjectTypesManager.GetDefaultType();

            if (data.BytesAreAvailable)
            {
                RepeatDelayMin = data.ReadUnsignedByte();
                RepeatDelayMax = data.ReadUnsignedByte();
                InitDelayMin = data.ReadUnsignedByte();
                InitDelayMax = data.ReadUnsignedByte();
            }

            if (data.BytesAreAvailable)
            {
                Width = data.ReadUnsignedInt();
                Height = data.ReadUnsignedInt();
                Rotation = data.ReadUnsignedInt();
            }

            if (data.BytesAreAvailable) PathIconId = data.ReadUnsignedInt();

            if (data.BytesAreAvailable)
            {
                LinkObjectId = data.ReadUnsignedInt();
                LinkObjectAction = data.ReadUnsignedByte();
            }

            // Each of these flags is true only for the exact byte value 1.
            if (data.BytesAreAvailable) AllowHide = data.ReadByte() == 1;
            if (data.BytesAreAvailable) RaceId = (ActorRace) data.ReadByte();
            if (data.BytesAreAvailable) AlwaysShowAnimation = data.ReadByte() == 1;
        }

        public void WriteDataForSave(FlashByteArray output)
        {
            // For a non-animation object the leading uint is the type id, not Id, so reading the
            // record back sets Id to the type id.
            if (!IsAnimation) output.WriteUnsignedInt(Type.Id);
            else output.WriteUnsignedInt(Id);
            output.WriteUnsignedInt(ActionId);

            output.WriteUTF(Name);
            output.WriteUTF(Description);
            output.WriteUTF("");

            // The cast keeps the bit pattern, and parsing reads these as signed ints. Example: X =
            // -1 is written as 0xFFFFFFFF and read back as -1.
            output.WriteUnsignedInt((uint) X);
            output.WriteUnsignedInt((uint) Y);
            output.WriteByte((sbyte) AccessType);

            if (AccessType == StaticObjectAccessType.Area)
            {
                // Written as cells times two to match the parser's byte count. With 128 or more
                // cells, the value no longer fits a byte and wraps (128 cells give 0).
                output.WriteByte((byte) (getAccessZoneLength() * 2));
                foreach (Vector2Int cell in AccessZone)
                {
                    output.WriteByte((byte) cell.x);
                    output.WriteByte((byte) cell.y);
                }
            }

            output.WriteByte(LayerId);

            output.WriteUnsignedInt(Type.Id);
            output.WriteByte(RepeatDelayMin);
            output.WriteByte(RepeatDelayMax);
            output.WriteByte(InitDelayMin);
            output.WriteByte(InitDelayMax);

            output.WriteUnsignedInt(Width);
            output.WriteUnsignedInt(Height);
            output.WriteUnsignedInt(Rotation);

            output.WriteUnsignedInt(PathIconId);

            output.WriteUnsignedInt(LinkObjectId);
            output.WriteByte(LinkObjectAction);

            output.WriteByte((byte) (AllowHide ? 1 : 0));
            output.WriteByte((sbyte) (int) RaceId);

            output.WriteByte((byte) (AlwaysShowAnimation ? 1 : 0));

            // Rewound so that StaticObjectsManager can copy the record from its start.
            output.Position = 0;
        }

        private int getAccessZoneLength()
        {
            var count = 0;
            foreach (Vector2Int cell in AccessZone) count++;
            return count;
        }
    }
}
