/*
 * Opens the shared hint controller for the ability or buff model on this object when the mouse
 * pointer enters it, and closes it when the pointer leaves. isPointerOver records an open hover,
 * so losing focus, pausing, disabling or destroying the object still closes the hint without a
 * pointer-exit event.
 */
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;

using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.Battle.Battlefield.Abilities.Hint {
	internal class BattleAbilityAndBuffHintInvoker : ConvergedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
		private BattleAbilityAndBuffHintController	manager;
		private bool								isPointerOver;

		private IBattleAbilobuffModelHolder			abilityView;

		private void Start() {
			// In touch mode there is no hover, so the component disables itself. manager and
			// abilityView then stay null, and the resulting OnDisable call does nothing because
			// isPointerOver is still false.
			if (ApplicationConfig.IsTouchMode) {
				enabled = false;
				return;
			}
			abilityView = GetComponent<IBattleAbilobuffModelHolder>();
			MyAssert.IsNotNull(Convergence, "BattleAbilityAndBuffHintInvoker, Start, Convergence");
			manager = Convergence.Ask<BattleAbilityAndBuffHintController>();
		}

		public void OnPointerEnter(PointerEventData eventData) {
			MyAssert.IsNotNull(abilityView, "BattleAbilityAndBuffHintInvoker, OnPointerEnter, abilityView");
			var model = abilityView.GetModel;

			// Set even when the holder has no model yet, so a later exit or focus loss still sends
			// a close.
			isPointerOver = true;
			if (model != null) {
				MyAssert.IsNotNull(manager, "BattleAbilityAndBuffHintInvoker, OnPointerEnter, manager");
				manager.ShowHint(model);
			}
		}

		public void OnPointerExit (PointerEventData eventData) {
			// Closes whether or not a hint was shown on enter.
			isPointerOver = false;
			MyAssert.IsNotNull(manager, "BattleAbilityAndBuffHintInvoker, OnPointerExit, manager");
			manager.CloseHint();
		}

		private void OnApplicationFocus (bool hasFocus) {
			if (! hasFocus && isPointerOver) {
				MyAssert.IsNotNull(manager, "BattleAbilityAndBuffHintInvoker, OnApplicationFocus, manager");
				manager.CloseHint();
				isPointerOver = false;
			}
		}

		private void OnApplicationPause (bool pauseStatus) {
			if (pauseStatus && isPointerOver) {
				MyAssert.IsNotNull(manager, "BattleAbilityAndBuffHintInvoker, OnApplicationPause, manager");
				manager.CloseHint();
				isPointerOver = false;
			}
		}

		private void OnDisable () {
			if (isPointerOver) {
				MyAssert.IsNotNull(manager, "BattleAbilityAndBuffHintInvoker, OnDisable, manager");
				manager.CloseHint();
				isPointerOver = false;
			}
		}

		protected override void OnDestroy () {
			base.OnDestroy();
			if (isPointerOver) {
				MyAssert.IsNotNull(manager, "BattleAbilityAndBuffHintInvoker, OnDestroy, manager");
				manager.CloseHint();
				isPointerOver = false;
			}
		}
	}
}
