/*
 * Deserializes the map's parameters into name and value pairs, kept in document order. Finding a
 * parameter by name is left to the caller.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.OnlyLoc
{
    /// <summary>game_unity.php?mode=xml&amp;flName=main&amp;onlyLoc: the map's params (left_frame/fv), each a name and a value.</summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlElement(ElementName = "left_frame")]
        public Left_frame Left_frame { get; set; }
    }

    public class Left_frame
    {
        [XmlElement(ElementName = "fv")]
        public Fv Fv { get; set; }
    }

    public class Fv
    {
        /// <summary>
        /// Null when there are no param elements, as the list has no initializer.
        /// </summary>
        [XmlElement(ElementName = "param")]
        public List<Param> Param { get; set; }
    }

    public class Param
    {
        [XmlElement(ElementName = "name")]
        public string Name { get; set; }

        [XmlElement(ElementName = "value")]
        public string Value { get; set; }
    }
}
