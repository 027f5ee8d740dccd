/*
 * XmlSerializer models for a reply shaped like the sample below: a root with an error attribute
 * holding user entries, each with a nick, a drills list and one item. Every attribute, numeric
 * ones included, is kept as a string, so callers must parse values themselves. Root also maps
 * type, id, status and money attributes that the sample does not show; missing attributes stay
 * null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Drill
{
    /*
        <?xml version="1.0" encoding="utf-8" ?>

        <root error="STRING">

            <user id="INT" driller="INT" status="STRING" money="INT" tax="INT" min_pay="INT" max_pay="INT">
                <nick>STRING</nick>

                <drills>
                    <drill id="STRING" />
                    <drill id="STRING" />
                    <drill id="STRING" />
                </drills>

                <item id="INT" drill="STRING" />

            </user>

        </root>
    */

    [XmlRootAttribute(ElementName = "drill")]
    public class Drill
    {
        [XmlAttributeAttribute(AttributeName = "id")]
        public string Id { get; set; }
    }

    [XmlRootAttribute(ElementName = "drills")]
    public class Drills
    {
        /// <summary>
        /// Each drill child of the drills element becomes one entry of this list, in document
        /// order.
        /// </summary>
        [XmlElementAttribute(ElementName = "drill")]
        public List<Drill> Drill { get; set; }
    }

    [XmlRootAttribute(ElementName = "user")]
    public class User
    {
        [XmlElementAttribute(ElementName = "nick")]
        public string Nick { get; set; }

        [XmlElementAttribute(ElementName = "drills")]
        public Drills Drills { get; set; }

        [XmlAttributeAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttributeAttribute(AttributeName = "driller")]
        public string Driller { get; set; }

        [XmlAttributeAttribute(AttributeName = "status")]
        public string Status { get; set; }

        [XmlAttributeAttribute(AttributeName = "money")]
        public string Money { get; set; }

        [XmlAttributeAttribute(AttributeName = "tax")]
        public string Tax { get; set; }

        [XmlAttributeAttribute(AttributeName = "min_pay")]
        public string Min_pay { get; set; }

        [XmlAttributeAttribute(AttributeName = "max_pay")]
        public string Max_pay { get; set; }

        /// <summary>
        /// Mapped as a single object, matching the one item element per user in the sample; unlike
        /// the Trade models, a user here does not hold a list.
        /// </summary>
        [XmlElementAttribute(ElementName = "item")]
        public Item Item { get; set; }
    }

    [XmlRootAttribute(ElementName = "item")]
    public class Item
    {
        [XmlAttributeAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttributeAttribute(AttributeName = "drill")]
        public string Drill { get; set; }
    }

    [XmlRootAttribute(ElementName = "root")]
    public class Root
    {
        /// <summary>
        /// A list, so every user element under root is kept, in document order.
        /// </summary>
        [XmlElementAttribute(ElementName = "user")]
        public List<User> User { get; set; }

        [XmlAttributeAttribute(AttributeName = "type")]
        public string Type { get; set; }

        [XmlAttributeAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlAttributeAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttributeAttribute(AttributeName = "status")]
        public string Status { get; set; }

        [XmlAttributeAttribute(AttributeName = "money")]
        public string Money { get; set; }
    }
}
