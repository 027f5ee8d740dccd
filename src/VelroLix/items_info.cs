/*
 * XML parser subclass that keeps the ConfigBase passed to its constructor in a private field and
 * adds nothing else.
 */
using FlashSubstitutes.flash.display;

using VelroLix.FlashRewrittenClassStructure.config;
using VelroLix.FlashRewrittenClassStructure.popup;

using UnityEngine;

namespace VelroLix
{
    public sealed class items_info : xml_parser_base
    {
        private ConfigBase configBase;

        public items_info(ConfigBase configBase)
        {
            this.configBase = configBase;
        }
    }
}
