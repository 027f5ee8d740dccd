/*
 * Switches between tab contents. The chosen content is turned on and its button gets the active
 * sprite; the others are turned off and get the inactive sprite. The chosen button becomes the
 * last sibling and the others move to the front.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class TabGroup : MonoBehaviour
    {
        [Tooltip("Трансформации кнопок, перечисленные слева направо как и контенты (чтобы их правильно упорядочивать)"), SerializeField] private Transform[] _buttonTransforms;
        /// <summary>
        /// Contents, button graphics and button transforms are matched by index, and the other two
        /// arrays must be at least as long as this one.
        /// </summary>
        [SerializeField] private GameObject[] _contents;

        [SerializeField] private Image[] _relatedButtonsGraphics;

        [SerializeField] private Sprite _activeTab;
        [SerializeField] private Sprite _inactiveTab;

        [SerializeField] private int _initiallyActiveTabIndex = 0;

        int _currentTabIndex;
        
        private void Start() => ShowTab(_initiallyActiveTabIndex);
        /// <summary>
        /// On the first enable, OnEnable runs before Start, so tab 0 is shown first and then Start
        /// switches to the initial index.
        /// </summary>
        private void OnEnable() => ShowTab(_currentTabIndex);

        public void ShowTab(int index)
        {
            _currentTabIndex = index;
            
            ShowTab(_contents[index]);
        }
        
        /// <summary>
        /// Content that is not in the list turns every tab off and leaves the stored index
        /// unchanged.
        /// </summary>
        public void ShowTab(GameObject content)
        {
            for (int i = 0; i < _contents.Length; i++)
            {
                _contents[i].SetActive(_contents[i] == content);
                _relatedButtonsGraphics[i].sprite = _contents[i] == content ? _activeTab : _inactiveTab;
            }
            
            // Unchosen buttons are moved to the front in loop order, so they end up reversed. For
            // example, with three tabs and tab 1 chosen, the sibling order becomes 2, 0, 1.
            for (int i = 0; i < _contents.Length; i++)
            {
                if (_contents[i] == content)
                    _buttonTransforms[i].SetAsLastSibling();
                else
                    _buttonTransforms[i].SetAsFirstSibling();
            }
        }
    }
}
