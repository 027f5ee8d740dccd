/*
 * Maps an action_icon XML element's id and ts attributes onto properties for XmlSerializer.
 */
namespace Prividex.Code.Modules.CacheBreaking
{
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "action_icon")]
    public class ActionIconCacheBreakerData
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// Typed as string, so the ts value is carried as raw text without parsing.
        /// </summary>
        [XmlAttribute(AttributeName = "ts")]
        public string CacheBreaker { get; set; }
    }
}
