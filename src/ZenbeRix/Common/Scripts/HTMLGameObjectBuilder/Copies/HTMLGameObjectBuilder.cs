/*
 * Turns a small subset of HTML into Unity UI objects under a target object. Instantiate stores the
 * target, its width and the default text style, then RenderGameObject cuts the markup into
 * paragraph blocks. Blocks with <img> or <item> are read into P with XmlSerializer and become
 * image objects, or pooled item objects once item and art data arrive from XML requests. Every
 * other block is parsed by the recursive GetTextItems into styled TextItem runs, which CreateTexts
 * joins into one TextMeshPro rich-text object. Link runs are registered on that object's
 * HTMLTextObjectLinkFinder, whose clicks return to OnLinkClicked and go to the public callbacks or
 * open as web pages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Xml;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Common.Scripts.HTMLGameObjectBuilder
{
    /// <summary>
    /// Per-call state such as the target, markup, width and default style is overwritten by each
    /// Instantiate, while _linkFinders keeps growing across calls on the same instance.
    /// </summary>
    public class HTMLGameObjectBuilder : ConvergedMonoBehaviour, IHTMLGameObjectBuilder
    {
        [SerializeField]
        private GameObject htmlGameObjectBlock;
        [SerializeField]
        private GameObject htmlGameObjectImage;
        [SerializeField]
        private GameObject htmlGameObjectText;
        [SerializeField]
        private GameObject regularItemPrototype;

        [SerializeField]
        private TMP_FontAsset fontAsset;
        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;

        private ITexturesFactory texturesFactory;

        private IItemsFactory itemsFactory;

        private IItemModelsFactory itemsModelsFactory;

        /// <summary>
        /// Set by Instantiate. Every block object is created as a child of it, and existing
        /// children are never cleared, so repeated calls append.
        /// </summary>
        private GameObject HTMLGameObject;

        private string HTMLString;

        /// <summary>
        /// Width of the target rect when Instantiate runs. Each text object is sized to it, and a
        /// value of 0 leaves the prefab's own width.
        /// </summary>
        private float PreferredWidth;

        /// <summary>
        /// Keys are compared exactly against the whole align or style attribute value, so
        /// style="text-align: center;" matches but "text-align:center" or a style with extra
        /// properties falls back to MiddleLeft. Justify is placed as centered.
        /// </summary>
        private readonly Dictionary<string, TextAnchor> hGroupAligmentDictionary = new Dictionary<string, TextAnchor>
        {
            {"left", TextAnchor.UpperLeft},
            {"text-align: left;", TextAnchor.UpperLeft},
            {"justify", TextAnchor.UpperCenter},
            {"text-align: justify;", TextAnchor.UpperCenter},
            {"center", TextAnchor.UpperCenter},
            {"text-align: center;", TextAnchor.UpperCenter},
            {"right", TextAnchor.UpperRight},
            {"text-align: right;", TextAnchor.UpperRight}
        };

        private TMP_FontAsset defaultFontAsset;
        /// <summary>
        /// Hex "#RRGGBB" built in Instantiate and used as the color of text outside any colored
        /// tag.
        /// </summary>
        private string defaultFontColor;
        private int defaultFontSize;
        private TextAlignmentOptions defaultTextAligment;
        /// <summary>
        /// Raised by OnLinkClicked with the numeric id taken from an artinfo.php link; the next one
        /// is raised for abiinfo.php links, and the avatar callback gets the whole link string.
        /// </summary>
        public Action<long> OnArticuleLinkClicked { get; set; }
        public Action<long> OnAbilityLinkClicked { get; set; }
        public Action<string> OnAvatarLinkClicked { get; set; }
        /// <summary>
        /// Resolves the services used for image textures, item objects and XML requests, so
        /// Instantiate must run after Start whenever the markup contains images or items.
        /// </summary>
        void Start()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();
            itemsFactory = Convergence.Ask<IItemsFactory>();
            itemsModelsFactory = Convergence.Ask<IItemModelsFactory>();
        }

        /// <summary>
        /// Renders at once and synchronously for text and images. Item blocks finish later when
        /// their requests return, and textures are filled in when they load.
        /// </summary>
        public void Instantiate(string htmlString, GameObject gameObject,
            TMP_FontAsset fontAsset = null, byte r = 0x00, byte g = 0x00, byte b = 0x00, byte a = 0xFF,
            int fontSize = 14, TextAlignmentOptions textAligment = TextAlignmentOptions.Left)
        {
            HTMLGameObject = gameObject;
            HTMLString = htmlString.Trim();
            // The width is read at call time, so the target must already be laid out for text to
            // wrap to it.
            PreferredWidth = gameObject.GetComponent<RectTransform>().rect.width;
            defaultFontAsset = fontAsset;
            // Only r, g and b reach the color; for example r=255, g=128, b=0 gives "#FF8000".
            var convert = new Color32(r, g, b, 0xFF);
            defaultFontColor = "#" + convert.r.ToString("X2") + convert.g.ToString("X2") + convert.b.ToString("X2");
            defaultFontSize = fontSize;
            defaultTextAligment = textAligment;
            RenderGameObject();
        }

        /// <summary>
        /// Splits the stored markup into blocks, then renders them in order as images, items or
        /// text, so objects appear under the target in source order.
        /// </summary>
        void RenderGameObject()
        {
            var htmlBlocks = new List<string>();
            // Div tags are dropped and the text is cut after each "</p>", which is appended again.
            // For example "<p>a</p><p>b</p>" becomes "<p>a</p>" and "<p>b</p>", and empty pieces
            // are skipped.
            HTMLString.Replace("<div>", "").Replace("</div>", "").Split(new[] {"</p>"}, StringSplitOptions.RemoveEmptyEntries).ToList()
                .ForEach(s => htmlBlocks.Add(s + "</p>"));
            // Input with no "<p" at all becomes one wrapped paragraph, so an image or item outside
            // a paragraph still deserializes.
            if (HTMLString.IndexOf("<p") < 0)
            {
                htmlBlocks.Clear();
                htmlBlocks.Add("<p>" + HTMLString.Replace("<div>", "").Replace("</div>", "") + "</p>");
            }
            // The list can grow inside the loop, because image blocks are split, so Count is read
            // on every pass.
            for (var index = 0; index < htmlBlocks.Count; index++)
            {
                var htmlBlock = htmlBlocks[index];
                if (htmlBlock.IndexOf("<img") >= 0)
                {
                    int p_1stTag = htmlBlock.IndexOf("<p");
                    // Text before the first "<p" is moved into its own block placed just before.
                    // The index is stepped back, so the next pass renders that new prefix block
                    // and the following pass retries the trimmed block.
                    if (p_1stTag > 0)
                    {
                        string stringToInsert = htmlBlock.Substring(0, p_1stTag);
                        htmlBlocks[index] = htmlBlock.Remove(0, p_1stTag);
                        htmlBlocks.Insert(index, stringToInsert);
                        index--;
                        continue;
                    }
                    var endTag = htmlBlock.IndexOf("</p>");
                    // Anything after the first "</p>" is moved into a new block right after this
                    // one. The same index is then revisited with the trimmed block, so only a
                    // single <p> element is deserialized.
                    if (endTag + 4 < htmlBlock.Length)
                    {
                        string stringToInsert = htmlBlock.Substring(endTag + 4, htmlBlock.Length - endTag - 4);
                        htmlBlocks[index] = htmlBlock.Remove(endTag + 4, htmlBlock.Length - endTag - 4);
                        htmlBlocks.Insert(index + 1, stringToInsert);
                        index--;
                        continue;
                    }

                    // The block must be well-formed XML rooted at <p>, otherwise Deserialize
                    // throws and rendering stops at this block.
                    var p = (P)new XmlSerializer(typeof(P)).Deserialize(new StringReader(htmlBlock));
                    var gos = CreateImages(p);
                    var block = Instantiate(htmlGameObjectBlock, HTMLGameObject.transform);
                    block.GetComponent<MyHorizontalLayoutGroup>().childForceExpandWidth = false;
                    // Align wins when it is not blank, otherwise Style is looked up. For example
                    // align="right" gives UpperRight, and a block with neither attribute gets
                    // MiddleLeft.
                    block.GetComponent<MyHorizontalLayoutGroup>().childAlignment = hGroupAligmentDictionary.ContainsKey(String.IsNullOrWhiteSpace(p.Align) ? p.Style ?? "" : p.Align) ? hGroupAligmentDictionary[String.IsNullOrWhiteSpace(p.Align) ? p.Style : p.Align] : TextAnchor.MiddleLeft;
                    gos.ForEach(go => go.transform.SetParent(block.transform, false));
                    continue;
                }
                // Reached only when the block has no "<img", so a block holding both is rendered
                // as images alone.
                if (htmlBlock.IndexOf("<item") >= 0)
                {
                    var p = (P)new XmlSerializer(typeof(P)).Deserialize(new StringReader(htmlBlock));
                    var block = Instantiate(htmlGameObjectBlock, HTMLGameObject.transform);
                    block.GetComponent<MyHorizontalLayoutGroup>().childForceExpandWidth = false;
                    block.GetComponent<MyHorizontalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
                    // The block object is created now, but it stays empty until CreateItems
                    // invokes the callback after all its requests return.
                    CreateItems(p, gos =>
                    {
                        gos.ForEach(go => go.transform.SetParent(block.transform, false));
                    });
                    continue;
                }

                var textItems = new List<TextItem>();
                // The replace order matters. The entities and <br> tags become plain characters
                // before tag parsing. "<strong" becomes "<b" and "</strong>" becomes "</b>", so
                // the parser's "<b" branch closes on it. Newline runs are collapsed to at most
                // one, because "\n\n\n\n" goes to "\n\n" and then to "\n".
                var htmlBlockToLoad = htmlBlock
                    .Replace("&nbsp;", " ")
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
                // Starts the parse with the default color and size, no bold, italic or underline,
                // and no link. Each tag then narrows the style only for the text it encloses.
                GetTextItems(textItems, defaultFontColor, defaultFontSize, false, false, false, null,
                    htmlBlockToLoad);

                var tgo = CreateTexts(textItems);
                // CreateTexts gives null when there are no runs or every run is blank, and then no
                // block is made for this paragraph.
                if (tgo != null)
                {
                    var text = tgo.GetComponent<TextMeshProUGUI>();
                    text.text = text.text.Trim();
                    
                    var block = Instantiate(htmlGameObjectBlock, HTMLGameObject.transform);
                    // Each word is searched anywhere in the raw block, including attribute values
                    // and the visible text, in this order, so a paragraph whose text contains
                    // "left" is left-aligned. The default alignment is used only when none of the
                    // words occurs.
                    if (htmlBlock.Contains("left"))
                        text.alignment = TextAlignmentOptions.Left;
                    else if (htmlBlock.Contains("justify"))
                        text.alignment = TextAlignmentOptions.Justified;
                    else if (htmlBlock.Contains("center"))
                        text.alignment = TextAlignmentOptions.Center;
                    else if (htmlBlock.Contains("right"))
                        text.alignment = TextAlignmentOptions.Right;
                    else text.alignment = defaultTextAligment;

                    tgo.transform.SetParent(block.transform, false);
                    // Only the text object's own finder handles its clicks; this list just keeps
                    // one entry per text object created, in creation order.
                    _linkFinders.Add(tgo.GetComponent<HTMLTextObjectLinkFinder>());
                }
            }
        }

        private List<HTMLTextObjectLinkFinder> _linkFinders = new List<HTMLTextObjectLinkFinder>();

        /// <summary>
        /// Appends runs to textItems by taking the text before the first tag with the inherited
        /// style, the text inside that tag with the tag's style, and the text after its matching
        /// close with the inherited style, each by recursion. For example "&lt;p&gt;Hi
        /// &lt;b&gt;there&lt;/b&gt;!&lt;/p&gt;" yields "Hi ", a bold "there" and "!".
        /// </summary>
        void GetTextItems(List<TextItem> textItems, string color, int size, bool isBold, bool isItalic, bool isUnderline, string linc,
            string htmlBlock)
        {
            if (string.IsNullOrEmpty(htmlBlock))
                return;
            var item = new TextItem
            {
                Color = color,
                Size = size,
                IsBold = isBold,
                IsItalic = isItalic,
                IsUnderline = isUnderline,
                Linc = linc
            };
            // No tag left, so the whole remaining string becomes one run with the inherited style.
            var startTag = htmlBlock.IndexOf("<");
            if (startTag < 0)
            {
                item.Text = htmlBlock;
                textItems.Add(item);
                return;
            }

            if (startTag > 0)
            {
                item.Text = htmlBlock.Substring(0, startTag);
                textItems.Add(item);
            }

            item = new TextItem
            {
                Color = color,
                Size = size,
                IsBold = isBold,
                IsItalic = isItalic,
                IsUnderline = isUnderline,
                Linc = linc
            };
            var endTag = htmlBlock.IndexOf(">", startTag);

            // The full opening tag with its attributes, for example <font size="16"
            // color="#FF0000">, from which the closing name, size, link and color are taken.
            var tagName = htmlBlock.Substring(startTag, endTag - startTag + 1);

            // Only the stack's depth is used; names are not matched. Any opening tag raises the
            // depth and any closing tag lowers it.
            var tt = new Stack<string>();
            tt.Push(tagName);

            string endTagName = "";
            // The checks are substring tests taken in this order and the first match wins, so a
            // tag is classed by the first of these prefixes it contains.
            if (tagName.Contains("<font"))
            {
                endTagName = "</font>";
                if (tagName.Contains("size"))
                {
                    // The number between the quotes is used as the TextMeshPro size as it stands;
                    // for example size="16" gives 16. A value that does not parse keeps the
                    // inherited size.
                    var sizeStart = tagName.IndexOf("size=\"");
                    var sizeEnd = tagName.IndexOf("\"", sizeStart + 6);
                    var sizeData = tagName.Substring(sizeStart + 6, sizeEnd - sizeStart - 6);
                    int size_;
                    if (int.TryParse(sizeData, out size_))
                    {
                        item.Size = size_;
                    }
                }
            }
            else if (tagName.Contains("<span"))
            {
                endTagName = "</span>";
            }
            else if (tagName.Contains("<small"))
            {
                endTagName = "</small>";
                // One step smaller than the enclosing text; for example 14 becomes 13.
                item.Size--;
            }
            else if (tagName.Contains("<b"))
            {
                endTagName = "</b>";
                item.IsBold = true;
            }
            else if (tagName.Contains("<i"))
            {
                endTagName = "</i>";
                item.IsItalic = true;
            }
            else if (tagName.Contains("<u"))
            {
                endTagName = "</u>";
                item.IsUnderline = true;
            }
            else if (tagName.Contains("<a"))
            {
                endTagName = "</a>";
                // A link run is underlined, and its href text between the quotes becomes Linc. An
                // <a> tag without href only sets the closing tag.
                if (tagName.Contains("href"))
                {
                    item.IsUnderline = true;
                    var linkStart = tagName.IndexOf("href=\"");
                    var linkEnd = tagName.IndexOf("\"", linkStart + 6);
                    item.Linc = tagName.Substring(linkStart + 6, linkEnd - linkStart - 6);
                }
            }
            else if (tagName.Contains("<p"))
            {
                endTagName = "</p>";
            }
            else if (tagName.Contains("<div"))
            {
                endTagName = "</div>";
            }
            else
            {
                // Any other tag closes with its own name, taken up to the first space or '>'. For
                // example <em class="x"> expects </em>.
                var tagEndIndex = 0;
                var noAttributeTagEndIndex = tagName.IndexOf('>');
                var attributeTagEndIndex = tagName.IndexOf(' ');
                if (noAttributeTagEndIndex < 0)
                    tagEndIndex = attributeTagEndIndex;
                else if (attributeTagEndIndex < 0)
                    tagEndIndex = noAttributeTagEndIndex;
                else
                    tagEndIndex = Math.Min(noAttributeTagEndIndex, attributeTagEndIndex);

                var tagElement = tagName.Substring(1, tagEndIndex - 1);
                endTagName = "</" + tagElement + ">";
            }

            // Applies to every kind of tag, not just font. For example "rgb(255, 0, 0)" gives
            // "#FF0000"; a part that is not a number in 0–255 makes Convert.ToByte throw, and a
            // count of parts other than three keeps the inherited color.
            if (tagName.Contains("rgb"))
            {
                var rgbStart = tagName.IndexOf("(");
                var rgbEnd = tagName.IndexOf(")");
                var rgb = tagName.Substring(rgbStart + 1, rgbEnd - rgbStart - 1);
                var rgb_a = rgb.Split(',');
                if (rgb_a.Length == 3)
                {
                    var c = new Color32(Convert.ToByte(rgb_a[0]), Convert.ToByte(rgb_a[1]),
                        Convert.ToByte(rgb_a[2]), 0xFF);
                    item.Color = "#" + c.r.ToString("X2") + c.g.ToString("X2") +
                                 c.b.ToString("X2");
                }
            }
            else if (tagName.Contains("color"))
            {
                // A '#' value runs up to the next double quote, for example color="#00ff00" gives
                // "#00ff00". Otherwise the quoted color value is used as written.
                var colorStart = tagName.IndexOf("#");
                if (colorStart >= 0)
                {
                    var colorEnd = tagName.IndexOf("\"", colorStart);
                    item.Color = tagName.Substring(colorStart, colorEnd - colorStart);
                }
                else
                {
                    colorStart = tagName.IndexOf("color=\"");
                    if (colorStart >= 0)
                    {
                        var colorEnd = tagName.IndexOf("\"", colorStart + 7);
                        item.Color = tagName.Substring(colorStart + 7, colorEnd - colorStart - 7);
                    }
                    else item.Color = color;
                }
            }

            // With no matching close tag, the opening tag is dropped and the rest is parsed with
            // the inherited style, so its attributes have no effect.
            var tagStartIndex = htmlBlock.IndexOf(endTagName, endTag);
            if (tagStartIndex < 0)
            {
                GetTextItems(textItems, color, size, isBold, isItalic, isUnderline, linc, htmlBlock.Substring(endTag + 1));
                return;
            }

            var tagEndIndex1 = htmlBlock.IndexOf(">", tagStartIndex);
            var otherTag = htmlBlock.IndexOf("<", endTag);
            // Walks each later tag to find the close that brings the depth back to zero. For
            // example in "<b>x<i>y</i>z</b>" the depth goes 2, 1, 0, so the element ends at
            // "</b>". If zero is never reached, the first matching close found above is kept.
            while (otherTag >= 0)
            {
                var otherTagEnd = htmlBlock.IndexOf(">", otherTag);
                var otherTagStr = htmlBlock.Substring(otherTag, otherTagEnd - otherTag + 1);

                if (otherTagStr[1] == '/')
                    tt.Pop();
                else tt.Push(tagName);

                if (tt.Count == 0)
                {
                    tagStartIndex = otherTag;
                    tagEndIndex1 = otherTagEnd;
                    otherTag = -1;
                }
                else
                    otherTag = htmlBlock.IndexOf("<", otherTagEnd);
            }

            // The enclosed text is parsed with this tag's style, so nested tags add to it.
            GetTextItems(textItems, item.Color, item.Size, item.IsBold, item.IsItalic, item.IsUnderline, item.Linc,
                htmlBlock.Substring(endTag + 1, tagStartIndex - endTag - 1));

            // The text after the element goes back to the style that was in force before the tag.
            GetTextItems(textItems, color, size, isBold, isItalic, isUnderline, linc, htmlBlock.Substring(tagEndIndex1 + 1));
        }

        /// <summary>
        /// Joins the runs into one new, unparented text object. Each run opens its own color and
        /// size tags, which are never closed, so every later run's tags take over. For example a
        /// link run "y" to "x" at defaults adds
        /// &lt;color=#000000&gt;&lt;size=14&gt;&lt;link="x"&gt;&lt;u&gt;y&lt;/u&gt;&lt;/link&gt;.
        /// </summary>
        GameObject CreateTexts(List<TextItem> textItems)
        {
            if (textItems.Count > 0)
            {
                var isEmptyString = true;
                var newGo = Instantiate(htmlGameObjectText);
                var text = newGo.GetComponent<TextMeshProUGUI>();
                text.text = "";
                foreach (var textItem in textItems)
                {
                    if (!string.IsNullOrWhiteSpace(textItem.Text) && !String.IsNullOrEmpty(textItem.Text))
                        isEmptyString = false;
                    
                    text.font = defaultFontAsset != null ? defaultFontAsset : fontAsset;
                    text.text += "<color=" + textItem.Color + ">";
                    text.text += "<size=" + textItem.Size + ">";
                    if (!string.IsNullOrEmpty(textItem.Linc))
                    {
                        // TextMeshPro numbers links in the order their tags appear, and AddLink
                        // stores them in the same order, so a clicked link index finds this Linc.
                        text.text += "<link=\"" + textItem.Linc + "\">";
                        var linkFinder = newGo.GetComponent<HTMLTextObjectLinkFinder>();
                        linkFinder.AddLink(textItem.Linc);
                        linkFinder.OnLinkClicked = OnLinkClicked;
                    }

                    if (textItem.IsBold)
                        text.text += "<b>";
                    if (textItem.IsItalic)
                        text.text += "<i>";
                    if (textItem.IsUnderline)
                        text.text += "<u>";

                    text.text += textItem.Text;

                    if (textItem.IsUnderline)
                        text.text += "</u>";
                    if (textItem.IsItalic)
                        text.text += "</i>";
                    if (textItem.IsBold)
                        text.text += "</b>";
                    if (!string.IsNullOrEmpty(textItem.Linc))
                        text.text += "</link>";

                    // Applied on every pass of the loop with the same value.
                    if (PreferredWidth != 0)
                        newGo.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
                            PreferredWidth);
                }
                
                // A paragraph made only of whitespace or tags creates nothing, and the caller
                // receives null.
                if (isEmptyString)
                {
                    Destroy(newGo);
                    newGo = null;
                }

                return newGo;
            }
            else
                return null;
        }
        
        /// <summary>
        /// Makes one unparented image object per &lt;img&gt;, sized to its width and height
        /// attributes, which are 0 when missing. Textures arrive later through LoadTextureData.
        /// </summary>
        private List<GameObject> CreateImages(P data)
        {
            var result = new List<GameObject>();

            foreach (var img in data.Img)
            {
                var go = Instantiate(htmlGameObjectImage);
                go.GetComponent<LayoutElement>().minWidth = img.Width;
                go.GetComponent<LayoutElement>().minHeight = img.Height;
                go.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, img.Width);
                go.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    img.Height);
                // Doubled slashes in the source are collapsed and the one after http: or https: is
                // then restored, so only repeats after the scheme are removed.
                LoadTextureData(go.GetComponent<Image>(), img.Src.Replace("//", "/").Replace("https:/", "https://").Replace("http:/", "http://"));
                result.Add(go);
            }

            return result;
        }

        /// <summary>
        /// Sends one request per item that has an Id and one request for all distinct art ids
        /// joined by commas. loadingCounter is raised before each request and lowered in each
        /// reply, and item objects are built only when it reaches zero. A failing request only
        /// logs, so then no items are built for this block.
        /// </summary>
        private void CreateItems(P data, Action<List<GameObject>> onLoaded)
        {
            var itemData = new List<FullItemData>();
            List<string> artsIdToLoad = new List<string>();
            var loadingCounter = 0;
            
            foreach (var item in data.Items)
            {
                if (!string.IsNullOrEmpty(item.ArtId) && !artsIdToLoad.Contains(item.ArtId))
                {
                    artsIdToLoad.Add(item.ArtId);
                }
            }

            foreach (var item in data.Items)
            {
                if (!String.IsNullOrEmpty(item.Id))
                {
                    loadingCounter++;
                    LoadItemInfo(item.Id, dataList =>
                    {
                        itemData.AddRange(dataList);
                        OnItemDataLoaded();
                    });
                }
            }

            // The art request is sent even when no item has an art id, in which case the joined
            // string is empty, so the counter is at least 1.
            loadingCounter++;
            LoadArtInfo(String.Join(',', artsIdToLoad), dataList =>
            {
                itemData.AddRange(dataList);
                OnItemDataLoaded();
            });
            
            // Local function sharing itemData and loadingCounter with the requests above, so it
            // counts the replies of this one call only.
            void OnItemDataLoaded()
            {
                if (--loadingCounter > 0)
                    return;
                var result = new List<GameObject>();
        
                foreach (var item in data.Items)
                {
                    // An art id takes priority over an id. When no loaded entry matches, default
                    // is passed to the model.
                    FullItemData nData = default;
                    if (!String.IsNullOrEmpty(item.ArtId))
                    {
                        nData = itemData.Find(d => d.ArticuleId == Convert.ToInt64(item.ArtId));
                    }
                    else if (!String.IsNullOrEmpty(item.Id))
                    {
                        nData = itemData.Find(d => d.Id == Convert.ToInt64(item.Id));
                    }
            
                    var nItem = itemsFactory.ProduceRegularItemFromPool();
                    var nDataImp = itemsModelsFactory.ProduceEmptyModel();
                    nDataImp.PopulateFromFullData(nData);
                    nItem.Model = nDataImp;
                    result.Add(nItem.GameObject);
                    
                    // Invoked after each item with the list built so far, so earlier objects are
                    // set again to the same parent on every call.
                    onLoaded?.Invoke(result);
                    
                }
            }
        }
        
        /// <summary>
        /// Tested in this order: the first matching rule wins, and a link matching none of them
        /// does nothing.
        /// </summary>
        void OnLinkClicked(string link)
        {
            if (link.Contains("artinfo.php?id="))
            {
                // Skips the 15 characters of "artinfo.php?id=". The rest of the link must parse
                // entirely as a long, for example "...?id=42" gives 42, and anything else after
                // the number means no callback.
                var id_start = link.IndexOf("artinfo.php?id=") + 15;
                var id_ = link.Substring(id_start, link.Length - id_start);
                var result = long.TryParse(id_, out var id);
                if (result)
                    OnArticuleLinkClicked?.Invoke(id);
            }
            else if (link.Contains("abiinfo.php?id="))
            {
                var id_start = link.IndexOf("abiinfo.php?id=") + 15;
                var id_ = link.Substring(id_start, link.Length - id_start);
                var result = long.TryParse(id_, out var id);
                if (result)
                    OnAbilityLinkClicked?.Invoke(id);
            }
            else if (link.Contains("/avatars/"))
            {
                // The avatar callback receives the link unchanged.
                OnAvatarLinkClicked?.Invoke(link);
            }
            else if (Uri.TryCreate(link, UriKind.Absolute, out var uri) &&
                     (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Application.OpenURL(uri.AbsoluteUri);
            }
        }
        
        /// <summary>
        /// The callback checks the image because the object may have been destroyed before the
        /// texture arrives.
        /// </summary>
        private void LoadTextureData(Image img, string path)
        {
            texturesFactory.GetRemoteTextureAsync(path, texture =>
            {
                //создаем спрайт из текстуры
                if (img != null)
                {
                    // Covers the whole texture with a centered pivot at one pixel per unit.
                    Sprite sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1.0f);
                    img.sprite = sprite;
                    img.enabled = true;
                }
            });
        }
        
        /// <summary>
        /// Sends the comma-separated art ids as the art_arr parameter to artxml.php under the main
        /// host and hands the items of the &lt;root&gt; reply to the handler.
        /// </summary>
        private void LoadArtInfo(string ids, Action<List<FullItemData>> handler)
        {
            var queryParams = new Dictionary<string, string>()
            {
                {"art_arr",ids},
            };
            
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml" + "/" +"artxml.php", queryParams, delegate(System.Xml.Linq.XDocument xDocument)
            {
                var inventoryRoot =
                    (ArtsRoot) new XmlSerializer(typeof(ArtsRoot)).Deserialize(xDocument.CreateReader());

                handler.Invoke(inventoryRoot.Items);
            }, HandleError);
        }
        
        /// <summary>
        /// Asks itemxml.php for one item id; the reply has the same &lt;root&gt; form as the art
        /// reply, so it is read the same way.
        /// </summary>
        private void LoadItemInfo(string id, Action<List<FullItemData>> handler)
        {
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "/" + "xml" + "/" +"itemxml.php?item=" + id, delegate(System.Xml.Linq.XDocument xDocument)
            {
                var inventoryRoot =
                    (ArtsRoot) new XmlSerializer(typeof(ArtsRoot)).Deserialize(xDocument.CreateReader());

                handler.Invoke(inventoryRoot.Items);
            }, HandleError);
        }
        
        /// <summary>
        /// Only logs, so the handler of the failed request is never called.
        /// </summary>
        private void HandleError(string error)
        {
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
    
    /// <summary>
    /// One run of text with the style in force where it appears; Linc is the link target or null.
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
    /// The &lt;p&gt; element as XmlSerializer reads it. Only the attributes and the &lt;img&gt; and
    /// &lt;item&gt; children are kept, and the text is ignored.
    /// </summary>
    [XmlRootAttribute(ElementName = "p")]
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
    /// Width and height are pixel sizes read as integers.
    /// </summary>
    [XmlRootAttribute(ElementName = "img")]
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
    /// Either attribute identifies the item, and art_id is preferred when both are present.
    /// </summary>
    [XmlRootAttribute(ElementName = "item")]
    public class Item
    {
        [XmlAttribute(AttributeName = "art_id")]
        public string ArtId { get; set; }
        
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// The &lt;root&gt; element of the item and art replies, each &lt;item&gt; read as
    /// FullItemData.
    /// </summary>
    [XmlRootAttribute(ElementName = "root")]
    public class ArtsRoot
    {
        [XmlElement(ElementName = "item")]
        public List<FullItemData> Items { get; set; }
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }
    }
}
