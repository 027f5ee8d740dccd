/*
 * A Button that also retints every TMP text beneath it after each state transition. Each text
 * takes its brightness (HSV value) and alpha from the state's tint, while keeping its own hue and
 * saturation. The texts are gathered before base.OnEnable runs, so any transition that call
 * triggers already finds them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Common.Utils {
	internal class ButtonWithTintSync : Button {
		private TMP_Text[] textFields;

		protected override void OnEnable () {
			textFields = GetComponentsInChildren<TMP_Text>();
			base.OnEnable();
		}

		protected override void DoStateTransition (SelectionState state, bool instant) {
			base.DoStateTransition(state, instant);
			Sync(state);
		}

		private void Sync (SelectionState selectionState) {
			Color targetColor;
			float h, v;
			switch (selectionState) {
				case SelectionState.Normal:
					targetColor = (colors.normalColor) * colors.colorMultiplier;
					Color.RGBToHSV(targetColor, out h, out _, out v);
					break;
				case SelectionState.Highlighted:
					targetColor = (colors.highlightedColor);
					Color.RGBToHSV(targetColor, out _, out h, out v);
					break;
				case SelectionState.Pressed:
					targetColor = (colors.pressedColor * colors.colorMultiplier);
					Color.RGBToHSV(targetColor, out h, out _, out v);
					break;
				case SelectionState.Selected:
					targetColor = (colors.selectedColor * colors.colorMultiplier);
					Color.RGBToHSV(targetColor, out _, out h, out v);
					break;
				case SelectionState.Disabled:
					targetColor = (colors.disabledColor * colors.colorMultiplier);
					Color.RGBToHSV((colors.disabledColor*colors.colorMultiplier), out h, out _, out v);
					break;
				default:
					throw new ArgumentOutOfRangeException(nameof(selectionState), selectionState, null);
			}

			// textFields stays null until the first OnEnable. For example, a disabled tint of 50%
			// grey with alpha 0.5 turns a pure red text into (0.5, 0, 0) with alpha 0.5.
			if (textFields != null) {
				foreach (TMP_Text textField in textFields) {
					// Hue and saturation are read back from the text's current color. So once a
					// state with value 0 turns a text black, later states can only bring it back
					// as grey.
					Color.RGBToHSV(textField.color, out var hTarget, out var sTarget,out _);
					var newColor = Color.HSVToRGB(hTarget, sTarget, v);
					newColor.a = targetColor.a;
					textField.color = newColor;
				}
			}
		}
	}
}
