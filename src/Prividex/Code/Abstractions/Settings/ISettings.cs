/*
 * Declares a typed key-value settings store in which each key is an enum member and the enum
 * chosen fixes the value type. Get, set, reset and change-handler methods are overloaded per enum,
 * so a key can only be paired with values and callbacks of its own type. Callers can also watch
 * for readiness and for a wipe of every setting.
 */
using System;
using System.ComponentModel.Design;

namespace Prividex.Code.Abstractions.Settings
{
    public interface ISettings
    {
        /// <summary>
        /// Carries no arguments, so subscribers must re-read any values they depend on.
        /// </summary>
        event Action OnDeleteAll;

        // Getting
        bool GetSetting(BoolSettings setting);
        float GetSetting(FloatSettings setting);
        int GetSetting(IntSettings setting);
        string GetSetting(StringSettings setting);

        // Setting
        void SetSetting(BoolSettings setting, bool value);
        void SetSetting(FloatSettings setting, float value);
        void SetSetting(IntSettings setting, int value);
        void SetSetting(StringSettings setting, string value);

        // Resetting
        void ResetSetting(BoolSettings setting);
        void ResetSetting(FloatSettings setting);
        void ResetSetting(IntSettings setting);
        void ResetSetting(StringSettings setting);

        // Event handling
        void AddSettingChangeHandler(BoolSettings setting, Action<bool> handler);
        void RemoveSettingChangeHandler(BoolSettings setting, Action<bool> handler);
        void AddSettingChangeHandler(FloatSettings setting, Action<float> handler);
        void RemoveSettingChangeHandler(FloatSettings setting, Action<float> handler);
        void AddSettingChangeHandler(IntSettings setting, Action<int> handler);
        void RemoveSettingChangeHandler(IntSettings setting, Action<int> handler);
        void AddSettingChangeHandler(StringSettings setting, Action<string> handler);
        void RemoveSettingChangeHandler(StringSettings setting, Action<string> handler);

        // General bookkeeping
        void DeleteAll();
        /// <summary>
        /// The event and the flag together let callers either check readiness now or wait for it.
        /// </summary>
        event Action OnReady;
        bool IsReady { get; }
    }

    /// <summary>
    /// Explicit numbers keep each member's value fixed even if members are reordered.
    /// </summary>
    public enum BoolSettings
    {
        /// <summary>
        /// Zero is what default(BoolSettings) yields, so an uninitialised key field equals Unset.
        /// </summary>
        Unset = 0,
        Unused = 1,
        FasterBattleAnimations = 2,
        UnloadLocationsWhileInBattle = 3,
        SuppressMonsterNamesOnLocations = 4,
        Music = 5,
        Sounds = 6,
        DontShowLootWindow = 7,
        DontShowBattleAbilitiesAnimations = 8,
        IsApplicationAlreadyRated = 9,
        MapGrid = 10,
        UIScalingNonTouch = 11,
        MarkNewInventoryItems = 12,
        DontTrackQuests = 13
    }

    public enum IntSettings
    {
        Unset = 0,
        LastServerChoice = 1,
        InternalLanguage = 2,
        GatewayChoice = 3
    }

    public enum FloatSettings
    {
        Unset = 0,
        MapAreaEstimatorVisibleRatio = 1,
        MapObjectsVisibilityRadius = 2,
        MapScale = 3,
        MapGridAlpha = 4,
        MapGridColor = 5,
        SoundsVolume = 6,
        MusicVolume = 7
    }
}
