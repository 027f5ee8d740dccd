using FlashSubstitutes.flash.events;
using VelroLix.FlashRewrittenClassStructure.options;

namespace VelroLix.FlashRewrittenClassStructure.io
{
    /// <summary>
    /// The Flash client's settings: the player's options (OptionsModel), made once; listeners hear a setting's
    /// change by its name.
    /// </summary>
    public class SettingsManager : FlashEventDispatcher
    {
        private static SettingsManager __instance;

        public static SettingsManager instance => __instance ??= new SettingsManager();

        private OptionsModel _options;

        public OptionsModel options => _options ??= new OptionsModel();
    }
}
