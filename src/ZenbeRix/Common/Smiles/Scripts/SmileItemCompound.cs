/*
 * Sets up one smile entry in a UI list. Create sizes the layout element from the smile's even
 * width and height. For selector items it then wires the toggle so that turning it on reports the
 * smile to a callback. For chat items it instead sizes the rect directly and turns off the
 * selection visuals. The raw image and the sequence component on the same object are exposed so a
 * loader can fill them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Modules.PvrSequence.Abstractions;

namespace ZenbeRix.Common.Smiles.Scripts
{
    public class SmileItemCompound : MonoBehaviour
    {
        [SerializeField]
        private RectTransform gameObjectTransform;

        [SerializeField]
        private Image selectorImage;

        [SerializeField]
        private Toggle toggle;

        [SerializeField]
        private LayoutElement layoutElement;

        [SerializeField]
        private RawImage rawImage;

        public ToggleGroup ToggleGroup
        {
            get => toggle.group;
            set => toggle.group = value;
        }

        public RawImage Raw
        {
            get => rawImage;
        }

        public AbstractPvrSequence PvrImageSequence
        {
            // Looked up with GetComponent on every read, so it returns null when no such component
            // sits on this object.
            get => gameObject.GetComponent<AbstractPvrSequence>();
        }

        public void Create(SmileItemType type, Smile smile, Action<Smile> OnSmileSelect)
        {
            layoutElement.preferredWidth = smile.EvenWidth;
            layoutElement.preferredHeight = smile.EvenHeight;

            // Any other item type gets only the layout size set above.
            if (type == SmileItemType.Selector)
                CreateForSelector(smile, OnSmileSelect);
            else if (type == SmileItemType.Chat)
                CreateForChat(smile, OnSmileSelect);
        }


        private void CreateForSelector(Smile smile, Action<Smile> OnSmileSelect)
        {
            // Clears earlier handlers, so an item that is set up again does not stack callbacks.
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener((value) =>
            {
                // Only the switch to on reports the smile; turning off inside the group is
                // ignored.
                if (value)
                    OnSmileSelect?.Invoke(smile);
            });

            selectorImage.enabled = true;
        }


        private void CreateForChat(Smile smile, Action<Smile> OnSmileSelect)
        {
            gameObjectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, smile.EvenWidth);
            gameObjectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, smile.EvenHeight);
            selectorImage.enabled = false;
            toggle.transition = Selectable.Transition.None;
        }
    }
}
