/*
 * Lets a player-list tab be clicked to open its list, or held to drag it into a new order. A press
 * starts a 1.5 second wait, and leaving the button or releasing the mouse first cancels it. In
 * move mode a faded copy marks the target slot while Update drags the real tab, auto-scrolls and
 * clamps it. On release the tab takes the copy's slot and the order change is announced.
 */
namespace VelroLix
{
	using com.rensavik.Unity.Converged;
	using Prividex.Code.Common.UI.MyUnityUI;
	using System;
	using System.Collections;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class ListsOfPlayersTabButtonPresenter : ConvergedMonoBehaviour
	{
		public ListOfPlayerTab Channel;

		[SerializeField] private ListsOfPlayersFullView _controller;
		[SerializeField] private RectTransform _ownTransform;
		[SerializeField] private ListsOfPlayersTabRealButton _button;
		[SerializeField] private MyScrollRect _scrollRect;
		[SerializeField] private RectTransform _scrollContent;

		/// <summary>
		/// Static, so one handler hears reorders from every tab; it is raised once per finished
		/// drag.
		/// </summary>
		public static event Action OnNeedSaveTabsOrder;

		private RectTransform _parentRect;

		private Coroutine _pauseCoroutine;
		private bool _moveMode = false;
		private bool _waitMode = false;

		/// <summary>
		/// Translucent clone of this tab that holds its target slot in the layout during a drag; it
		/// exists only in move mode.
		/// </summary>
		private GameObject _falseTab;

		private void Start()
		{
			_parentRect = transform.parent.GetComponent<RectTransform>();
			_button.OnPointerDownEvent += OnPointerDown;
			_button.OnPointerExitEvent += OnPointerExit;
		}

		public void ButtonClicked()
		{
			// Clicks are ignored while a drag is in progress.
			if (_moveMode)
			{
				return;
			}

			_controller.OpenListContent((int)Channel);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			_waitMode = true;
			_pauseCoroutine = StartCoroutine(Pause(1.5f, () =>
			{
				_moveMode = true;
				_waitMode = false;
				SetOnMoveMode();
			}));
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (_waitMode)
			{
				StopCoroutine(_pauseCoroutine);
				_waitMode = false;
			}
		}

		private void Update()
		{
			if (Input.GetMouseButton(0) && _moveMode)
			{
				Vector3 pointerPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				transform.position = new Vector3(transform.position.x, pointerPosition.y, transform.position.z);

				float scrollableHeight = _scrollContent.sizeDelta.y;
				if (scrollableHeight > 0f)
				{
					_scrollRect.vertical = false;
					float contentY = _scrollContent.localPosition.y;
					float bottomOffset = _scrollContent.rect.height - scrollableHeight + contentY;

					// When the tab is above the visible top, the content scrolls down by one unit
					// per frame and never goes below zero.
					if (transform.localPosition.y > -contentY - _ownTransform.rect.height)
					{
						if (_scrollContent.localPosition.y > 0f)
						{
							_scrollContent.localPosition = new Vector3(_scrollContent.localPosition.x, _scrollContent.localPosition.y - 1f, _scrollContent.localPosition.z);
						}
						if (_scrollContent.localPosition.y < 0f)
						{
							_scrollContent.localPosition = new Vector3(_scrollContent.localPosition.x, 0f, _scrollContent.localPosition.z);
						}
					}
					else if (transform.localPosition.y < -bottomOffset + _ownTransform.rect.height)
					{
						// When the tab is near the visible bottom, the content scrolls up by one
						// unit per frame, capped at scrollableHeight.
						if (_scrollContent.localPosition.y < scrollableHeight)
						{
							_scrollContent.localPosition = new Vector3(_scrollContent.localPosition.x, _scrollContent.localPosition.y + 1f, _scrollContent.localPosition.z);
						}
						if (_scrollContent.localPosition.y > scrollableHeight)
						{
							_scrollContent.localPosition = new Vector3(_scrollContent.localPosition.x, scrollableHeight, _scrollContent.localPosition.z);
						}
					}
				}

				// Keeps the tab's centre within the parent: with a 40-high tab in a 400-high
				// parent, y stays between −20 and −380.
				if (transform.localPosition.y > -_ownTransform.rect.height / 2f)
				{
					transform.localPosition = new Vector3(transform.localPosition.x, -_ownTransform.rect.height / 2f, transform.localPosition.z);
				}
				else if (Math.Abs(transform.localPosition.y) > _parentRect.rect.height - _ownTransform.rect.height / 2f)
				{
					transform.localPosition = new Vector3(transform.localPosition.x, -_parentRect.rect.height + _ownTransform.rect.height / 2f, transform.localPosition.z);
				}

				// The slot index is the row under the tab: y −100 with 40-high rows gives 2.5,
				// which is truncated to slot 2.
				_falseTab.transform.SetSiblingIndex((int)(Math.Abs(transform.localPosition.y) / _ownTransform.rect.height));
			}

			else if (!Input.GetMouseButton(0) && _waitMode)
			{
				StopCoroutine(_pauseCoroutine);
				_waitMode = false;
			}

			else if (!Input.GetMouseButton(0) && _moveMode)
			{
				StopCoroutine(_pauseCoroutine);
				_moveMode = false;

				// On drop the tab rejoins the layout at the placeholder's index before the
				// placeholder is removed.
				GetComponent<UnityEngine.UI.LayoutElement>().ignoreLayout = false;
				transform.SetSiblingIndex(_falseTab.transform.GetSiblingIndex());
				_falseTab.transform.SetParent(transform);
				Destroy(_falseTab);
				_scrollRect.vertical = true;

				OnNeedSaveTabsOrder?.Invoke();
			}
		}

		private void SetOnMoveMode()
		{
			// The clone copies this tab's components and takes its current index, so the slot the
			// tab left stays filled.
			_falseTab = Instantiate(gameObject, _scrollContent);
			_falseTab.transform.SetSiblingIndex(transform.GetSiblingIndex());
			_falseTab.GetComponent<CanvasGroup>().alpha = 0.3f;

			UnityEngine.UI.LayoutElement layoutElement;
			// Ignoring layout frees the real tab to follow the pointer, and moving it last draws
			// it above its siblings.
			if (TryGetComponent<UnityEngine.UI.LayoutElement>(out layoutElement))
			{
				layoutElement.ignoreLayout = true;
			}
			else
			{
				gameObject.AddComponent<UnityEngine.UI.LayoutElement>().ignoreLayout = true;
			}

			transform.SetAsLastSibling();
		}

		private IEnumerator Pause(float seconds, Action onComplete)
		{
			yield return new WaitForSeconds(seconds);
			onComplete?.Invoke();
		}
	}
}
