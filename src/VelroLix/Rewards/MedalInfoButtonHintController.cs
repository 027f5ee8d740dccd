/*
 * Hover counterpart of InfoButtonController. Outside touch mode, the info panel shows while the
 * pointer is over this object and hides when it leaves; in touch mode, pointer events are ignored.
 */
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelroLix.Rewards
{
    public class MedalInfoButtonHintController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject infoView;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (ApplicationConfig.IsTouchMode)
                return;
            infoView.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (ApplicationConfig.IsTouchMode)
                return;
            infoView.SetActive(false);
        }
    }
}
