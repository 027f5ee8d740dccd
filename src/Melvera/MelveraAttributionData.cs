/*
 * Defines the shape of the environment snapshot as nested serializable structs, one per category,
 * so that JsonUtility.ToJson can emit it as a JSON object whose keys are exactly these field
 * names. Every member is a value type or string except the screens array, and each holds zero or
 * null until it is filled in.
 */
using System;
using UnityEngine;

namespace Melvera
{
    [Serializable]
    internal struct MelveraAttributionData
    {
        [Serializable]
        internal struct Screen
        {
            public int width;
            public int height;
        }

        [Serializable]
        internal struct TimeZone
        {
            public string time_zone;
            public int timezone_offset;
        }

        [Serializable]
        internal struct Language
        {
            public string system_language;
        }

        [Serializable]
        internal struct Memory
        {
            /// <summary>
            /// Holds megabytes, as reported by SystemInfo.systemMemorySize.
            /// </summary>
            public int system_memory_size;
        }

        [Serializable]
        internal struct Os
        {
            public string os;
            public string osv;
        }

        [Serializable]
        internal struct Processor
        {
            public string processor_type;
            public int system_processor_count;
        }

        [Serializable]
        internal struct Device
        {
            public string device_type;
            public string device_model;
        }

        [Serializable]
        internal struct VideoCard
        {
            public string graphics_device_name;
            public string graphics_device_vendor;
        }

        [Serializable]
        internal struct Battery
        {
            /// <summary>
            /// Unity reports the level in the range 0 to 1, or -1 when no battery reading is
            /// available.
            /// </summary>
            public float battery_level;
            public string battery_status;
        }

        [Serializable]
        internal struct Fonts
        {
            public string installed_fonts;
        }

        /// <summary>
        /// These field names become JSON keys verbatim, so renaming one changes the serialized
        /// output; the nested structs need [Serializable] or JsonUtility would skip them.
        /// </summary>
        public Screen[] screens;
        public TimeZone timezone;
        public Language language;
        public Memory memory;
        public Os os;
        public Processor processor;
        public Device device;
        public VideoCard video_card;
        public Battery battery;
        public Fonts fonts;
    }
}
