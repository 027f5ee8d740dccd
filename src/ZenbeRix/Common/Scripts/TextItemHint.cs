/*
 * Each frame finds which TextMeshPro link, if any, is under the mouse. It raises OnMouseEnter with
 * that link's index, or OnMouseOut with -1, only when the index changes.
 */
using UnityEngine;
using com.rensavik.Unity.Converged;

namespace ZenbeRix.Common.Scripts
{
    public class TextItemHint : ConvergedMonoBehaviour
    {
        private int lastIndex = 0;
       
        protected void Update()
        {
            int index = TMPro.TMP_TextUtilities.FindIntersectingLink(gameObject.GetComponent<TMPro.TextMeshProUGUI>(), Input.mousePosition, Camera.main);
            // Because lastIndex starts at 0, link 0 under the mouse at start raises nothing.
            // Moving straight from link 0 to link 1 raises OnMouseEnter(1) with no OnMouseOut.
            if (lastIndex != index)
            {
                // A value of -1 means no link. An event with no handler subscribed is skipped.
                if (index > -1)
                    OnMouseEnter?.Invoke(index);
                else
                    OnMouseOut?.Invoke(index);
            }
            lastIndex = index;
        }

        public event OnMouseEnterDelegate OnMouseEnter;
        public delegate void OnMouseEnterDelegate(int id);
        
        public event OnMouseOutDelegate OnMouseOut;
        public delegate void OnMouseOutDelegate(int id);
    }
}
