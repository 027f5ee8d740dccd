/*
 * Bridges the settings service to serialized value assets and to the map's scale. In Start it
 * fetches ISettings, publishes each current setting and registers a change handler so later
 * changes are published too. HandleAllReady captures the map transform's scale and applies the map
 * scale setting on top of it. It uses the _settings fetched in Start, so Start has to have run
 * first.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;
using UnityEngine;

namespace VelroLix
{
    public class UserSettings : ConvergedMonoBehaviour, IAllReadyHandler
    {
        [SerializeField] private BoolValue _unloadLocationsWhileInBattleUserSetting;
        [SerializeField] private FloatValue _mapVisibleAreaSetting;
        [SerializeField] private BoolReactiveStatefulValue _suppressMonsterNamesOnLocationsSetting;
        [SerializeField] private FloatValue _mapObjectsVisibilityRadiusSetting;
        [SerializeField] private RectTransform _mapScaleTransform;
        private Vector3 _defaultMapScale;

        private ISettings _settings;

        void Start()
        {
            _settings = Convergence.Ask<ISettings>();
            _unloadLocationsWhileInBattleUserSetting.Publish(_settings.GetSetting(BoolSettings.UnloadLocationsWhileInBattle));
            _settings.AddSettingChangeHandler(BoolSettings.UnloadLocationsWhileInBattle, _unloadLocationsWhileInBattleUserSetting.Publish);

            _mapVisibleAreaSetting.Publish(_settings.GetSetting(FloatSettings.MapAreaEstimatorVisibleRatio));
            _settings.AddSettingChangeHandler(FloatSettings.MapAreaEstimatorVisibleRatio, _mapVisibleAreaSetting.Publish);

            _suppressMonsterNamesOnLocationsSetting.Publish(_settings.GetSetting(BoolSettings.SuppressMonsterNamesOnLocations));
            _settings.AddSettingChangeHandler(BoolSettings.SuppressMonsterNamesOnLocations, _suppressMonsterNamesOnLocationsSetting.Publish);

            // The visibility radius setting is mapped from 0..1 into 0.1..1, so 0.5 publishes
            // 0.55. Lerp clamps, so inputs outside 0..1 stay at the ends.
            _mapObjectsVisibilityRadiusSetting.Publish(Mathf.Lerp(0.1f, 1f, _settings.GetSetting(FloatSettings.MapObjectsVisibilityRadius)));
            _settings.AddSettingChangeHandler(FloatSettings.MapObjectsVisibilityRadius, value => _mapObjectsVisibilityRadiusSetting.Publish(Mathf.Lerp(0.1f, 1f, value)));
        }

        public void HandleAllReady()
        {
            // The scale at this moment becomes the baseline. Each change multiplies this baseline
            // rather than the current scale, so repeated changes do not compound.
            _defaultMapScale = _mapScaleTransform.localScale;

            OnMapScaleChanged(_settings.GetSetting(FloatSettings.MapScale));
            _settings.AddSettingChangeHandler(FloatSettings.MapScale, OnMapScaleChanged);
        }

        private void OnMapScaleChanged(float value)
        {
            // Maps a setting of 0..1 to a factor of 1..2, so 0.5 gives 1.5 times the baseline.
            Vector3 newScale = _defaultMapScale * Mathf.Lerp(1f, 2f, value);
            _mapScaleTransform.localScale = newScale;
        }
    }
}
