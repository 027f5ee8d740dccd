/*
 * Builds a report of device, OS, processor, graphics, memory, time zone, display, language and
 * font details once, when the component wakes. Each value is appended to one StringBuilder as a
 * yellow rich-text label followed by a light grey value. The finished string is shown with its
 * colour tags in a TextMeshPro field. A copy with the tags stripped is placed on the system
 * clipboard.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Testings
{
	public class Testings : MonoBehaviour
	{
		/// <summary>
		/// Awake writes to this field directly, so it must be assigned before the object wakes; if
		/// it is null, that write throws and the clipboard step below is never reached.
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI textField;

		/// <summary>
		/// Awake runs once per instance, so values that change over time, such as battery level and
		/// status, are captured only at load and never refreshed.
		/// </summary>
		private void Awake()
		{
			var _outputText =
				new StringBuilder();

			_outputText.AppendLine("Start.");

			_outputText.AppendLine($"<color=#FFFF00>Device type: </color><color=#EEEEEE>{SystemInfo.deviceType}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Device model: </color><color=#EEEEEE>{SystemInfo.deviceModel}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Device name: </color><color=#EEEEEE>{SystemInfo.deviceName}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Device UID: </color><color=#EEEEEE>{SystemInfo.deviceUniqueIdentifier}</color>");

			// Printed as the raw value SystemInfo returns, not converted to a percentage.
			_outputText.AppendLine($"<color=#FFFF00>Battery level: </color><color=#EEEEEE>{SystemInfo.batteryLevel}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Battery status: </color><color=#EEEEEE>{SystemInfo.batteryStatus}</color>");

			_outputText.AppendLine($"<color=#FFFF00>OS family: </color><color=#EEEEEE>{SystemInfo.operatingSystemFamily}</color>");
			_outputText.AppendLine($"<color=#FFFF00>OS: </color><color=#EEEEEE>{SystemInfo.operatingSystem}</color>");
			_outputText.AppendLine($"<color=#FFFF00>OS version: </color><color=#EEEEEE>{Environment.OSVersion}</color>");

			_outputText.AppendLine($"<color=#FFFF00>Processor type: </color><color=#EEEEEE>{SystemInfo.processorType}</color>");
			_outputText.AppendLine($"<color=#FFFF00>System processor count: </color><color=#EEEEEE>{SystemInfo.processorCount}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Processor frequency: </color><color=#EEEEEE>{SystemInfo.processorFrequency}</color>");

			_outputText.AppendLine($"<color=#FFFF00>Graphics device type: </color><color=#EEEEEE>{SystemInfo.graphicsDeviceType}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Graphics device name: </color><color=#EEEEEE>{SystemInfo.graphicsDeviceName}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Graphics device ID: </color><color=#EEEEEE>{SystemInfo.graphicsDeviceID}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Graphics device vendor: </color><color=#EEEEEE>{SystemInfo.graphicsDeviceVendor}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Graphics device vendor ID: </color><color=#EEEEEE>{SystemInfo.graphicsDeviceVendorID}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Graphics device version: </color><color=#EEEEEE>{SystemInfo.graphicsDeviceVersion}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Graphics memory size: </color><color=#EEEEEE>{SystemInfo.graphicsMemorySize}</color>");
			_outputText.AppendLine($"<color=#FFFF00>Graphics shader level: </color><color=#EEEEEE>{SystemInfo.graphicsShaderLevel}</color>");

			_outputText.AppendLine($"<color=#FFFF00>System memory size: </color><color=#EEEEEE>{SystemInfo.systemMemorySize}</color>");

			// BaseUtcOffset is the zone's standard offset, ignoring daylight saving, and prints as
			// a TimeSpan such as 02:00:00.
			_outputText.AppendLine($"<color=#FFFF00>Time zone: </color><color=#EEEEEE>{TimeZoneInfo.Local.BaseUtcOffset}</color>");

			// With two displays, indices 0 and 1 each get six lines, and the main flag is true
			// only where the entry equals Display.main.
			var _displays = Display.displays;
			_outputText.AppendLine($"<color=#FFFF00>Displays count: </color><color=#EEEEEE>{_displays.Length}</color>");
			for (var _i = 0; _i < _displays.Length; _i++)
			{
				_outputText.AppendLine($"<color=#FFFF00>* Display {_i} is main: </color><color=#EEEEEE>{_displays[_i] == Display.main}</color>");
				_outputText.AppendLine($"<color=#FFFF00>* Display {_i} active: </color><color=#EEEEEE>{_displays[_i].active}</color>");
				_outputText.AppendLine($"<color=#FFFF00>* Display {_i} system width: </color><color=#EEEEEE>{_displays[_i].systemWidth}</color>");
				_outputText.AppendLine($"<color=#FFFF00>* Display {_i} system height: </color><color=#EEEEEE>{_displays[_i].systemHeight}</color>");
				_outputText.AppendLine($"<color=#FFFF00>* Display {_i} rendering width: </color><color=#EEEEEE>{_displays[_i].renderingWidth}</color>");
				_outputText.AppendLine($"<color=#FFFF00>* Display {_i} rendering height: </color><color=#EEEEEE>{_displays[_i].renderingHeight}</color>");
			}

			// The OS's installed UI culture is read separately from Application.systemLanguage, so
			// the two reports can disagree.
			var _cultureInfo = CultureInfo.InstalledUICulture;
			_outputText.AppendLine($"<color=#FFFF00>System language: </color><color=#EEEEEE>{Application.systemLanguage}</color>");
			_outputText.AppendLine("<color=#FFFF00>Default Language Info:</color>");
			// Unlike the lines above, these put the value inside the yellow tag, so the whole line
			// renders yellow.
			_outputText.AppendLine("<color=#FFFF00>* Name: " + _cultureInfo.Name + "</color>");
			_outputText.AppendLine("<color=#FFFF00>* Display Name: " + _cultureInfo.DisplayName + "</color>");
			_outputText.AppendLine("<color=#FFFF00>* English Name: " + _cultureInfo.EnglishName + "</color>");
			_outputText.AppendLine("<color=#FFFF00>* Native Name: " + _cultureInfo.NativeName + "</color>");
			_outputText.AppendLine("<color=#FFFF00>* 2-letter ISO Name: " + _cultureInfo.TwoLetterISOLanguageName + "</color>");
			_outputText.AppendLine("<color=#FFFF00>* 3-letter ISO Name: " + _cultureInfo.ThreeLetterISOLanguageName + "</color>");
			_outputText.AppendLine("<color=#FFFF00>* 3-letter Win32 API Name: " + _cultureInfo.ThreeLetterWindowsLanguageName + "</color>");

			_outputText.AppendLine("<color=#FFFF00>Installed fonts:</color>");
			// Font names are joined with "; " into a single line wrapped in one colour tag; an
			// empty font list leaves an empty grey line.
			_outputText.Append("<color=#EEEEEE>");
			var _fonts = Font.GetOSInstalledFontNames();
			_outputText.AppendJoin("; ", _fonts);
			_outputText.AppendLine("</color>");

			_outputText.AppendLine("End.");

			var _resultText = _outputText.ToString();

			// The tagged version goes to the text field, which renders the colour tags instead of
			// showing them.
			textField.text = _resultText;

			// Removes everything from a '<' to the next '>', so "<color=#FFFF00>OS: </color>"
			// becomes "OS: "; any value that itself contains such a pair is cut as well.
			var _regex =
				new Regex("<[^>]*>"); //Replace all tags.

			// When nothing matches, the replace is skipped and the text is copied unchanged.
			if (_regex.IsMatch(_resultText))
			{
				_resultText = _regex.Replace(_resultText, string.Empty);
			}

			// The clipboard receives the plain text, so the report can be pasted without markup.
			GUIUtility.systemCopyBuffer = _resultText;
		}
	}
}
