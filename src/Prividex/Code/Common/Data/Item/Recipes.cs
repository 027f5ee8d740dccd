/*
 * Maps a recipes XML element to a list of Recipe entries. Each entry takes its item id and colour
 * from the art_id and art_color attributes and its display text from the element's own text.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "recipes")]
    public class Recipes
    {
        [XmlElement(ElementName = "recipe")]
        public List<Recipe> RecipesList { get; set; }
    }

    [XmlRoot(ElementName = "recipe")]
    public class Recipe : IItemBrief
    {
        [XmlAttribute(AttributeName = "art_id")]
        public long ArticuleId { get; set; }
        [XmlAttribute(AttributeName = "art_color")]
        public string ArticuleColor { get; set; }
        [XmlText]
        public string Text { get; set; }
    }
}
