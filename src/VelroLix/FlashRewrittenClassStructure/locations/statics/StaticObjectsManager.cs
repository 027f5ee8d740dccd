/*
 * Keeps every StaticObjectInfo of a location in Items, keyed by Id. The constructor wires two
 * writable blocks to this manager through delegates: both parse with parseDataBlock into the same
 * Items, while writing is split by IsAnimation, with objects in one block and animations in the
 * other. Each record on either side is a uint length followed by the bytes from
 * StaticObjectInfo.WriteDataForSave, which is the layout parseDataBlock reads.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.locations.data;

namespace VelroLix.FlashRewrittenClassStructure.locations.statics
{
    public class StaticObjectsManager
    {
        public int LocationId { get; private set; }
        public FlashObject Items { get; private set; }

        private StaticObjectTypesManager _staticObjectTypesManager;

        private int _lastItemId = 1;

        public VelroLix.FlashRewrittenClassStructure.locations.data.StaticObjectsManagerObjectsBlock StaticObjectsManagerObjectsBlock;
        public StaticObjectsManagerAnimationsBlock StaticObjectsManagerAnimationsBlock;

        public StaticObjectsManager(int locationId, StaticObjectTypesManager staticObjectTypesManager)
        {
            Items = new FlashObject();

            _lastItemId = locationId;
            _staticObjectTypesManager = staticObjectTypesManager;

            StaticObjectsManagerObjectsBlock = new VelroLix.FlashRewrittenClassStructure.locations.data.StaticObjectsManagerObjectsBlock();
            StaticObjectsManagerObjectsBlock.ParseDataBlockFunction = parseDataBlock;
            StaticObjectsManagerObjectsBlock.CreateDataBlockFunction = createDataBlockObjects;

            StaticObjectsManagerAnimationsBlock = new StaticObjectsManagerAnimationsBlock();
            StaticObjectsManagerAnimationsBlock.ParseDataBlockFunction = parseDataBlock;
            StaticObjectsManagerAnimationsBlock.CreateDataBlockFunction = createDataBlockAnimations;
        }

        /// <summary>
        /// With useFreeId, a clashing Id is raised until it is free: with ids 5 and 6 taken, a
        /// record with Id 5 becomes 7. Without it, the new info replaces the existing entry.
        /// </summary>
        public StaticObjectInfo CreateInfoByByteArray(FlashByteArray data, bool useFreeId = false)
        {
            var info = new StaticObjectInfo(data, _staticObjectTypesManager);
            if (Items[info.Id] != null)
            {
                if (useFreeId)
                {
                    while (Items[info.Id] != null) info.Id++;
                }
            }

            Items[info.Id] = info;
            return info;
        }

        private FlashByteArray createDataBlockAnimations()
        {
            var block = new FlashByteArray();

            // Only animation entries go here. The objects block below takes the rest, so each info
            // is written to exactly one block.
            foreach (StaticObjectInfo info in Items)
            {
                if (!info.IsAnimation) continue;

                var infoData = new FlashByteArray();
                info.WriteDataForSave(infoData);

                // The length prefix lets parseDataBlock split records apart, because a record's
                // size depends on its strings and access zone.
                block.WriteUnsignedInt(infoData.Length);
                block.WriteBytes(infoData);
            }

            return block;
        }

        private FlashByteArray createDataBlockObjects()
        {
            var block = new FlashByteArray();

            foreach (StaticObjectInfo info in Items)
            {
                if (info.IsAnimation) continue;

                var infoData = new FlashByteArray();
                info.WriteDataForSave(infoData);

                block.WriteUnsignedInt(infoData.Length);
                block.WriteBytes(infoData);
            }

            return block;
        }

        /// <summary>
        /// Shared by both blocks. Because it uses useFreeId, records whose ids collide across the
        /// two blocks are all kept under distinct ids.
        /// </summary>
        private void parseDataBlock(FlashByteArray bytes)
        {
            while (bytes.BytesAreAvailable)
            {
                var infoLength = bytes.ReadUnsignedInt();
                var infoStart = bytes.Position;
                var infoData = new FlashByteArray();
                bytes.ReadBytes(infoData, infoStart, infoLength);
                // The record was copied to offset infoStart, so reading starts there.
                infoData.Position = infoStart;
                CreateInfoByByteArray(infoData, true);
            }
        }
    }
}
