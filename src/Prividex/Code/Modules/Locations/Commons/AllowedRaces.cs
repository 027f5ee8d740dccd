/*
 * Holds two race flags; Add sets one and Contains reads it back.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Modules.Locations.Commons
{
    public struct AllowedRaces
    {
        public bool Human { get; set; }
        public bool Dwarf { get; set; }

        /// <summary>
        /// Races other than Human and Dwarf throw. Because this is a struct, calling Add on a copy
        /// leaves the original unchanged.
        /// </summary>
        public void Add(Races race)
        {
            switch (race)
            {
                case Races.Human:
                    Human = true;
                    break;
                case Races.Dwarf:
                    Dwarf = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(race), race, null);
            }
        }

        /// <summary>
        /// Unknown races return false instead of throwing.
        /// </summary>
        public bool Contains(Races race)
        {
            return race switch
            {
                Races.Human => Human,
                Races.Dwarf => Dwarf,
                _ => false
            };
        }
    }
}
