/*
 * Turns HTML-like message markup into a Unity rich-text string and collects a link object for each
 * clickable element it emits. ParseMessage picks one of two character scanners: the user-message
 * scanner recognizes only a few tags and escapes everything else, while the full scanner handles
 * the whole tag set and recurses into nested tags. Nesting depth is an index into fixed per-depth
 * buffer pools, so each level reuses its own builders instead of allocating. All buffers are
 * static and created on the first call, so one parse must finish before the next begins.
 * ParseEvent separately scans a string for jsaction tags and turns one into an event object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RestSharp.Contrib;
using System.Text.RegularExpressions;
using VelroLix.Common.Fonts;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace VelroLix.Markup
{
    /// <summary>
    /// Only alphanumerical attributes are supported, weird characters like "?" are not allowed
    /// </summary>
    public static class MarkupTextParser
    {
        /// <summary>
        /// Size of every per-depth pool, and so the deepest nesting the parser can handle. A tag
        /// handler at depth 9 recurses with depth 10, which indexes past the arrays and throws.
        /// ParseMessage then clears the buffers and rethrows.
        /// </summary>
        private const int _maxDepth = 10;

        private static readonly Regex _httpRegex = new Regex(@"https?:\/\/(www\.)?[-a-zA-Z0-9@:%._\+~#=]{1,256}\.[a-zA-Z0-9()]{1,6}\b([-a-zA-Z0-9()@:%_\+.~#?&//=]*)");
        /// <summary>
        /// Captures three decimal channel values named R, G and B from text such as "rgb(0,
        /// 128,255)". Lazy whitespace is allowed before each number. parseColor reads the groups by
        /// these names.
        /// </summary>
        private static Regex _rgbRegex = new Regex(@"(?:rgb\(\s*?(?<R>\d+),\s*?(?<G>\d+),\s*?(?<B>\d+)\))");
        
        /// <summary>
        /// The single output buffer shared by every handler. Handlers append to it directly or
        /// through their resultSB argument, which is always this same builder. It stays null until
        /// the first call, and ParseMessage and ParseEvent use that null check to run initialize.
        /// </summary>
        private static StringBuilder _messageStringBuilder;
        /// <summary>
        /// One tag-name accumulator per depth. A scanner at depth d collects the characters after
        /// '&lt;' here until a space, '&gt;' or '|' ends the name.
        /// </summary>
        private static StringBuilder[] _tagStringBuilders; 
        /// <summary>
        /// One attribute buffer per depth, borrowed inside a using block by each tag handler at
        /// that depth. parseStyle runs at its caller's depth and takes the same buffer, so the
        /// caller must clear it before calling. Every caller does.
        /// </summary>
        private static DisposableStringBuilder[] _attributeStringBuilders;
        
        /// <summary>
        /// Per-depth builders where parseStyle gathers opening tags (prefix) and closing tags
        /// (suffix). They are emptied after each read.
        /// </summary>
        private static StringBuilder[] _prefixStringBuilders;
        private static StringBuilder[] _suffixStringBuilders;
            
        /// <summary>
        /// Per-depth lists of raw attribute strings. parseA uses the list at its depth, and
        /// parseJsAction always uses slot 0.
        /// </summary>
        private static List<string>[] _parameters;
        
        /// <summary>
        /// Clan names for the current ParseMessage call. The value is replaced on every call, and
        /// parseClanTag reads it to turn a clan id into its displayed name.
        /// </summary>
        private static IntStringDictionaryValue _clans;

        /// <summary>
        /// Offset in _messageStringBuilder where player-typed text not yet escaped begins. Text
        /// before it is either already escaped or generated markup that must stay live.
        /// </summary>
        private static int _userTextStart;

        /// <summary>
        /// Builds all per-depth pools in one pass. It runs once, because callers invoke it only
        /// while _messageStringBuilder is still null.
        /// </summary>
        private static void initialize()
        {
            _messageStringBuilder = new StringBuilder();
            _tagStringBuilders = new StringBuilder[_maxDepth]; 
            _attributeStringBuilders = new DisposableStringBuilder[_maxDepth];
            
            _parameters = new List<string>[_maxDepth];
            
            _prefixStringBuilders = new StringBuilder[_maxDepth];
            _suffixStringBuilders = new StringBuilder[_maxDepth];

            for (int i = 0; i < _maxDepth; i++)
            {
                _tagStringBuilders[i] = new StringBuilder();
                _attributeStringBuilders[i] = new DisposableStringBuilder();
                
                _parameters[i] = new List<string>();

                _prefixStringBuilders[i] = new StringBuilder();
                _suffixStringBuilders[i] = new StringBuilder();
            }
        }

        /// <summary>
        /// Entry point for message rendering. User messages go through the restricted scanner, and
        /// any player text left after the last tag is escaped at the end. Other messages go through
        /// the full recursive scanner starting at depth 0. Links are added to linksList in the
        /// order their tags appear, and passing null skips collecting them. The output buffer is
        /// cleared after reading, so the next call starts empty.
        /// </summary>
        public static string ParseMessage(string text, bool isUserMsg, List<MarkupLinkBase> linksList = null, IntStringDictionaryValue clans = null)
        {
            if (_messageStringBuilder == null)
                initialize();

            _clans = clans;
            
            try
            {
                if (isUserMsg)
                {
                    // The output is normally empty here, so escaping starts at offset 0. It still
                    // uses the current length so only this call's text is treated as player text.
                    _userTextStart = _messageStringBuilder.Length;
                    parseMessageRecursivelyForUsers(0, text, 0, linksList);
                    // Escapes the player text written after the last recognized tag. Text before
                    // each tag was already escaped by the scanner.
                    escapeUserText();
                }
                else
                {
                    parseMessageRecursively(0, text, 0, linksList);
                }
            }
            catch
            {
                // Leaves no partial output or half-filled per-depth buffers behind for the next
                // call. The original exception still reaches the caller.
                resetBuffers();
                throw;
            }

            // Entities are decoded once over the whole output, after all tags are handled, so that
            // an escaped "&lt;" in the source never acts as a tag opener while parsing.
            var result = HttpUtility.HtmlDecode(_messageStringBuilder.ToString());
            _messageStringBuilder.Clear();

            return result;
        }

        /// <summary>
        /// Scans text for tag names and ignores everything outside tags. Only a tag named jsaction
        /// produces an event, and other names are read and thrown away. If several jsaction tags
        /// appear, the last one wins. Without any, the result is null.
        /// </summary>
        public static IMarkupEvent ParseEvent(string text)
        {
            if (_messageStringBuilder == null)
                initialize();

            IMarkupEvent result = null;
            // Reuses the depth-0 tag buffer from the message parser, because event parsing never
            // nests.
            var currentStringBuilder = _tagStringBuilders[0];
            bool append = true;
            for (int i = 0; i < text.Length; i++)
            {
                var symbol = text[i];
                switch (symbol)
                {
                    case '<':
                        append = false;
                        currentStringBuilder.Clear();
                        break;
                    case ' ':
                    case '>':
                    case '|':
                        if (!append)
                        {
                            var tagContent = currentStringBuilder.ToString();
                            currentStringBuilder.Clear();
                            switch (tagContent)
                            {
                                case "jsaction":
                                    (i, result) = parseJsAction(text, ++i);
                                    break;
                            }

                            append = true;
                        }

                        break;
                    default:
                        if (!append)
                            currentStringBuilder.Append(symbol);
                        break;                    
                }
            }
            
            return result;
        }

        /// <summary>
        /// Splits everything up to the next '&gt;' on '|' into parameters. For example, after
        /// "&lt;jsaction " the text "open|42&gt;" gives the parameters "open" and "42". It returns
        /// the index of the '&gt;' together with the event.
        /// </summary>
        private static (int, IMarkupEvent) parseJsAction(string text, int i)
        {
            using (var attributeDSB = _attributeStringBuilders[0])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '|':
                        {
                            _parameters[0].Add(attributeDSB.ToString());
                            attributeDSB.Clear();
                            break;
                        }
                        case '>':
                        {
                            _parameters[0].Add(attributeDSB.ToString());
                            attributeDSB.Clear();

                            // ToList hands the event its own copy, so clearing the shared slot-0
                            // list on the next line does not empty the event's parameters.
                            var result = new JsActionMarkupEvent(_parameters[0].ToList());
                            _parameters[0].Clear();
                            return (i, result);                    
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }
            
            // Reached when the input ends before a '>' closes the tag.
            throw new ApplicationException("MarkupTextParser: JsAction tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// Restricted scanner for player-written messages. Only a '&lt;' directly followed by "art"
        /// or "user" starts a tag, and any other '&lt;' is copied as text so escapeUserText can
        /// neutralize it later. Before each tag the pending player text is escaped. After each tag
        /// _userTextStart moves past the generated markup, so only player text is ever escaped. It
        /// returns text.Length after reading the whole string.
        /// </summary>
        private static int parseMessageRecursivelyForUsers(int currentDepth, string text, int i, List<MarkupLinkBase> linksList)
        {
            var currentStringBuilder = _tagStringBuilders[currentDepth];
            bool append = true;
            for (; i < text.Length; i++)
            {
                var symbol = text[i];
                switch (symbol)
                {
                    case '\uFEFF':
                        break;
                    case '<':
                        // Looks ahead only when at least five more characters follow the '<', so
                        // both Substring calls stay in range. A shorter tail such as "<user" at
                        // the very end of the string is copied as text.
                        if (i < text.Length - 5 && (text.Substring(i + 1, 3) == "art" || text.Substring(i + 1, 4) == "user"))
                        {
                            // The player text before the tag must be escaped now, while it is
                            // still the only unescaped tail of the buffer. The tag's markup is
                            // appended after it.
                            escapeUserText();
                            append = false;
                            currentStringBuilder.Clear();
                        }
                        else
                        {
                            if (append)
                            {
                                _messageStringBuilder.Append(symbol);
                            }
                            else
                            {
                                currentStringBuilder.Append(symbol);
                            }
                        }
                        break;
                    case ' ':
                    case '>':
                    case '|':
                        if (append)
                        {
                            _messageStringBuilder.Append(symbol);
                        }
                        else
                        {
                            var tagContent = currentStringBuilder.ToString();
                            currentStringBuilder.Clear();
                            switch (tagContent)
                            {
                                case "user":
                                    (i, var link) = parseUserTag(currentDepth, text, ++i, _messageStringBuilder, true);
                                    // Marks the end of the generated link markup as the start of
                                    // the next stretch of player text, so the markup itself is
                                    // never escaped.
                                    _userTextStart = _messageStringBuilder.Length;
                                    linksList?.Add(link);
                                    break;
                                case "clan":
                                    (i, link) = parseClanTag(currentDepth, text, ++i, _messageStringBuilder);
                                    _userTextStart = _messageStringBuilder.Length;
                                    linksList?.Add(link);
                                    break;
                                case "art":
                                    (i, link) = parseArt(currentDepth, text, ++i, _messageStringBuilder, true);
                                    _userTextStart = _messageStringBuilder.Length;
                                    linksList?.Add(link);
                                    break;
                                default:
                                    // A name that only begins like a known tag is dropped. For
                                    // example, "<artwork>" collects "artwork", logs this error and
                                    // adds nothing, and both the name and its closing '>' are
                                    // consumed.
                                    Debug.LogError("MarkupTextParser: unknown command: " + tagContent + ". Full text: " + text);
                                    break;
                            }

                            append = true;
                        }
                        
                        break;
                    default:
                        if (append)
                        {
                            _messageStringBuilder.Append(symbol);
                        }
                        else
                            currentStringBuilder.Append(symbol);
                        break;
                }
            }

            return i;
        }
        
        /// <summary>
        /// Full recursive scanner. It copies text to the output, dispatches each tag name to a
        /// handler, and returns as soon as it reads any closing tag. The return value is the index
        /// of the delimiter after that closing name. Handlers for container tags call this at depth
        /// + 1 for the tag body and continue from the index it returns. A closing tag met at depth
        /// 0 also returns, and ParseMessage then reads nothing after it.
        /// </summary>
        private static int parseMessageRecursively(int currentDepth, string text, int i, List<MarkupLinkBase> linksList)
        {
            var currentStringBuilder = _tagStringBuilders[currentDepth];
            bool append = true;
            for (; i < text.Length; i++)
            {
                var symbol = text[i];
                switch (symbol)
                {
                    // The zero-width no-break space is dropped wherever it appears.
                    case '\uFEFF':
                        break;
                    case '<':
                        // In this scanner every '<' starts a tag name. There is no escaping at
                        // this level, and entities such as "&lt;" are decoded only after the whole
                        // message is parsed.
                        append = false;
                        currentStringBuilder.Clear();
                        break;
                    // Outside a tag these three characters are ordinary text. Inside a tag name
                    // they end the name.
                    case ' ':    
                    case '>':
                    case '|':    
                        if (append)
                        {
                            _messageStringBuilder.Append(symbol);
                        }
                        else
                        {
                            var tagContent = currentStringBuilder.ToString();
                            currentStringBuilder.Clear();
                            switch (tagContent)
                            {
                                case "user":
                                    (i, var link) = parseUserTag(currentDepth, text, ++i, _messageStringBuilder, false);
                                    linksList?.Add(link);
                                    break;
                                case "clan":
                                    (i, link) = parseClanTag(currentDepth, text, ++i, _messageStringBuilder);
                                    linksList?.Add(link);
                                    break;
                                case "money":
                                    (i, link) = parseMoneyTag(currentDepth, text, ++i, _messageStringBuilder);
                                    linksList?.Add(link);                                    
                                    break;
                                case "money_teeth":
                                    (i, link) = parseMoneyTeethTag(currentDepth, text, ++i, _messageStringBuilder);
                                    linksList?.Add(link);                                    
                                    break;
                                case "money_real":
                                    (i, link) = parseMoneyRealTag(currentDepth, text, ++i, _messageStringBuilder);
                                    linksList?.Add(link);                                    
                                    break;
                                case "art":
                                    (i, link) = parseArt(currentDepth, text, ++i, _messageStringBuilder, false);
                                    linksList?.Add(link);                                    
                                    break;                                
                                case "br/":
                                case "br":
                                    // A line break needs no attributes, so the characters up to
                                    // '>' are skipped. With "<br/>" the delimiter is already '>'
                                    // and the loop does not run. With "<br />" it advances from
                                    // the space to the '>'.
                                    _messageStringBuilder.Append("\n\r");
                                    while (symbol != '>')
                                        symbol = text[++i];

                                    break;
                                case "b":
                                    // Container handlers get i pointing at the delimiter itself,
                                    // not past it. For "<b style=...>" their attribute text
                                    // therefore starts with the space, which is why they test for
                                    // " style=" with a leading space. For a bare "<b>" the first
                                    // character they see is '>', so their attribute text is empty.
                                    i = parseB(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                case "/b":
                                    return i;
                                case "font":
                                    i = parseFont(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                case "/font":
                                    return i;
                                case "action":
                                    i = parseAction(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                case "/action":
                                    return i;
                                case "a":
                                    i = parseA(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                case "/a":
                                    return i;
                                case "span":
                                    i = parseSpan(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                case "/span":
                                    return i;
                                case "p":
                                    i = parseP(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                case "/p":
                                    return i;
                                case "firework":
                                    i = parseFirework(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                case "NY2014_animation_1":
                                case "NY2014_animation_2":
                                case "NY2014_animation_3":
                                case "NY2014_animation_4":
                                case "NY2014_animation_5":
                                case "NY2014_animation_6":
                                case "NY2014_animation_7":
                                case "NY2014_animation_8":
                                case "NY2014_animation_9":
                                case "NY2014_animation_10":
                                case "NY2014_animation_11":
                                case "NY2014_animation_12":
                                case "NY2014_animation_13":
                                case "NY2014_animation_14":
                                case "NY2014_animation_15":
                                case "NY2014_animation_16":
                                case "NY2014_animation_17":
                                case "NY2014_animation_18":
                                case "NY2014_animation_19":
                                case "NY2014_animation_20":
                                case "NY2014_animation_21":
                                case "NY2014_animation_22":
                                case "NY2014_animation_23":
                                case "NY2014_animation_24":
                                case "NY2014_animation_25":
                                case "NY2014_animation_26":
                                case "NY2014_animation_27":
                                case "NY2014_animation_28":
                                case "NY2014_animation_29":
                                case "NY2014_animation_30":
                                    // The thirty numbered animation tags share one handler, which
                                    // reads the name back from the text.
                                    i = parseNY2014(currentDepth, text, i, _messageStringBuilder, linksList);
                                    break;
                                default:
                                    // The unknown name is logged and dropped, and the rest is read
                                    // as plain text. For example, "<i class=x>hi</i>" logs "i" and
                                    // "/i" and outputs "class=x>hi", because once the name ends,
                                    // '>' is ordinary text.
                                    Debug.LogError("MarkupTextParser: unknown command: " + tagContent + ". Full text: " + text);
                                    break;
                            }

                            append = true;
                        }
                        
                        break;
                    default:
                        if (append)
                        {
                            _messageStringBuilder.Append(symbol);
                        }
                        else
                            currentStringBuilder.Append(symbol);
                        break;
                }
            }

            return i;
        }

        /// <summary>
        /// Without attributes the body is parsed as plain nested content. With a name attribute,
        /// the text between the first and last double quote is emitted as " :name: " before the
        /// body. For example, ` name="star"` emits " :star: ". Any other attribute text throws.
        /// </summary>
        private static int parseFirework(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var attributeContent = attributeDSB.ToString();
                            attributeDSB.Clear();
                            
                            if (attributeContent.Length == 0)
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                            
                            else if (attributeContent.Contains(" name="))
                            {
                                var startIndex = attributeContent.IndexOf('"');
                                var endIndex = attributeContent.LastIndexOf('"');
                                var name = attributeContent.Substring(startIndex + 1, endIndex - startIndex - 1);
                                resultSB.Append(" :" + name + ": ");
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                            }
                            else
                                throw new ApplicationException("MarkupTextParser: unknown p-tag content \"" + attributeContent + "\". Full text: " + text);
                                                        
                            return i;                            
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }                
            }
            
            throw new ApplicationException("MarkupTextParser: b tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// Emits the tag's own name as " :name: " and parses no body. The name is taken from the
        /// text, from the last occurrence of the animation prefix before the '&gt;' up to that
        /// '&gt;'. Any attributes written between the name and '&gt;' therefore end up inside the
        /// emitted name.
        /// </summary>
        private static int parseNY2014(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var attributeContent = attributeDSB.ToString();
                            attributeDSB.Clear();
                            
                            var startIndex = text.LastIndexOf("NY2014_animation_", i);
                            var endIndex = i;
                            var name = text.Substring(startIndex, endIndex - startIndex);
                            resultSB.Append(" :" + name + ": ");
                            
                            return i;                            
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }                
            }
            
            throw new ApplicationException("MarkupTextParser: b tag hasn't been closed. Full text: " + text);
        }
        
        private static int parseP(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            // Adds a line break before a paragraph only when something has already been written,
            // so a message starting with a paragraph has no leading blank line. The check uses the
            // whole output so far, not just this paragraph's parent.
            if (resultSB.Length > 0)
                resultSB.Append("\n\r");
            
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var attributeContent = attributeDSB.ToString();
                            attributeDSB.Clear();
                            
                            if (attributeContent.Length == 0)
                            {
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                            }
                            else if (attributeContent.Contains(" style="))
                            {
                                var (prefix, suffix) = parseStyle(currentDepth, attributeContent);
                                resultSB.Append(prefix);
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                                resultSB.Append(suffix);
                            }
                            else
                                throw new ApplicationException("MarkupTextParser: unknown p-tag content \"" + attributeContent + "\". Full text: " + text);
                                                        
                            return i;                            
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }                
            }
            
            throw new ApplicationException("MarkupTextParser: b tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// Collects space-separated attributes until '&gt;'. An attribute holding "href" is
        /// committed at a space only once it contains "http". Otherwise the space is dropped and
        /// the following characters join the same parameter. A parameter with an odd number of
        /// double quotes is still inside a quoted value, so the space is kept. The leading
        /// delimiter space is ignored because the buffer is empty at that point.
        /// </summary>
        private static int parseA(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            var currentParams = _parameters[currentDepth];
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case ' ':
                            if (attributeDSB.Length > 0)
                            {
                                var paramContent = attributeDSB.ToString();
                                
                                if (paramContent.Contains("href"))
                                {
                                    if (paramContent.Contains("http"))
                                    {
                                        currentParams.Add(paramContent);
                                        attributeDSB.Clear();
                                    }
                                }
                                else if (paramContent.Count(c => c == '"') % 2 != 0)
                                {
                                    // A quoted value containing spaces stays in one parameter.
                                    attributeDSB.Append(symbol);
                                }
                                else
                                {
                                    currentParams.Add(attributeDSB.ToString());
                                    attributeDSB.Clear();                                    
                                }
                            }

                            break;
                        case '>':
                        {
                            if (attributeDSB.Length > 0)
                            {
                                currentParams.Add(attributeDSB.ToString());
                                attributeDSB.Clear();
                            }
                            
                            // A bare "<a>" has no parameters at all and is rejected.
                            if (currentParams.Count == 0)
                                throw new ApplicationException("MarkupTextParser: Empty a tag. Full text: " + text);

                            string href = null;
                            string style = null;
                            string target = null;
                            
                            // Values are cut by fixed offsets, so each parameter must begin with
                            // the attribute name and end with its closing quote. For example,
                            // `target="_blank"` gives "_blank". A style parameter is kept whole
                            // for parseStyle. An id is ignored, and any other attribute throws.
                            for (int j = 0; j < currentParams.Count; j++)
                            {
                                var param = currentParams[j];
                                if (param.Contains("target=\""))
                                {
                                    var indexOffset = "target=\"".Length;
                                    target = param.Substring(indexOffset, param.Length - indexOffset - 1);
                                }
                                else if (param.Contains("href=\""))
                                {
                                    var indexOffset = "href=\"".Length;
                                    href = param.Substring(indexOffset, param.Length - indexOffset - 1);
                                }
                                else if (param.Contains("style=\""))
                                    style = param;
	                            else if (param.Contains("id=\""))
		                            continue;
                                else
	                                throw new ApplicationException("MarkupTextParser: Unknown attribute in the a tag - " + param + ". Full text: " + text);
                            }

                            if (href != null)
                            {
                                // The link tag carries the target and the string hash codes of the
                                // style and href, not the href text itself. The full target and
                                // href go to linksList in a MarkupALink.
                                resultSB.Append(string.Format("<link=a|{0}|{1}|{2}>", target, style == null ? string.Empty : style.GetHashCode().ToString(), href.GetHashCode()));

                                linksList?.Add(new MarkupALink(target, href));
                                    
                                string prefix = string.Empty;
                                string suffix = string.Empty;
                                
                                if (style != null)
                                {
                                    (prefix, suffix) = parseStyle(currentDepth, style);
                                }
	                            else
	                            {
		                            (prefix, suffix) = parseStyle(currentDepth, "style =\"STYLE\"");
	                            }
	                            
                                resultSB.Append(prefix);
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                                resultSB.Append(suffix);
                                
                                resultSB.Append("</link>");
                            }
                            else
                            {
                                // An anchor without an href renders its body as plain content,
                                // with no link tag and no entry in linksList.
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                            }
                            
                            // The parameter list at this depth is emptied for the next anchor at
                            // the same depth. Anchors nested in the body use depth + 1, so they
                            // never share this list.
                            currentParams.Clear();
                            return i;
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }
            
            throw new ApplicationException("MarkupTextParser: b tag hasn't been closed. Full text: " + text);
        }
        
        /// <summary>
        /// Supports only onclick="showSysWnd(...)" content. The id is every character between the
        /// first and second comma of the attribute text, with single quotes removed. For example, `
        /// onclick="showSysWnd('x', 'abc', 1)"` gives " abc", leading space included. The body is
        /// wrapped in bold inside a link tag whose data holds the id's hash code, and the id itself
        /// goes to linksList.
        /// </summary>
        private static int parseAction(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var attributeContent = attributeDSB.ToString();
                            attributeDSB.Clear();
                            
                            if (attributeContent.Length == 0)
                                throw new ApplicationException("MarkupTextParser: action-tag content is empty! Full text: " + text);
                            
                            if (attributeContent.Contains("onclick=\"showSysWnd"))
                            {
                                int paramCount = 0;
                                
                                for (int j = 0; j < attributeContent.Length; j++)
                                {
                                    var symbol2 = attributeContent[j];

                                    switch (symbol2)
                                    {
                                        case ',':
                                            paramCount++;
                                            if (paramCount == 2)
                                            {
                                                // attributeDSB was cleared before this scan, so at
                                                // this point it holds only the characters gathered
                                                // between the two commas.
                                                var id = attributeDSB.ToString();
                                                attributeDSB.Clear();
                                                
                                                resultSB.Append(string.Format("<link=action|onclick|showSysWnd|{0}><b>", id.GetHashCode()));

                                                linksList?.Add(new MarkupActionLink(id));

                                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);

                                                resultSB.Append("</b></link>");
                                                return i;
                                            }
                                            break;
                                        default:
                                            if (paramCount == 1 && symbol2 != '\'')
                                                attributeDSB.Append(symbol2);
                                            break;
                                    }
                                }
                                
                                // The content contained the showSysWnd call but fewer than two
                                // commas, so no id could be cut out.
                                throw new ApplicationException("MarkupTextParser: action link didn't reach the end. Full text: " + text);
                            }
                                                        
                            throw new ApplicationException("MarkupTextParser: unknown action-tag content \"" + attributeContent + "\". Full text: " + text);
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }                
            }
            
            throw new ApplicationException("MarkupTextParser: b tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// Works like the other container handlers but advances i by hand. Carriage returns are
        /// removed from the attribute text before style parsing, so a style value split across
        /// lines still yields clean names and values.
        /// </summary>
        private static int parseSpan(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                while (i < text.Length)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var attributeContent = attributeDSB.ToString();
                            attributeDSB.Clear();
                            
                            if (attributeContent.Length == 0)
                            {
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                            }
                            else if (attributeContent.Contains(" style="))
                            {
                                // Only the style attribute is read, and any other attributes in
                                // the same tag are ignored.
                                var (prefix, suffix) = parseStyle(currentDepth, attributeContent.Replace("\r", string.Empty));
                                resultSB.Append(prefix);
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                                resultSB.Append(suffix);
                            }
                            else
                            {
                                // An id attribute without a style is skipped, and the content is
                                // parsed as for a span without attributes.
                                if (attributeContent.Contains("id=\""))
                                {
                                    i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                                    return i;
                                }

                                throw new ApplicationException("MarkupTextParser: unknown span-tag content \"" + attributeContent + "\". Full text: " + text);
                            }
                                                        
                            return i;
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }

                    i++;
                }                
            }
            
            throw new ApplicationException("MarkupTextParser: span tag hasn't been closed. Full text: " + text);
        }
        
        /// <summary>
        /// A style attribute is checked first and wins when both style and color are present. For
        /// color, everything after the first '=' is taken, with '#' and quotes removed. For
        /// example, ` color="#ff0000"` gives "ff0000", which parseColor leaves as it is. A name
        /// such as "red" becomes its eight-digit value.
        /// </summary>
        private static int parseFont(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var attributeContent = attributeDSB.ToString();
                            attributeDSB.Clear();
                            
                            if (attributeContent.Length == 0)
                            {
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                            }
                            else if (attributeContent.Contains(" style="))
                            {
                                var (prefix, suffix) = parseStyle(currentDepth, attributeContent);
                                resultSB.Append(prefix);
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                                resultSB.Append(suffix);
                            }
                            else if(attributeContent.Contains(" color="))
                            {
                                // Split on '=' leaves the attribute name in element 0 and its
                                // value in element 1.
                                var spitted = attributeContent.Split('=');
                                var color = parseColor(spitted[1].Replace("#", string.Empty).Replace("\"", string.Empty));
                                resultSB.Append("<color=#" + color +">");
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                                resultSB.Append("</color>");
                            }
                            else
                                throw new ApplicationException("MarkupTextParser: unknown font-tag content \"" + attributeContent + "\". Full text: " + text);
                                                        
                            return i;
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }                
            }
            
            throw new ApplicationException("MarkupTextParser: font tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// The opening bold tag is written before the attributes are read, and the closing tag
        /// after the body. Any style tags therefore nest inside the bold.
        /// </summary>
        private static int parseB(int currentDepth, string text, int i, StringBuilder resultSB, List<MarkupLinkBase> linksList)
        {
            resultSB.Append("<b>");
            
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var attributeContent = attributeDSB.ToString();
                            attributeDSB.Clear();
                            
                            if (attributeContent.Length == 0)
                            {
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                            }
                            else if (attributeContent.Contains(" style="))
                            {
                                var (prefix, suffix) = parseStyle(currentDepth, attributeContent);
                                resultSB.Append(prefix);
                                i = parseMessageRecursively(currentDepth + 1, text, ++i, linksList);
                                resultSB.Append(suffix);
                            }
                            else
                                throw new ApplicationException("MarkupTextParser: unknown b-tag content \"" + attributeContent + "\". Full text: " + text);
                            
                            resultSB.Append("</b>");
                            return i;
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }                
            }
            
            throw new ApplicationException("MarkupTextParser: b tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// Converts a style attribute into matching opening and closing rich-text tags. The text
        /// between the first and last double quote is HTML-decoded and split into name:value pairs.
        /// Each ';' completes a pair, and the last character completes any pair left pending. For
        /// example, "color:red; font-size:12pt" yields the prefix
        /// "&lt;color=#FF0000FF&gt;&lt;size=12&gt;" and the suffix "&lt;/size&gt;&lt;/color&gt;".
        /// </summary>
        private static (string, string) parseStyle(int currentDepth, string styleText)
        {
            var startIndex = styleText.IndexOf('"');
            var endIndex = styleText.LastIndexOf('"');
            styleText = HttpUtility.HtmlDecode(styleText.Substring(startIndex + 1, endIndex - startIndex - 1));

            var prefixBuilder = _prefixStringBuilders[currentDepth];
            var suffixBuilder = _suffixStringBuilders[currentDepth];
            using (var currentAttributeDSB = _attributeStringBuilders[currentDepth])    
            {
                bool isAttribute = true;
                string currentAttribute = null;
                for (int i = 0; i < styleText.Length; i++)
                {
                    var symbol = styleText[i];

                    switch (symbol)
                    {
                        case ':':
                            if (!isAttribute)
                            {
                                break;
                            }
                            
                            // A ':' ends the attribute name. Leading spaces, as in " font-size",
                            // stay in the name and are trimmed in processStyleAttribute.
                            currentAttribute = currentAttributeDSB.ToString();
                            currentAttributeDSB.Clear();

                            break;
                        case ';':
                            if (!isAttribute)
                            {
                                break;
                            }
                            
                            processStyleAttribute(currentAttribute, currentAttributeDSB.ToString(), prefixBuilder, suffixBuilder, styleText);
                            currentAttributeDSB.Clear();
                            currentAttribute = null;
                            
                            break;
                        default:
                            if (isAttribute)
                                currentAttributeDSB.Append(symbol);
                            break;
                    }

                    // The end of the text flushes whatever is pending. For a trailing ';', as in
                    // "color:red;", the pair was already handled, so an empty name is flushed and
                    // the "" case ignores it. For "STYLE", no ':' was seen, so the whole text
                    // becomes the name and the value stays null.
                    if(i == styleText.Length - 1)
                    {
                        if(isAttribute)
                        {
                            string currentValue = null;
                            if (currentAttribute == null)
                                currentAttribute = currentAttributeDSB.ToString();
                            else
                                currentValue = currentAttributeDSB.ToString();                            
                            
                            currentAttributeDSB.Clear();
                            processStyleAttribute(currentAttribute, currentValue, prefixBuilder, suffixBuilder, styleText);
                            currentAttribute = null;
                        }
                        
                        isAttribute = !isAttribute;
                    }
                }

                // The pair is read and the per-depth builders are cleared immediately, so the next
                // style at this depth starts empty.
                var resultPrefix = prefixBuilder.ToString();
                var resultSuffix = suffixBuilder.ToString();
                
                prefixBuilder.Clear();
                suffixBuilder.Clear();
                
                return (resultPrefix, resultSuffix);
            }
        }

        /// <summary>
        /// Maps one style property to a rich-text opening tag in the prefix and its closing tag in
        /// the suffix. Closing tags are inserted at the front of the suffix, so they close in
        /// reverse order of opening. Only the STYLE and empty-name cases run without reading
        /// currentValue. Every other known name expects a value.
        /// </summary>
        private static void processStyleAttribute(string currentAttribute, string currentValue, StringBuilder prefixBuilder, StringBuilder suffixBuilder, string fullText)
        {
            var attribute = currentAttribute.Trim();
            switch (attribute)
            {
                case "STYLE":
                    prefixBuilder.Append("<color=#22c3ffff><b>");
                    suffixBuilder.Insert(0, "</b></color>");
                    return;
                case "color":
                    var color = parseColor(currentValue.Trim().TrimStart('#'));
                    // Compares the converted value, not the raw input, and ignores case. The named
                    // colour "blue" becomes the eight-digit "0000FFFF" first, so it does not match
                    // the six-digit value tested here.
                    if (color.ToLower() == "0c00c4" || color.ToLower() == "0000ff") color = "22c3ff";
                    prefixBuilder.Append("<color=#"+ color + ">");
                    suffixBuilder.Insert(0, "</color>");
                    return;
                case "font-family":
                    var fontValue = parseFontFamily(currentValue, fullText);
                    prefixBuilder.Append("<font=\""+ fontValue + "\">");
                    suffixBuilder.Insert(0, "</font>");
                    return;
                case "font-weight":
                    prefixBuilder.Append("<font-weight=" + currentValue.Trim().ToLower() + ">");
                    suffixBuilder.Insert(0, "</font-weight>");
                    return;
                case "font-size":
                    // Point units are stripped, so "12pt" becomes "<size=12>". The keyword "small"
                    // becomes 80%, and its suffix sets the size back to 100% instead of closing
                    // the tag.
                    var sizeValue = currentValue.Replace("pt", string.Empty).Trim();
                    if (sizeValue == "small")
                    {
                        prefixBuilder.Append("<size=80%>");
                        suffixBuilder.Insert(0, "<size=100%>");                        
                    }
                    else
                    {
                        prefixBuilder.Append("<size=" + sizeValue + ">");
                        suffixBuilder.Insert(0, "</size>");
                    }
                    
                    return;
                case "line-height":
                    var lineHeightValue = currentValue.Trim();
                    prefixBuilder.Append("<line-height=" + lineHeightValue + ">");
                    // The line height is restored to 100% afterwards instead of the tag being
                    // closed.
                    suffixBuilder.Insert(0, "<line-height=100%>");
                    return;
                case "text-align":
                    var alignValue = currentValue.Trim().ToLower();
                    // Justified text has no equivalent here, so it is shown centred instead.
                    if (alignValue == "justify") alignValue = "center";
                    prefixBuilder.Append("<align=" + alignValue + ">");                    
                    suffixBuilder.Insert(0, "</align>");
                    return;
                case "vertical-align":
                    var vAlignValue = currentValue.Trim().ToLower();
                    // Vertical alignment is written with the same align tag as horizontal
                    // alignment, using its value unchanged.
                    prefixBuilder.Append("<align=" + vAlignValue + ">");                    
                    suffixBuilder.Insert(0, "</align>");
                    return;
                case "white-space":
                    return;
                case "":
                    // no style param
                    return;
                default:
                    // Property names containing "mso" are dropped silently. Any other unknown
                    // property is logged and adds no tags, so the styled text still renders.
                    if (currentAttribute.Contains("mso"))
                        return;
                    Debug.LogError("MarkupTextParser: unknown style parameter \"" + currentAttribute + "\". Full text: " + fullText);
                    return;
            }
        }
        
        /// <summary>
        /// Picks a font key by substring, and the first match in this order wins. For example,
        /// "Times New Roman" selects the TimesNewRoman key, and both "Arial" and "Myriad" select
        /// MyriadPro. An unmatched family throws, unlike an unknown style property, which is only
        /// logged.
        /// </summary>
        private static string parseFontFamily(string currentValue, string fullText)
        {
            if (currentValue.Contains("Arial"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.MyriadPro);
            if (currentValue.Contains("Heinrich"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.Heinrich);
            if (currentValue.Contains("Georgia"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.Georgia);
            if (currentValue.Contains("Hermes"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.HermesFont);
            if (currentValue.Contains("Liberation"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.LiberationSans);
            if (currentValue.Contains("Myriad"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.MyriadPro);
            if (currentValue.Contains("Tahoma"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.TahomaCyr);
            if (currentValue.Contains("Times"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.TimesNewRoman);
            if (currentValue.Contains("Verdana"))
                return ScriptableObjectsStaticInterface.Get<FontNamesProvider>(null).GetFontNameByKey(FontKeys.VerdanaRegular);            
            
            throw new ApplicationException("MarkupTextParser: unknown style font-family parameter value \"" + currentValue + "\". Full text: " + fullText);
        }

        /// <summary>
        /// Normalizes a colour value for a colour tag. A "0x" prefix is removed, rgb(...) becomes
        /// eight RGBA hex digits with full alpha, and the listed lowercase names map to fixed
        /// eight-digit values. Any other value is returned unchanged after the prefix removal. The
        /// name and rgb checks use the input as given, so "Red" is not matched and is passed
        /// through unchanged.
        /// </summary>
        private static string parseColor(string color)
        {
            var result = color;
            if (result.StartsWith("0x"))
                result = result.Substring(2);

            if (color.Contains("rgb("))
            {
                var matches = _rgbRegex.Match(color);
                // Channels are read as 0–255 values. For example, rgb(0,128,255) becomes
                // 0080FFFF.
                result = ColorUtility.ToHtmlStringRGBA(new Color32((byte)matches.Groups["R"].Value.ToInt32(), (byte)matches.Groups["G"].Value.ToInt32(), (byte)matches.Groups["B"].Value.ToInt32(), 255));
                
                return result;
            }
            
            switch (color)
            {
                case "red":
                    result = "FF0000FF";
                    break;
                case "black":
                    result = "000000FF";
                    break;
                case "brown":
                    result = "A52A2AFF";
                    break;
                case "white":
                    result = "FFFFFFFF";
                    break;
                case "pink":
                    result = "FFC0CBFF";
                    break;
                case "magenta":
                    result = "FF00FFFF";
                    break;
                case "blue":
                    result = "0000FFFF";
                    break;
                case "cyan":
                    result = "00FFFFFF";
                    break;
                case "green":
                    result = "008000FF";
                    break;
                case "yellow":
                    result = "FFFF00FF";
                    break;
                case "orange":
                    result = "FFA500FF";
                    break;
            }
            
            return result;
        }

        /// <summary>
        /// Reads "nickname|id|level" up to '&gt;'. For example, after "&lt;user " the text
        /// "Bob|42|7&gt;" produces
        /// "&lt;b&gt;&lt;color=#FFEBC6FF&gt;&lt;link=user|42|7&gt;Bob&lt;/link&gt;&lt;/color&gt;&lt;/b&gt;"
        /// and a MarkupUserLink(42, 7, "Bob"). In user messages the displayed nickname is escaped,
        /// and the markup is placed between a closing and an opening noparse tag. The link object
        /// always receives the unescaped nickname.
        /// </summary>
        private static (int, MarkupLinkBase) parseUserTag(int currentDepth, string text, int i, StringBuilder resultSB, bool isForUser)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                int paramIndex = 0;
                string nickname = null;
                int userId = 0;
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '|':
                        {
                            switch (paramIndex)
                            {
                                case 0:
                                    nickname = attributeDSB.ToString();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                case 1:
                                    userId = attributeDSB.ToString().ToInt32();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                default:
                                {
                                    attributeDSB.Append(symbol);
                                }
                                    break;
                            }
                            break;
                        }
                        case '>':
                        {
                            // Exactly two '|' separators must have been read before '>', so the
                            // level is what remains in the buffer. Any '|' beyond the second goes
                            // into the level text instead of starting a new field.
                            if (paramIndex != 2)
                                throw new ApplicationException($"{nameof(MarkupTextParser)}: name tag has been closed but number of parameters is unexpected - {paramIndex + 1}. Full text: {text}");
                            
                            var level = attributeDSB.ToString().ToInt32();
                            attributeDSB.Clear();

                            if (isForUser)
                            {
                                resultSB.Append("</noparse>");
                            }

                            var shownNickname = isForUser ? escapeRichText(nickname) : nickname;
                            resultSB.Append(string.Format("<b><color=#FFEBC6FF><link=user|{0}|{1}>{2}</link></color></b>", userId, level, shownNickname));
                            
                            if (isForUser)
                            {
                                resultSB.Append("<noparse>");
                            }
                            
                            var link = new MarkupUserLink(userId, level, nickname);
                            
                            return (i, link);
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }
                        
            throw new ApplicationException("MarkupTextParser: user tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// Reads a single integer clan id up to '&gt;', and a '|' is kept as an ordinary character.
        /// The displayed name is looked up in the clans value given to ParseMessage, so that value
        /// must be supplied and must contain the id.
        /// </summary>
        private static (int, MarkupLinkBase) parseClanTag(int currentDepth, string text, int i, StringBuilder resultSB)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                int paramIndex = 0;
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '|':
                        {
                            switch (paramIndex)
                            {
                                default:
                                {
                                    attributeDSB.Append(symbol);
                                }
                                    break;
                            }
                            break;
                        }
                        case '>':
                        {
                            if (paramIndex != 0)
                                throw new ApplicationException($"{nameof(MarkupTextParser)}: clan tag has been closed but number of parameters is unexpected - {paramIndex + 1}. Full text: {text}");
                            
                            var uid = attributeDSB.ToString().ToInt32();
                            attributeDSB.Clear();

                            resultSB.Append(string.Format("<link=clan|{0}>{1}</link>", uid, _clans.Value[uid]));
                            
                            var link = new MarkupClanLink(uid);
                            
                            return (i, link);
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }
                        
            throw new ApplicationException("MarkupTextParser: user tag hasn't been closed. Full text: " + text);
        }
        
        /// <summary>
        /// The amount is a count of the smallest unit. Gold is value / 10000, silver is the next
        /// two digits, and copper is the last two. For example, 1234567 shows 123 gold, 45 silver
        /// and 67 copper. Zero parts are omitted, and spaces go only between shown parts. A value
        /// of 0, or a negative one, leaves the link empty of text.
        /// </summary>
        private static (int, MarkupLinkBase) parseMoneyTag(int currentDepth, string text, int i, StringBuilder resultSB)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var value = attributeDSB.ToString().ToInt32();
                            attributeDSB.Clear();

                            resultSB.Append(string.Format("<link=money|{0}>", value));

                            var golds = value / 10000;
                            var silvers = value % 10000 / 100;
                            var coppers = value % 100;

                            if (golds > 0)
                                resultSB.Append(string.Format("<sprite={0}> {1}", (int) IconsMap.GoldCoin, golds));
                            if (silvers > 0)
                            {
                                if (golds > 0)
                                    resultSB.Append(' ');
                                
                                resultSB.Append(string.Format("<sprite={0}> {1}", (int) IconsMap.SilverCoin, silvers));
                            }
                            if (coppers > 0)
                            {
                                if(silvers > 0 || golds > 0)
                                    resultSB.Append(' ');
                                
                                resultSB.Append(string.Format("<sprite={0}> {1}", (int) IconsMap.BronzeCoin, coppers));
                            }
                            
                            resultSB.Append("</link>");
                            
                            var link = new MarkupMoneyLink(value);
                            
                            return (i, link);
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }
                        
            throw new ApplicationException("MarkupTextParser: money tag hasn't been closed. Full text: " + text);
        }
        
        /// <summary>
        /// Uses the same gold/silver/copper split as parseMoneyTag, but with the tooth icons and a
        /// teeth link. For example, 50 shows only the third part, 50.
        /// </summary>
        private static (int, MarkupLinkBase) parseMoneyTeethTag(int currentDepth, string text, int i, StringBuilder resultSB)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var value = attributeDSB.ToString().ToInt32();
                            attributeDSB.Clear();

                            resultSB.Append(string.Format("<link=teeth|{0}>", value));

                            var golds = value / 10000;
                            var silvers = (value % 10000) / 100;
                            var coppers = value % 100;

                            if (golds > 0)
                                resultSB.Append(string.Format("<sprite={0}> {1}", (int) IconsMap.GoldTeeth, golds));
                            if (silvers > 0)
                            {
                                if (golds > 0)
                                    resultSB.Append(' ');
                                
                                resultSB.Append(string.Format("<sprite={0}> {1}", (int) IconsMap.SilverTeeth, silvers));
                            }
                            if (coppers > 0)
                            {
                                if(silvers > 0 || golds > 0)
                                    resultSB.Append(' ');
                                
                                resultSB.Append(string.Format("<sprite={0}> {1}", (int) IconsMap.BronzeTeeth, coppers));
                            }
                            
                            resultSB.Append("</link>");
                            
                            var link = new MarkupTeethLink(value);
                            
                            return (i, link);
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }
                        
            throw new ApplicationException("MarkupTextParser: money teeth tag hasn't been closed. Full text: " + text);
        }
        
        /// <summary>
        /// Reads a decimal and shows it once in bold after the crystal icon, with no unit split.
        /// The decimal is formatted by string.Format, so it follows the current culture.
        /// </summary>
        private static (int, MarkupLinkBase) parseMoneyRealTag(int currentDepth, string text, int i, StringBuilder resultSB)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    switch (symbol)
                    {
                        case '>':
                        {
                            var value = attributeDSB.ToString().ToDecimal();
                            attributeDSB.Clear();

                            resultSB.Append(string.Format("<link=crystals|{0}><sprite={1}> <b>{2}</b></link>", value, (int)IconsMap.Crystals, value));
                            
                            var link = new MarkupCrystalsLink(value);
                            
                            return (i, link);
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }
                        
            throw new ApplicationException("MarkupTextParser: money real tag hasn't been closed. Full text: " + text);
        }

        /// <summary>
        /// Reads "id|description|color|count|price|repair" up to '&gt;'. A tag ends validly after
        /// four fields, with price and repair left at 0, or after all six. Other field counts, or a
        /// failed number parse, set failedParse. initialMarkup rebuilds the fields joined by '|'
        /// after "&lt;art" so a failed tag can be shown as plain text in user messages. A
        /// MarkupArtLink is returned either way.
        /// </summary>
        private static (int, MarkupLinkBase) parseArt(int currentDepth, string text, int i, StringBuilder resultSB, bool isForUser)
        {
            using (var attributeDSB = _attributeStringBuilders[currentDepth])    
            {
                bool failedParse = false;
                
                string initialMarkup = "<art";
                
                int paramIndex = 0;
                int artId = 0;
                string qualityDescription = null;
                string qualityColor = null;
                int count = 0;
                long initialPrice = 0;
                long repairPrice = 0;
                for (; i < text.Length; i++)
                {
                    var symbol = text[i];

                    MarkupArtLink link;
                    switch (symbol)
                    {
                        case '|':
                        {
                            initialMarkup += "|";
                            
                            switch (paramIndex)
                            {
                                case 0:
                                {
                                    string artIdValue = attributeDSB.ToString();
                                    if (!int.TryParse(artIdValue, out artId))
                                        failedParse = true;
                                    initialMarkup += attributeDSB.ToString();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                }
                                case 1:
                                {
                                    qualityDescription = attributeDSB.ToString();
                                    initialMarkup += attributeDSB.ToString();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                }
                                case 2:
                                {
                                    qualityColor = attributeDSB.ToString();
                                    initialMarkup += attributeDSB.ToString();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                }
                                case 3:
                                {
                                    string countValue = attributeDSB.ToString();
                                    if (!int.TryParse(countValue, out count))
                                        failedParse = true;
                                    initialMarkup += attributeDSB.ToString();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                }
                                case 4:
                                {
                                    string artValue = attributeDSB.ToString();
                                    if (!long.TryParse(artValue, out initialPrice))
                                        failedParse = true;
                                    initialMarkup += attributeDSB.ToString();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                }
                                case 5:
                                {
                                    string repairValue = attributeDSB.ToString();
                                    if (!long.TryParse(repairValue, out repairPrice))
                                        failedParse = true;
                                    initialMarkup += attributeDSB.ToString();
                                    attributeDSB.Clear();
                                    paramIndex++;
                                    break;
                                }
                                default:
                                {
                                    attributeDSB.Append(symbol);
                                    initialMarkup += attributeDSB.ToString();
                                    break;
                                }
                            }
                            break;
                        }
                        case '>':
                        {
                            // At '>' the last field is still in the buffer. With four fields it is
                            // the count, and with six it is the repair price.
                            if (paramIndex == 3)
                                count = attributeDSB.ToString().ToInt32();
                            else if (paramIndex == 5)
                            {
                                string repairValue = attributeDSB.ToString();
                                if (!long.TryParse(repairValue, out repairPrice))
                                    failedParse = true;
                            }
                            else
                                failedParse = true;

                            initialMarkup = initialMarkup + "|" + attributeDSB.ToString() + ">";
                            attributeDSB.Clear();
                            
                            if (!failedParse)
                            {
                                // Certain quality colours are swapped for fixed replacements,
                                // compared without case. Unlisted colours pass through unchanged.
                                // This only runs on success, so a null colour from a short tag is
                                // never lowered.
                                switch (qualityColor.ToLower())
                                {
                                    case "#55625d":
                                        qualityColor = "#9f9f9f";
                                        break;
                                    case "#00a92f":
                                        qualityColor = "#39d831";
                                        break;
                                    case "#0c00c4":
                                    case "#0000ff":
                                        qualityColor = "#01b7fa";
                                        break;
                                    case "#dc0600":
                                        qualityColor = "#f72f14";
                                        break;
                                    case "#730d99":
                                        qualityColor = "#cb5be9";
                                        break;
                                }
                            }
                            

                            if (isForUser)
                            {
                                // A user message with a malformed art tag shows its rebuilt text
                                // escaped, so it stays plain instead of becoming a link.
                                if (failedParse)
                                {
                                    resultSB.Append(escapeRichText(initialMarkup));
                                }
                                else
                                {
                                    var shownDescription = escapeRichText(qualityDescription);
                                    var shownColor = escapeRichText(qualityColor);
                                    resultSB.Append("</noparse>");
                                    // The link data holds six fields after the "user" prefix, and
                                    // the link object holds the unescaped values. User messages
                                    // escape the description and colour and leave out the " x
                                    // count" suffix.
                                    resultSB.Append(string.Format("<b><link=user|{0}|{1}|{2}|{3}|{4}|{5}><color={6}>{7}</color></link></b>",
                                        artId, shownDescription, shownColor, count, initialPrice, repairPrice, shownColor, shownDescription));
                                    resultSB.Append("<noparse>");
                                }
                            }
                            else
                            {
                                // Non-user messages use the values as read and add " x count"
                                // after the link.
                                resultSB.Append(string.Format("<b><link=user|{0}|{1}|{2}|{3}|{4}|{5}><color={6}>{7}</color></link></b> x {8}",
                                    artId, qualityDescription, qualityColor, count, initialPrice, repairPrice, qualityColor, qualityDescription, count));
                            }
                            
                            link = new MarkupArtLink(artId, qualityDescription, qualityColor, count, initialPrice, repairPrice);
                            
                            return (i, link);
                        }
                        default:
                            attributeDSB.Append(symbol);
                            break;
                    }
                }
            }

            throw new ApplicationException("MarkupTextParser: art tag hasn't been closed. Full text: " + text);
        }

        // Keeps text shown as plain characters: rich-text tag openers are broken with a zero-width space,
        // and the result is encoded so the final HtmlDecode in ParseMessage restores exactly this text.
        private static string escapeRichText(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // Decoding first means text that already holds entities is not encoded twice. For
            // example, "&lt;b&gt;" decodes to "<b>", becomes "<" plus a zero-width space plus
            // "b>", and is then encoded. ParseMessage's final decode restores exactly that text.
            return HttpUtility.HtmlEncode(HttpUtility.HtmlDecode(value).Replace("<", "<\u200B"));
        }

        // Escapes the player text written since _userTextStart, so it stays plain after the final decode.
        private static void escapeUserText()
        {
            var length = _messageStringBuilder.Length - _userTextStart;
            if (length <= 0)
                return;

            var plainText = _messageStringBuilder.ToString(_userTextStart, length);
            // Cutting the length drops the raw player text so its escaped form can replace it in
            // place.
            _messageStringBuilder.Length = _userTextStart;
            _messageStringBuilder.Append(escapeRichText(plainText));
            // Moving the start past the escaped text stops the same text from being escaped a
            // second time.
            _userTextStart = _messageStringBuilder.Length;
        }

        // Empties every shared buffer so the next call starts from a clean state.
        private static void resetBuffers()
        {
            // _clans and _userTextStart are not touched here. ParseMessage assigns _clans on every
            // call and _userTextStart on every user-message call.
            _messageStringBuilder.Clear();
            for (int i = 0; i < _maxDepth; i++)
            {
                _tagStringBuilders[i].Clear();
                _attributeStringBuilders[i].Clear();
                _parameters[i].Clear();
                _prefixStringBuilders[i].Clear();
                _suffixStringBuilders[i].Clear();
            }
        }
    }
}
