/*
 * On each fast update in which the mouse lies inside the given RectTransform, seen through the
 * main camera, publishes a unit on the out-of-scope value for subscribers to react to.
 */
using Prividex.Code.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

namespace VelroLix
{
    public class SpriteRendererInputModuleOutOfScopeArea : FastUpdatableMonoBehaviour
    {
        [SerializeField] private UnitReactiveStatelessValue _outOfScope;
        
        [SerializeField] private RectTransform _rectTransform;

        protected override void FastUpdate()
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, Input.mousePosition, Camera.main))
            {
                _outOfScope.Publish.Invoke(Unit.Default);
            }
        }
    }
}
