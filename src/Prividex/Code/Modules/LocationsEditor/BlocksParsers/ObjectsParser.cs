/*
 * Converts a block's bytes to and from a list of LocationsObjectData records. A block is a run of
 * records, each framed by a four-byte unsigned length. ParseLocationsObjects splits these frames
 * and hands each one to ParseObject, and PackLocationsObjects frames the output of PackObjectData
 * the same way. A record has a fixed head followed by optional trailing groups. ParseObject reads
 * those groups only while bytes remain, but PackObjectData always writes every group, so packed
 * records are full length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Prividex.Code.Modules.Locations.Commons;
using static Prividex.Code.Modules.Locations.Commons.LocationsProtocol;
using UnityEngine;

namespace Prividex.Code.Modules.LocationsEditor.BlocksParsers
{
    internal static class ObjectsParser
    {
        /// <summary>
        /// blockType is used only by ParseObject to choose the legacy razmap type; the rest of the
        /// parse ignores it.
        /// </summary>
        internal static List<LocationsObjectData> ParseLocationsObjects(BlockTypes blockType, byte[] blockBytes)
        {
            using var stream = new MemoryStream(blockBytes);
            using var binaryReader = new BinaryReader(stream);

            List<LocationsObjectData> datas = new();

            // Loops until the stream is used up, so an empty block yields an empty list; a
            // trailing fragment shorter than four bytes makes ReadUInt32 throw
            // EndOfStreamException.
            while (stream.Length - stream.Position != 0)
            {
                var objectBytesLength = binaryReader.ReadUInt32();
                // ReadBytes returns fewer bytes than asked if the block ends early, so a truncated
                // last record is passed on short rather than rejected here.
                var objectBytes = binaryReader.ReadBytes((int)objectBytesLength);

                var objectData = ParseObject(blockType, objectBytes);

                datas.Add(objectData);
            }

            return datas;
        }

        /// <summary>
        /// Writes each record as its length and then its bytes, which is the framing
        /// ParseLocationsObjects reads; an empty list gives an empty array.
        /// </summary>
        internal static byte[] PackLocationsObjects(List<LocationsObjectData> datas)
        {
            List<byte> bytesList = new();

            foreach (var data in datas)
            {
                var dataBytes = PackObjectData(data);
                bytesList.AddRange(System.BitConverter.GetBytes((uint)dataBytes.Length));
                bytesList.AddRange(dataBytes);
            }

            return bytesList.ToArray();
        }

        private static LocationsObjectData ParseObject(BlockTypes blockType, byte[] objectBytes)
        {
            using var stream = new MemoryStream(objectBytes);
            using var binaryReader = new BinaryReader(stream);

            var data = new LocationsObjectData();

            data.Id = (int)binaryReader.ReadUInt32();
            data.ActionId = (int)binaryReader.ReadUInt32();

            // Each of the three strings is a two-byte length followed by that many UTF-8 bytes.
            var titleLength = binaryReader.ReadUInt16();
            data.ObsoleteTitle = Encoding.UTF8.GetString(binaryReader.ReadBytes(titleLength));

            var descriptionLength = binaryReader.ReadUInt16();
            data.ObsoleteDescription = Encoding.UTF8.GetString(binaryReader.ReadBytes(descriptionLength));

            var iconUrlLength = binaryReader.ReadUInt16();
            data.ObsoleteIconUrl = Encoding.UTF8.GetString(binaryReader.ReadBytes(iconUrlLength));

            // Y is negated on read and again on write, so the stored value and the in-memory value
            // have opposite signs: a stored 5 becomes y = -5 and packs back as 5.
            data.WorldRelativePosition = new Vector2Int(binaryReader.ReadInt32(), -binaryReader.ReadInt32());

            // Type 1 means a cell list follows; any other value means none follows, and the list
            // stays empty.
            var accessCellsDataType = binaryReader.ReadByte();
            data.AccessCells = new List<Vector2Int>();
            if (accessCellsDataType == 1)
            {
                // The length counts bytes at two per cell, so a length of 6 gives three cells,
                // read as (x, y) byte pairs at i = 0, 2 and 4.
                var accessCellsDataLength = binaryReader.ReadByte();
                for (var i = 0; i < accessCellsDataLength; i += 2)
                {
                    var accessCellX = binaryReader.ReadByte();
                    var accessCellY = binaryReader.ReadByte();
                    data.AccessCells.Add(new Vector2Int(accessCellX, accessCellY));
                }
            }

            // From here on, each group is read only if bytes remain, so a shorter record leaves
            // the later fields at whatever LocationsObjectData starts with; a record that ends
            // partway through a group throws EndOfStreamException.
            if (stream.Length - stream.Position != 0)
            {
                data.Layer = (RenderingLayers)binaryReader.ReadByte();
            }

            // This is decided after the layer group and before the background flag: an Objects
            // block with layer byte 0 is legacy and anything else is not a razmap, and a later
            // flag of 1 replaces either with NewRazmap.
            data.RazmapType = blockType == BlockTypes.Objects && ((byte)data.Layer) == 0 ? LocationsObjectData.RazmapTypes.LegacyRazmap : LocationsObjectData.RazmapTypes.NotRazmap;

            if (stream.Length - stream.Position != 0)
            {
                data.TypeId = (int)binaryReader.ReadUInt32();
            }

            if (stream.Length - stream.Position != 0)
            {
                data.ObsoleteRepeatDelayMin = binaryReader.ReadByte();
                data.ObsoleteRepeatDelayMax = binaryReader.ReadByte();
                data.ObsoleteInitDelayMin = binaryReader.ReadByte();
                data.ObsoleteInitDelayMax = binaryReader.ReadByte();
            }

            if (stream.Length - stream.Position != 0)
            {
                data.Width = binaryReader.ReadInt32();
                data.Height = binaryReader.ReadInt32();
                data.ObsoleteRotation = binaryReader.ReadInt32();
            }

            if (stream.Length - stream.Position != 0)
            {
                data.ActionIconId = (int)binaryReader.ReadUInt32();
            }

            if (stream.Length - stream.Position != 0)
            {
                data.ObsoleteLinkObjectId = binaryReader.ReadUInt32();
                data.ObsoleteLinkObjectAction = binaryReader.ReadByte();
            }

            if (stream.Length - stream.Position != 0)
            {
                // Only a byte of exactly 1 gives true, and 0, 2 or -1 all give false;
                // AlwaysShowAnimation below follows the same rule.
                data.ObsoleteAllowHide = binaryReader.ReadSByte() == 1;
            }

            if (stream.Length - stream.Position != 0)
            {
                data.ObsoleteRaceId = binaryReader.ReadSByte();
            }

            if (stream.Length - stream.Position != 0)
            {
                data.AlwaysShowAnimation = binaryReader.ReadSByte() == 1;
            }

            if (stream.Length - stream.Position != 0)
            {
                // Unlike the world position, the pivot offset's Y is kept as stored, with no sign
                // change.
                data.PivotOffset = new Vector2Int(
                    binaryReader.ReadInt32(),
                    binaryReader.ReadInt32());
            }

            if (stream.Length - stream.Position != 0)
            {
                var isBackgroundRazmapType = binaryReader.ReadByte() == 1;
                if (isBackgroundRazmapType)
                {
                    data.RazmapType = LocationsObjectData.RazmapTypes.NewRazmap;
                }
            }

            if (stream.Length - stream.Position != 0)
            {
                data.Fps = binaryReader.ReadInt32();
            }

            return data;
        }

        /// <summary>
        /// The field order must match ParseObject's read order exactly, because the format has no
        /// tags and each group is placed only by its position.
        /// </summary>
        private static byte[] PackObjectData(LocationsObjectData objectData)
        {
            List<byte> bytesList = new();

            bytesList.AddRange(System.BitConverter.GetBytes((uint)objectData.Id));
            bytesList.AddRange(System.BitConverter.GetBytes((uint)objectData.ActionId));

            // A null string is written as a zero length with no bytes, and it parses back as an
            // empty string.
            var titleBytes = Encoding.UTF8.GetBytes(objectData.ObsoleteTitle ?? "");
            bytesList.AddRange(System.BitConverter.GetBytes((short)titleBytes.Length));
            bytesList.AddRange(titleBytes);

            var descriptionBytes = Encoding.UTF8.GetBytes(objectData.ObsoleteDescription ?? "");
            bytesList.AddRange(System.BitConverter.GetBytes((short)descriptionBytes.Length));
            bytesList.AddRange(descriptionBytes);

            var iconBytes = Encoding.UTF8.GetBytes(objectData.ObsoleteIconUrl ?? "");
            bytesList.AddRange(System.BitConverter.GetBytes((short)iconBytes.Length));
            bytesList.AddRange(iconBytes);

            bytesList.AddRange(System.BitConverter.GetBytes(objectData.WorldRelativePosition.x));
            bytesList.AddRange(System.BitConverter.GetBytes(-objectData.WorldRelativePosition.y));

            // A null or empty cell list writes type 0 with no length byte, which matches the
            // parser skipping the list.
            var accessCellsDataType = objectData.AccessCells?.Count > 0 ? 1 : 0;
            bytesList.Add((byte)accessCellsDataType);

            if (accessCellsDataType == 1)
            {
                // The length byte counts bytes at two per cell, so three cells write 6.
                bytesList.Add((byte)(objectData.AccessCells.Count * 2));

                foreach (var accessCell in objectData.AccessCells)
                {
                    bytesList.Add((byte)accessCell.x);
                    bytesList.Add((byte)accessCell.y);
                }
            }

            // From here on, every optional group is written unconditionally, so the parser reads
            // all of them back.
            bytesList.Add((byte)(objectData.Layer));

            bytesList.AddRange(System.BitConverter.GetBytes((uint)objectData.TypeId));

            bytesList.Add(objectData.ObsoleteRepeatDelayMin);
            bytesList.Add(objectData.ObsoleteRepeatDelayMax);
            bytesList.Add(objectData.ObsoleteInitDelayMin);
            bytesList.Add(objectData.ObsoleteInitDelayMax);

            bytesList.AddRange(System.BitConverter.GetBytes(objectData.Width));
            bytesList.AddRange(System.BitConverter.GetBytes(objectData.Height));
            bytesList.AddRange(System.BitConverter.GetBytes(objectData.ObsoleteRotation));
            
            bytesList.AddRange(System.BitConverter.GetBytes((uint)objectData.ActionIconId));
            
            bytesList.AddRange(System.BitConverter.GetBytes(objectData.ObsoleteLinkObjectId));
            bytesList.Add(objectData.ObsoleteLinkObjectAction);

            bytesList.Add(Convert.ToByte(objectData.ObsoleteAllowHide ? 1 : 0));
            // The race id is written as the raw byte of the signed byte that ParseObject reads.
            bytesList.Add(unchecked((byte)objectData.ObsoleteRaceId));
            bytesList.Add(Convert.ToByte(objectData.AlwaysShowAnimation ? 1 : 0));
            
            bytesList.AddRange(System.BitConverter.GetBytes(objectData.PivotOffset.x));
            bytesList.AddRange(System.BitConverter.GetBytes(objectData.PivotOffset.y));
            
            // Only NewRazmap sets this flag; LegacyRazmap has no byte of its own and is derived
            // again on parse from the block type and the layer.
            var isBackgroundRazmapType = objectData.RazmapType == LocationsObjectData.RazmapTypes.NewRazmap ? 1 : 0;
            bytesList.Add(Convert.ToByte(isBackgroundRazmapType));
            
            // Fps is the last group ParseObject reads, so it closes the record.
            bytesList.AddRange(System.BitConverter.GetBytes(objectData.Fps));

            return bytesList.ToArray();
        }
    }
}
