/*
 * Base for a dropdown entry that shows one data value and signals activation through OnTrigger,
 * which InvokeTrigger raises.
 */
using System;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine.EventSystems;

namespace com.rensavik.Unity.UI.Dropdown
{
	public abstract class AbstractDropdownItem<TData> : UIBehaviour, IPoolResettable
	{

		public abstract void SetData(TData itemData);

		public abstract TData GetData();

		public event Action OnTrigger;

		public void ResetByPool()
		{
			// Removes every listener, including the selection handler the dropdown attaches in
			// AddItem, so a reset item starts with none.
			OnTrigger = null;
		}

		public void AddTriggerListener(Action callback)
		{
			OnTrigger += callback;
		}

		public void InvokeTrigger()
		{
			OnTrigger?.Invoke();
		}
	}
}
