/*
 * Every twentieth frame, logs the hint object's activity, transform and canvas-group state, then
 * copies its placement onto a marker rect. This keeps the marker visually showing where the hint
 * sits.
 */
using UnityEngine;

namespace VelroLix
{
    public class HintDebugger : FastUpdatableMonoBehaviour
    {
        [SerializeField]
        private GameObject _hint;
        [SerializeField]
        private RectTransform _lacmus;

        private int _counter;

        protected override void FastUpdate()
        {
            // Post-increment means the check passes on calls 0, 20, 40 and so on, so the first
            // frame already logs.
            if (_counter++ % 20 != 0)
                return;

            GameObject view = _hint.transform.GetChild(0).gameObject;
            GameObject parent = _hint.transform.parent.gameObject;
            CanvasGroup canvasGroup = _hint.GetComponent<CanvasGroup>();
            Debug.Log($"HintDebugger. hint active = ({_hint.activeSelf},{_hint.activeInHierarchy}). _hint.position = {_hint.GetComponent<RectTransform>().anchoredPosition}. _hint.rotation = {_hint.transform.GetComponent<RectTransform>().localRotation}. _hint.scale = {_hint.transform.GetComponent<RectTransform>().localScale}. _hint.size = {_hint.GetComponent<RectTransform>().sizeDelta}. view active = ({view.activeSelf},{view.activeInHierarchy}). parent = {parent.name} ({parent.activeSelf},{parent.activeInHierarchy}). canvasGroup interactable = {canvasGroup.interactable}, canvasGroup.blocksRaycasts = {canvasGroup.blocksRaycasts}");


            // The marker is moved under the hint's parent first, so the copied anchored position,
            // rotation and scale mean the same thing for both rects.
            _lacmus.SetParent(parent.transform);
            _lacmus.anchoredPosition = _hint.GetComponent<RectTransform>().anchoredPosition;
            _lacmus.localRotation = _hint.transform.GetComponent<RectTransform>().localRotation;
            _lacmus.localScale = _hint.transform.GetComponent<RectTransform>().localScale;

            // Follows the hint's first child's own active flag, not the hint's.
            _lacmus.gameObject.SetActive(view.activeSelf);
        }
    }
}
