/*
 * XML serializer mappings for the two documents MusicController loads. The index is a root element
 * with one loc element per location, giving its trip and fight theme ids. A single theme is a root
 * element holding one music element with its source tracks. The outer MonoBehaviour only groups
 * these types, which other files import with using static.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace ZenbeRix.Common.SoundSystem.SoundController
{
    public class ThemesXmlStructures : MonoBehaviour
    {
        [XmlRoot(ElementName = "root")]
        public class LocationThemesDataRoot
        {
            [XmlElement(ElementName = "loc")]
            public List<Loc> Locs { get; set; }
            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }
            /// <summary>
            /// Kept as a string; MusicController accepts a document only when it equals "0".
            /// </summary>
            [XmlAttribute(AttributeName = "error")]
            public string Error { get; set; }
        }

        [XmlRoot(ElementName = "loc")]
        public class Loc
        {
            [XmlAttribute(AttributeName = "id")]
            public int Id { get; set; }
            [XmlAttribute(AttributeName = "trip")]
            public int Trip { get; set; }
            [XmlAttribute(AttributeName = "fight")]
            public int Fight { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class LocationThemeDataRoot
        {
            [XmlElement(ElementName = "music")]
            public Music Music { get; set; }
            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }
            [XmlAttribute(AttributeName = "error")]
            public string Error { get; set; }
            [XmlAttribute(AttributeName = "id")]
            public int Id { get; set; }
        }

        public class Music
        {
            [XmlElement(ElementName = "source")]
            public List<Source> Source { get; set; }
            /// <summary>
            /// ThemePlayer treats "sort" as in-order playback and any other value as random.
            /// </summary>
            [XmlAttribute(AttributeName = "order")]
            public string Order { get; set; }
            [XmlAttribute(AttributeName = "cross")]
            public int Cross { get; set; }
            [XmlAttribute(AttributeName = "volume")]
            public int Volume { get; set; }
        }
		[XmlRoot(ElementName = "source")]
		public class Source
		{
			[XmlAttribute(AttributeName = "url")]
			public string Url { get; set; }
			/// <summary>
			/// Appended unchanged as the query string of the track request.
			/// </summary>
			[XmlAttribute(AttributeName = "ts")]
			public string Ts { get; set; }
		}
	}
}
