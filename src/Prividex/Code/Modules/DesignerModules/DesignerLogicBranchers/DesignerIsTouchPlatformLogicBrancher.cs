/*
 * Invokes the Action of either isTouchPlatform or isNotTouchPlatform in Start, by comparing
 * Platforms.IsTouch with the value field, which works as an inversion switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common;
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerIsTouchPlatformLogicBrancher : MonoBehaviour
	{
		[SerializeField] private bool value;
		
		[SerializeField] private BoolActionPair isTouchPlatform;
		[SerializeField] private BoolActionPair isNotTouchPlatform;

		private void Start()
		{
			// With value true a touch platform selects isTouchPlatform. With value false the keys
			// swap, so a touch platform (IsTouch true) selects isNotTouchPlatform.
			Dictionary<bool, BoolActionPair> dict = new Dictionary<bool, BoolActionPair>()
			{
				{value, isTouchPlatform},
				{!value, isNotTouchPlatform},
			};
			
			BoolActionPair toExecute = dict.First(kvSuchThatKeyEqualsValue => kvSuchThatKeyEqualsValue.Key == Platforms.IsTouch)
				.Value;
			
			toExecute.Action.Invoke();
		}
		
		[Serializable]
		private class BoolActionPair
		{
			[SerializeField] internal UnityEvent Action;
		}
	}
}
