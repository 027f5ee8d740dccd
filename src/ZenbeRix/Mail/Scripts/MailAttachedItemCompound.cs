/*
 * A slot in a mail attachment row that shows an attached item, a plain empty background, or an add
 * button. SetItemModel gives the model to the IItem component on Item and shows it. It can also
 * wire the delete button and pass the item's context button clicks on to OnItemClick. The delete
 * icon shows only while the pointer is over the slot, and only after SetItemModel was called with
 * withDelIcon true.
 */
using System;
using System.Security.Policy;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
	public class MailAttachedItemCompound : ConvergedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
	{
		public Image Bg;
		public GameObject Item;
		public Image AddIcon;
		public Image DelIcon;

		public event System.Action OnAddButtonClick;
		public event System.Action<IItem> OnDelButtonClick;
		public System.Action<IItem> OnItemClick;

		/// <summary>
		/// Only SetItemModel sets this, so on empty slots it stays false and hovering never shows
		/// the delete icon.
		/// </summary>
		private bool _withDelIcon = false;

		public void SetItemModel(IItemModel model, bool clickable, bool withDelIcon)
		{
			Item.GetComponent<IItem>().Model = model;
			Item.gameObject.SetActive(true);

			_withDelIcon = withDelIcon;
			if (_withDelIcon)
			{
				// The IItem is looked up when the button is clicked, and then handed to
				// OnDelButtonClick subscribers.
				DelIcon.GetComponent<Button>().onClick.AddListener(() =>
				{
					OnDelButtonClick?.Invoke(Item.GetComponent<IItem>());
				});
			}

			if (clickable)
			{
				Item.GetComponent<IItem>().ContextButtonClickNotifier.OnItemContextButtonClick += OnItemContextButtonClick;
			}
		}

		public void SetEmpty()
		{
			Bg.gameObject.SetActive(true);
		}

		public void SetFirstEmpty()
		{
			Bg.gameObject.SetActive(true);
			AddIcon.gameObject.SetActive(true);
			// The add button raises OnAddButtonClick with no argument.
			AddIcon.GetComponent<Button>().onClick.AddListener(() =>
			{
				OnAddButtonClick?.Invoke();
			});
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (_withDelIcon)
			{
				DelIcon.gameObject.SetActive(true);
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (_withDelIcon)
			{
				DelIcon.gameObject.SetActive(false);
			}
		}

		private void OnItemContextButtonClick(IItem item)
		{
			OnItemClick?.Invoke(item);
		}
	}
}
