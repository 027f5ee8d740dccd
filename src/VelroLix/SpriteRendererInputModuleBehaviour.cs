/*
 * Each fast update, unless the optional disabler is set, checks whether the mouse lies inside a
 * RectTransform as seen by the main camera. It fires the hover event if so and the out event
 * otherwise, on every update and not only on change.
 */
using Prividex.Code.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VelroLix
{
    public class SpriteRendererInputModuleBehaviour : FastUpdatableMonoBehaviour
    {
        [SerializeField] private UnityEvent _onHover;
        [SerializeField] private UnityEvent _onOut;

        [SerializeField] private RectTransform _rectTransform;
        [SerializeField] private BoolValue _disabler;

        protected override void FastUpdate()
        {
            if (_disabler != null && _disabler.Value) 
                return;
                    
            if (RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, Input.mousePosition, Camera.main))
                _onHover.Invoke();
            else
               _onOut.Invoke();
        }
    }
}
