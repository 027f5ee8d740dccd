using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Контейнер ссылок на компоненты объекта ListItem
    /// </summary>
    public class MailLettersListItemBindings : MonoBehaviour
    {
        /// <summary>
        /// Row background; its Button carries the click-to-open handler and the stripe colour set
        /// by UpdateBG.
        /// </summary>
        [SerializeField] public Image bg;
        
        /// <summary>
        /// Indexed by the ICONS enum values in MailLettersListItemCompound, so the order must match
        /// that enum (0 to 9).
        /// </summary>
        [SerializeField] public List<Sprite> IconList = new List<Sprite>();
        
        [SerializeField] public Toggle CheckBox;   //--- чекбокс
        [SerializeField] public Image Icon;        //--- иконка письма
        [SerializeField] public TextMeshProUGUI Time;      //--- время получения (отправки)
        [SerializeField] public TextMeshProUGUI Lifetime;  //--- время жизни письма
        [SerializeField] public TextMeshProUGUI Author;    //--- отправитель
        [SerializeField] public TextMeshProUGUI Topic;     //--- тема письма
    }
}
