/*
 * Builds the client configuration from FlashVars and sets up shared services. The constructor
 * first hands the client's logger, language, resource manager and popup layer to global
 * singletons. It then stores the stage, parses the FlashVars and creates the graphics, image,
 * animation, item and hint helpers, each given this config. parseFlashVars fills in paths, asset
 * pack lists and the suggested size, then calls parseAdditionalFlashVars so subclasses can read
 * further keys. extractFlashVarsFromHtmlAndParse feeds it FlashVars taken from an HTML page.
 */
using System;
using VelroLix.FlashRewrittenClassStructure.loader;
using VelroLix.FlashRewrittenClassStructure.popup;
using FlashSubstitutes;
using FlashSubstitutes.flash.display;
using FlashSubstitutes.flash.net;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.io;
using VelroLix.FlashRewrittenClassStructure.net;
using VelroLix.FlashRewrittenClassStructure.ui;
using VelroLix.FlashRewrittenClassStructure.utils;

namespace VelroLix.FlashRewrittenClassStructure.config {
	public class ConfigBase : FlashObject, Iapp_conf, IDisposable {
		FlashStage Iapp_conf.stageLink {get{return _stageLink;}}
		public const string FilesFolderUrl = "files/";

		public string FlAssets1Url = FilesFolderUrl + "flash/fl_assets_p1.swf";
		public string FlAssetsGfxUrl = FilesFolderUrl + "flash/fl_location_client_gfx.swf";
		public int FlAssets1Size;
		public int FlAssetsGfxSize;

		public FlashArray GfxPacksUrls;
		public FlashArray GfxPacksSizes;
		public int ClientBuildNumber;
		public string ClientVersion;
		public static string BugReportSysInfo;
		public static string BugReportUrl;
		public static string JsFlashInputFunctionName;
		
		// The outer host for local runs (and the locations server's fallback host): a setting, which a run points at its server.
		public static string OuterPlaceForLocal = "http://192.168.1.61/";
		
		private FlashStage _stageLink;
		private TMAppContext _client;
		private ILogger _log;
		protected graph _gr;
		private imgs_con _img;
		private anims_con _anm;
		private ITMExternalInterface _ext;
		private UI_locker _lock;
		private string _extId;
		private HC_hint_con _hintCon;
		private items_info _info;
		protected FlashObject _params;
		private string _iconsPath;
		private string _actionLink;
		protected int _suggestedWidth;
		protected int _suggestedHeight;

		public ConfigBase (FlashObject @params, FlashStage stage, TMAppContext client, string defaultExtId) {
			TMLogger.instance = client.logger;
			Language.instance = client.language;
			TMResourceManager.instance = client.resourceManager;
			JavaScriptManager.SwfClient = client;
			GlobalPopupManager.setInstance(client.popupLayer);
			
			// The stage must be stored before parseFlashVars runs, because that method falls back
			// to the stage width and height when W or H is missing.
			_stageLink = stage;
			parseFlashVars(@params);

			// parseFlashVars assigns ExtId even when the key is missing, so the default id fills
			// in only when the FlashVars carry none; it must be settled before the external
			// interface below is built with it.
			if (_extId == null) _extId = defaultExtId;
			_log = client.logger;
			_client = client;
			_gr = new graph(_log);
			_img = new imgs_con(this);
			_anm = new anims_con(this);
			_info = new items_info(this);
			_hintCon = new HC_hint_con(this);
			// A non-local run gets an external interface bound to the JavaScript manager and the
			// ext id; a local run gets a stub.
			if (!IsLocal) _ext = new TMExternalInterface(_client, JavaScriptManager.instance, _extId);
			else _ext = new TMExternalInterfaceStub();
		}
		
		private bool _showHint = true;
		ILogger Iapp_conf.cLog {get{return _log;}}
		graph Iapp_conf.gr {get{return _gr;}}
		ITMExternalInterface Iapp_conf.ext {get{return _ext;}}
		UI_locker Iapp_conf.@lock {get{return _lock; } set { _lock = value; } }
		anims_con Iapp_conf.anm { get{return _anm;}}
		public TMAppContext client {get {return _client;}}
		public imgs_con img {get {return _img;}}
		string Iapp_conf.extId { get{return _extId; } }
		public HC_hint_con hintCon { get { return _hintCon; } }
		public items_info info { get { return _info; } }
		/// <summary>
		/// Each assignment, even of the same value, replaces the hint container with a new real or
		/// fake one.
		/// </summary>
		public bool showHint { get { return _showHint; } set { _showHint = value; _hintCon = _showHint ? new HC_hint_con(this) : new HC_hint_con_fake(this); } }

		public static bool IsLocal { get { return false; }}
		
		/// <summary>
		/// Writes by key name through the FlashObject indexer and stores defaultValue instead
		/// whenever IsTrue rejects the given value.
		/// </summary>
		public void setConfigVariable (string variableName, object variableValue, object defaultValue = null) {
			this[variableName] = FlashSubstitutes.FlashSubstitutes.IsTrue(variableValue) ? variableValue : defaultValue;
		}

		public Language loc { get { return _client.language; }}
		public int suggestedWidth { get {return _suggestedWidth;}}
		public int suggestedHeight { get {return _suggestedHeight;} }
		public string actionLink { get { return _actionLink; } }
		public string iconsPath { get { return _iconsPath; } }

		/// <summary>
		/// Only the stage link and the image container are released here.
		/// </summary>
		public virtual void Dispose() {
			_stageLink = null;
			_img.destroy();
			_img = null;
		}

		public void extractFlashVarsFromHtmlAndParse(string data) {
			// параметры прогрузки игрового контента в HTML нашего редизайна
			// в новом клиенте слишком избыточная реализация атр-ов в html (обработка и создание новых параметров переменных)
			// анализ и парсинг редуцирован до предельно необходимого минимума
			// решение временное (на период тестирования), возможно, адаптация и переиспользование HTML, полностью готового для SWF
			// в этом случае не нужно врукопашную грузить конфиги, описание, контент, действия и пр. СОБЕРЕТ САМ

			var _reg = new System.Text.RegularExpressions.Regex("'flashvars'.+'(.*)'");
			// The regex takes the text between the last two single quotes on the first line that
			// contains 'flashvars', e.g. 'flashvars', 'a=1&b=2' yields a=1&b=2. Only the first
			// match is used.
			var matches = _reg.Matches(data);
			// With no match the error is logged and the current settings stay as they were.
			if (matches.Count == 0) {
				TMLogger.instance.error("ConfigBase.extractFlashVarsFromHtmlAndParse: no matches");
				return;
			}
			
			var _data = matches[0].Groups[1].Success ? matches[0].Groups[1].Value : string.Empty;
			// parse data as FlashVars
			var _vars = new FlashURLVariables(_data);
			// pass parsed resutl to basic parser for extract params and create config
			parseFlashVars(_vars);
		}

		/// <summary>
		/// Returns null until parseFlashVars has stored the parameters; the value is cast to
		/// string.
		/// </summary>
		public string get_param(string name) { 
			if (_params != null) return ((string)_params[name]); else return null;
		}
		
		protected void parseFlashVars (FlashObject vars) {
			_params = vars;
			_actionLink = ((string)_params["ActionLnk"]);
			_iconsPath = ((string)_params["IconsPath"]);
			
			// The bug-report settings are static and are overwritten only by values IsTrue
			// accepts, so a later parse that lacks them keeps the earlier ones.
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(_params["BugReportSysInfo"]))
				BugReportSysInfo = ((string)_params["BugReportSysInfo"]);
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(_params["BugReportUrl"]))
				BugReportUrl = ((string)_params["BugReportUrl"]);

			_extId = ((string)vars["ExtId"]);
			// A comma list such as "a.swf,b.swf" becomes two URLs; without the key the two default
			// packs are used.
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(vars["gfxPacksUrls"])) 
				GfxPacksUrls = (FlashArray)((string)vars["gfxPacksUrls"]).Split(new Char[]{','});
			else GfxPacksUrls = new FlashArray{FilesFolderUrl + "flash/fl_assets_p1.swf", FilesFolderUrl + "flash/fl_assets_p3.swf"};

			// Each size is converted to int, and a non-numeric entry makes Convert.ToInt32 throw
			// FormatException. Without the key, both default packs get 100000.
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(vars["gfxPacksSizes"])) {
				var sizes = ((string)vars["gfxPacksSizes"]).Split(new Char[]{','});
				GfxPacksSizes = new FlashArray();
				foreach (var size in sizes)
					GfxPacksSizes.Add(Convert.ToInt32(size));
			} else GfxPacksSizes = new FlashArray{100000, 100000};
						
			// A missing W or H falls back to the current stage size.
			_suggestedWidth = _params["W"] == null ? _stageLink.StageWidth : Convert.ToInt32(_params["W"]);
			_suggestedHeight = _params["H"] == null ? _stageLink.StageHeight : Convert.ToInt32(_params["H"]);
			// Runs last, so an override sees every field set above.
			parseAdditionalFlashVars();
		}
		
		protected virtual void parseAdditionalFlashVars() {
			
		}
	}
}
