/*
 * XmlSerializer models for the reply in the sample: a root with an error attribute and several
 * user entries. Each user has a nick, any number of item elements with id and amount, and id,
 * sender, status, money and tax attributes. All values stay strings. The Item, User and Root names
 * live in their own namespace, so they do not clash with the Drill models.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Trade
{
    /*
<?xml version="1.0" encoding="utf-8" ?>

<!--
    root@error
-->

<root error="STRING">

    <user id="INT" sender="INT" status="STRING" money="INT" tax="INT">
        <nick>STRING</nick>
        <item id="INT" amount="INT" />
    </user>

    <user id="INT" sender="INT" status="STRING" money="INT" tax="INT">
        <nick>STRING</nick>
        <item id="INT" amount="INT" />
    </user>

</root>
*/

    [XmlRootAttribute(ElementName = "item")]
    public class Item
    {
        [XmlAttributeAttribute(AttributeName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Stays a string even though the sample types it as INT; parse it before doing any
        /// arithmetic.
        /// </summary>
        [XmlAttributeAttribute(AttributeName = "amount")]
        public string Amount { get; set; }
    }

    [XmlRootAttribute(ElementName = "user")]
    public class User
    {
        [XmlElementAttribute(ElementName = "nick")]
        public string Nick { get; set; }

        /// <summary>
        /// A list, so every item element of a user is kept, unlike the single Item in the Drill
        /// models.
        /// </summary>
        [XmlElementAttribute(ElementName = "item")]
        public List<Item> Item { get; set; }

        [XmlAttributeAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttributeAttribute(AttributeName = "sender")]
        public string Sender { get; set; }

        [XmlAttributeAttribute(AttributeName = "status")]
        public string Status { get; set; }

        [XmlAttributeAttribute(AttributeName = "money")]
        public string Money { get; set; }

        [XmlAttributeAttribute(AttributeName = "tax")]
        public string Tax { get; set; }
    }

    [XmlRootAttribute(ElementName = "root")]
    public class Root
    {
        [XmlElementAttribute(ElementName = "user")]
        public List<User> User { get; set; }

        /// <summary>
        /// Root also maps type, id, status and money, which the sample does not show; attributes
        /// that are missing from the reply stay null.
        /// </summary>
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
