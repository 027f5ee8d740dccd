/*
 * Fills one row of the cell list for a given index, choosing one of two background sprites and
 * placing the ally and rival slots. In battle layout both slots get their war x offsets. Otherwise
 * the single group's slot is moved to the peaceful x position. Each slot is activated only if its
 * group has an element at this row index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class CellInfoScrollRowView : MonoBehaviour
    {
        [SerializeField] private Image _background;
        [SerializeField] private Sprite _oddBackground;
        [SerializeField] private Sprite _evenBackground;
        [SerializeField] private CellInfoScrollPlayerView _playerAllyView;
        [SerializeField] private CellInfoScrollPlayerView _playerRivalView;
        [SerializeField] private float _pacificXPosition;
        [SerializeField] private float _allyWarXPosition;
        [SerializeField] private float _opponentWarXPosition;

        public void Initialize(int index, bool isBattle, System.Linq.IGrouping<bool, CellInfoActorStruct>[] groups)
        {
            // Index 0 uses the even sprite, index 1 the odd sprite, and so on alternately.
            _background.sprite = index % 2 == 0 ? _evenBackground : _oddBackground;
            // Outside battle, groups has one entry. Its key chooses which slot is moved, but the y
            // offset is always read from the ally view.
            if (isBattle)
            {
                _playerAllyView.GetComponent<RectTransform>().offsetMin = new Vector2(_allyWarXPosition, _playerAllyView.GetComponent<RectTransform>().offsetMin.y);
                _playerRivalView.GetComponent<RectTransform>().offsetMin = new Vector2(_opponentWarXPosition, _playerRivalView.GetComponent<RectTransform>().offsetMin.y);

            }
            else
            {
                (groups[0].Key ? _playerAllyView : _playerRivalView).GetComponent<RectTransform>().offsetMin = new Vector2(_pacificXPosition, _playerAllyView.GetComponent<RectTransform>().offsetMin.y);
            }
            // Group 0 goes to the ally slot when its key is true, else to the rival slot. For
            // example, if group 0 has 2 actors, the row at index 2 leaves that slot untouched.
            if (groups[0].Count() > index)
            {
                (groups[0].Key ? _playerAllyView : _playerRivalView).gameObject.SetActive(true);
                (groups[0].Key ? _playerAllyView : _playerRivalView).Initialize(groups[0].ElementAt(index));
            }

            // In battle, groups[1] is the false-key group because of the descending sort, so it
            // always fills the rival slot.
            if (isBattle && groups[1].Count() > index)
            {
                _playerRivalView.gameObject.SetActive(true);
                _playerRivalView.Initialize(groups[1].ElementAt(index));
            }
        }
    }
}
