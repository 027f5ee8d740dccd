/*
 * Looks up localized strings in an XML tree and fills in %key% placeholders. getNode walks element
 * names for every dot-separated segment except the last, then picks the child whose id attribute
 * equals the last segment. format returns that node's text with substitutions applied, or "???"
 * when no node is found.
 */
using FlashSubstitutes;
using System;
using System.Xml;

namespace VelroLix
{
	public class Language
	{
        private XmlNode _xml;

        private static Language _instance;
        public static Language instance { get => _instance; set => _instance = value; }


        public Language(XmlNode xml)
        {
            _xml = xml;
        }

        public string format(string langId, FlashObject substitutions = null)
        {
            var res = "???";
            var lang = getNode(langId);

            if (lang != null)
            {
                res = lang.InnerText;

                if (substitutions != null)
                {
                    var keys = substitutions.Keys;
                    // Each key replaces every occurrence of %key% by splitting the text on it and
                    // rejoining with the value. For example, "Hi %name%" with name "Ann" becomes
                    // "Hi Ann". A non-string key is logged and left empty, so its value then
                    // replaces every "%%" instead.
                    for (int i = 0; i < keys.Length; ++i)
                    {
                        string replacement = string.Empty;
                        replacement = substitutions[keys[i]].ToString();
                        string thiskey = string.Empty;
                        if (!(keys[i] is string))
                            UnityEngine.Debug.LogError(string.Format("Something wrong on flash-rewritten side. keys[i] ({0}) refuses to be a string! i = {1}. Full language xml:\r\n{2}", keys[i], i, _xml.InnerText));
                        else
                            thiskey = (string)keys[i];
                        res = string.Join(replacement, res.Split(new string[] { "%" + thiskey + "%" }, StringSplitOptions.None));
                    }
                }
            }

            return res;
        }

        private XmlNode getNode(string nodeId)
        {
            XmlNode res = null;

            // A root that fails IsTrue yields null immediately.
            if (!FlashSubstitutes.FlashSubstitutes.IsTrue(_xml))
                return null;

            FlashArray nodeIdsArr = new FlashArray(null);

            XmlNodeList curChilds;

            // An id without dots is a single segment, searched directly among the root's children.
            // An id such as "menu.title" first descends into the element named menu.
            if (nodeId.IndexOf(".") == -1)
                nodeIdsArr.Push(nodeId);
            else
            {
                object[] tmparr = nodeId.Split('.');
                nodeIdsArr = (FlashArray)tmparr;
            }

            if (!_xml.HasChildNodes)
                return null;
            curChilds = _xml.ChildNodes;

            // If no child matches a segment, curChilds stays unchanged, and the next segment is
            // searched at the same level rather than failing.
            while (nodeIdsArr.Length > 1)
            {
                var curId = ((string)nodeIdsArr.Shift());

                for (int i = 0; i < curChilds.Count; ++i)
                {
                    if (curChilds.Item(i).Name == curId)
                    {
                        curChilds = curChilds.Item(i).ChildNodes;
                        break;
                    }
                }
            }
            if (!FlashSubstitutes.FlashSubstitutes.IsTrue(curChilds) || curChilds.Count < 1)
                return null;

            var lastId = ((string)nodeIdsArr[0]);

            for (int i = 0; i < curChilds.Count; ++i)
            {
                var curNode = curChilds.Item(i);
                // Every candidate child must carry an id attribute. Otherwise Attributes["id"] is
                // null and reading Value throws. The first match wins.
                if (curNode.Attributes["id"].Value == lastId)
                {
                    res = curNode;
                    break;
                }

            }

            return res;
        }
    }
}
