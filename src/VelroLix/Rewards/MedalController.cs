/*
 * Drives one medal cell. SetModel resolves the texture and host-name services on first use, starts
 * the icon download and hands the medal to MedalView. When the texture arrives it becomes the
 * medal's Icon. Each frame, Update recomputes the remaining award time of a running timed medal;
 * when that time runs out, Update clears the passed flag and raises OnAwardTimePassed.
 */
using System;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using TMPro;
using VelroLix.Rewards.BuyMedalWindow;
using VelroLix.Rewards.MedalHint.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using DateTime = System.DateTime;

namespace VelroLix.Rewards
{
    public class MedalController : ConvergedMonoBehaviour
    {
        [SerializeField] private MedalView _view;

        private ITextureProvider textureProvider;
        private IMainHostNameProvider mainHostNameProvider;
        private Medal _model;
        private long currentTime;
        private long deltaTime;
        
        internal void SetModel(Medal model)
        {
            _model = model;
            if (textureProvider == null)
                textureProvider = Convergence.Ask<ITextureProvider>();
            if (mainHostNameProvider == null)
                mainHostNameProvider = Convergence.Ask<IMainHostNameProvider>();
            _model.IconUnderway = true;
            LoadImage(model.IconUrl);
            _view.SetModel(model);
        }

        private void LoadImage(string url)
        {
            // The request URL is the main host URL, the medal's IconsPath and the icon name,
            // joined without separators.
            textureProvider.GetRemoteTextureAsync(
                mainHostNameProvider.GetMainHostUrl() + _model.IconsPath + url,
                texture =>
                {
                    // Drops a late result when the controller was deinitialized or rebound to a
                    // medal with a different icon in the meantime.
                    if (_model == null || _model.IconUrl != url)
                        return;
                    _model.IconUnderway = false;
                    // Builds a sprite from the full texture, with the pivot at the centre and one
                    // pixel per unit.
                    _model.Icon = Sprite.Create(texture,
                                            new Rect(Vector2.zero, new Vector2(texture.width, texture.height)),
                                            Vector2.one * 0.5f, 1f);
                }, false);
        }

        public Action OnAwardTimePassed;

        void Update()
        {
            // Nothing runs for medals whose award time is zero or below; a later increase of
            // AwardTime restarts the countdown.
            if (_model.AwardTime <= 0)
                return;
            currentTime = DateTime.Now.Get1970Seconds();
            deltaTime = currentTime - _model.StartTime;
            // Remaining time is recomputed from the start values rather than decremented. For
            // example, StartAwardTime 3600 with 600 seconds since StartTime gives 3000.
            _model.AwardTime = _model.StartAwardTime - (int)deltaTime;
            if (_model.AwardTime <= 0)
            {
                _model.SetSilentHasPassed(false);
                OnAwardTimePassed?.Invoke();
            }
        }

        internal void Deinitialize()
        {
            _view.Deinitialize();
            _model = null;
        }
    }
}
