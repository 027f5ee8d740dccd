/*
 * An editor for a money sum split across gold, silver and copper wheels, where 100 copper make 1
 * silver and 100 silver make 1 gold. SetValue splits a copper total across the wheels, and OK
 * recombines them into one total for OnOk. Start wires the buttons and subscribes carry handlers,
 * so a lower wheel at 100 or more pushes its surplus into the next wheel up.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
	public class MoneyPickerWindow : MonoBehaviour
	{
		public event Action<int> OnOk;

		public event Action OnCancel;

		public event Action OnClose;

		[SerializeField]
		private IntegerWheel _gold;

		[SerializeField]
		private IntegerWheel _silver;

		[SerializeField]
		private IntegerWheel _copper;

		[SerializeField]
		private IntegerWheel _tooth1;

		[SerializeField]
		private IntegerWheel _tooth2;

		[SerializeField]
		private IntegerWheel _tooth3;

		[SerializeField]
		private Button _okButton;

		[SerializeField]
		private Button _cancelButton;

		[SerializeField]
		private Button _closeButton;

		public void SetValue(int amount)
		{
			// For example, 123456 splits into gold 12, silver 34 and copper 56.
			_gold.Value = amount / 10000;
			_silver.Value = (amount % 10000) / 100;
			_copper.Value = amount % 100;
		}

		private void Start()
		{
			_okButton.OnClickAsObservable().Subscribe(_ =>
			{
				// This is the inverse of SetValue: 12*10000 + 34*100 + 56 gives 123456.
				int value = _gold.Value * 10000;
				value += _silver.Value * 100;
				value += _copper.Value;
				OnOk?.Invoke(value);
			});

			_cancelButton.OnClickAsObservable().Subscribe(_ => OnCancel?.Invoke());
			_closeButton.OnClickAsObservable().Subscribe(_ => OnClose?.Invoke());

			_copper.ReactiveValue.Subscribe(copper =>
			{
				// For example, copper 250 gives a transfer of 2, adds 2 silver and resets copper
				// to 50. A value under 100 gives a transfer of 0 and changes nothing.
				int transfer = copper / 100;
				copper %= 100;

				if (transfer > 0)
				{
					_silver.Value += transfer;
					_copper.Value = copper;
				}
			});

			_silver.ReactiveValue.Subscribe(silver =>
			{
				// This works like the copper carry, so a copper overflow that pushes silver past
				// 99 cascades into gold.
				int transfer = silver / 100;
				silver %= 100;

				if (transfer > 0)
				{
					_gold.Value += transfer;
					_silver.Value = silver;
				}
			});
		}
	}
}
