/*
 * Shows the collapsed form of the player list, with a localized caption, while the shared
 * minimized flag is true. Clearing that flag expands the list. On touch devices a button click
 * does this; on other devices it happens when a drag ends without moving. Initialize sets up the
 * caption, the subscription and the input handler, and Deinitialize releases the subscription.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;

using TMPro;

using com.rensavik.Unity.Converged;

using Prividex.Code.Common;

namespace VelroLix
{
    public class ListsOfPlayersMinimizedView : ConvergedMonoBehaviour, IService
    {
        [SerializeField]
        private TextMeshProUGUI _caption;

        [SerializeField]
        private StringReactiveStatefulValue _captionValue;

        [SerializeField]
        private BoolReactiveStatefulValue _listIsMinimizedValue;

        [SerializeField]
        private GameObject _view;

        [SerializeField]
        private Button button;

        [SerializeField]
        private SimpleDragger dragger;

        private IDisposable _minimizationCT;

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            _caption.text = Convergence.Ask<Prividex.Code.Common.Interfaces.IRawLocalizationDataProvider>().GetLocalizedString("ChatList.ChatListMainView_userListButtonHint3");

            // The view is shown while the list is minimized, the opposite of
            // ListsOfPlayersFullView.
            if (_minimizationCT == null) _minimizationCT = _listIsMinimizedValue.ReactiveValue.Subscribe(_view.SetActive);

            // Touch devices expand on a button click. Other devices listen to the dragger instead,
            // so a drag that really moves does not also expand the list.
            if (ApplicationConfig.IsTouchMode)
                button.onClick.AddListener(delegate { _listIsMinimizedValue.PublishMethod(false);} );
            else
                dragger.OnDragEnded += OnDragEnded;
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {            
            _minimizationCT?.Dispose();
            _minimizationCT = null;
        }

        public void OnDragEnded(Vector3 delta)
        {
            // A drag shorter than 1 unit on every axis counts as a click; e.g. a delta of (0.4,
            // 0.2, 0) expands the list, while (3, 0, 0) does not.
            if (Math.Abs(delta.x) < 1.0f && Math.Abs(delta.y) < 1.0f && Math.Abs(delta.z) < 1.0f)
            {
                _listIsMinimizedValue.PublishMethod(false);
            }
        }
    }
}
