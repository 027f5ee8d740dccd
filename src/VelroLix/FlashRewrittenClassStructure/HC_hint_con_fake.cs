/*
 * Subclass of HC_hint_con that adds no members; its constructor only forwards the ConfigBase to
 * the base constructor.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
    using VelroLix.FlashRewrittenClassStructure.config;
    using FlashSubstitutes.flash.display;
    using FlashSubstitutes.flash.geom;

    // Converted from Flash ActionScript
    public class HC_hint_con_fake : HC_hint_con
    {
        public HC_hint_con_fake(ConfigBase configBase) : base(configBase) { }
    }

}
