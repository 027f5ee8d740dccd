/*
 * Binds one chat button to a Unity UI button. It sets the label, replaces earlier runtime click
 * listeners so repeated Set calls don't stack handlers, and shows or hides all decor images
 * together.
 */
using System;
using System.Collections.Generic;
using TMPro;
using VelroLix.Chat;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Popups.HTML.Scripts
{
    public class HTMLPopupButtonCompound: MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button button;
        [SerializeField] private List<Image> decors = new List<Image>();
        [SerializeField] private TextMeshProUGUI label;

        public void Set(VelroLix.Chat.Button btn, Action<VelroLix.Chat.Button> onClick, bool showDecors = false)
        {
            label.text = btn.Label;
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onClick(btn));
            decors.ForEach(img => img.gameObject.SetActive(showDecors));
        }
    }
}
