/*
 * On a pointer press over this TextMeshPro text, finds the link under the mouse. When the link ID
 * contains a web scheme, the ID is passed to OpenUrl.Arm.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Common.Utils
{
    class TextMeshProLinkOpener : MonoBehaviour , IPointerDownHandler
    {        
        private Camera          cam;
        private TextMeshProUGUI textField;
        private void Start()
        {
            cam = Camera.main;
            textField = GetComponent<TextMeshProUGUI>();
        }
        
        public void OnPointerDown(PointerEventData eventData)
        {
            // Uses the current mouse position, not eventData.position; -1 means no link was hit.
            var linkIndex = TMP_TextUtilities.FindIntersectingLink( textField, Input.mousePosition, cam );
            
            if( linkIndex == -1 )
            {
                return;
            }

            var linkInfo = textField.textInfo.linkInfo[ linkIndex ];

            var url = linkInfo.GetLinkID();

            // IndexOf matches the scheme anywhere in the ID, not only at its start.
            if( url.IndexOf( "http://" , System.StringComparison.Ordinal ) != -1 ||
                url.IndexOf( "https://" , System.StringComparison.Ordinal ) != -1 )
            {
                OpenUrl.Arm( url , "_blank");
            }
        }
    }
}
