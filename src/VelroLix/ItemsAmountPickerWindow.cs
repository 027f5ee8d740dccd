/*
 * A window for choosing how many items of a stack to take. It shows a pooled copy of the item and
 * a numeric stepper, then raises OnAmountPicked with the chosen amount or OnCanceled, and destroys
 * itself in either case. The Item setter fetches the display item from a factory resolved through
 * _convergence only on its first assignment; later assignments only swap the model. Stepper
 * changes are mirrored into _amount, and destroying the window returns the display item to its
 * pool.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VelroLix
{
	public class ItemsAmountPickerWindow : MonoBehaviour
	{
		public IntUnityEvent OnAmountPicked = new IntUnityEvent();

		public UnityEvent OnCanceled = new UnityEvent();

		[SerializeField]
		private Button _okButton;

		[SerializeField]
		private Button _cancelButton;

		[SerializeField]
		private Button _cancelCanvas;

		[SerializeField]
		private NumericStepper _numericStepper;

		[SerializeField]
		private Transform _itemParent;

		[SerializeField]
		private ConvergenceConnectorValue _convergence;

		private IItem _item;

		/// <summary>
		/// Last value reported by the stepper, starting at 1. It is also passed as the stepper's
		/// current value on every Item assignment, so a reused window starts from the previous
		/// pick.
		/// </summary>
		private int _amount = 1;

		public IItem Item
		{
			get => _item;
			set
			{
				// The display item is produced only once; reassigning Item reuses it and copies in
				// the new model.
				if (_item == null)
				{
					IItemsFactory itemsFactory = _convergence.Value.Ask<IItemsFactory>();
					_item = itemsFactory.ProduceRegularItemFromPool();
					_item.GameObject.transform.SetParent(_itemParent);
					_item.GameObject.transform.localPosition = Vector3.zero;
					_item.GameObject.transform.localRotation = Quaternion.identity;
					_item.GameObject.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
				}

				_item.Model = value.Model;
				// Passes 1 and the new stack's amount together with the current _amount, so the
				// stepper range follows the clicked stack.
				_numericStepper.SetValues(1, value.Model.Amount, _amount, 1);
			}
		}

		private void Start()
		{
			// Both the cancel button and the canvas button dismiss the window through the same
			// handler.
			_numericStepper.OnValueChange += onAmountChanged;
			_okButton.onClick.AddListener(onOkClicked);
			_cancelButton.onClick.AddListener(onCancelClicked);
			_cancelCanvas.onClick.AddListener(onCancelClicked);
		}

		private void OnDestroy()
		{
			// Runs however the window is destroyed, whether by OK, by cancel or by the owner, so
			// the pooled display item goes back to its pool.
			if (_item != null)
				_item.ReleaseToPool();
		}

		void onCancelClicked()
		{
			OnCanceled?.Invoke();
			Destroy(gameObject);
		}

		void onOkClicked()
		{
			// Sends _amount; pressing OK without touching the stepper sends whatever value _amount
			// held.
			OnAmountPicked?.Invoke(_amount);
			Destroy(gameObject);
		}

		void onAmountChanged(int newAmount)
			=> _amount = newAmount;
	}
}
