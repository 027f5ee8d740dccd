/*
 * Serializable value type describing a kind of map object: an id, a name, two URL strings, title
 * and description texts and two flags, with Equals and GetHashCode built from all eight fields so
 * that two copies holding the same data compare equal.
 */
using System;
using System.Collections.Generic;

namespace VelroLix
{
    [Serializable]
    public struct MapObjectTypeStruct
    {
        public uint Id;
        public string Name;
        public string HitAreaUrlBase;
        public string IconUrl;
        public string Title;
        public string Description;
        public bool Reload;
        public bool NoQuest;

        public MapObjectTypeStruct(uint id, string name, string hitAreaUrlBase, string iconUrl, string title, string description, bool reload, bool noQuest)
        {
            Id = id;
            Name = name;
            HitAreaUrlBase = hitAreaUrlBase;
            IconUrl = iconUrl;
            Title = title;
            Description = description;
            Reload = reload;
            NoQuest = noQuest;
        }

        #region Generated Code
        /// <summary>
        /// Strings compare by content with ==, so two separately loaded types with identical text
        /// and ids are equal; null equals only null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is MapObjectTypeStruct @struct &&
                   Id == @struct.Id &&
                   Name == @struct.Name &&
                   HitAreaUrlBase == @struct.HitAreaUrlBase &&
                   IconUrl == @struct.IconUrl &&
                   Title == @struct.Title &&
                   Description == @struct.Description &&
                   Reload == @struct.Reload &&
                   NoQuest == @struct.NoQuest;
        }

        /// <summary>
        /// Starts from a fixed seed and folds in each field as hash * multiplier + fieldHash,
        /// wrapping on overflow in the default unchecked context. It uses the same eight fields as
        /// Equals, so equal values always hash alike; null strings contribute 0.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 818391318;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HitAreaUrlBase);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(IconUrl);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Title);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            hashCode = hashCode * -1521134295 + Reload.GetHashCode();
            hashCode = hashCode * -1521134295 + NoQuest.GetHashCode();
            return hashCode;
        }
        #endregion
    }
}
