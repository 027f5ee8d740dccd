/*
 * Draws small IMGUI rows, each a label beside one control, that report user changes through
 * callbacks; like any GUILayout code they must run inside OnGUI.
 */
using System;
using UnityEngine;

namespace VelroLix
{
	public static class GUILayoutUtilities
	{
		public static void DoInt(string label, int doedValue, Action<int> newValueSetter, Action onNewAfterValueSet = null)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(label);
			var newValue = GUILayout.TextField(doedValue.ToString());
			if (int.TryParse(newValue, out var parsedValue))
			{
				// Text that does not parse, or parses to the current value, calls nothing; a
				// change calls the setter first, then onNewAfterValueSet.
				if (parsedValue != doedValue)
				{
					newValueSetter(parsedValue);
					onNewAfterValueSet?.Invoke();
				}
			}
			
			GUILayout.EndHorizontal();
		}
		
		public static void LabeledButton(string label, string buttonLabel, Action callback)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(label);
			if (GUILayout.Button(buttonLabel))
			{
				callback?.Invoke();
			}
			GUILayout.EndHorizontal();
		}
	}
}
