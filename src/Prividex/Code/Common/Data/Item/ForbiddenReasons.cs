/*
 * Maps a forbidden_list XML element to a list of title and text pairs. Both types are structs, so
 * an unfilled ForbiddenReasonsList is a value whose List is null.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "element")]
    public struct ForbiddenReason
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "text")]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "forbidden_list")]
    public struct ForbiddenReasonsList
    {
        [XmlElement(ElementName = "element")]
        public List<ForbiddenReason> List { get; set; }
    }
}
