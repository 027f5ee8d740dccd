/*
 * Builds Unity UI objects from a small subset of HTML under a target object. Instantiate stores
 * the target, its width and the default text style, then RenderGameObject cuts the markup into
 * paragraph blocks. Image and item paragraphs are read as XML into P and become horizontal rows,
 * and other paragraphs are parsed by GetTextItems into styled runs that CreateTexts joins into one
 * TextMeshPro rich-text object. Link runs are registered on that object's
 * HTMLTextObjectLinkFinder, whose clicks come back to OnLinkClicked for dispatch. Images and items
 * are filled in later by asynchronous texture and item fetches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace ZenbeRix.Common.Scripts.HTMLGameObjectBuilder
{
    public class HTMLGameObjectBuilder : MonoBehaviour, IHTMLGameObjectBuilder
    {
        /// <summary>
        /// Prefabs cloned per row, image and text paragraph. The block prefab must carry
        /// MyHorizontalLayoutGroup, the image prefab LayoutElement and Image, and the text prefab
        /// TextMeshProUGUI and HTMLTextObjectLinkFinder, because the code fetches those components
        /// without null checks.
        /// </summary>
        [SerializeField] private GameObject htmlGameObjectBlock;
        [SerializeField] private GameObject htmlGameObjectImage;
        [SerializeField] private GameObject htmlGameObjectText;
        /// <summary>
        /// Fallback font, used by CreateTexts only when Instantiate was given no font.
        /// </summary>
        [SerializeField] private TMP_FontAsset fontAsset;

        /// <summary>
        /// Raised by OnLinkClicked with the number parsed from a clicked link; the avatar callback
        /// gets the whole link string instead.
        /// </summary>
        public Action<long> OnArticuleLinkClicked { get; set; }
        public Action<long> OnAbilityLinkClicked { get; set; }
        public Action<string> OnAvatarLinkClicked { get; set; }

        /// <summary>
        /// Render state set by Instantiate and read by every later step of the same render.
        /// </summary>
        private GameObject HTMLGameObject;
        private string HTMLString;
        private float PreferredWidth;
        private TMP_FontAsset defaultFontAsset;
        private string defaultFontColor;
        private int defaultFontSize;
        private TextAlignmentOptions defaultTextAligment;
        private List<HTMLTextObjectLinkFinder> _linkFinders = new List<HTMLTextObjectLinkFinder>();

        /// <summary>
        /// Maps a p tag's align value, or its whole style value, to the anchor of an image row. A
        /// style key must match exactly, so a style with other declarations misses and the row
        /// falls back to MiddleLeft. Justify has no row equivalent and is centered.
        /// </summary>
        readonly Dictionary<string, TextAnchor> hGroupAligmentDictionary = new Dictionary<string, TextAnchor>
        {
            { "left", TextAnchor.UpperLeft },
            { "text-align: left;", TextAnchor.UpperLeft },
            { "justify", TextAnchor.UpperCenter },
            { "text-align: justify;", TextAnchor.UpperCenter },
            { "center", TextAnchor.UpperCenter },
            { "text-align: center;", TextAnchor.UpperCenter },
            { "right", TextAnchor.UpperRight },
            { "text-align: right;", TextAnchor.UpperRight }
        };

        private void Start()
        {
            Shortcuts.Register(this);
        }

        public void Instantiate(string htmlString, GameObject gameObject, TMP_FontAsset fontAsset = null, byte r = 0x00, byte g = 0x00, byte b = 0x00, byte a = 0xFF, int fontSize = 14, TextAlignmentOptions textAligment = TextAlignmentOptions.Left)
        {
            HTMLGameObject = gameObject;
            HTMLString = htmlString.Trim();
            // The target's width at this moment becomes the width of every text object; a width of
            // 0 leaves text objects at their prefab width.
            PreferredWidth = gameObject.GetComponent<RectTransform>().rect.width;
            defaultFontAsset = fontAsset;
            Color32 c = new Color32(r, g, b, 255);
            // Written as #RRGGBB for TextMeshPro color tags, e.g. r=0x12, g=0xAB, b=0x00 gives
            // "#12AB00".
            defaultFontColor = "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2");
            defaultFontSize = fontSize;
            defaultTextAligment = textAligment;
            RenderGameObject();
        }

        /// <summary>
        /// Splits on "&lt;/p&gt;" and re-appends it so each block is one paragraph; text with no
        /// "&lt;p" at all becomes a single wrapped paragraph.
        /// </summary>
        private void RenderGameObject()
        {
            // Split drops the separator and empty pieces, so each kept piece gets its closing tag
            // back. For example, "<p>a</p><p>b</p>" yields "<p>a</p>" and "<p>b</p>", and text
            // after the last </p> gains a closing tag too.
            List<string> htmlBlocks = new List<string>();
            HTMLString.Replace("<div>", "")
                .Replace("</div>", "")
                .Split(new string[] {"</p>"}, StringSplitOptions.RemoveEmptyEntries)
                .ToList().ForEach(s => htmlBlocks.Add(s + "</p>"));

            // The test runs on the original string, so a single "<p" anywhere keeps the split
            // result.
            if (HTMLString.IndexOf("<p") < 0)
            {
                htmlBlocks.Clear();
                htmlBlocks.Add("<p>" + HTMLString.Replace("<div>", "").Replace("</div>", "") + "</p>");
            }

            for (int i = 0; i < htmlBlocks.Count; i++)
            {
                var htmlBlock = htmlBlocks[i];
                // Only a block holding an "<img" tag is parsed as XML.
                if (htmlBlock.IndexOf("<img") >= 0)
                {
                    // Text before the paragraph is split off into its own block at i, and i is
                    // stepped back so the loop revisits position i: first the split-off text, then
                    // the paragraph. E.g. "x<p><img .../></p>" becomes "x" followed by "<p><img
                    // .../></p>".
                    int indexOfP = htmlBlock.IndexOf("<p");
                    if (indexOfP > 0)
                    {
                        string newBlock = htmlBlock.Substring(0, indexOfP);
                        htmlBlocks[i] = htmlBlock.Remove(0, indexOfP);
                        htmlBlocks.Insert(i, newBlock);
                        i--;
                    }
                    else
                    {
                        // Anything after the first </p> (4 characters long) moves to a new block
                        // after this one, and the shortened block is revisited. Only a block that
                        // is exactly one paragraph reaches the XML branch.
                        int indexOfCloseP = htmlBlock.IndexOf("</p>");
                        if (indexOfCloseP + 4 < htmlBlock.Length)
                        {
                            string newBlock = htmlBlock.Substring(indexOfCloseP + 4, htmlBlock.Length - indexOfCloseP - 4);
                            htmlBlocks[i] = htmlBlock.Remove(indexOfCloseP + 4, htmlBlock.Length - indexOfCloseP - 4);
                            htmlBlocks.Insert(i + 1, newBlock);
                            i--;
                        }
                        else
                        {
                            // The block must be well-formed XML with p as root, or Deserialize
                            // throws and rendering stops at this block, leaving the rows built so
                            // far.
                            XmlSerializer serializer = new XmlSerializer(typeof(P));
                            StringReader stringReader = new StringReader(htmlBlock);
                            P pTag = (P)serializer.Deserialize(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                            List<GameObject> images = CreateImages(pTag);
                            GameObject block = Instantiate(htmlGameObjectBlock, HTMLGameObject.transform);
                            block.GetComponent<MyHorizontalLayoutGroup>().childForceExpandWidth = false;
                            // A non-blank align wins; otherwise the style string is looked up.
                            // E.g. an empty align with style "text-align: right;" anchors the row
                            // UpperRight, while an unknown or absent value gives MiddleLeft. The
                            // ?? "" only guards ContainsKey, since the indexer runs only after a
                            // hit.
                            block.GetComponent<MyHorizontalLayoutGroup>().childAlignment = hGroupAligmentDictionary.ContainsKey(string.IsNullOrWhiteSpace(pTag.Align) ? pTag.Style ?? "" : pTag.Align) ?
                            hGroupAligmentDictionary[string.IsNullOrWhiteSpace(pTag.Align) ? pTag.Style : pTag.Align] :
                            TextAnchor.MiddleLeft;
                            // Passing false keeps each image's local size and position rather than
                            // adjusting them to preserve world placement.
                            images.ForEach(go => go.transform.SetParent(block.transform, false));
                        }
                    }
                }
                else if (htmlBlock.IndexOf("<item") >= 0)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(P));
                    StringReader stringReader = new StringReader(htmlBlock);
                    P pTag = (P)serializer.Deserialize(XmlReader.Create(stringReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                    // The row is created now, in source order, but stays empty until the fetches
                    // in CreateItems answer; the callback captures this block, so each item
                    // paragraph fills its own row.
                    GameObject block = Instantiate(htmlGameObjectBlock, HTMLGameObject.transform);
                    block.GetComponent<MyHorizontalLayoutGroup>().childForceExpandWidth = false;
                    block.GetComponent<MyHorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
                    CreateItems(pTag, (gos) =>
                    {
                        gos.ForEach(go => go.transform.SetParent(block.transform, false));
                    });
                }
                else
                {
                    List<TextItem> textItems = new List<TextItem>();
                    // Each Replace is a single left-to-right pass, so four spaces become two, and
                    // newline runs shrink stepwise: five newlines become three, then two, then
                    // one. Strong tags become b so GetTextItems treats them as bold, and a
                    // byte-order mark is swapped for a zero-width space.
                    string htmlTextBlock = htmlBlock.Replace("&nbsp;", " ")
                        .Replace("  ", " ")
                        .Replace("&quot;", "\"")
                        .Replace("<br/>", "\n")
                        .Replace("&laquo;", "«")
                        .Replace("&raquo;", "»")
                        .Replace("&ldquo;", "“")
                        .Replace("&rdquo;", "”")
                        .Replace("<br />", "\n")
                        .Replace("<strong", "<b")
                        .Replace("</strong>", "</b>")
                        .Replace('\uFEFF', '\u200B')
                        .Replace("\n\n\n\n", "\n\n")
                        .Replace("\n\n\n", "\n\n")
                        .Replace("\n\n", "\n")
                        .Trim();
                    // Parsing starts from the builder defaults, with no style flags and no link.
                    GetTextItems(textItems, defaultFontColor, defaultFontSize, false, false, false, null, htmlTextBlock);
                    GameObject block = CreateTexts(textItems);
                    if (block != null)
                    {
                        TextMeshProUGUI text = block.GetComponent<TextMeshProUGUI>();
                        text.text = text.text.Trim();
                        // Each text object is wrapped in its own block under the target, so text
                        // paragraphs and rows stack as siblings in source order.
                        GameObject paddingBlock = Instantiate(htmlGameObjectBlock, HTMLGameObject.transform);
                        // The first of left, justify, center and right found anywhere in the raw
                        // block, in a tag or in the text, sets the alignment. A block containing
                        // both "left" and "center" is left-aligned; with none, the Instantiate
                        // default applies.
                        if (htmlBlock.Contains("left"))
                            text.alignment = TextAlignmentOptions.Left;
                        else if (htmlBlock.Contains("justify"))
                            text.alignment = TextAlignmentOptions.Justified;
                        else if (htmlBlock.Contains("center"))
                            text.alignment = TextAlignmentOptions.Center;
                        else if (htmlBlock.Contains("right"))
                            text.alignment = TextAlignmentOptions.Right;
                        else
                            text.alignment = defaultTextAligment;
                        block.transform.SetParent(paddingBlock.transform, false);
                        _linkFinders.Add(block.GetComponent<HTMLTextObjectLinkFinder>());
                    }
                }
            }
        }

        /// <summary>
        /// Recursive parser that appends styled runs to textItems in reading order. Each call turns
        /// plain text before the first tag into a run with the inherited style, then finds that
        /// tag's matching close. The content between them is parsed with the tag's style added, and
        /// the text after the close with the inherited style. Linc carries an enclosing link's href
        /// down to nested runs. Example: "a&lt;b&gt;c&lt;/b&gt;d" yields runs a, c (bold) and d.
        /// </summary>
        private void GetTextItems(List<TextItem> textItems, string color, int size, bool isBold, bool isItalic, bool isUnderline, string linc, string htmlBlock)
        {
            if (string.IsNullOrEmpty(htmlBlock))
                return;
            TextItem textItem = new TextItem
            {
                Color = color,
                Size = size,
                IsBold = isBold,
                IsItalic = isItalic,
                IsUnderline = isUnderline,
                Linc = linc
            };
            // With no tag left, the whole rest is one run; this and the empty check end the
            // recursion.
            var indexOfOpenBracket = htmlBlock.IndexOf("<");
            if (indexOfOpenBracket < 0)
            {
                textItem.Text = htmlBlock;
                textItems.Add(textItem);
                return;
            }
            if(indexOfOpenBracket > 0)
            {
                textItem.Text = htmlBlock.Substring(0, indexOfOpenBracket);
                textItems.Add(textItem);
            }

            // A fresh run starting from the inherited style that picks up the first tag's changes.
            // It is never added itself and only supplies the style for the recursive call on the
            // tag's content.
            textItem = new TextItem
            {
                Color = color,
                Size = size,
                IsBold = isBold,
                IsItalic = isItalic,
                IsUnderline = isUnderline,
                Linc = linc
            };
            var indexOfCloseBracket = htmlBlock.IndexOf(">", indexOfOpenBracket);
            string openTag = htmlBlock.Substring(indexOfOpenBracket, indexOfCloseBracket - indexOfOpenBracket + 1);
            Stack<string> tags = new Stack<string>();
            tags.Push(openTag);
            string closeTag = "";
            // Tag kinds are tested by substring in this order and the first hit wins, so any tag
            // beginning with "<b" counts as bold and any beginning with "<i" as italic.
            if (openTag.Contains("<font"))
            {
                closeTag = "</font>";
                if (openTag.Contains("size"))
                {
                    // Reads the quoted number after size=, skipping the 6 characters of size=\".
                    // E.g. size="18" sets the run size to 18, and a non-number keeps the inherited
                    // size.
                    var sizeBracketIndex = openTag.IndexOf("size=\"");
                    var indexOfcloseBracket = openTag.IndexOf("\"", sizeBracketIndex + 6);
                    string sizeString = openTag.Substring(sizeBracketIndex + 6, indexOfcloseBracket - sizeBracketIndex - 6);
                    if (int.TryParse(sizeString, out int customSize))
                    {
                        textItem.Size = customSize;
                    }
                }
            }
            else if (openTag.Contains("<span"))
            {
                closeTag = "</span>";
            }
            else if (openTag.Contains("<small"))
            {
                closeTag = "</small>";
                // Shrinks by one per nesting level, e.g. 14 becomes 13 inside one small and 12
                // inside two.
                textItem.Size--;
            }
            else if (openTag.Contains("<b"))
            {
                closeTag = "</b>";
                textItem.IsBold = true;
            }
            else if (openTag.Contains("<i"))
            {
                closeTag = "</i>";
                textItem.IsItalic = true;
            }
            else if (openTag.Contains("<u"))
            {
                closeTag = "</u>";
                textItem.IsUnderline = true;
            }
            else if (openTag.Contains("<a"))
            {
                closeTag = "</a>";
                if (openTag.Contains("href"))
                {
                    // Only an a tag with href becomes a link, underlined, with the quoted value
                    // stored as Linc; without href, the a tag only scopes its content.
                    textItem.IsUnderline = true;
                    var hrefIndex = openTag.IndexOf("href=\"");
                    var indexOfcloseBracket = openTag.IndexOf("\"", hrefIndex + 6);
                    textItem.Linc = openTag.Substring(hrefIndex + 6, indexOfcloseBracket - hrefIndex - 6);
                }
            }
            else if (openTag.Contains("<p"))
            {
                closeTag = "</p>";
            }
            else if (openTag.Contains("<div"))
            {
                closeTag = "</div>";
            }
            else
            {
                // Any other tag is closed by its own name, taken up to the first space or '>'.
                // E.g. "<em class=\"x\">" expects "</em>". A stray closing tag met first, such as
                // "</p>", yields "/p", whose close is never found, so it is dropped.
                int indexOfNextBracket = 0;
                int indexOfFirstChar = openTag.IndexOf('>');
                int indexOfFirstSpace = openTag.IndexOf(' ');
                if (indexOfFirstChar < 0)
                    indexOfNextBracket = indexOfFirstSpace;
                else if (indexOfFirstSpace < 0)
                    indexOfNextBracket = indexOfFirstChar;
                else
                    indexOfNextBracket = Math.Min(indexOfFirstChar, indexOfFirstSpace);

                string tag = openTag.Substring(1, indexOfNextBracket - 1);
                closeTag = "</" + tag + ">";
            }
            // Color is read from any tag kind. rgb(...) is converted to hex, e.g. rgb(255, 0, 0)
            // gives "#FF0000". Four parts, as in rgba, keep the inherited color, and
            // Convert.ToByte throws on a part that is not a number in 0..255. Otherwise a #value
            // up to the next quote, or a quoted color= value, is taken as is.
            if (openTag.Contains("rgb"))
            {
                var indexOfOpenBrace = openTag.IndexOf("(");
                var indexOfCloseBrace = openTag.IndexOf(")");
                string[] rgb = openTag.Substring(indexOfOpenBrace + 1, indexOfCloseBrace - indexOfOpenBrace - 1).Split(',');
                if (rgb.Length == 3)
                {
                    Color32 rgbColor = new Color32(Convert.ToByte(rgb[0]), Convert.ToByte(rgb[1]), Convert.ToByte(rgb[2]), 255);
                    textItem.Color = "#" + rgbColor.r.ToString("X2") + rgbColor.g.ToString("X2") + rgbColor.b.ToString("X2");
                }
            }
            else if (openTag.Contains("color"))
            {
                var indexOfOpenBrace = openTag.IndexOf("#");
                if (indexOfOpenBrace >= 0)
                {
                    var indexOfCloseBrace = openTag.IndexOf("\"", indexOfOpenBrace);
                    textItem.Color = openTag.Substring(indexOfOpenBrace, indexOfCloseBrace - indexOfOpenBrace);
                }
                else
                {
                    indexOfOpenBrace = openTag.IndexOf("color=\"");
                    if (indexOfOpenBrace >= 0)
                    {
                        var indexOfCloseBrace = openTag.IndexOf("\"", indexOfOpenBrace + 7);
                        textItem.Color = openTag.Substring(indexOfOpenBrace + 7, indexOfCloseBrace - indexOfOpenBrace - 7);
                    }
                    else
                        textItem.Color = color;
                }
            }
            // An opening tag with no matching close after it changes nothing: parsing continues
            // right after it with the inherited style.
            int indexOfCloseTag = htmlBlock.IndexOf(closeTag, indexOfCloseBracket);
            if (indexOfCloseTag < 0)
            {
                GetTextItems(textItems, color, size, isBold, isItalic, isUnderline, linc, htmlBlock.Substring(indexOfCloseBracket + 1));
                return;
            }
            // Counts every later tag, pushing on an opening one and popping on a closing one,
            // whatever its name; the close that empties the stack ends the element. In
            // "<b>x<i>y</i>z</b>w" the stack goes 1, 2, 1, 0 and stops at </b>. If it never
            // empties, the first plain match of closeTag found above is kept.
            int indexOfNextCloseBracket = htmlBlock.IndexOf(">", indexOfCloseTag);
            int indexOfNextOpenTag = htmlBlock.IndexOf("<", indexOfCloseBracket);
            while (indexOfNextOpenTag >= 0)
            {
                var indexOfNextOpenTagCloseBraket = htmlBlock.IndexOf(">", indexOfNextOpenTag);
                string tag = htmlBlock.Substring(indexOfNextOpenTag, indexOfNextOpenTagCloseBraket - indexOfNextOpenTag + 1);
                if(tag[1] == '/')
                    tags.Pop();
                else
                    tags.Push(openTag);

                if (tags.Count == 0)
                {
                    indexOfCloseTag = indexOfNextOpenTag;
                    indexOfNextCloseBracket = indexOfNextOpenTagCloseBraket;
                    indexOfNextOpenTag = -1;
                }
                else
                    indexOfNextOpenTag = htmlBlock.IndexOf("<", indexOfNextOpenTagCloseBraket);
            }
            // The content between the tags is parsed with the tag's style, then everything after
            // the close's '>' with the caller's style; the two calls in this order keep runs in
            // reading order.
            GetTextItems(textItems, textItem.Color, textItem.Size, textItem.IsBold,
                textItem.IsItalic, textItem.IsUnderline, textItem.Linc, htmlBlock.Substring(indexOfCloseBracket + 1, indexOfCloseTag - indexOfCloseBracket - 1));
            GetTextItems(textItems, color, size, isBold, isItalic, isUnderline, linc, htmlBlock.Substring(indexOfNextCloseBracket + 1));
        }

        /// <summary>
        /// Joins all runs into one TextMeshPro rich-text string in a new, unparented text object.
        /// Each run opens color and size tags, an optional link tag, then b, i and u, and closes
        /// the style tags in reverse. Returns null for an empty list. When every run is blank, the
        /// object is destroyed and null is returned, so whitespace-only paragraphs leave nothing
        /// behind.
        /// </summary>
        private GameObject CreateTexts(List<TextItem> textItems)
        {
            if (textItems.Count > 0)
            {
                bool isEmptyText = true;
                GameObject gameObject = Instantiate(htmlGameObjectText);
                TextMeshProUGUI textMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
                textMeshPro.text = "";
                foreach (var textItem in textItems)
                {
                    if (!string.IsNullOrWhiteSpace(textItem.Text) && !string.IsNullOrEmpty(textItem.Text))
                        isEmptyText = false;

                    textMeshPro.font = defaultFontAsset != null ? defaultFontAsset : fontAsset;
                    textMeshPro.text += "<color=" + textItem.Color + ">";
                    textMeshPro.text += "<size=" + textItem.Size.ToString() + ">";

                    if (!string.IsNullOrEmpty(textItem.Linc))
                    {
                        // Links are registered in the same order their link tags appear in the
                        // text, so the link index TextMeshPro reports under the pointer equals the
                        // key AddLink assigns; the second link run is stored under 1.
                        textMeshPro.text += "<link=\"" + textItem.Linc + "\">";
                        HTMLTextObjectLinkFinder linkFinder = gameObject.GetComponent<HTMLTextObjectLinkFinder>();
                        linkFinder.AddLink(textItem.Linc);
                        linkFinder.OnLinkClicked = OnLinkClicked;
                    }
                    if (textItem.IsBold)
                        textMeshPro.text += "<b>";
                    if (textItem.IsItalic)
                        textMeshPro.text += "<i>";
                    if (textItem.IsUnderline)
                        textMeshPro.text += "<u>";

                    textMeshPro.text += textItem.Text;

                    if (textItem.IsUnderline)
                        textMeshPro.text += "</u>";
                    if (textItem.IsItalic)
                        textMeshPro.text += "</i>";
                    if (textItem.IsBold)
                        textMeshPro.text += "</b>";

                    if (!string.IsNullOrEmpty(textItem.Linc))
                        textMeshPro.text += "</link>";

                    if (PreferredWidth != 0)
                        gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, PreferredWidth);
                }
                if(isEmptyText)
                {
                    Destroy(gameObject);
                    gameObject = null;
                }
                return gameObject;
            }
            return null;
        }

        /// <summary>
        /// Creates one unparented image object per img child, sized from its width and height both
        /// as layout minimum and as rect size, and starts its texture download; the caller parents
        /// the results. Every double slash in src is collapsed, then restored after http: or
        /// https:, so only the scheme keeps two slashes.
        /// </summary>
        private List<GameObject> CreateImages(P data)
        {
            var results = new List<GameObject>();
            foreach (var img in data.Img)
            {
                GameObject gameObject = Instantiate(htmlGameObjectImage);
                gameObject.GetComponent<LayoutElement>().minWidth = img.Width;
                gameObject.GetComponent<LayoutElement>().minHeight = img.Height;

                gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, img.Width);
                gameObject.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, img.Height);

                LoadTextureData(gameObject.GetComponent<Image>(), img.Src.Replace("//", "/").Replace("https:/", "https://").Replace("http:/", "http://"));
                results.Add(gameObject);
            }
            return results;
        }

        /// <summary>
        /// Fetches item models asynchronously and hands the built objects to onLoaded once every
        /// request has answered. Each item with an id gets its own request, and all distinct art
        /// ids share one request that is always sent, even when empty. loadingCounter counts
        /// pending requests: two id items give 3, and the third answer builds the objects.
        /// </summary>
        private void CreateItems(P data, Action<List<GameObject>> onLoaded)
        {
            List<IItemModel> itemData = new List<IItemModel>();
            var itemIds = new List<long>();
            int loadingCounter = 0;
            foreach (var item in data.Items)
            {
                var articuleId = Convert.ToInt64(item.ArtId);
                // Duplicates are skipped so each art id is requested once.
                if (!string.IsNullOrEmpty(item.ArtId) && !itemIds.Contains(articuleId))
                {
                    itemIds.Add(articuleId);
                }
            }
            foreach (var item in data.Items)
            {
                if (!string.IsNullOrEmpty(item.Id))
                {
                    loadingCounter++;
                    Shortcuts.ItemsInfoProvider.FetchInventoryItemModelsForItemIds(new[] { Convert.ToInt64(item.Id) }, (dataList) =>
                    {
                        itemData.AddRange(dataList);
                        LoadGameObjects();
                    });
                }
            }
            loadingCounter++;
            Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(itemIds.ToArray(), (dataList) =>
            {
                itemData.AddRange(dataList);
                LoadGameObjects();
            }, false);

            // Local function sharing loadingCounter, itemData and data with the enclosing call;
            // every answer passes through it, and only the one that brings the counter to 0 gets
            // past the check.
            void LoadGameObjects()
            {
                loadingCounter--;
                if (loadingCounter > 0)
                    return;
                List<GameObject> results = new List<GameObject>();
                foreach (var item in data.Items)
                {
                    IItemModel itemModel = null;
                    // An art id takes precedence over an id; the model is the first fetched one
                    // with that number, so repeated items are produced from the same model.
                    if (!string.IsNullOrEmpty(item.ArtId))
                    {
                        itemModel = itemData.Find(d => d.ArticuleId == Convert.ToInt64(item.ArtId));
                    }
                    else if (!string.IsNullOrEmpty(item.Id))
                    {
                        itemModel = itemData.Find(d => d.Id == Convert.ToInt64(item.Id));
                    }
                    IItem sampleItem = Shortcuts.ItemsFactory.ProduceRegularItemFromPool(itemModel);
                    results.Add(sampleItem.GameObject);
                    // Runs once per item with the list built so far, so the caller re-parents
                    // earlier objects to the same row on each call.
                    onLoaded?.Invoke(results);
                }
            }
        }


        /// <summary>
        /// Dispatches a clicked href by pattern, and the first match wins. For an articule or
        /// ability info page, the number after id= is parsed; 15 is the length of both markers. A
        /// link ending in artinfo.php?id=42 raises OnArticuleLinkClicked(42), while a tail such as
        /// 42&amp;x=1 raises nothing. A link containing /avatars/ is passed whole; anything else
        /// goes to Application.OpenURL only if IsWebLink accepts it.
        /// </summary>
        private void OnLinkClicked(string link)
        {
            if (link.Contains("artinfo.php?id="))
            {
                int index = link.IndexOf("artinfo.php?id=") + 15;
                string str = link.Substring(index, link.Length - index);
                bool success = long.TryParse(str, out long id);
                if (success)
                    OnArticuleLinkClicked?.Invoke(id);
            }
            else if (link.Contains("abiinfo.php?id="))
            {
                int index = link.IndexOf("abiinfo.php?id=") + 15;
                string str = link.Substring(index, link.Length - index);
                bool success = long.TryParse(str, out long id);
                if (success)
                    OnAbilityLinkClicked?.Invoke(id);
            }
            else if (link.Contains("/avatars/"))
            {
                OnAvatarLinkClicked?.Invoke(link);
            }
            else if (IsWebLink(link))
                Application.OpenURL(link);
        }

        /// <summary>
        /// Relative or malformed links and any scheme other than http and https return false, so
        /// OnLinkClicked ignores them.
        /// </summary>
        private static bool IsWebLink(string link)
        {
            return Uri.TryCreate(link, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// The texture arrives later, when the image object may already be destroyed; Unity's
        /// overloaded null check on img then skips it. The sprite covers the whole texture with a
        /// centered pivot and 1 pixel per unit, and the Image is enabled only once it has a sprite.
        /// </summary>
        private void LoadTextureData(Image img, string path)
        {
            Shortcuts.TexturesFactory.GetRemoteTextureAsync(path, (texture) =>
            {
                if (img != null)
                {
                    Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                    img.sprite = sprite;
                    img.enabled = true;
                }
            });
        }
    }

    /// <summary>
    /// One run of text in a single style: Color is the hex or named value written into a color tag,
    /// Size the size tag value, and Linc the href the run links to, or null.
    /// </summary>
    public class TextItem
    {
        public string Text { get; set; }
        public string Color { get; set; }
        public int Size { get; set; }
        public bool IsBold { get; set; }
        public bool IsItalic { get; set; }
        public bool IsUnderline { get; set; }
        public string Linc { get; set; }
    }

    /// <summary>
    /// XML shape of one image or item paragraph, read by XmlSerializer: align and style attributes
    /// plus its img and item children.
    /// </summary>
    [XmlRoot(ElementName = "p")]
    public class P
    {
        [XmlAttribute(AttributeName = "align")]
        public string Align { get; set; }
        [XmlAttribute(AttributeName = "style")]
        public string Style { get; set; }
        [XmlElement(ElementName = "img")]
        public List<Img> Img { get; set; }
        [XmlElement(ElementName = "item")]
        public List<Item> Items { get; set; }
    }

    /// <summary>
    /// Width and height must parse as integers or deserialization fails; a missing attribute leaves
    /// 0 and a zero-size image.
    /// </summary>
    [XmlRoot(ElementName = "img")]
    public class Img
    {
        [XmlAttribute(AttributeName = "width")]
        public int Width { get; set; }
        [XmlAttribute(AttributeName = "height")]
        public int Height { get; set; }
        [XmlAttribute(AttributeName = "src")]
        public string Src { get; set; }
        [XmlAttribute(AttributeName = "alt")]
        public string Alt { get; set; }
    }

    /// <summary>
    /// Both ids stay strings here and are converted with Convert.ToInt64 in CreateItems.
    /// </summary>
    [XmlRoot(ElementName = "item")]
    public class Item
    {
        [XmlAttribute(AttributeName = "art_id")]
        public string ArtId { get; set; }
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
    }

    [XmlRoot(ElementName = "root")]
    public class ArtsRoot
    {
        [XmlElement(ElementName = "item")]
        public List<Prividex.Code.Common.Data.Item.FullItemData> Items { get; set; }
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }
    }
}
