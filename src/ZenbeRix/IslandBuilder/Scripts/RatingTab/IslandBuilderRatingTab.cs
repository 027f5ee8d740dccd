/*
 * Shows the rating table. Start localizes the headers, wires the sort headers and the clan-member
 * filter, and requests the rating data. When the data arrives, one row is created per user, plus a
 * total row that sums all users and a row for the current player. Header clicks re-sort the rows
 * in descending order by month or total value and reorder them in the hierarchy, and the filter
 * hides non-members. Both actions re-stripe the backgrounds so every other row is shaded, and the
 * list's minimum height follows the visible row count.
 */
using System.Collections.Generic;
using System.Linq;
using ZenbeRix.Common.Universal;
using ZenbeRix.IslandBuilder.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.IslandBuilder.Scripts.RatingTab
{
    public class IslandBuilderRatingTab : IslandBuilderTabController
    {
        [SerializeField] private IslandBuilderRatingTabBindings _bindings;
        
        private RatingTabRoot _model;

        private List<IslandBuilderUserItem> _users = new List<IslandBuilderUserItem>();

        /// <summary>
        /// Tracks which column the rows are ordered by. It starts true, so a total-time click does
        /// nothing until the month sort has been chosen.
        /// </summary>
        private bool _isSortedByFullValue = true;
        
        private void Start()
        {
            _bindings.PlaceHeaderLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_place");
            _bindings.NickHeaderLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_username");
            _bindings.CurrentMonthHeaderLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_current_month");
            _bindings.TotalTimeHeaderLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_total_time");
            _bindings.ShowCurrentMembersCheckboxLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_members_clan");
            _bindings.SelfRatingLabel.text = Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_self_title");
            
            _bindings.CurrentMonthHeaderButton.onClick.AddListener(OnCurrentMonthHeaderClick);
            _bindings.TotalTimeHeaderButton.onClick.AddListener(OnTotalTimeHeaderClick);
            _bindings.ShowCurrentMembersCheckbox.onValueChanged.AddListener(OnShowCurrentMembersCheckboxValueChanged);
            
            LoadingUtils.Get<RatingTabRoot>("xml/island_build.php?mode=raiting", OnRatingLoaded);
        }

        public override void OnSettedTabModel()
        {
            base.OnSettedTabModel();
            
            _bindings.TitleLabel.text = TabModel.SubTitle;
            _bindings.DescriptionLabel.text = TabModel.Description;
        }

        private void OnRatingLoaded(RatingTabRoot data)
        {
            if (this == null || gameObject == null) return;
            
            _model = data;
            UpdateView();
            _bindings.SelfRectTransform.localScale = Vector3.one;
        }
        
        private void UpdateView()
        {
            int monthValue = 0;
            int fullValue = 0;
            foreach (User user in _model.Users)
            {
                monthValue += user.MonthValue;
                fullValue += user.FullValue;
                IslandBuilderUserItem item = Instantiate(_bindings.UserItem, _bindings.UserItemsGroup);
                item.UpdateView(user);
                // Stripes by the row's position in the list: rows 0, 2 and 4 get a background.
                item.SetBackgroundActive(_users.Count % 2 == 0);
                _users.Add(item);
            }

            // The minimum height grows with the number of rows up to the visible cap. For example,
            // a cap of 8 with 3 users at 40 units each gives 120, while 20 users give 320.
            _bindings.ScrollRectLayoutElement.minHeight = Mathf.Min(_bindings.UserMaxVisibleCount, _users.Count) * _bindings.UserItem.Height;
            
            _bindings.TotalRatingItem.UpdateView("", Shortcuts.Localization.GetLocalizedString("IslandBuild.rating_total"), monthValue.ToString(), fullValue.ToString());
            // A place of zero or below is shown as an empty cell.
            _bindings.SelfRatingItem.UpdateView(_model.Personal.Place > 0 ? _model.Personal.Place.ToString() : "", _model.Personal.Nick, _model.Personal.MonthValue.ToString(), _model.Personal.FullValue.ToString());
        }

        private void OnCurrentMonthHeaderClick()
        {
            // The rows are already sorted by month, so repeated clicks are ignored.
            if (!_isSortedByFullValue) return;
                
            _bindings.CurrentMonthHeaderArrow.color = Color.red;
            _bindings.TotalTimeHeaderArrow.color = Color.white;
            // Sorts in descending order by month value. List.Sort is not stable, so users with
            // equal values may change their relative order.
            _users.Sort((x, y) => {
                if (x.Model.MonthValue > y.Model.MonthValue) return -1;
                if (x.Model.MonthValue < y.Model.MonthValue) return 1;
                return 0;
            });
            // Moving each row to the end in list order makes the hierarchy order match the sorted
            // list. The stripes are then reapplied by each row's new index.
            for (int i = 0; i < _users.Count; i++)
            {
                _users[i].transform.SetAsLastSibling();
                _users[i].SetBackgroundActive(i % 2 == 0);
            }
            
            _isSortedByFullValue = false;
        }
        
        private void OnTotalTimeHeaderClick()
        {
            if (_isSortedByFullValue) return;
            
            _bindings.CurrentMonthHeaderArrow.color = Color.white;
            _bindings.TotalTimeHeaderArrow.color = Color.red;
            _users.Sort((x, y) => {
                if (x.Model.FullValue > y.Model.FullValue) return -1;
                if (x.Model.FullValue < y.Model.FullValue) return 1;
                return 0;
            });
            for (int i = 0; i < _users.Count; i++)
            {
                _users[i].transform.SetAsLastSibling();
                _users[i].SetBackgroundActive(i % 2 == 0);
            }
            
            _isSortedByFullValue = true;
        }
        
        private void OnShowCurrentMembersCheckboxValueChanged(bool value)
        {
            int count = 0;
            
            foreach (IslandBuilderUserItem item in _users)
            {
                // When the box is checked, only users with InClan equal to 1 stay visible; when it
                // is unchecked, all are shown. The count tracks visible rows, so the striping and
                // the height skip hidden ones.
                bool show = value ? item.Model.InClan == 1 : true;
                item.gameObject.SetActive(show);
                
                if (show)
                {
                    item.SetBackgroundActive(count % 2 == 0);
                    count++;
                }
            }
            
            _bindings.ScrollRectLayoutElement.minHeight = Mathf.Min(_bindings.UserMaxVisibleCount, count) * _bindings.UserItem.Height;
        }
    }
}
