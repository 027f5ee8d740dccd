/*
 * Stores the ConfigBase given to its constructor in a private field; HC_hint_con_fake passes its
 * own argument through to this constructor.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
    using VelroLix.FlashRewrittenClassStructure.config;
    // Converted from Flash ActionScript
    public class HC_hint_con
    {
        private ConfigBase configBase;

        public HC_hint_con(ConfigBase configBase)
        {
            this.configBase = configBase;
        }
    }
}
