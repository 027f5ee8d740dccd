/*
 * Renders an HTML string as child objects of this component's GameObject, using the serialized
 * font, colour, size and alignment defaults. Each Render destroys the existing children first,
 * then passes the string to a shared builder and connects this component's link events to it.
 */
using System;
using ZenbeRix.Common.Universal;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Common.Scripts.HTMLGameObjectBuilder
{
    public class HTMLBuilder : AbstractHtmlBuilder
    {
        [SerializeField] public Color32 defaultFontColor = new Color32(0, 0, 0, 255);
        [SerializeField] public int defaultFontSize = 14;
        [SerializeField] public TMP_FontAsset defaultFontAsset;
        [SerializeField] public TextAlignmentOptions defaultTextAligment = TextAlignmentOptions.Center;

        private IHTMLGameObjectBuilder _builder;

        public override Color32 DefaultFontColor
        {
            get => defaultFontColor;
            set => defaultFontColor = value;
        }

        public override TMP_FontAsset DefaultFontAsset
        {
            get => defaultFontAsset;
            set => defaultFontAsset = value;
        }

        public override TextAlignmentOptions DefaultTextAligment
        {
            get => defaultTextAligment;
            set => defaultTextAligment = value;
        }

        public override event Action<long> OnArticuleLinkTrigger;
        public override event Action<long> OnAbilityLinkTrigger;
        public override event Action<string> OnAvatarLinkTrigger;


        public override void Render(string htmlString)
        {
            Clear();
            // The builder is taken from Shortcuts on the first Render and reused after that.
            _builder ??= Shortcuts.HTMLGameObjectBuilder;
            _builder.Instantiate(htmlString, gameObject, defaultFontAsset, defaultFontColor.r, defaultFontColor.g,
                defaultFontColor.b, defaultFontColor.a, defaultFontSize, defaultTextAligment);

            // Assigning an event copies its current subscriber list, so handlers added after this
            // Render are not called until the next Render.
            _builder.OnArticuleLinkClicked = OnArticuleLinkTrigger;
            _builder.OnAbilityLinkClicked = OnAbilityLinkTrigger;
            _builder.OnAvatarLinkClicked = OnAvatarLinkTrigger;
        }

        public override void Clear()
        {
            // Unity's Destroy is deferred until the end of the frame, so childCount stays the same
            // during the loop and indexing by i reaches every child.
            for (int i = 0; i < gameObject.transform.childCount; i++)
            {
                Destroy(gameObject.transform.GetChild(i).gameObject);
            }
        }
    }
}
