/*
 * Hides a slot's delete button only after the pointer has left both the slot and the button. Each
 * exit from either one cancels any pending check and schedules a new one a frame later. If neither
 * enter flag is set by then, the button object is deactivated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using UniRx;

namespace VelroLix
{
    public class SkillSlotDeleteButtonController : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler
    {
        bool _parentSlotIsEnter;
        bool _weAreEnter;

        IDisposable _ct;

        public void ParentSlotIsEnter() => _parentSlotIsEnter = true;

        public void ParentSlotIsExit()
        {
            _parentSlotIsEnter = false;

            _ct?.Dispose();
            _ct = Observable.FromMicroCoroutine(() => exitOnNextFrameIfNeeded()).Subscribe();
        }

        public void OnPointerEnter(PointerEventData eventData) => _weAreEnter = true;

        public void OnPointerExit(PointerEventData eventData)
        {
            _weAreEnter = false;

            _ct?.Dispose();
            _ct = Observable.FromMicroCoroutine(() => exitOnNextFrameIfNeeded()).Subscribe();
        }

        IEnumerator exitOnNextFrameIfNeeded()
        {
            //Waiting for next frame
            yield return null;

            // Waiting a frame lets the enter event of the other element arrive first when the
            // pointer moves between slot and button.
            if (this != null && gameObject != null && !_weAreEnter && !_parentSlotIsEnter) gameObject?.SetActive(false);

            _ct?.Dispose();
            _ct = null;
        }


        void OnDestroy()
        {
            _ct?.Dispose();
            _ct = null;
        }
    }
}
