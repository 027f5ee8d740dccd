/*
 * Turns pointer hover and clicks over link tags in one TextMeshPro text into cursor changes and
 * OnLinkClicked calls. The builder registers each link target with AddLink. Every frame, Update
 * checks that the pointer is over UI carrying a link finder, asks TextMeshPro which link index is
 * under it, and maps that index back to the stored string.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace ZenbeRix.Common.Scripts.HTMLGameObjectBuilder
{
    public class HTMLTextObjectLinkFinder : MonoBehaviour
    {
        public Action<string> OnLinkClicked;

        [SerializeField] private TextMeshProUGUI _textObject;

        private Dictionary<int, string> _links = new Dictionary<int, string>();
        private int _lastIndex = -1;
        
        private List<RaycastResult> _raycastResults = new List<RaycastResult>();

        public void AddLink(string link)
        {
            // Keys run 0, 1, 2 in call order, matching the order of link tags in the text.
            _links[_links.Count] = link;
        }

        private void Update()
        {
            if (_links.Count == 0)
                return;

            PointerEventData data = new PointerEventData(EventSystem.current) {position = Input.mousePosition};

            EventSystem.current.RaycastAll(data, _raycastResults);

            if (_raycastResults.Count == 0 || _raycastResults[0].gameObject.GetComponent<HTMLTextObjectLinkFinder>() == null)
            {
                return;
            }

            int index = TMPro.TMP_TextUtilities.FindIntersectingLink(_textObject, Input.mousePosition, Camera.main);
            // The cursor is switched only when the hovered index changes: the link cursor over a
            // link, the regular one on -1.
            if(_lastIndex != index)
            {
                Shortcuts.MouseCursorController.SetRegularCursorTo(index >= 0 ? MouseCursors.Link : MouseCursors.Regular);
            }
            _lastIndex = index;

            if (!Input.GetMouseButtonUp(0))
            {
                return;
            }

            if (index >= 0)
            {
                OnLinkClicked?.Invoke(_links[index]);
            }
        }
    }
}
