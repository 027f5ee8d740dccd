/*
 * Draws one buff icon: it takes its model through Model, subscribes to the model's change events,
 * and redraws the transparency, sprite and turn count from it. Subscribing waits until Start has
 * stored the canvas group's original alpha, because the dimmed state overwrites that alpha.
 * OnDestroy removes the subscriptions so a destroyed icon no longer reacts to its model.
 */
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Prividex.Code.Modules.Battle.Battlefield.Buffs
{
    internal class OneBuffView : MonoBehaviour, IBattleAbilobuffModelHolder
    {
        private OneBuffModel model;
        private bool started;
        /// <summary>
        /// The alpha the prefab was authored with, restored when the buff is complete.
        /// </summary>
        private float originalAlpha;

        [SerializeField] private CanvasGroup canvasGroup = null;
        [SerializeField] private Image image = null;
        [SerializeField] private TextMeshProUGUI durationText = null;

        private void Start()
        {
            originalAlpha = canvasGroup.alpha;
            started = true;

            if (model != null)
            {
                SubscribeToModel();
                UpdateFromModel();
            }
        }

        internal OneBuffModel Model
        {
            get => model;
            // A model assigned before Start is only stored, and Start then subscribes to it and
            // draws it. A model assigned after Start is subscribed to and drawn at once.
            set
            {
                model = value;

                if (started)
                {
                    SubscribeToModel();
                    UpdateFromModel();
                }
            }
        }

        private void SubscribeToModel()
        {
            MyAssert.IsNotNull(model, "OneBuffView, SubscribeToModel, model");

            model.OnTextureChange += UpdateFromModel;
            model.OnComplete += UpdateFromModel;
            model.OnDurationChange += UpdateDuration;
        }

        private void UnsubscribeFromModel()
        {
            MyAssert.IsNotNull(model, "OneBuffView, UnsubscribeFromModel, model");

            model.OnTextureChange -= UpdateFromModel;
            model.OnComplete -= UpdateFromModel;
            model.OnDurationChange -= UpdateDuration;
        }

        public IBattleAbilobuffModel GetModel
        {
            get
            {
                return Model;
            }
        }

        private void UpdateFromModel()
        {
            MyAssert.IsNotNull(model, "OneBuffView, UpdateFromModel, model");

            // Incomplete buffs are drawn at 0.2 alpha and take no input.
            canvasGroup.alpha = model.IsComplete ? originalAlpha : 0.2f;
            canvasGroup.interactable = model.IsComplete;

            if (model.Texture != null)
            {
                const float pX = 0.5f;
                const float pY = 0.5f;
                const int pixelsPerUnit = 1;

                MyAssert.IsNotNull(image, "OneBuffView, UpdateFromModel, image");
                MyAssert.IsNotNull(model.Texture, "OneBuffView, UpdateFromModel, Texture");

                // The sprite covers the whole texture, pivots at its centre and uses one pixel per
                // unit. SetNativeSize then sizes the image to the texture's pixels.
                image.sprite = Sprite.Create(model.Texture,
                    new Rect(0, 0, model.Texture.width, model.Texture.height),
                    new Vector2(pX, pY), pixelsPerUnit);

                image.SetNativeSize();
            }

            UpdateDuration();
        }

        private void UpdateDuration()
        {
            MyAssert.IsNotNull(durationText, "OneBuffView, UpdateDuration, durationText");
            MyAssert.IsNotNull(model, "OneBuffView, UpdateDuration, model");

            durationText.text =
                model.IsPerpetual ? "*" : model.DurationTurns > 0 ? model.DurationTurns.ToString(): null;
        }

        private void OnDestroy()
        {
            // A model must have been assigned for this assert to pass; removing handlers that were
            // never added has no effect.
            UnsubscribeFromModel();
            model = null;
        }
    }
}
