/*
 * When its Button is clicked, it enables the CanvasGroup component on closeObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class MailCloseInventoryButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject closeObject;

        private void Start()
        {
            // Clearing first removes listeners added from script, so Close is the only runtime
            // listener.
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(Close);
        }

        private void Close()
        {
            closeObject.GetComponent<CanvasGroup>().enabled = true;
        }
    }
}
