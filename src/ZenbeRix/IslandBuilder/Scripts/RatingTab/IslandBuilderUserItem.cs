/*
 * Displays one rating row. The User overload stores the model, colors the nick by clan membership
 * and shows an info button that opens the character info for that user's id. The string overload
 * fills summary rows and hides that button. Height exposes the row's rect height, which the rating
 * tab uses to size the list.
 */
using ZenbeRix.Common.Universal;
using ZenbeRix.IslandBuilder.Scripts.Common;
using UnityEngine;

namespace ZenbeRix.IslandBuilder.Scripts.RatingTab
{
    public class IslandBuilderUserItem : MonoBehaviour
    {
        [SerializeField] private IslandBuilderUserItemBindings _bindings;
        
        public User Model { get; private set; }

        public float Height => _bindings.SelfRectTransform.rect.height;
        
        private void Start()
        {
            _bindings.InfoButtonHint.SetText(Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_pers_info"));
            
            _bindings.InfoButton.onClick.AddListener(OnInfoButtonClicked);
        }

        public void UpdateView(User model)
        {
            Model = model;
            
            _bindings.PlaceLabel.text = Model.Place.ToString();
            _bindings.NickLabel.text = Model.Nick;
            _bindings.CurrentMonthValueLabel.text = Model.MonthValue.ToString();
            _bindings.TotalTimeValueLabel.text = Model.FullValue.ToString();
            _bindings.InfoButton.gameObject.SetActive(true);
            // An InClan value of 1 selects the in-clan color; any other value uses the other
            // color.
            _bindings.NickLabel.color = Model.InClan == 1 ? _bindings.InClanColor : _bindings.NotInClanColor;
        }

        /// <summary>
        /// Does not set Model, so a row filled only this way keeps a null Model and clicking its
        /// info button does nothing.
        /// </summary>
        public void UpdateView(string place, string nick, string currentMonth, string totalTime)
        {
            _bindings.PlaceLabel.text = place;
            _bindings.NickLabel.text = nick;
            _bindings.CurrentMonthValueLabel.text = currentMonth;
            _bindings.TotalTimeValueLabel.text = totalTime;
            _bindings.InfoButton.gameObject.SetActive(false);
        }

        public void SetBackgroundActive(bool value)
        {
            _bindings.Background.enabled = value;
        }

        private void OnInfoButtonClicked()
        {
            if (Model != null)
            {
                Shortcuts.CharacterInfoLauncher.LaunchCharacterInfo(Model.Uid);
            }
        }
    }
}
