/*
 * Describes one transition from a cell of a location to a cell of a destination location, with
 * byte coordinates, so each axis is limited to 0 to 255. Equality and the hash cover the six data
 * fields, not DebugInfo or IsDirty. SetDirty sets the flag and raises OnDirty, which LocationInfo
 * uses to mark the owning location dirty.
 */
using System;

namespace VelroLix
{
    [Serializable]
    public class MapTransitionsStruct
    {
        #region Мета-данные, используемые клиентом
        public string DebugInfo;
        #endregion

        public byte Id;
        public byte X;
        public byte Y;
        public uint DestinationLocId;
        public byte DestinationLocX;
        public byte DestinationLocY;
        public bool IsDirty { get; private set; } = false;

        #region Generated Code
        public MapTransitionsStruct() { }
        public MapTransitionsStruct(byte id, byte x, byte y, uint destinationLocId, byte destinationLocX, byte destinationLocY)
        {
            Id = id;
            X = x;
            Y = y;
            DestinationLocId = destinationLocId;
            DestinationLocX = destinationLocX;
            DestinationLocY = destinationLocY;
        }
        public override bool Equals(object obj)
        {
            // The type test also returns false for null, so the cast below cannot fail.
            if (!(obj is MapTransitionsStruct)) return false;

            MapTransitionsStruct mapTransitionsStruct = (MapTransitionsStruct)obj;

            return Id == mapTransitionsStruct.Id && X == mapTransitionsStruct.X && Y == mapTransitionsStruct.Y && DestinationLocId == mapTransitionsStruct.DestinationLocId && DestinationLocX == mapTransitionsStruct.DestinationLocX && DestinationLocY == mapTransitionsStruct.DestinationLocY;
        }

        /// <summary>
        /// Same seed-and-multiplier fold over the six fields Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1770747808;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + DestinationLocId.GetHashCode();
            hashCode = hashCode * -1521134295 + DestinationLocX.GetHashCode();
            hashCode = hashCode * -1521134295 + DestinationLocY.GetHashCode();
            return hashCode;
        }
        #endregion

        public event Action OnDirty;
        /// <summary>
        /// Sets the flag first, then notifies; subscribers are added and removed by
        /// LocationInfo.SetTransitions.
        /// </summary>
        public void SetDirty()
        {
            IsDirty = true;
            OnDirty?.Invoke();
        }
    }
}
