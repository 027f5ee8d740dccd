/*
 * Describes one object placed on a location: identity and type, global position and size, texts,
 * timing bytes, link data and a per-name access zone map. It is a class, so LocationInfo and the
 * caller share each instance. SetDirty sets IsDirty and raises OnDirty, which LocationInfo
 * subscribes to in order to mark its location dirty. Equality covers every data field except
 * DebugInfo and IsDirty; AccessZone takes part by reference, since Dictionary keeps object's
 * reference equality, so a constructor-built object equals only objects sharing that same
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace VelroLix
{
    [Serializable]
    public class MapObjectsStruct
    {
        // properties
        #region Мета-данные, используемые клиентом
        public string DebugInfo;
        #endregion
        /// <summary>
        /// Derived on every read from ActionId: 0 gives true, any other id such as 5 gives false,
        /// so changing ActionId also changes this value and the hash.
        /// </summary>
        public bool IsAnimation                                                     => ActionId == 0;   
        public uint Id;
        public MapObjectTypeStruct Type;
        public int LocationId;
        public int X;       // global
        public int Y;       // global
        public int Width;
        public int Height;
        public int Rotation;
        public string Name;
        public string Description;
        public uint ActionId;
        public bool AlwaysShowAnimation;
        /// <summary>
        /// Both the access type and the zone map come from the constructor; the map is keyed by
        /// each zone pair's Name.
        /// </summary>
        public MapObjectAccessType AccessType;
        public Dictionary<string, AccessZonePair> AccessZone;
        public byte LayerId;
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
        /// Private setter: only SetDirty changes it, and only to true; no code in this class sets
        /// it back.
        /// </summary>
        public bool IsDirty                                                         { get; private set; } = false;

        #region Generated Code
        /// <summary>
        /// Leaves every field at its default, AccessZone and the strings null, and Type a zeroed
        /// struct.
        /// </summary>
        public MapObjectsStruct() { }
        /// <summary>
        /// Copies every argument as given, except the zone list, which becomes a new dictionary
        /// keyed by zone name. A null list throws NullReferenceException and two zones sharing a
        /// name make Add throw ArgumentException.
        /// </summary>
        public MapObjectsStruct(uint id, MapObjectTypeStruct type, int locationId, int x, int y, int width, int height, int rotation, string name, string description, uint actionId, bool alwaysShowAnimation, MapObjectAccessType accessType, List<AccessZonePair> accessZone, byte layerId, byte repeatDelayMin, byte repeatDelayMax, byte initDelayMin, byte initDelayMax, uint pathIconId, uint linkObjectId, byte linkObjectAction, bool allowHide, ActorRace raceId)
        {
            Id = id;
            Type = type;
            LocationId = locationId;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Rotation = rotation;
            Name = name;
            Description = description;
            ActionId = actionId;
            AlwaysShowAnimation = alwaysShowAnimation;
            AccessType = accessType;
            AccessZone = new Dictionary<string, AccessZonePair>();
            // An empty list yields an empty, non-null dictionary; zones are added in list order.
            for (int i = 0; i < accessZone.Count; i++) AccessZone.Add(accessZone[i].Name, accessZone[i]);            
            LayerId = layerId;
            RepeatDelayMin = repeatDelayMin;
            RepeatDelayMax = repeatDelayMax;
            InitDelayMin = initDelayMin;
            InitDelayMax = initDelayMax;
            PathIconId = pathIconId;
            LinkObjectId = linkObjectId;
            LinkObjectAction = linkObjectAction;
            AllowHide = allowHide;
            RaceId = raceId;
        }
        /// <summary>
        /// Type is compared through MapObjectTypeStruct's own Equals, that is field by field, while
        /// AccessZone equality is the dictionary reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is MapObjectsStruct @struct &&
                   IsAnimation == @struct.IsAnimation &&
                   Id == @struct.Id &&
                   EqualityComparer<MapObjectTypeStruct>.Default.Equals(Type, @struct.Type) &&
                   LocationId == @struct.LocationId &&
                   X == @struct.X &&
                   Y == @struct.Y &&
                   Width == @struct.Width &&
                   Height == @struct.Height &&
                   Rotation == @struct.Rotation &&
                   Name == @struct.Name &&
                   Description == @struct.Description &&
                   ActionId == @struct.ActionId &&
                   AlwaysShowAnimation == @struct.AlwaysShowAnimation &&
                   AccessType == @struct.AccessType &&
                   EqualityComparer<Dictionary<string, AccessZonePair>>.Default.Equals(AccessZone, @struct.AccessZone) &&
                   LayerId == @struct.LayerId &&
                   RepeatDelayMin == @struct.RepeatDelayMin &&
                   RepeatDelayMax == @struct.RepeatDelayMax &&
                   InitDelayMin == @struct.InitDelayMin &&
                   InitDelayMax == @struct.InitDelayMax &&
                   PathIconId == @struct.PathIconId &&
                   LinkObjectId == @struct.LinkObjectId &&
                   LinkObjectAction == @struct.LinkObjectAction &&
                   AllowHide == @struct.AllowHide &&
                   RaceId == @struct.RaceId;
        }

        /// <summary>
        /// Uses the same seed-times-multiplier fold as the type struct, over the same fields Equals
        /// reads, so equal objects hash alike. The hash reads mutable public fields, so changing X,
        /// Name or the like after the object is used as a hash key changes its hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -449605165;
            hashCode = hashCode * -1521134295 + IsAnimation.GetHashCode();
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + LocationId.GetHashCode();
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Width.GetHashCode();
            hashCode = hashCode * -1521134295 + Height.GetHashCode();
            hashCode = hashCode * -1521134295 + Rotation.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            hashCode = hashCode * -1521134295 + ActionId.GetHashCode();
            hashCode = hashCode * -1521134295 + AlwaysShowAnimation.GetHashCode();
            hashCode = hashCode * -1521134295 + AccessType.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Dictionary<string, AccessZonePair>>.Default.GetHashCode(AccessZone);
            hashCode = hashCode * -1521134295 + LayerId.GetHashCode();
            hashCode = hashCode * -1521134295 + RepeatDelayMin.GetHashCode();
            hashCode = hashCode * -1521134295 + RepeatDelayMax.GetHashCode();
            hashCode = hashCode * -1521134295 + InitDelayMin.GetHashCode();
            hashCode = hashCode * -1521134295 + InitDelayMax.GetHashCode();
            hashCode = hashCode * -1521134295 + PathIconId.GetHashCode();
            hashCode = hashCode * -1521134295 + LinkObjectId.GetHashCode();
            hashCode = hashCode * -1521134295 + LinkObjectAction.GetHashCode();
            hashCode = hashCode * -1521134295 + AllowHide.GetHashCode();
            hashCode = hashCode * -1521134295 + RaceId.GetHashCode();
            return hashCode;
        }
        #endregion

        /// <summary>
        /// LocationInfo attaches its handler here while the object is registered and detaches it
        /// when the list is replaced.
        /// </summary>
        public event Action OnDirty;
        /// <summary>
        /// The flag is set before the event fires, so handlers already see IsDirty as true; with no
        /// subscribers only the flag changes.
        /// </summary>
        public void SetDirty()
        {
            IsDirty = true;
            OnDirty?.Invoke();
        }
    }
}
