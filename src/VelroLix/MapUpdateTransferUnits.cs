/*
 * Serializable data for map updates. A MapUpdateStruct holds a location id and an array of cells.
 * Each cell has a grid position, a status and the clients on it. MapUpdateUnityEvent carries a
 * single change as a status, a client, an int and a position.
 */
using System;
using UnityEngine.Events;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public struct MapCellInfoStruct
    {
        public Vector2Int Position;
        public MapCellStatus Status;
        public MapClientInfoStruct[] Clients;

        /// <summary>
        /// Equality and the hash use Position only, so two cells at the same grid point compare
        /// equal whatever their status or clients. For example, a HashSet treats a later cell at
        /// (3, 4) as a duplicate of an earlier one.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is MapCellInfoStruct @struct &&
                   Position.Equals(@struct.Position);
        }

        public override int GetHashCode()
        {
            return -425505606 + Position.GetHashCode();
        }

        public override string ToString() => string.Format("Position = {0}, Status = {1}", Position, Status);
    }

    [Serializable]
    public struct MapClientInfoStruct : ICloneable<MapClientInfoStruct>
    {
        public MapClientStatus Status;
        public int Id;
        public string Name;
        public int Art;
        public ActorRace Race;
        public int Level;
        public Gender Gender;

        public MapClientInfoStruct(MapClientStatus status, int id, string name, int art, ActorRace race, int level, Gender gender)
        {
            Status = status;
            Id = id;
            Name = name;
            Art = art;
            Race = race;
            Level = level;
            Gender = gender;
        }

        /// <summary>
        /// Returns a field-by-field copy built through the constructor.
        /// </summary>
        public MapClientInfoStruct Clone() => new MapClientInfoStruct(Status, Id, Name, Art, Race, Level, Gender);

        public override string ToString() => string.Format("Id: {0}, Name = {1}, Art = {2}, Race = {3}, Level = {4}, Gender = {5}. Status: {6}", Id, Name, Art, Race, Level, Gender, Status);
    }

    [Serializable]
    public struct MapUpdateStruct : IFailable
    {
        public bool Failed { get; set; }
        public int LocationId;
        public MapCellInfoStruct[] Infos;

        /// <summary>
        /// Infos defaults to null, so readers need to check it before use. Unlike the action result
        /// structs, Failed here can be set after construction.
        /// </summary>
        public MapUpdateStruct(bool failed = true, int locationId = 0, MapCellInfoStruct[] infos = null)
        {
            Failed = failed;
            LocationId = locationId;
            Infos = infos;
        }
    }

    [Serializable]
    public class MapUpdateUnityEvent : UnityEvent<MapCellStatus, MapClientInfoStruct, int, Vector2Int>
    {
    }
}
