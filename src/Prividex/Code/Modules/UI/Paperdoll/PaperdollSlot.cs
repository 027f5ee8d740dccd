/*
 * Tags a slot object with a slot type set in the inspector; SlotTypes numbers its values
 * explicitly, with Unset as zero.
 */
using UnityEngine;

namespace Prividex.Code.Modules.UI.Paperdoll {
	public class PaperdollSlot : MonoBehaviour {
		[SerializeField]
		private SlotTypes slotType;
		
		public SlotTypes SlotType => slotType;
	}

	public enum SlotTypes {
		Unset = 0,
		Head = 1,
		BodyArmor = 2,
		BodyUnderwear = 3,
		Legs = 4,
		Feet = 5,
		Pet = 6,
		LeftHand = 7,
		Ammo = 8,
		RightHand = 9,
		Bag = 10,
		Ring1 = 11,
		Ring2 = 12,
		Shoulder = 13,
		Neck = 14,
		Gloves = 15,
	}
}
