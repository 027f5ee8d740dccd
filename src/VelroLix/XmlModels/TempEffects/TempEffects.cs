/*
 * XmlSerializer models for a list of item entries under a root that also carries an iconspath
 * attribute. Each item has title, body, drop_price and actions as child elements, and seven string
 * attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.TempEffects
{
    [XmlRootAttribute(ElementName = "item")]
    public class Item
    {
        [XmlElementAttribute(ElementName = "title")]
        public string Title { get; set; }

        [XmlElementAttribute(ElementName = "body")]
        public string Body { get; set; }

        [XmlElementAttribute(ElementName = "actions")]
        public Actions Actions { get; set; }

        [XmlElementAttribute(ElementName = "drop_price")]
        public string Drop_price { get; set; }

        [XmlAttributeAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttributeAttribute(AttributeName = "art_id")]
        public string Art_id { get; set; }

        [XmlAttributeAttribute(AttributeName = "expire")]
        public string Expire { get; set; }

        [XmlAttributeAttribute(AttributeName = "img_unity")]
        public string Img_unity { get; set; }

        [XmlAttributeAttribute(AttributeName = "img_back")]
        public string Img_back { get; set; }

        [XmlAttributeAttribute(AttributeName = "lifetime")]
        public string Lifetime { get; set; }

        [XmlAttributeAttribute(AttributeName = "obj_type")]
        public string Obj_type { get; set; }
    }

    [XmlRootAttribute(ElementName = "actions")]
    public class Actions
    {
        /// <summary>
        /// add_actions is kept as one raw string; any splitting is left to the caller.
        /// </summary>
        [XmlAttributeAttribute(AttributeName = "add_actions")]
        public string Add_actions { get; set; }
    }

    [XmlRootAttribute(ElementName = "root")]
    public class Root
    {
        /// <summary>
        /// Every item element under root becomes one list entry, in document order.
        /// </summary>
        [XmlElementAttribute(ElementName = "item")]
        public List<Item> Item { get; set; }

        [XmlAttributeAttribute(AttributeName = "iconspath")]
        public string Iconspath { get; set; }
    }
}
