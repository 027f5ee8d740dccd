// Stand-in for TextMeshPro's texts (TMPro TMP_Text, TextMeshProUGUI, TextMeshPro, TMP_FontAsset, text info and
// TMP_TextUtilities): the text keeps its values; its text info (characters and links from <link> tags) comes from a
// rough monospaced layout of the text without its tags, in the text's rect; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032
    }
    [Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64 }

    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public Vector3 topLeft, bottomLeft, topRight, bottomRight;
        public float baseLine;
    }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string id, linkText;
        public string GetLinkID() => id ?? "";
        public string GetLinkText() => linkText ?? "";
    }

    public class TMP_TextInfo
    {
        public int characterCount, linkCount, lineCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[0];
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic, IShowable
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected FontStyles m_fontStyle;
        [NonSerialized] private TMP_TextInfo info;
        [NonSerialized] private string infoFor;
        [NonSerialized] private Rect infoRect;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        public TMP_FontAsset font { get => m_fontAsset; set => m_fontAsset = value; }
        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public TextAlignmentOptions alignment { get => m_textAlignment; set => m_textAlignment = value; }
        /// <summary>
        /// Sizes come from TextSize with the font size alone, so the font asset and font style
        /// change nothing here, unlike in TextMeshPro, where the font's glyph metrics decide them.
        /// </summary>
        public float preferredWidth => GetPreferredValues().x;
        public float preferredHeight => GetPreferredValues().y;

        public void SetText(string sourceText) => text = sourceText;
        /// <summary>
        /// Only drops the cached layout, so textInfo is laid out again on its next read;
        /// TextMeshPro regenerates the mesh and fills its text info during the call.
        /// </summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) => info = null;

        public Vector2 GetPreferredValues() => GetPreferredValues(m_text, float.PositiveInfinity, float.PositiveInfinity);
        public Vector2 GetPreferredValues(string text) => GetPreferredValues(text, float.PositiveInfinity, float.PositiveInfinity);
        public Vector2 GetPreferredValues(string text, float width, float height)
            => new Vector2(Math.Min(TextSize.Width(text, m_fontSize), width), TextSize.Height(text, m_fontSize, width));
        public Vector2 GetRenderedValues(bool onlyVisibleCharacters = true)
            => GetPreferredValues(m_text, rectTransform != null ? rectTransform.rect.width : float.PositiveInfinity, float.PositiveInfinity);

        /// <summary>The text's characters and links, laid out again when the text or the rect changed.</summary>
        public TMP_TextInfo textInfo
        {
            // Unlike TextMeshPro, whose text info is filled when the mesh is built, it is laid out
            // here on read, and again only when the text or rect differs from the last layout.
            get
            {
                var rect = rectTransform != null ? rectTransform.rect : new Rect(0, 0, float.PositiveInfinity, 0);
                if (info == null || infoFor != m_text || infoRect != rect) { info = Layout(m_text, rect); infoFor = m_text; infoRect = rect; }
                return info;
            }
        }

        /// <summary>Glyphs half the font size wide, lines 1.2 times its height, from the rect's top left, wrapped at its width.</summary>
        private TMP_TextInfo Layout(string source, Rect rect)
        {
            var chars = new List<TMP_CharacterInfo>();
            var links = new List<TMP_LinkInfo>();
            float advance = m_fontSize * 0.5f, lineHeight = m_fontSize * 1.2f;
            var wrap = rect.width > advance && !float.IsInfinity(rect.width);
            int line = 0, column = 0;
            TMP_LinkInfo? open = null;
            for (var i = 0; i < source.Length; i++)
            {
                var c = source[i];
                var end = c == '<' ? source.IndexOf('>', i) : -1;
                if (end > i)
                {
                    var tag = source.Substring(i + 1, end - i - 1);
                    var link = Regex.Match(tag, "^link=\"?([^\"]*)\"?$");
                    if (link.Success) open = new TMP_LinkInfo { textComponent = this, id = link.Groups[1].Value, linkTextfirstCharacterIndex = chars.Count };
                    else if (tag == "/link" && open.HasValue)
                    {
                        var l = open.Value;
                        l.linkTextLength = chars.Count - l.linkTextfirstCharacterIndex;
                        l.linkText = new string(chars.Skip(l.linkTextfirstCharacterIndex).Select(ch => ch.character).ToArray());
                        links.Add(l);
                        open = null;
                    }
                    else if (tag == "br") { line++; column = 0; }
                    i = end;
                    continue;
                }
                if (wrap && column > 0 && (column + 1) * advance > rect.width) { line++; column = 0; }
                // Each line begins at the rect's left and top whatever the alignment, and only
                // link and br tags act; TextMeshPro places lines by the alignment and applies its
                // other tags.
                float x = rect.xMin + column * advance, top = rect.yMax - line * lineHeight;
                chars.Add(new TMP_CharacterInfo
                {
                    character = c, index = i, isVisible = !char.IsWhiteSpace(c), baseLine = top - m_fontSize,
                    topLeft = new Vector3(x, top), topRight = new Vector3(x + advance, top),
                    bottomLeft = new Vector3(x, top - lineHeight), bottomRight = new Vector3(x + advance, top - lineHeight)
                });
                if (c == '\n') { line++; column = 0; }
                else column++;
            }
            return new TMP_TextInfo
            {
                characterInfo = chars.ToArray(), characterCount = chars.Count, linkInfo = links.ToArray(), linkCount = links.Count,
                lineCount = chars.Count == 0 ? 0 : line + (column > 0 ? 1 : 0)
            };
        }

        public virtual string Shows() => TextSize.Show(m_text);
    }

    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public static class TMP_TextUtilities
    {
        /// <summary>The stand-in's pointer is the console's: `click` or `hover <path> <link id or index>` points at that link of
        /// the texts at or under the path, until the pointer moves elsewhere; otherwise no link is under the pointer (-1).</summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            var over = Pointer.Over;
            // The position and camera go unused; TextMeshPro tests the position against the links'
            // character quads.
            if (text == null || over == null || Pointer.Link == null || !text.transform.IsChildOf(over.transform)) return -1;
            var links = text.textInfo.linkInfo;
            for (var i = 0; i < links.Length; i++)
                if (links[i].GetLinkID() == Pointer.Link) return i;
            return int.TryParse(Pointer.Link, out var index) && index >= 0 && index < links.Length ? index : -1;
        }
    }
}
