/*
 * Shifts a UI element's anchored position by half a unit on each axis where its size differs from
 * the master canvas by an odd amount, always starting from the position captured at Start. The
 * canvas rectangle is either pushed by the parent PositionCorrectionMaster or pulled by this
 * component. It is pulled at Start, after one frame, or on every registry update when
 * continuousCorrection is set.
 */
using Prividex.Code.Common;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.PositionCorrection.Abstractions;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;


namespace Prividex.Code.Modules.UI.PositionCorrection
{
    [RequireComponent(typeof(RectTransform))]
    public class PositionCorrectionSlave : AbstractPositionCorrectionSlave
    {
        [SerializeField]
        bool horizontal = true;
        [SerializeField]
        bool vertical = true;
        [SerializeField]
        bool continuousCorrection = true;
        [SerializeField]
        bool skipOneFrameBeforeCorrection = true;

        Vector3 originalPosition;
        RectTransform rectTransform;
        PositionCorrectionMaster master;

        public override event System.Action OnPositionUpdate;


        protected override void OnEnable()
        {
            base.OnEnable();

            // This is paired with the unregister in OnDisable. UpdatePosition also checks enabled,
            // so calls that arrive while the component is disabled change nothing.
            MainConvergence.Ask<com.rensavik.Unity.MyUpdate.Abstractions.IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            MainConvergence.Ask<com.rensavik.Unity.MyUpdate.Abstractions.IMyUpdateRegistry>().UnregisterUpdateFunction(MyUpdate);
        }

        protected override void Start()
        {
            base.Start();

            if (ApplicationConfig.IsTouchMode)
            {
                // In touch mode rectTransform stays null, which turns every later UpdatePosition
                // call, including those from MyUpdate and the master, into a no-op.
                return;
            }

            rectTransform = (RectTransform)transform;
            // Offsets are always added to this stored value rather than to the current position,
            // so repeated corrections never accumulate.
            originalPosition = (Vector3)rectTransform.anchoredPosition;

            master = GetComponentInParent<PositionCorrectionMaster>();

            if (!continuousCorrection)
            {
                if (skipOneFrameBeforeCorrection)
                {
                    StartCoroutine(RunAtFirstFrameLateUpdate());
                }
                else
                {
                    UpdatePosition(GetDimensionsFromMaster());
                }
            }
            else
            {
                UpdatePosition(GetDimensionsFromMaster());
            }
        }

        void MyUpdate() { 
            if (continuousCorrection)
            {
                UpdatePosition(GetDimensionsFromMaster());
            }
        }

        Rect GetDimensionsFromMaster()
        {
            Rect result;

            if (master != null)
            {
                result = master.GetDimensions();
            }
            else
            {
                // Without a master, this zero-size rect makes both differences non-positive and
                // the fallback dimension 0, so the element goes back to its original position.
                result = new Rect();
            }

            return result;
        }

        public void UpdatePosition(Rect masterRect)
        {
            if ((enabled) && (horizontal || vertical) && (rectTransform != null))
            {
                var newPosition = originalPosition;

                Rect rect = rectTransform.rect;
                Vector2 rectDiff = new Vector2(masterRect.width - rect.width, masterRect.height - rect.height);

                // A positive difference is used, otherwise the master size itself. For example,
                // master width 1921 and element width 200 give 1721, and 1721 % 2 = 1 moves x by
                // 0.5. An element at least as wide as the master uses 1921 instead.
                Vector3 dimensions = new Vector3(rectDiff.x > 0 ? rectDiff.x : masterRect.width,
                                                 rectDiff.y > 0 ? rectDiff.y : masterRect.height);

                if (horizontal)
                {
                    newPosition.x = originalPosition.x + ((dimensions.x % 2) * 0.5f);
                }

                if (vertical)
                {
                    newPosition.y = originalPosition.y + ((dimensions.y % 2) * 0.5f);
                }

                rectTransform.anchoredPosition = newPosition;

                OnPositionUpdate?.Invoke();
            }
        }

        IEnumerator RunAtFirstFrameLateUpdate()
        {
            // Waits one frame before measuring.
            yield return null;
            UpdatePosition(GetDimensionsFromMaster());
        }
    }
}
