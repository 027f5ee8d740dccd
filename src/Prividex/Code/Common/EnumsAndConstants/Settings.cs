/*
 * Holds the keys for boolean, integer, float and string settings. Each enum starts with Unset, so
 * its zero value means that no key was chosen.
 */
namespace Prividex.Code.Common.EnumsAndConstants {
    /// <summary>
    /// Members count up from zero in declaration order, so Unset is 0, Unused is 1 and
    /// FasterBattleAnimations is 2. Inserting a member shifts the value of every later one.
    /// </summary>
    public enum BoolSettings {
        Unset,
        Unused,
        FasterBattleAnimations,
        UnloadLocationsWhileInBattle,
        SuppressMonsterNamesOnLocations,
        Music,
        Sounds,
        DontShowLootWindow,
        DontShowBattleAbilitiesAnimations,
        IsApplicationAlreadyRated,
        MapGrid,
        UIScalingNonTouch,
        MarkNewInventoryItems,
        DontTrackQuests,
        VSync,
        CatWhenIdle,
        CatInTopRight,
        ShowTimestampOnAllPacketData,
        LogPackets,
        SeasonalEffectsActive
    }


    /// <summary>
    /// Values follow declaration order, from Unset at 0 to ServerChoiceId at 6.
    /// </summary>
    public enum IntSettings {
        Unset,
        LastServerChoice,
        InternalLanguage,
        GatewayChoice,
        Language,
        AuthServerChoice,
        ServerChoiceId
    }


    /// <summary>
    /// Counting Unset as 0, the last member, Framerate, is 14.
    /// </summary>
    public enum FloatSettings {
        Unset,
        MapAreaEstimatorVisibleRatio,
        MapObjectsVisibilityRadius,
        MapScale,
        MapGridAlpha,
        MapGridColor,
        SoundsVolume,
        MusicVolume,
        MouseSensitivity,
        ScreenshotBrightness,
        BackgroundExposure,
        BackgroundSaturation,
        FilterCutoff,
        FilterResonance,
        Framerate
    }


    /// <summary>
    /// Keys for string settings; Unset marks that no key was chosen.
    /// </summary>
    public enum StringSettings {
        Unset
    }
}
