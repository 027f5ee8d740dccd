/*
 * Contract for building content from HTML under a given GameObject, with settable callbacks for
 * clicks on article, ability and avatar links.
 */
using System;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Common.Scripts.HTMLGameObjectBuilder
{
    public interface IHTMLGameObjectBuilder
    {
        Action<long> OnArticuleLinkClicked { get; set; }
        Action<long> OnAbilityLinkClicked { get; set; }
        Action<string> OnAvatarLinkClicked { get; set; }

        /// <summary>
        /// If only the text and target are given, the colour is opaque black (0,0,0,255), the size
        /// is 14, the alignment is left and fontAsset is null.
        /// </summary>
        void Instantiate(string htmlString, GameObject gameObject, TMP_FontAsset fontAsset = null, byte r = 0,
            byte g = 0, byte b = 0, byte a = 255, int fontSize = 14,
            TextAlignmentOptions textAligment = TextAlignmentOptions.Left);
    }
}
