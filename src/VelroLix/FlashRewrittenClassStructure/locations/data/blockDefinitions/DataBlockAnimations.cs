/*
 * Parses records exactly as DataBlockObjects does, but registers under the Animations id, so
 * animation records go to the same object manager.
 */
using VelroLix.FlashRewrittenClassStructure.locations.statics;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockAnimations : DataBlockObjects
    {
        protected sealed override DataBlockId _dataBlockId => DataBlockId.Animations;

        public DataBlockAnimations(StaticObjectsManager staticObjectsManager, StaticObjectTypesManager staticObjectTypesManager)
            : base(staticObjectsManager, staticObjectTypesManager)
        {
        }
    }
}
