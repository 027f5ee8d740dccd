/*
 * In touch mode, a tap on this object toggles the info panel. The close button hides the panel,
 * and disabling this object hides it too. Outside touch mode, clicks are ignored.
 */
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelroLix.Rewards
{
    public class InfoButtonController : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private GameObject infoView;
        [SerializeField] private Button closeButton;

        void Start()
        {
            closeButton.onClick.AddListener(() => infoView.SetActive(false));
        }

        void OnDisable()
        {
            infoView.SetActive(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!ApplicationConfig.IsTouchMode)
                return;
            infoView.SetActive(!infoView.activeSelf);
        }
    }
}
