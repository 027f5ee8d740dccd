/*
 * Holds the icon, count label and icon sprites of one reward entry as public inspector fields.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Tavern.Scripts
{
    public class TavernRewardItemBindings: MonoBehaviour
    {
        public Image icon = null;
        public TextMeshProUGUI count = null;

        public List<Sprite> iconsList = new List<Sprite>();

    }
}
