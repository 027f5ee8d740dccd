/*
 * Watches the pointer over one TextMeshPro text that carries <link> tags. Each frame it raycasts
 * the UI, asks TextMeshPro which link lies under the mouse, changes the cursor when that index
 * changes, and on release of the primary button passes the stored link string to OnLinkClicked.
 * Links must be added with AddLink in the order their tags appear in the text.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenbeRix.Common.Scripts.HTMLGameObjectBuilder
{
	public class HTMLTextObjectLinkFinder : ConvergedMonoBehaviour {
        
         public Action<string> OnLinkClicked;
         
         [SerializeField]
         private TextMeshProUGUI _textObject;
         private IMouseCursorController _mouseCursorController;


         /// <summary>
         /// Keys run 0, 1, 2 in the order the links are added, which matches TextMeshPro's link
         /// indexes.
         /// </summary>
         private Dictionary<int, string> _links = new Dictionary<int, string>();
         public void AddLink(string link)
         {
             _links[_links.Count] = link;
         }
         
         private int _lastIndex = -1;
         private List<RaycastResult> _raycastResults = new List<RaycastResult>();

         void Start()
         {
             _mouseCursorController = Convergence.Ask<IMouseCursorController>();
         }

         void Update()
         {
             if (_links.Count == 0)
                 return;
			
             EventSystem current = EventSystem.current;
             var pointer = new PointerEventData(EventSystem.current)
             {
                 position = Input.mousePosition
             };
			
             current.RaycastAll(pointer, _raycastResults);

             // Continues only when the topmost UI hit carries a link finder, so covered text
             // reacts neither to hover nor to clicks.
             if (_raycastResults.Count == 0 || _raycastResults[0].gameObject.GetComponent<HTMLTextObjectLinkFinder>() == null)
             {
                 return;
             }

             int index = TMP_TextUtilities.FindIntersectingLink(_textObject, Input.mousePosition, Camera.main);
			
             // The cursor is set only when the hovered link changes, not every frame.
             if (_lastIndex != index)
             {
                 _mouseCursorController.SetRegularCursorTo(index >= 0? MouseCursors.Interactive : MouseCursors.Regular);
             }
				
             _lastIndex = index;

             if (!Input.GetMouseButtonUp(0))
                 return;
				
             if (index >= 0)
             {
                 OnLinkClicked?.Invoke(_links[index]);
             }
         }
	}
}
