/*
 * Shows one shared floating label with a location's name near the pointer after a short delay.
 * Show restarts a coroutine that waits, fills the text (prefixed with the id in cheat mode) and
 * rebuilds the layout so the size is current. It then positions the label once in touch mode, or
 * on every frame otherwise. A map move hides the label and a scale change repositions it.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.WorldMap
{
    internal class WorldMapLocationHint : ConvergedMonoBehaviour, IWorldMapMoveResponder
    {
        [SerializeField] private GameObject contentRoot;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private TextMeshProUGUI textField;
        private Camera cam;
        private RectTransform parentContainer;
        private WaitForSeconds delay;
        private bool isDestroyed;

        private void Start()
        {
            // Cached and reused by every Show call. The pointer has to stay for 0.25 s before the
            // label appears.
            delay = new WaitForSeconds(0.25f);
            cam = Convergence.Ask<IMainCameraGetter>().GetMainCamera();
            parentContainer = rectTransform.parent.GetComponent<RectTransform>();

            Hide();
        }

        internal void Show(string locationName, string locationId)
        {
            // Cancels a pending show or a running follow loop left from the previous location.
            StopAllCoroutines();
            StartCoroutine(DoShow(locationName, locationId));
        }

        private IEnumerator DoShow(string locationName, string locationId)
        {
            yield return delay;
            contentRoot.SetActive(true);
            bool isCheatMode = Convergence.Ask<WorldMapCheats>().IsCheatMode;
            textField.text = (isCheatMode ? locationId + ": " : null) + locationName;
            // Rebuilding here makes the rect size match the new text before Position uses it for
            // clamping.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            if (ApplicationConfig.IsTouchMode)
            {
                Position();
            }
            else
            {
                StartCoroutine(FollowMouse());
            }
        }

        internal void Hide()
        {
            // After destruction, calls from invokers and focus handlers do nothing.
            if (isDestroyed)
            {
                return;
            }

            StopAllCoroutines();
            contentRoot.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            isDestroyed = true;
        }

        private IEnumerator FollowMouse()
        {
            while (true)
            {
                Position();
                yield return null;
            }
        }

        private void Position()
        {
            Vector3 scale = rectTransform.lossyScale;
            Vector3 mPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
            Rect rect = rectTransform.rect;
            // These checks treat the label as extending its scaled width left of the point and its
            // scaled height above it. With mouse x 50, width 200 and scale 1, overflow.x is -150
            // and x moves to 200. With screen height 1080, mouse y 1000 and height 150, overflow.y
            // is 70 and y drops to 930.
            Vector2Int overflow = new Vector2Int((int)(mPos.x - (rect.width * scale.x)), (int)(mPos.y + (rect.height * scale.y) - Screen.height));

            if (overflow.x < 0)
            {
                mPos.x -= overflow.x;
            }
            if (overflow.y > 0)
            {
                mPos.y -= overflow.y;
            }
            // Converts the adjusted screen point into the parent's local space using the cached
            // main camera.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(parentContainer, mPos, cam, out Vector2 localCursor);
            rectTransform.localPosition = new Vector3(localCursor.x, localCursor.y, 0.0f);
        }

        public void RespondToWorldMapMove()
        {
            Hide();
        }

        public void RespondToScaleChange()
        {
            Position();
        }
    }
}
