/*
 * Fires the inspector-assigned UnityEvent as soon as a pointer is pressed on this UI object, not
 * when it is released.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace VelroLix
{
public class OnPointerDownButton : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private UnityEvent _onClick;

    public void OnPointerDown(PointerEventData eventData)
    {
        _onClick.Invoke();
    }
}
}
