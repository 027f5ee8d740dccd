/*
 * XmlSerializer models for a reply whose root has a state attribute and two frame elements. Each
 * frame carries width and height as strings plus an fv block of name and value param pairs.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Starjevshik
{
    [XmlRootAttribute(ElementName = "param")]
    public class Param
    {
        [XmlElementAttribute(ElementName = "name")]
        public string Name { get; set; }

        [XmlElementAttribute(ElementName = "value")]
        public string Value { get; set; }
    }

    [XmlRootAttribute(ElementName = "fv")]
    public class Fv
    {
        /// <summary>
        /// Every param child of fv is collected into this list in document order.
        /// </summary>
        [XmlElementAttribute(ElementName = "param")]
        public List<Param> Param { get; set; }
    }

    [XmlRootAttribute(ElementName = "left_frame")]
    public class Left_frame
    {
        /// <summary>
        /// Has the same members as Right_frame; the two types differ only in the element name on
        /// their XmlRoot attribute.
        /// </summary>
        [XmlElementAttribute(ElementName = "fv")]
        public Fv Fv { get; set; }

        [XmlElementAttribute(ElementName = "width")]
        public string Width { get; set; }

        [XmlElementAttribute(ElementName = "height")]
        public string Height { get; set; }
    }

    [XmlRootAttribute(ElementName = "right_frame")]
    public class Right_frame
    {
        [XmlElementAttribute(ElementName = "fv")]
        public Fv Fv { get; set; }

        [XmlElementAttribute(ElementName = "width")]
        public string Width { get; set; }

        [XmlElementAttribute(ElementName = "height")]
        public string Height { get; set; }
    }

    [XmlRootAttribute(ElementName = "root")]
    public class Root
    {
        [XmlElementAttribute(ElementName = "left_frame")]
        public Left_frame Left_frame { get; set; }

        [XmlElementAttribute(ElementName = "right_frame")]
        public Right_frame Right_frame { get; set; }

        [XmlAttributeAttribute(AttributeName = "state")]
        public string State { get; set; }
    }
}
