/*
 * Defines the XML shapes that mail list replies are read into. A received list and a sent list
 * share the root element name and the error attribute, and differ only in whether each letter sits
 * in a mail or a send_mail element. Each letter becomes a LetterData, and its yes/no attributes
 * are kept as raw strings with derived bool getters. The sender is a nested From element, and
 * LetterTabType tells the two list kinds apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Reads only mail children, so a document of send_mail children loaded with this type picks up
    /// none of its letters.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class MailGettedListDataRoot
    {
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlElement(ElementName = "mail")]
        public List<LetterData> Letters { get; set; }
    }

    /// <summary>
    /// Same root as the received list, but it collects send_mail children instead.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class MailSendedListDataRoot
    {
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlElement(ElementName = "send_mail")]
        public List<LetterData> Letters { get; set; }
    }

    public class LetterData
    {
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "type")]
        public int Type { get; set; }

        [XmlAttribute(AttributeName = "ctime")]
        public long Ctime { get; set; }

        [XmlAttribute(AttributeName = "ltime")]
        public int Ltime { get; set; }

        /// <summary>
        /// The raw attribute text is kept because the flag is read back through Attach, which is
        /// true only for the exact text "1". Values such as "0", "true" or a missing attribute all
        /// give false.
        /// </summary>
        [XmlAttribute(AttributeName = "attach")]
        public string AttachStr { get; set; }

        /// <summary>
        /// Read-only, so XmlSerializer skips it both ways; the same holds for Read and Retrieve.
        /// </summary>
        public bool Attach => AttachStr == "1";

        [XmlAttribute(AttributeName = "money")]
        public int Money { get; set; }

        [XmlAttribute(AttributeName = "read")]
        public string ReadStr { get; set; }

        public bool Read => ReadStr == "1";

        [XmlElement(ElementName = "from")]
        public From From { get; set; }

        [XmlElement(ElementName = "subject")]
        public string Subject { get; set; }

        [XmlElement(ElementName = "message")]
        public string Message { get; set; }

        /// <summary>
        /// There is no wrapper element: every item element placed directly inside the letter is
        /// added to this list.
        /// </summary>
        [XmlElement(ElementName = "item")]
        public List<FullItemData> Items { get; set; }

        [XmlElement(ElementName = "attach_msg")]
        public string AttachMsg { get; set; }

        [XmlAttribute(AttributeName = "expire")]
        public long Expire { get; set; }

        [XmlAttribute(AttributeName = "retrieve")]
        public string RetrieveStr { get; set; }

        public bool Retrieve => RetrieveStr == "1";

        [XmlAttribute(AttributeName = "clan_id")]
        public int ClanId { get; set; }
    }

    public class From
    {
        [XmlAttribute(AttributeName = "uid")]
        public long Uid { get; set; }

        /// <summary>
        /// The sender name is the element's own text, as in a from element with uid 5 whose content
        /// is the nick, while the other fields are attributes.
        /// </summary>
        [XmlText]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "online")]
        public int Online { get; set; }

        [XmlAttribute(AttributeName = "notebook")]
        public int Notebook { get; set; }
    }


    public enum LetterTabType
    {
        GETTED,
        SENDED,
    }
 
}
