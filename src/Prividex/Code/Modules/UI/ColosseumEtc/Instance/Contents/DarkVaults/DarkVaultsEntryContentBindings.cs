/*
 * Holds the serialized scene references that DarkVaultsEntryContent reads and writes; it has no
 * logic of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.DarkVaults
{
    internal class DarkVaultsEntryContentBindings : MonoBehaviour
    {
        /// <summary>
        /// The entered and not-entered groups are toggled as opposites from each status, and each
        /// group has its own pair of member count labels.
        /// </summary>
        [SerializeField] internal GameObject EnteredSub = default!;
        [SerializeField] internal GameObject NotEnteredSub = default!;
        [SerializeField] internal GameObject VacancyIndicator = default!;
        [SerializeField] internal GameObject NoVacancyIndicator = default!;
        [SerializeField] internal GameObject SlotsRoot = default!;
        [SerializeField] internal GameObject BuySlotButtonRoot = default!;
        [SerializeField] internal TextMeshProUGUI MaximumTeamSize = default!;
        [SerializeField] internal TextMeshProUGUI NotEnteredDwarfsMembersCount = default!;
        [SerializeField] internal TextMeshProUGUI NotEnteredHumansMembersCount = default!;
        [SerializeField] internal TextMeshProUGUI EnteredDwarfsMembersCount = default!;
        [SerializeField] internal TextMeshProUGUI EnteredHumansMembersCount = default!;
        /// <summary>
        /// Timer, AvailableSlotsText and MaximumTeamSize start out holding template text with
        /// placeholders, which the content reads once in Start.
        /// </summary>
        [SerializeField] internal TextMeshProUGUI Timer = default!;
        [SerializeField] internal TextMeshProUGUI AvailableSlotsText = default!;
        [SerializeField] internal Button EnterButton = default!;
        [SerializeField] internal Button BuySlotButton = default!;
        /// <summary>
        /// This prefab is opened as a dialog when the buy slot button is clicked.
        /// </summary>
        [SerializeField] internal BuyVaultSlot BuySlotPrefab = default!;
    }
}
