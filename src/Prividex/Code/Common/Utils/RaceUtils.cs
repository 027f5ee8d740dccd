/*
 * Compares two Races values after shifting any value of 3 or more down by 3, so 4 and 1 compare
 * equal.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Utils
{
    public static class RaceUtils
    {
        public static bool CompareRacesBotwise(Races raceOne, Races raceTwo)
        {
            if ((int)raceOne >= 3)
            {
                raceOne -= 3;
            }
            if ((int)raceTwo >= 3)
            {
                raceTwo -= 3;
            }
            return raceOne == raceTwo;
        }
    }
}
