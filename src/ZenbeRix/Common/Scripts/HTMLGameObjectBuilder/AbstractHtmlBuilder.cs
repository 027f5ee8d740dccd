/*
 * Base Unity component that renders an HTML string and can clear what it rendered. Subclasses
 * supply a default font colour, font asset and text alignment, and raise the link events.
 */
using System;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Common.Scripts.HTMLGameObjectBuilder
{
    public abstract class AbstractHtmlBuilder : MonoBehaviour
    {
        public abstract Color32 DefaultFontColor { get; set; }
        public abstract TMP_FontAsset DefaultFontAsset { get; set; }
        public abstract TextAlignmentOptions DefaultTextAligment { get; set; }

        /// <summary>
        /// Article and ability links pass a numeric id, while avatar links pass a string.
        /// </summary>
        public abstract event Action<long> OnArticuleLinkTrigger;
        public abstract event Action<long> OnAbilityLinkTrigger;
        public abstract event Action<string> OnAvatarLinkTrigger;
        public abstract void Render(string htmlString);
        public abstract void Clear();
    }
}
