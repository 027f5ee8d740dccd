/*
 * Defines the object graph that XmlSerializer fills from a promo-icon XML document. It expects a
 * root element with a reload attribute and an items element whose repeated item children carry
 * text, links, art rewards, cost, real money and level. The window controller reads Items.List and
 * each item's Visible value to lay out the icons.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenbeRix.Common.Universal;

namespace ZenbeRix.PromoIcons.Scripts {
  [XmlRoot(ElementName="root")]
  public class PromoIconsRoot : ErrorRoot {
    [XmlElement(ElementName="items")]
    public PromoItems Items { get; set; } 
    /// <summary>
    /// Read from the root's reload attribute; if the attribute is absent the value stays 0.
    /// </summary>
    [XmlAttribute(AttributeName="reload")]
    public int ReloadTimer { get; set; }
  }

  [XmlRoot(ElementName="items")]
  public class PromoItems {
    /// <summary>
    /// Each item element directly under items becomes one entry, in document order; no extra
    /// wrapper element around the items is expected.
    /// </summary>
    [XmlElement(ElementName="item")]
    public List<PromoItem> List { get; set; }
  }

  [XmlRoot(ElementName="item")]
  public class PromoItem {
    [XmlElement(ElementName="title")]
    public string Title { get; set; }
    [XmlElement(ElementName="description")]
    public string Description { get; set; }
    [XmlElement(ElementName="imgurl")]
    public string ImageUrl { get; set; }
    [XmlElement(ElementName="url")]
    public Url Url { get; set; }
    [XmlElement(ElementName="action")]
    public ActionUrl Action { get; set; }
    [XmlAttribute(AttributeName="type_window")]
    public string TypeWindow { get; set; }
    [XmlElement(ElementName="time")]
    public long Time { get; set; }
    /// <summary>
    /// The window controller compares this with "ontop": that exact value places the icon in the
    /// main content, while null or any other value places it in the common row.
    /// </summary>
    [XmlAttribute(AttributeName="visible")]
    public string Visible { get; set; }
    [XmlElement(ElementName="arts")]
    public Arts Arts { get; set; }
    [XmlElement(ElementName="text")]
    public string Text { get; set; }
    [XmlElement(ElementName="cost")]
    public Cost Cost { get; set; }
    [XmlElement(ElementName="money_real")]
    public MoneyReal MoneyReal { get; set; }
    [XmlElement(ElementName="level")]
    public int Level { get; set; }
  }

  [XmlRoot(ElementName="url")]
  public class Url {
    [XmlAttribute(AttributeName="target")]
    public string Target { get; set; }
    /// <summary>
    /// XmlText maps the element's inner text, while target comes from an attribute on the same url
    /// element.
    /// </summary>
    [XmlText]
    public string Text { get; set; }
  }

  [XmlRoot(ElementName="action")]
  public class ActionUrl {
    [XmlAttribute(AttributeName="url")]
    public string Url { get; set; }
  }
  
  [XmlRoot(ElementName="arts")]
  public class Arts {
    /// <summary>
    /// Each art element directly under arts becomes one entry, in document order.
    /// </summary>
    [XmlElement(ElementName="art")]
    public List<Art> List { get; set; }
  }

  [XmlRoot(ElementName="art")]
  public class Art {
    [XmlAttribute(AttributeName="id")]
    public long Id { get; set; }
    [XmlAttribute(AttributeName="count")]
    public int Count { get; set; }
  }
  
  [XmlRoot(ElementName="cost")]
  public class Cost {
    [XmlAttribute(AttributeName="count")]
    public int Count { get; set; }
  }

  [XmlRoot(ElementName="money_real")]
  public class MoneyReal {
    /// <summary>
    /// Kept as a string, so any attribute text deserializes; Cost.Count is an int, and
    /// XmlSerializer throws on non-numeric text there.
    /// </summary>
    [XmlAttribute(AttributeName="count")]
    public string Count { get; set; }
  }
}
