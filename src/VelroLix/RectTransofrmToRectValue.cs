/*
 * Publishes the screen-space rect of this object's RectTransform into a RectValue over and over.
 * Start picks either a per-frame loop or a timed loop. Both loops run on MainThreadDispatcher and
 * stop once this component is destroyed.
 */
using System.Collections;
using UnityEngine;
using UniRx;

namespace VelroLix
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransofrmToRectValue : MonoBehaviour
    {
        /// <summary>
        /// Seconds between publishes; any value below one 60 fps frame switches to per-frame
        /// publishing.
        /// </summary>
        [SerializeField] private float _updateInterval = .1f;
        
        [SerializeField] private RectValue _rectValue;

        [SerializeField] private bool _isDebug;

        private RectTransform _rectTransfrom;
        
        private void Start()
        {
            _rectTransfrom = GetComponent<RectTransform>();

            // Intervals of at least one 60 fps frame use a timed coroutine; shorter ones update
            // every frame.
            if (_updateInterval >= 0.016666668f)
                MainThreadDispatcher.StartCoroutine(routine());
            else
                MainThreadDispatcher.StartUpdateMicroCoroutine(microRoutine());
        }

        private IEnumerator microRoutine()
        {
            // Unity's overloaded null check turns true after destruction, which ends the loop
            // because the dispatcher, not this object, runs it.
            while (this != null)
            {
                process();
                yield return null;
            }
        }
        
        private IEnumerator routine()
        {
            while (this != null)
            {
                process();
                // The interval is read on each pass, so a change takes effect at the next wait.
                yield return new WaitForSeconds(_updateInterval);
            }
        }
        
        private void process()
        {
            // The rect is sent on every pass, even when it has not changed.
            _rectValue.Publish.Invoke(getScreenSpaceRectIntByRectTransform(_rectTransfrom));
        }

        /// <summary>
        /// Despite the name, returns a float Rect.
        /// </summary>
        public Rect getScreenSpaceRectIntByRectTransform(RectTransform rectTransform)
        {
            return rectTransform.GetScreenRect2();
        }
    }
}
