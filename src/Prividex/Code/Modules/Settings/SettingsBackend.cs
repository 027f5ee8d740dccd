/*
 * Stores application settings in Unity PlayerPrefs under keys built from four settings enums, and
 * tells subscribed callbacks whenever a value is written. Awake builds the enum-to-key map first,
 * then writes defaults for any missing boolean or float key. Every SetSetting overload saves at
 * once and then runs that setting's handlers in the order they were added. Reset and DeleteAll
 * remove stored keys and then reapply the defaults, so settings that have a default never stay
 * missing after either call.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using System;
using System.Collections.Generic;
using UnityEngine;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;

namespace Prividex.Code.Modules.Settings
{
    internal class SettingsBackend : MonoBehaviour, ISettings, IMustReadyOnApplicationStart, IReady
    {
        /// <summary>
        /// Used by Awake without a null check, so it must be assigned before the component wakes.
        /// </summary>
        [SerializeField] private AbstractConvergence convergence;

        /// <summary>
        /// Handler lists per setting, created on first subscription; a list stays in the map even
        /// after all its handlers are removed.
        /// </summary>
        private Dictionary<BoolSettings, List<Action<bool>>> boolSettingsChangeHandlers;
        private Dictionary<FloatSettings, List<Action<float>>> floatSettingsChangeHandlers;
        private Dictionary<IntSettings, List<Action<int>>> intSettingsChangeHandlers;
        private Dictionary<StringSettings, List<Action<string>>> stringSettingsChangeHandlers;

        /// <summary>
        /// Keys are boxed enum values, so members of different settings enums with the same
        /// underlying number stay distinct, because enum equality also compares the type.
        /// </summary>
        private Dictionary<System.Enum, string> settingToName;
        private const string SettingPrefix = "Settings";

        public event Action OnDeleteAll;

        public event Action OnReady;
        public bool IsReady { get; private set; }

        /// <summary>
        /// Marks the component ready and raises OnReady to any subscribers.
        /// </summary>
        public void ReadyUp()
        {
            IsReady = true;
            OnReady?.Invoke();
        }

        #region Convergence, MonoBehaviour

        /// <summary>
        /// The order matters: the handler maps and key map must exist before ProcessDefaults,
        /// because SetSetting reads both. No handlers can be registered yet, so writing defaults
        /// here calls no callbacks.
        /// </summary>
        private void Awake()
        {
            convergence.Register(this);

            boolSettingsChangeHandlers = new Dictionary<BoolSettings, List<Action<bool>>>();
            floatSettingsChangeHandlers = new Dictionary<FloatSettings, List<Action<float>>>();
            intSettingsChangeHandlers = new Dictionary<IntSettings, List<Action<int>>>();
            stringSettingsChangeHandlers = new Dictionary<StringSettings, List<Action<string>>>();

            settingToName = new Dictionary<System.Enum, string>();
            RegisterSettingsEnum(typeof(BoolSettings));
            RegisterSettingsEnum(typeof(FloatSettings));
            RegisterSettingsEnum(typeof(IntSettings));
            RegisterSettingsEnum(typeof(StringSettings));

            ProcessDefaults();
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        #endregion

        #region Defaults

        /// <summary>
        /// Only boolean and float settings have defaults; an int or string setting with no stored
        /// key reads as PlayerPrefs' fallback, 0 or an empty string.
        /// </summary>
        private void ProcessDefaults()
        {
            // Booleans
            SetDefault(BoolSettings.VSync, true);
            SetDefault(BoolSettings.CatWhenIdle, true);
            SetDefault(BoolSettings.CatInTopRight, true);
            SetDefault(BoolSettings.ShowTimestampOnAllPacketData, true);
            SetDefault(BoolSettings.LogPackets, true);

            // Floats
            SetDefault(FloatSettings.MouseSensitivity, 1f);
            SetDefault(FloatSettings.ScreenshotBrightness, 1f);
            SetDefault(FloatSettings.BackgroundExposure, 0.5f);
            SetDefault(FloatSettings.BackgroundSaturation, 0.28f);
            SetDefault(FloatSettings.FilterCutoff, 0.5f);
            SetDefault(FloatSettings.FilterResonance, 0.5f);
            SetDefault(FloatSettings.Framerate, 0.5f);
        }

        /// <summary>
        /// A stored key wins, so a user's saved false for VSync is kept and the true default is
        /// written only when the key is absent. A write goes through SetSetting and so also saves
        /// and runs handlers.
        /// </summary>
        private void SetDefault(BoolSettings setting, bool value)
        {
            if (PlayerPrefs.HasKey(settingToName[setting]))
            {
                return;
            }
            SetSetting(setting, value);
        }

        private void SetDefault(FloatSettings setting, float value)
        {
            if (PlayerPrefs.HasKey(settingToName[setting]))
            {
                return;
            }
            SetSetting(setting, value);
        }

        #endregion

        #region ISettings implementation

        public bool GetSetting(BoolSettings setting)
        {
            // Stored as an int; any nonzero value reads as true, and a missing key reads as 0,
            // which is false.
            return Convert.ToBoolean(PlayerPrefs.GetInt(settingToName[setting]));
        }

        public void SetSetting(BoolSettings setting, bool value)
        {
            // Writes 1 for true and 0 for false.
            PlayerPrefs.SetInt(settingToName[setting], Convert.ToInt32(value));
            PlayerPrefs.Save();

            // The list is enumerated directly, so a handler must not add or remove handlers for
            // the same setting while it runs, or the enumeration throws.
            if (boolSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                foreach (var handler in handlers)
                {
                    handler(value);
                }
            }
        }

        public float GetSetting(FloatSettings setting)
        {
            // A missing key returns 0f, though defaults normally keep these keys present.
            return PlayerPrefs.GetFloat(settingToName[setting]);
        }

        public void SetSetting(FloatSettings setting, float value)
        {
            PlayerPrefs.SetFloat(settingToName[setting], value);
            PlayerPrefs.Save();

            if (floatSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                foreach (var handler in handlers)
                {
                    handler(value);
                }
            }
        }

        public int GetSetting(IntSettings setting)
        {
            return PlayerPrefs.GetInt(settingToName[setting]);
        }

        public void SetSetting(IntSettings setting, int value)
        {
            PlayerPrefs.SetInt(settingToName[setting], value);
            PlayerPrefs.Save();

            if (intSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                foreach (var handler in handlers)
                {
                    handler(value);
                }
            }
        }

        public string GetSetting(StringSettings setting)
        {
            return PlayerPrefs.GetString(settingToName[setting]);
        }

        public void SetSetting(StringSettings setting, string value)
        {
            PlayerPrefs.SetString(settingToName[setting], value);
            PlayerPrefs.Save();

            if (stringSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                foreach (var handler in handlers)
                {
                    handler(value);
                }
            }
        }

        /// <summary>
        /// Deleting the key and rerunning ProcessDefaults rewrites only this setting, because every
        /// other defaulted key still exists. The rewrite also runs this setting's handlers with the
        /// default value.
        /// </summary>
        public void ResetSetting(BoolSettings setting)
        {
            PlayerPrefs.DeleteKey(settingToName[setting]);
            ProcessDefaults();
        }

        public void ResetSetting(FloatSettings setting)
        {
            PlayerPrefs.DeleteKey(settingToName[setting]);
            ProcessDefaults();
        }

        /// <summary>
        /// No int default exists, so the key stays absent, later reads return 0, and no handlers
        /// are called.
        /// </summary>
        public void ResetSetting(IntSettings setting)
        {
            PlayerPrefs.DeleteKey(settingToName[setting]);
            ProcessDefaults();
        }

        /// <summary>
        /// No string default exists, so reads return an empty string afterwards and no handlers
        /// run.
        /// </summary>
        public void ResetSetting(StringSettings setting)
        {
            PlayerPrefs.DeleteKey(settingToName[setting]);
            ProcessDefaults();
        }

        /// <summary>
        /// The same delegate may be added more than once; it is then called once per time it was
        /// added.
        /// </summary>
        public void AddSettingChangeHandler(BoolSettings setting, Action<bool> handler)
        {
            if (!boolSettingsChangeHandlers.ContainsKey(setting))
            {
                boolSettingsChangeHandlers.Add(setting, new List<Action<bool>>());
            }

            var handlers = boolSettingsChangeHandlers[setting];
            handlers.Add(handler);
        }

        /// <summary>
        /// List.Remove removes only the first matching entry, so a handler added twice needs two
        /// removals.
        /// </summary>
        public void RemoveSettingChangeHandler(BoolSettings setting, Action<bool> handler)
        {
            if (boolSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void AddSettingChangeHandler(FloatSettings setting, Action<float> handler)
        {
            if (!floatSettingsChangeHandlers.ContainsKey(setting))
            {
                floatSettingsChangeHandlers.Add(setting, new List<Action<float>>());
            }

            var handlers = floatSettingsChangeHandlers[setting];
            handlers.Add(handler);
        }

        public void RemoveSettingChangeHandler(FloatSettings setting, Action<float> handler)
        {
            if (floatSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void RemoveSettingChangeHandler(IntSettings setting, Action<int> handler)
        {
            if (intSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void AddSettingChangeHandler(IntSettings setting, Action<int> handler)
        {
            if (!intSettingsChangeHandlers.ContainsKey(setting))
            {
                intSettingsChangeHandlers.Add(setting, new List<Action<int>>());
            }

            var handlers = intSettingsChangeHandlers[setting];
            handlers.Add(handler);
        }

        public void RemoveSettingChangeHandler(StringSettings setting, Action<string> handler)
        {
            if (stringSettingsChangeHandlers.TryGetValue(setting, out var handlers))
            {
                handlers.Remove(handler);
            }
        }

        public void AddSettingChangeHandler(StringSettings setting, Action<string> handler)
        {
            if (!stringSettingsChangeHandlers.ContainsKey(setting))
            {
                stringSettingsChangeHandlers.Add(setting, new List<Action<string>>());
            }

            var handlers = stringSettingsChangeHandlers[setting];
            handlers.Add(handler);
        }

        /// <summary>
        /// After everything is deleted, defaults restore the boolean and float keys. The loop then
        /// writes each setting's current value back through SetSetting so that every subscriber
        /// hears the new state. Int and string settings are written as 0 and an empty string.
        /// Defaulted settings notify their handlers twice, once in ProcessDefaults and once here.
        /// OnDeleteAll fires last, when all keys exist again.
        /// </summary>
        public void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
            ProcessDefaults();
            foreach (var kvp in settingToName)
            {
                switch (kvp.Key)
                {
                    case BoolSettings setting:
                        SetSetting(setting, GetSetting((setting)));
                        continue;
                    case IntSettings setting:
                        SetSetting(setting, GetSetting((setting)));
                        continue;
                    case FloatSettings setting:
                        SetSetting(setting, GetSetting((setting)));
                        continue;
                    case StringSettings setting:
                        SetSetting(setting, GetSetting((setting)));
                        continue;
                }
            }
            OnDeleteAll?.Invoke();
        }

        #endregion

        /// <summary>
        /// Each member becomes a key such as "Settings.VSync" from SettingPrefix and the member
        /// name. The method throws if a value is already in the map.
        /// </summary>
        private void RegisterSettingsEnum(Type enumType)
        {
            foreach (var enumValue in Enum.GetValues(enumType))
            {
                if (settingToName.ContainsKey((Enum)enumValue))
                {
                    throw new Exception(string.Format("Duplicate settings name '{0}', sorry.", enumValue));
                }
                settingToName.Add((Enum)enumValue, string.Format("{0}.{1}", SettingPrefix, enumValue));
            }
        }
    }
}
