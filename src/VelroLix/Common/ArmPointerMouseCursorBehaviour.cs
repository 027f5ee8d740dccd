/*
 * Shows a fixed gun cursor while the pointer is over this object and restores the regular cursor
 * on pointer exit, disable or destroy. The cursor controller is fetched once in Start from the
 * serialized convergence value, so the pointer and teardown callbacks depend on Start having run.
 * _cursorIsApplied makes the restore happen only after an apply, and only once.
 */
using UnityEngine;
using UnityEngine.UI;

using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;

using UnityEngine.EventSystems;

using UniRx;

namespace VelroLix.Common
{
	public class ArmPointerMouseCursorBehaviour : PointerMouseCursorBehaviour
	{
		private MouseCursors _cursor = MouseCursors.GunGreenQuarter;
		[SerializeField] private ConvergenceConnectorValue _convergence;
		private bool _cursorIsApplied;

		private IMouseCursorController _controllerCache;


		void Start()
		{
			_controllerCache = _convergence.Value.Ask<IMouseCursorController>();
		}

		protected override void onPointerEnter()
		{
			// With no Selectable on the object, the cursor always applies; with one, the
			// Selectable must be both active and interactable.
			var selectable = GetComponent<Selectable>();
			if (selectable == null || (selectable.IsActive() && selectable.IsInteractable()))
			{
				_cursorIsApplied = true;
				applyCursor();
			}
		}

		protected override void onMouseExit()
		{
			if (_cursorIsApplied == true)
			{
				_cursorIsApplied = false;
				_controllerCache.SetRegularCursorTo(MouseCursors.RegularCursor);
			}
		}


		protected override void OnDisable()
		{
			base.OnDisable();

			if (_cursorIsApplied == true)
			{
				_cursorIsApplied = false;
				_controllerCache.SetRegularCursorTo( MouseCursors.RegularCursor );
			}
		}
		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (_cursorIsApplied == true)
			{
				_cursorIsApplied = false;
				_controllerCache.SetRegularCursorTo(MouseCursors.RegularCursor);
			}
		}

		private void applyCursor()
		{
			_controllerCache.SetRegularCursorTo(_cursor);
		}
	}
}
