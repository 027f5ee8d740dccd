/*
 * Carries the skill tree screen's shared state: the loaded books and tree data, the chosen school,
 * the available and selected spells, a level and a reset flag, all freely settable.
 */
using System.Collections.Generic;
using SkillTreeRace = Prividex.Code.Common.EnumsAndConstants.Races;

namespace ZenbeRix.Skills.Scripts
{
    public class SkillTreeModel
    {
        public List<Book> Books { get; set; }
        public Book Book { get; set; }
        public TreeRoot TreeRoot { get; set; }
        public SkillTree Tree { get; set; }
        public School School { get; set; }
        public Spell AvailableSpell { get; set; }
        public Spell SelectedSpell { get; set; }
        public int Level { get; set; }
        public bool IsResetingNow { get; set; }

        public SkillTreeRace Race
        {
            // Every branch, the fallback included, casts TreeRoot.RaceId, so the result does not
            // depend on Tree but needs TreeRoot to be set.
            get
            {
                switch (Tree)
                {
                    case SkillTree.Common:
                        return (SkillTreeRace)TreeRoot.RaceId;
                    case SkillTree.Element:
                        return (SkillTreeRace)TreeRoot.RaceId;
                    case SkillTree.Other:
                        return (SkillTreeRace)TreeRoot.RaceId;
                }

                return (SkillTreeRace)TreeRoot.RaceId;
            }
        }
    }
}
