/*
 * Holds the inspector references that ColosseumEntryContent reads. The two sub-objects are toggled
 * by each status reply, and the four flags are toggled by the player's race. The Timer and
 * EntryNumber texts serve as templates holding %time% and %entry_id%. TeamMemberPrefab is
 * instantiated under TeamMembersContainer, one row per user.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.Colosseum
{
    internal class ColosseumEntryContentBindings : MonoBehaviour
    {
        [SerializeField]
        internal GameObject EnteredSub;

        [SerializeField]
        internal GameObject NotEnteredSub;

        [SerializeField]
        internal Toggle FightWithGhostsToggle;

        [SerializeField]
        internal Button EnterButton;

        [SerializeField]
        internal GameObject LeftHumanFlag;

        [SerializeField]
        internal GameObject LeftDwarfFlag;

        [SerializeField]
        internal GameObject RightHumanFlag;

        [SerializeField]
        internal GameObject RightDwarfFlag;

        [SerializeField]
        internal TextMeshProUGUI EntryNumber;

        [SerializeField]
        internal TextMeshProUGUI MyTeamMembersCount;

        [SerializeField]
        internal TextMeshProUGUI OpponentTeamMembersCount;

        [SerializeField]
        internal TextMeshProUGUI Timer;

        [SerializeField]
        internal ColosseumEntryTeamMember TeamMemberPrefab;

        [SerializeField]
        internal GameObject TeamMembersContainer;
    }
}
