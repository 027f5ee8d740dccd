/*
 * Passes pointer click, down, enter, exit and up events received here on to the matching handler
 * on another component's object. Each event looks the handler up with GetComponent when it
 * arrives, so handlers added or removed later are still found. An event with no matching handler
 * is dropped silently.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VelroLix
{
    public class PointerEventsDelegate : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
    {
        /// <summary>
        /// The component whose game object is searched for handlers. It must be assigned, or every
        /// pointer event will throw.
        /// </summary>
        [SerializeField] private Component _subject;
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // GetComponent returns a single component, so only one handler gets the event even if
            // several components on the subject implement it.
            var subjectClickHandler = _subject.GetComponent<IPointerClickHandler>();

            if (subjectClickHandler != null)
                subjectClickHandler.OnPointerClick(eventData);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            var subjectPointerDownHandler = _subject.GetComponent<IPointerDownHandler>();

            if (subjectPointerDownHandler != null)
                subjectPointerDownHandler.OnPointerDown(eventData);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            var subjectPointerEnterHandler = _subject.GetComponent<IPointerEnterHandler>();

            if (subjectPointerEnterHandler != null)
                subjectPointerEnterHandler.OnPointerEnter(eventData);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            var subjectPointerExitHandler = _subject.GetComponent<IPointerExitHandler>();

            if (subjectPointerExitHandler != null)
                subjectPointerExitHandler.OnPointerExit(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            var subjectPointerUpHandler = _subject.GetComponent<IPointerUpHandler>();

            if (subjectPointerUpHandler != null)
                subjectPointerUpHandler.OnPointerUp(eventData);
        }
    }
}
