/*
 * Registry of object types for one location, indexed by type id in a FlashArray. Unknown ids read
 * as null, which StaticObjectInfo checks before creating or falling back to the default type.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;
using UnityEngine;

namespace VelroLix.FlashRewrittenClassStructure.locations.statics
{
    public class StaticObjectTypesManager
    {
        public readonly int LocationId;

        public FlashArray Items { get; protected set; }

        public StaticObjectTypesManager(int locationId)
        {
            Items = new FlashArray();
            LocationId = locationId;
        }

        public StaticObjectType GetObjectType(uint typeId)
        {
            return (StaticObjectType) Items[typeId];
        }

        /// <summary>
        /// Logs an existing id but still replaces that entry with a blank type that has only its Id
        /// set.
        /// </summary>
        public StaticObjectType CreateObjectType(uint typeId)
        {
            if (Items[typeId] != null) TMLogger.instance.error($"StaticObjectTypesManager.CreateObjectType {typeId} already exist");
            var objectType = new StaticObjectType(null);
            objectType.Id = typeId;
            Items[typeId] = objectType;
            return objectType;
        }

        /// <summary>
        /// Creates the blank type with id 0 on first request, so later calls return the same
        /// instance.
        /// </summary>
        public StaticObjectType GetDefaultType()
        {
            if (Items[0] == null)
            {
                Items[0] = new StaticObjectType(null);
                ((StaticObjectType) Items[0]).Id = 0;
            }

            return (StaticObjectType) Items[0];
        }
    }
}
