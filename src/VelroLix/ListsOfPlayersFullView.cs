/*
 * Shows the expanded player lists as tabs. Only one list's object is visible at a time, and the
 * scroll rect and caption follow the chosen list. Shared reactive values connect it to the
 * minimized view: the minimized flag hides the whole view, and the published caption text is
 * written into the header label. Initialize subscribes and initializes every list; Deinitialize
 * undoes the list setup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using TMPro;

namespace VelroLix
{
    public class ListsOfPlayersFullView : MonoBehaviour, IService
    {
        [SerializeField]
        private GameObject[] _viewsGos;

        [SerializeField]
        private ListOfPlayersBase[] _views;

        [SerializeField]
        private TextMeshProUGUI _listCaption;

        [SerializeField]
        private ScrollRect _scrollRect;

        [SerializeField]
        private BoolReactiveStatefulValue _listOfPlayersIsMinimizedValue;

        [SerializeField]
        private StringReactiveStatefulValue _listOfPlayersCaptionValue;

        [SerializeField]
        private GameObject _view;

        [SerializeField]
        private Image[] _buttonsBackgrounds;

        private IDisposable _minimizationCT;
        private IDisposable _captionCT;

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            // The expanded view shows only while the list is not minimized, the opposite of the
            // minimized view.
            if (_minimizationCT == null) _minimizationCT = _listOfPlayersIsMinimizedValue.ReactiveValue.Subscribe(value =>
            {
                _view.SetActive(!value);
            });

            if (_captionCT == null) _captionCT = _listOfPlayersCaptionValue.ReactiveValue.Subscribe(captionText =>
            {
                _listCaption.text = captionText;
            });

            for (int i = 0; i < _views.Length; i++)
                _views[i].Initialize();
        }

        /// <summary>
        /// _viewsGos, _buttonsBackgrounds and _views are read with the same index, so they must be
        /// the same length and in the same order. The selected tab's button loses its background
        /// and the others keep theirs.
        /// </summary>
        public void OpenListContent(int index)
        {
            for (int i = 0; i < _viewsGos.Length; i++)
            {
                _viewsGos[i].SetActive(i == index);
                _buttonsBackgrounds[i].enabled = i != index;
            }

            _scrollRect.content = _viewsGos[index].GetComponent<RectTransform>();

            // The caption reaches _listCaption through the _captionCT subscription made in
            // Initialize, not by setting the text directly.
            _listOfPlayersCaptionValue.Publish(_views[index].ListCaption);
        }

        /// <summary>
        /// Only the minimization subscription is released here.
        /// </summary>
        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            for (int i = 0; i < _views.Length; i++)
                _views[i].Deinitialize();
                      
            _minimizationCT?.Dispose();
            _minimizationCT = null;

        }
    }
}
