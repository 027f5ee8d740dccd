using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.GamePhpTop
{
    [XmlRoot(ElementName = "param")]
    public class Param
    {
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "value")]
        public string Value { get; set; }
    }

    [XmlRoot(ElementName = "fv")]
    public class Fv
    {
        [XmlElement(ElementName = "param")]
        public List<Param> Param { get; set; }
    }

    [XmlRoot(ElementName = "top")]
    public class Top
    {
        [XmlElement(ElementName = "fv")]
        public Fv Fv { get; set; }
    }

    /// <summary>
    /// The answer of game.php?mode=xml&amp;flName=top: the top frame's flash vars (ItemsInfoLnk, the items' info script
    /// that the chat's item links read).
    /// </summary>
    [XmlRoot(ElementName = "game")]
    public class Root
    {
        [XmlElement(ElementName = "top")]
        public Top Top { get; set; }
    }
}
