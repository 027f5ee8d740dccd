/*
 * Immutable result records for location actions. Each struct exposes a Failed flag through
 * IFailable plus readonly payload fields that are set once in its constructor. Every constructor
 * defaults failed to true, so a caller must pass failed: false explicitly to produce a successful
 * value. MapInfoStruct also exposes a QueryId through IDistinguishableSocketServerAnswer.
 * PlayerStatusStruct alone overrides ToString.
 */
using UnityEngine;

namespace VelroLix
{
    public struct LocationChangeStruct : IFailable
    {
        private readonly bool _failed;

        public bool Failed { get => _failed; }
        public readonly int LocationId;
        public readonly int X;
        public readonly int Y;
        public readonly int Timeout;

        /// <summary>
        /// Every numeric parameter defaults to zero. Note that new LocationChangeStruct() with no
        /// arguments binds to the struct's implicit parameterless constructor instead of this one,
        /// so it leaves Failed false.
        /// </summary>
        public LocationChangeStruct(bool failed = true, int locationId = 0, int x = 0, int y = 0, int timeout = 0)
        {
            this._failed = failed;
            LocationId = locationId;
            X = x;
            Y = y;
            Timeout = timeout;
        }
    }

    public struct MapInfoStruct : IFailable, IDistinguishableSocketServerAnswer
    {
        private readonly int _queryId;
        private readonly bool _failed;

        public int QueryId { get => _queryId; }
        public bool Failed { get => _failed; }
        public readonly int LocationId;
        public readonly string LocationName;
        public readonly int BuildTime;

        /// <summary>
        /// Follows the same failure-by-default rule. LocationName defaults to an empty string
        /// rather than null.
        /// </summary>
        public MapInfoStruct(bool failed = true, int queryId = 0, int locationId = 0, string locationName = "", int buildTime = 0)
        {
            this._failed = failed;
            this._queryId = queryId;
            LocationId = locationId;
            LocationName = locationName;
            BuildTime = buildTime;
        }
    }

    public struct MoveStruct : IFailable
    {
        private readonly bool _failed;

        public bool Failed { get => _failed; }
        public readonly int X;
        public readonly int Y;
        public readonly int Timeout;

        public MoveStruct(bool failed = true, int x = 0, int y = 0, int timeout = 0)
        {
            this._failed = failed;
            X = x;
            Y = y;
            Timeout = timeout;
        }
    }

    public struct PlayerInfoStruct : IFailable
    {
        private readonly bool _failed;

        public bool Failed { get => _failed; }
        public readonly int Id;
        public readonly int RaceId;
        public readonly int Level;
        public readonly int Gender;
        public readonly string Nick;

        /// <summary>
        /// Nick defaults to an empty string, and the id, race, level and gender values default to
        /// zero.
        /// </summary>
        public PlayerInfoStruct(bool failed = true, int id = 0, int raceId = 0, int level = 0, int gender = 0, string nick = "")
        {
            this._failed = failed;
            Id = id;
            RaceId = raceId;
            Level = level;
            Gender = gender;
            Nick = nick;
        }
    }

    public struct PlayerStatusStruct : IFailable
    {
        private readonly bool _failed;

        public bool Failed { get => _failed; }
        public readonly int LocationId;
        public readonly int X;
        public readonly int Y;
        public readonly int Timeout;

        public PlayerStatusStruct(bool failed = true, int locationId = 0, int x = 0, int y = 0, int timeout = 0)
        {
            this._failed = failed;
            LocationId = locationId;
            X = x;
            Y = y;
            Timeout = timeout;
        }

        /// <summary>
        /// Writes every field as a name = value pair, including the raw failure flag, e.g. "_failed
        /// = False, LocationId = 3, X = 10, Y = 4, Timeout = 0".
        /// </summary>
        public override string ToString() => string.Format("_failed = {0}, LocationId = {1}, X = {2}, Y = {3}, Timeout = {4}", _failed, LocationId, X, Y, Timeout);
    }
}
