/*
 * On non-touch mode only, shows a help popup that follows the mouse while the pointer is over this
 * element. On enter it switches to the help cursor, clones the desktop popup under Scene, fills in
 * the localized "Mail.help" string and starts FollowMouse. On exit it restores the default cursor,
 * destroys the clone and stops all coroutines on this component. Start must run before any pointer
 * event, since both handlers use the services it fetches.
 */
using System.Collections;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using EnumsAndConstants = Prividex.Code.Common.EnumsAndConstants;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenbeRix.Mail.Scripts
{
    public class MailHelpViewHint : ConvergedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
#pragma warning disable 0649
        public GameObject Scene;
        public GameObject HelpViewOriginalDesktop;
        public GameObject HelpViewOriginalMobile;
#pragma warning restore 0649

        private GameObject HelpViewCopy;
        /// <summary>
        /// Pointer position on entry; the popup moves by the mouse's offset from this point.
        /// </summary>
        private Vector3 FirstMouseInput;

        private IMouseCursorController targeter;
        private IRawLocalizationDataProvider localizations;

        private void Start()
        {
            targeter = Convergence.Ask<IMouseCursorController>();
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!ApplicationConfig.IsTouchMode)
            {
                targeter.SetRegularCursorTo(EnumsAndConstants.MouseCursors.HELP);
                FirstMouseInput = Input.mousePosition;

                HelpViewCopy = Instantiate(HelpViewOriginalDesktop, Scene.transform);
                HelpViewCopy.GetComponent<MailHelpViewBindings>().Text.text = localizations.GetLocalizedString("Mail.help");

                StartCoroutine(FollowMouse());
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (!ApplicationConfig.IsTouchMode)
            {
                targeter.SetRegularCursorTo(EnumsAndConstants.MouseCursors.Default);
                Destroy(HelpViewCopy);
                StopAllCoroutines();
            }
        }

        private IEnumerator FollowMouse()
        {
            while (true)
            {
                // The popup starts at (73, -45). If the mouse moves 10 px right and 5 px up after
                // entry, the popup sits at (83, -40), because screen pixel deltas are added
                // directly to anchoredPosition.
                HelpViewCopy.GetComponent<RectTransform>().anchoredPosition = new Vector2(73 + (Input.mousePosition.x - FirstMouseInput.x), -45 + (Input.mousePosition.y - FirstMouseInput.y));
                yield return null;
            }
        }
    }
}
