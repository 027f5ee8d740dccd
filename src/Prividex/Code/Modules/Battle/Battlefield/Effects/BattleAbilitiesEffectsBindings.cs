/*
 * Scene references for effect playback: the capsule prefab and the two parents that place effects
 * under or over chips.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects
{
    class BattleAbilitiesEffectsBindings : MonoBehaviour
	{
		[SerializeField] internal BattleAbilityEffectCapsule effectCapsulePrefab;
		[SerializeField] internal Transform containerUnderChips;
		[SerializeField] internal Transform containerOverChips;
	}
}
