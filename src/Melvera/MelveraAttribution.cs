/*
 * Gathers a snapshot of the host's hardware and environment once the component starts: display
 * sizes, time zone, UI culture, memory, operating system, processor, device model and type,
 * graphics adapter, battery state and installed font names. Start runs Collect and then Send.
 * Collect fills a single MelveraAttributionData value, serializes it to indented JSON and writes
 * it to the Unity log.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Melvera
{
    internal class MelveraAttribution : MonoBehaviour
    {
        /// <summary>
        /// Unity calls Start once per component instance, before the first frame in which the
        /// component is enabled, so the snapshot is taken once per instance.
        /// </summary>
        void Start()
        {
            Collect();
            Send();
        }

        private void Collect()
        {
            MelveraAttributionData data = new MelveraAttributionData();
            Display[] displays = Display.displays;

            // The array gets one entry per connected display, in Display.displays order;
            // systemWidth and systemHeight give the native resolution rather than the current
            // rendering size.
            data.screens = new MelveraAttributionData.Screen[displays.Length];
            for (int num = 0; num < displays.Length; num++)
            {
                Display display = displays[num];
                data.screens[num] = new MelveraAttributionData.Screen() { width = display.systemWidth, height = display.systemHeight };
            }

            data.timezone = new MelveraAttributionData.TimeZone();
            data.timezone.time_zone = TimeZoneInfo.Local.DisplayName;
            // BaseUtcOffset ignores daylight saving, so a UTC+1 zone with summer time active still
            // records 60, not 120; zones west of UTC are negative, e.g. UTC-5 gives -300.
            data.timezone.timezone_offset = (int)TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes;
            // InstalledUICulture reflects the culture the operating system was installed with, not
            // the culture currently selected for the running thread.
            CultureInfo installedUiCulture = CultureInfo.InstalledUICulture;

            data.language = new MelveraAttributionData.Language();
            data.language.system_language = installedUiCulture.Name;

            data.memory = new MelveraAttributionData.Memory();
            data.memory.system_memory_size = SystemInfo.systemMemorySize;

            data.os = new MelveraAttributionData.Os();
            data.os.os = SystemInfo.operatingSystem;
            data.os.osv = Environment.OSVersion.ToString();

            data.processor = new MelveraAttributionData.Processor();
            data.processor.system_processor_count = SystemInfo.processorCount;
            data.processor.processor_type = SystemInfo.processorType;

            data.device = new MelveraAttributionData.Device();
            data.device.device_model = SystemInfo.deviceModel;
            data.device.device_type = SystemInfo.deviceType.ToString();

            data.video_card = new MelveraAttributionData.VideoCard();
            data.video_card.graphics_device_name = SystemInfo.graphicsDeviceName;
            data.video_card.graphics_device_vendor = SystemInfo.graphicsDeviceVendor;

            data.battery = new MelveraAttributionData.Battery();
            data.battery.battery_level = SystemInfo.batteryLevel;
            data.battery.battery_status = SystemInfo.batteryStatus.ToString();

            data.fonts = new MelveraAttributionData.Fonts();
            // The font names are flattened into one "; "-separated string because the Fonts struct
            // holds only a single string field.
            data.fonts.installed_fonts = string.Join("; ", Font.GetOSInstalledFontNames());

            // Passing true requests pretty-printed output; nested structs become nested JSON
            // objects and screens becomes a JSON array.
            string jsonData = JsonUtility.ToJson(data, true);
            Debug.LogError("JSON: " + jsonData);
        }

        private void Send()
        {
        }
    }
}
