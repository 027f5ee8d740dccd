/*
 * Typed settings store that must be ready on application start. Each value kind (bool, float, int
 * and string) is addressed by its own enum and has matching get, set, reset, add-handler and
 * remove-handler overloads. The enum type picks the overload, so a BoolSettings key can only be
 * read or written as a bool. Change handlers receive a value of their own type, and DeleteAll
 * pairs with the OnDeleteAll event.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.Settings
{
    public interface ISettings : IMustReadyOnApplicationStart, IReady
    {
        event Action OnDeleteAll;

        bool GetSetting(BoolSettings setting);

        float GetSetting(FloatSettings setting);

        int GetSetting(IntSettings setting);

        string GetSetting(StringSettings setting);

        void SetSetting(BoolSettings setting, bool value);

        void SetSetting(FloatSettings setting, float value);

        void SetSetting(IntSettings setting, int value);

        void SetSetting(StringSettings setting, string value);

        void ResetSetting(BoolSettings setting);

        void ResetSetting(FloatSettings setting);

        void ResetSetting(IntSettings setting);

        void ResetSetting(StringSettings setting);

        /// <summary>
        /// A handler is removed with the same setting key and delegate it was added with.
        /// </summary>
        void AddSettingChangeHandler(BoolSettings setting, Action<bool> handler);
        void RemoveSettingChangeHandler(BoolSettings setting, Action<bool> handler);

        void AddSettingChangeHandler(FloatSettings setting, Action<float> handler);
        void RemoveSettingChangeHandler(FloatSettings setting, Action<float> handler);

        void AddSettingChangeHandler(IntSettings setting, Action<int> handler);
        void RemoveSettingChangeHandler(IntSettings setting, Action<int> handler);

        void AddSettingChangeHandler(StringSettings setting, Action<string> handler);
        void RemoveSettingChangeHandler(StringSettings setting, Action<string> handler);

        void DeleteAll();
    }
}
