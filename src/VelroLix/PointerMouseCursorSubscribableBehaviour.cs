/*
 * Exposes the pointer enter, hover and exit hooks of PointerMouseCursorBehaviour as
 * inspector-assigned UnityEvents; hover fires on entry and then every fast update while over.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VelroLix
{
public class PointerMouseCursorSubscribableBehaviour : PointerMouseCursorBehaviour
{
        [SerializeField]UnityEvent _onMouseEnter;
        [SerializeField]UnityEvent _onMouseOver;
        [SerializeField]UnityEvent _onMouseExit;

        protected override void onPointerEnter() => _onMouseEnter.Invoke();

        protected override void onMouseOver() => _onMouseOver.Invoke();

        protected override void onMouseExit() => _onMouseExit.Invoke();
}
}
