using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class BugReportThanksWindow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;

        public void Show()
        {
            gameObject.SetActive(true);
            refresh();
        }

        void refresh()
        {
            #if UNITY_WEBGL && !UNITY_EDITOR
                Application.ExternalEval("setTimeout(function () { document.location.reload(true); }, 3000);");
            #endif
            
            
        }

    }
}
