/*
 * Renders one medal's icon, sale badge and colour state from a Medal. SetModel shows the icon
 * immediately, or later when the medal reports it loaded, and subscribes to the passed and
 * award-time events. Deinitialize undoes this and also runs on destroy. The image is coloured when
 * the medal is passed or its award time is above zero, and grayscaled only when neither holds.
 * Each change applies a fresh copy of the chosen material.
 */
using System;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.EnumsAndConstants.CharacterInfo;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using UnityEngine;
using UnityEngine.UI;
using Color = UnityEngine.Color;
using Object = UnityEngine.Object;
using com.rensavik.Unity.Converged;

namespace VelroLix.Rewards
{
    public class MedalView : ConvergedMonoBehaviour
    {
        [SerializeField] private Image _image;
        [SerializeField] private Material _coloredMaterial;
        [SerializeField] private Material _grayscaledMaterial;
        [SerializeField] private Image _saleSign;
        
        private Medal _model;
        private Material _cachedMaterial;
            
        internal void SetModel(Medal model)
        {
            _model = model;

            if (model.Icon != null)
                onIconLoad(model.Icon);
            else
                model.OnIconLoad += onIconLoad;

            // The badge shows only for a non-zero discounted price below the base price, for
            // example 100 reduced to 80; a discounted price of 0 counts as no discount.
            _saleSign.enabled = model.PriceWithDiscount != 0f && model.Price > model.PriceWithDiscount;
            if (Convergence != null)
            {
                var info = Convergence.Ask<ICharacterInfoInstanceInvokerProvider>();
                // When the view is opened through the info button, it never shows the badge.
                if (info != null && info.Invoker == CharacterInfoInvoker.InfoButton)
                    _saleSign.enabled = false;
            }

            model.OnHasPassedChanged += onHasPassedChanged;
            model.OnAwardTimeChanged += onAwardTimeChanged;

            // Applies the current state immediately rather than waiting for a change event.
            onAwardTimeChanged(model.AwardTime);
            onHasPassedChanged(model.HasPassed);
        }

        /// <summary>
        /// Reapplies the material from the model after the object is re-enabled; before the first
        /// SetModel call there is nothing to apply.
        /// </summary>
        void OnEnable()
        {
            if(_model == null)
                return;
                    
            onAwardTimeChanged(_model.AwardTime);
            onHasPassedChanged(_model.HasPassed);
        }

        internal void Deinitialize()
        {
            // The material copy is destroyed even when no model was bound.
            if (_cachedMaterial != null)
                Object.Destroy(_cachedMaterial);
            _cachedMaterial = null;
            
            if (_model == null)
                return;
            
            // The image stays cleared and transparent until onIconLoad sets a sprite and a white
            // colour again.
            _image.sprite = null;
            _image.color = Color.clear;
            
            _model.OnIconLoad -= onIconLoad;
            _model.OnHasPassedChanged -= onHasPassedChanged;
            _model.OnAwardTimeChanged -= onAwardTimeChanged;
        }

        private void onHasPassedChanged(bool value)
        {
            // Uses the same rule as onAwardTimeChanged: coloured if the medal is passed or award
            // time remains.
            if (_model.AwardTime <= 0)
                setMaterial(_model.HasPassed ? _coloredMaterial : _grayscaledMaterial);
            else
                setMaterial(_coloredMaterial);
        }

        private void setMaterial(Material newMaterial)
        {
            if (_cachedMaterial != null)
                Object.Destroy(_cachedMaterial);

            // Each view owns its own material copy and destroys the previous one, so copies do not
            // build up.
            _cachedMaterial = Object.Instantiate(newMaterial);
            _image.material = _cachedMaterial;
        }

        private void onAwardTimeChanged(int value)
        {
            if (!_model.HasPassed)
                setMaterial(value > 0 ? _coloredMaterial : _grayscaledMaterial);
            else
                setMaterial(_coloredMaterial);
        }
        
        private void OnDestroy() => Deinitialize();

        private void onIconLoad(Sprite sprite)
        {
            // Ignored when the image is gone, for example for a load that finishes after
            // destruction.
            if (_image == null)
                return;
            _image.sprite = sprite;
            _image.color = Color.white;
            onHasPassedChanged(_model.HasPassed);
            
            if (!_model.HasPassed)
                onAwardTimeChanged(_model.AwardTime);
        }
    }
}
