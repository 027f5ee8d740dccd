using System.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace ZenbeRix.Skills.Scripts
{
    /// <summary>
    /// The skills window: loads the player's skill tree from the game data's spells link and hands its model (the
    /// tree's first school) to the available and the selected spells; a spell's timer running out loads it again.
    /// </summary>
    public class SkillsTreeMainCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private SkillsTreeAvailableSpellsCompound availableSpells;
        [SerializeField] private SkillTreeSelectedSpellsCompound selectedSpells;

        private void Start()
        {
            availableSpells.OnSpellTimerFinished += Load;
            Load();
        }

        private void Load()
        {
            Convergence.Ask<XmlDataProvider>().FetchAsync(Convergence.Ask<IGameModelProvider>().GetGameModel().SpellsLink, xDocument =>
            {
                if (this == null) return;
                var root = (TreeRoot)new XmlSerializer(typeof(TreeRoot)).Deserialize(xDocument.CreateReader());
                var model = new SkillTreeModel { TreeRoot = root, School = root.Schools?.FirstOrDefault() };
                availableSpells.UpdateView(model);
                selectedSpells.UpdateView(model);
            }, error => Debug.LogError("Skills: the skill tree failed to load. " + error));
        }
    }
}
