/*
 * Parses the Objects block: a run of records, each a uint length followed by that many bytes. Each
 * record is handed to StaticObjectsManager.CreateInfoByByteArray with useFreeId false, so a record
 * whose Id is already present replaces the manager's entry. The infos are also kept in
 * LoadedObjects in read order.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.locations.statics;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockObjects : ILocationDataBlock
    {
        private StaticObjectTypesManager _staticObjectTypesManager;

        private StaticObjectsManager _staticObjectsManager;

        public FlashArray LoadedObjects { get; private set; }

        protected virtual DataBlockId _dataBlockId => DataBlockId.Objects;

        DataBlockId ILocationDataBlock.LocationDataBlockId => _dataBlockId;

        public DataBlockObjects(StaticObjectsManager staticObjectsManager, StaticObjectTypesManager staticObjectTypesManager)
        {
            _staticObjectTypesManager = staticObjectTypesManager;
            _staticObjectsManager = staticObjectsManager;
        }

        void ILocationDataBlock.ParseDataBlock(FlashByteArray data)
        {
            LoadedObjects = new FlashArray();
            while (data.BytesAreAvailable)
            {
                var objectInfoLength = data.ReadUnsignedInt();
                var objectInfoStart = data.Position;
                var objectInfoByteArray = new FlashByteArray();
                // The record is copied to the same offset, objectInfoStart, in the new array,
                // which is why the read position is then set to that offset rather than zero.
                data.ReadBytes(objectInfoByteArray, objectInfoStart, objectInfoLength);
                objectInfoByteArray.Position = objectInfoStart;
                var objectInfo = _staticObjectsManager.CreateInfoByByteArray(objectInfoByteArray, false);
                LoadedObjects.Push(objectInfo);
            }
        }
    }
}
