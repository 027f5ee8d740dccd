using UnityEngine;
using com.rensavik.Unity.Converged;

namespace ZenbeRix.Common.Scripts
{
    /// <summary>
    /// Raises enter and leave events as the mouse moves over or off links in the text.
    /// </summary>
    public class TextItemHint : ConvergedMonoBehaviour
    {
        private int lastIndex = 0;
       
        protected void Update()
        {
            int index = TMPro.TMP_TextUtilities.FindIntersectingLink(gameObject.GetComponent<TMPro.TextMeshProUGUI>(), Input.mousePosition, Camera.main);
            // Fires only on a change. Moving straight from one link to another raises only an
            // enter for the new link.
            if (lastIndex != index)
            {
                // A value of -1 means no link. The events have no null check, so a change throws
                // if no handler is subscribed.
                if (index > -1)
                    OnMouseEnter(index);
                else
                    OnMouseOut(index);
            }
            lastIndex = index;
        }

        public event OnMouseEnterDelegate OnMouseEnter;
        public delegate void OnMouseEnterDelegate(int id);
        
        public event OnMouseOutDelegate OnMouseOut;
        public delegate void OnMouseOutDelegate(int id);
    }
}
