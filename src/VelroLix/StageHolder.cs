/*
 * MonoBehaviour that creates and exposes one FlashStage per component instance.
 */
using FlashSubstitutes.flash.display;
using UnityEngine;

namespace VelroLix
{
	public class StageHolder : MonoBehaviour
	{
		public FlashStage Stage { get; private set; } = new FlashStage();
	}
}
