using FlashSubstitutes.flash.display;
using VelroLix.FlashRewrittenClassStructure.ui;
using VelroLix.FlashRewrittenClassStructure.utils;

namespace VelroLix.FlashRewrittenClassStructure
{
    /// <summary>The Flash client's configuration as its views and parsers read it (ConfigBase).</summary>
    public interface Iapp_conf
    {
        FlashStage stageLink { get; }
        ILogger cLog { get; }
        graph gr { get; }
        ITMExternalInterface ext { get; }
        UI_locker @lock { get; set; }
        anims_con anm { get; }
        string extId { get; }
    }
}
