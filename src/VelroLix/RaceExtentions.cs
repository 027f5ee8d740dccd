/*
 * Decides which actor races oppose each other and maps races to base races and display labels.
 */
namespace VelroLix
{
    public static class RaceExtentions
    {
        /// <summary>
        /// True when either order of the arguments passes the private check.
        /// </summary>
        public static bool IsRivalTo(this ActorRace race1, ActorRace race2) => isRivalTo(race1, race2) || isRivalTo(race2, race1);


        /// <summary>
        /// Mob opposes every other race, MobDwarf and MobHuman included. Other races are compared
        /// by base race, so MobHuman against Dwarf is a rivalry, while MobDwarf against Dwarf is
        /// not, and neither is None against anything but Mob.
        /// </summary>
        private static bool isRivalTo(ActorRace race1, ActorRace race2) {
            if (race1 == ActorRace.Mob && race2 != ActorRace.Mob) return true;
            if (race1 != ActorRace.Mob && race2 == ActorRace.Mob) return true;

            ActorRace br1 = race1.GetBaseRace();
            ActorRace br2 = race2.GetBaseRace();

            if (br1 == ActorRace.Human && br2 == ActorRace.Dwarf) return true;
            if (br1 == ActorRace.Dwarf && br2 == ActorRace.Human) return true;

            return false;
        }

        /// <summary>
        /// Only the two mob variants fold, to Dwarf and Human; every other value, Mob included, is
        /// its own base race.
        /// </summary>
        public static ActorRace GetBaseRace(this ActorRace race) {
            switch (race) {
                case ActorRace.MobDwarf: return ActorRace.Dwarf;
                case ActorRace.MobHuman: return ActorRace.Human;
            }
            return race;
        }

        public static string GetRaceString(this ActorRace race) {
            switch (race) {
                case ActorRace.None: return "Любая";
                case ActorRace.Dwarf: return "Гном";
                case ActorRace.Human: return "Хуман";
                case ActorRace.Mob: return "Моб";
                case ActorRace.MobDwarf: return "Моб гном";
                case ActorRace.MobHuman: return "Моб хум";
                // Any value outside the six listed throws, so a new race needs a label here.
                default: throw new System.ApplicationException(string.Format("{0}: Unknown race {1}", nameof(RaceExtentions), race));
            }
        }
    }
}
