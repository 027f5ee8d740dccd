/*
 * Extends the base configuration with the location client's connection, asset, training and
 * movement settings, and registers itself in a static instance field. parseFlashvarsOriginal first
 * runs the base FlashVars parse. It then copies the connection values straight into fields and
 * writes the remaining settings by name through setUrlVariable and setConfigVariable, each with
 * its own default. Next it fills in missing connection values, and last it reapplies any values
 * stored by addFlashVarsFromGlobalSettings. ParseLocationPHP pulls FlashVars out of an HTML page
 * for that parse, and SetConnectionParameters can later overwrite host, ports and proxy from XML.
 */
using System;
using System.Xml;
using FlashSubstitutes;
using FlashSubstitutes.flash.display;
using FlashSubstitutes.flash.net;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.utils;
using VelroLix.FlashRewrittenClassStructure.loader;

namespace VelroLix.FlashRewrittenClassStructure.config {
	public class LocationClientConfig : ConfigBase {
		
		/// <summary>
		/// Set by the constructor and cleared by Dispose. A second construction logs an error but
		/// still replaces the instance.
		/// </summary>
		public static LocationClientConfig instance;
		
		public string Host;
		public string HostPolicy;
		public int Port;
		public int WsPort;
		public int CdPort;

		public string ProxyUrl;
		public int ProxyDelay;
		public int ForceProxy;
		public int UserId;
		public uint AuthId;
		public string LocationScriptUrl = OuterPlaceForLocal + "test/loc_test_ctrl.php";
		public string locationInfoXmlUrl;
		public string ActionsXmlUrl;
		public string ObjectTypesXmlUrl;
		public sbyte RaceId;
		public string ActionScriptUrl;
		public string ConnectXmlUrl;
		public string LocationBotsXmlUrl;
		public string LocationTitleXmlUrl;
		public string ActionIconsXmlUrl;
		public string ActorsPath;
		public sbyte Gender;
		public int IgnoreNeighborhood;
		public int CustomModelId;
		public int LocLvl;
		public string MoveScriptUrl;
		public string ChangeLocationScriptUrl;
		public float ActorMoveSpeed = 0.8f;
		public int AnswerTimeout = 16000;
		public int RetryDialogTimeout = 5;
		
		public bool TrainingMode;
		public string TrainingNick;
		public string TrainingScriptUrl;
		public string TrainerAvatarUrl;
		public string FlAssetsFightUrl;
		public string TrainerJSCompleteFunction;
		public string ExitGameCallback;
		public bool ShowAntibotMsg;
		public string SaveAntibotResURL;
		
		public int NoopDelay;
		public bool Dev;
		public int CenterX;
		public int CenterY;
		public string LocationDataPath;
		public bool UseNewMoveCommand = false;
		public bool NeedResetPath = false;
		public FlashObject Parameters;
		public FlashObject FlashVarsFromGlobalSettings;

		public LocationClientConfig(FlashObject @params, FlashStage _stage, TMAppContext client) : base(@params, _stage, client, "fl_location_client"){
			if (instance != null) TMLogger.instance.error("LocationClientConfig is singleton");
			instance = this;
			ClientBuildNumber = LocationBuildNumber.Build;
			// With the current build constant this gives "0.1.11435".
			ClientVersion = string.Format("0.1.{0}",ClientBuildNumber);
			// The stage centre uses integer division, so a width of 1001 gives CenterX 500. The
			// stage link is already stored because the base constructor has run.
			CenterX = ((Iapp_conf)this).stageLink.StageWidth/2;
			CenterY = ((Iapp_conf)this).stageLink.StageHeight/2;
		}

		public void parseFlashvarsOriginal (FlashFunction _log_func, FlashObject flashVars){
			AntiCache.Instance.FlashVars = flashVars;
			// The base parse runs first, so _params, paths and the suggested size are set before
			// the location keys are read.
			parseFlashVars(flashVars);
			Parameters = flashVars;

			Host = ((string) Parameters["host"]);
			HostPolicy = ((string) Parameters["crossHost"]);
			// Convert.ToInt32 and ToUInt32 return 0 for a missing key, and the checks further down
			// replace those zeros with defaults. A non-numeric string throws FormatException.
			Port = Convert.ToInt32(Parameters["port"]);
			WsPort = Convert.ToInt32(Parameters["ws_port"]);
			CdPort = Convert.ToInt32(Parameters["cd_port"]);
			// ProxyUrl reads the same crossHost key as HostPolicy; when that key is missing,
			// ProxyUrl is rebuilt from Host below.
			ProxyUrl = (string) Parameters["crossHost"];
			ProxyDelay = Convert.ToInt32(Parameters["proxy_delay"]);
			ForceProxy = Convert.ToInt32(Parameters["force_proxy"]);
			UserId = Convert.ToInt32(Parameters["user_id"]);
			AuthId = Convert.ToUInt32(Parameters["auth_id"]);
			ActionsXmlUrl =  FlashSubstitutes.FlashSubstitutes.unescape((string) Parameters["actionsXmlUrl"]);
			ObjectTypesXmlUrl =  FlashSubstitutes.FlashSubstitutes.unescape((string) Parameters["objecttypesXmlUrl"]);

			// setUrlVariable and setConfigVariable store each value through the FlashObject
			// indexer under the key name given, falling back to the default for that key.
			setUrlVariable("moveScriptUrl",Parameters["MoveLnk"], "action.php?acode=move", false);
			setUrlVariable("changeLocationScriptUrl",Parameters["ChgLocLnk"], "action.php?acode=chgloc", false);
			setUrlVariable("locationDataPath",Parameters["LocationDataPath"], "files/locations/", false);
			setUrlVariable("flAssets1Url",Parameters["flAssetsUrl"], FilesFolderUrl + "flash/fl_assets_p1.swf", true);
			setUrlVariable("flAssetsGfxUrl",Parameters["flAssetsGfxUrl"], FilesFolderUrl + "flash/fl_location_client_gfx.swf", true);
			setUrlVariable("actionScriptUrl",Parameters["actionUrl"], null, false);
			setUrlVariable("locationInfoXmlUrl",Parameters["locationInfoXmlUrl"], null, false);
			setUrlVariable("connectXmlUrl",Parameters["connectXmlUrl"], null, false);
			setUrlVariable("locationBotsXmlUrl",Parameters["locationBotsXmlUrl"], "xml/locobotxml.php", false);
			setUrlVariable("locationTitleXmlUrl",Parameters["locationTitleXmlUrl"], null, false);
			setUrlVariable("actionIconsXmlUrl",Parameters["actionIconsXmlUrl"],  "xml/actionicons.xml", false);
			setUrlVariable("gender",Convert.ToInt32(Parameters["gender"]), 1, true);
			setUrlVariable("ignoreNeighborhood",Convert.ToInt32(Parameters["ignoreNeighborhood"]), 0, false);
			setConfigVariable("raceId", FlashSubstitutes.FlashSubstitutes.parseInt((string)Parameters["race_id"]), 1);
			setConfigVariable("trainingNick",Parameters["trainingNick"], "newbie");
			setConfigVariable("trainingMode",(string)Parameters["trainingMode"] == "1", 0);
			setConfigVariable("trainingScriptUrl",Parameters["trainingScriptUrl"], "fl_location_training.xml");
			setConfigVariable("trainerAvatarUrl",Parameters["trainerAvatarUrl"], "");
			setConfigVariable("flAssetsFightUrl",Parameters["flAssetsFightUrl"], "files/flash/fl_fight_anim.swf");
			setConfigVariable("trainerJSCompleteFunction",Parameters["trainerJSCompleteFunction"], null);
			setConfigVariable("actorsPath", Parameters["ActorsDataPath"], "actors/");
			setConfigVariable("customModelId",FlashSubstitutes.FlashSubstitutes.parseInt((string)Parameters["ActorId"]),0);
			setConfigVariable("exitGameCallback",Parameters["ExitGameCallback"],"");
			// The default is the field's current value, which is false unless it was set earlier.
			setConfigVariable("useNewMoveCommand",(string)Parameters["useNewMoveCommand"] == "1", UseNewMoveCommand);
			setConfigVariable("needResetPath",(string)Parameters["ResPath"] == "1", null);
			setConfigVariable("showAntibotMsg",(string)Parameters["ShowAntibotMsg"] == "1",false);
			setConfigVariable("saveAntibotResURL",Parameters["SaveAntibotResURL"],null);
			setConfigVariable("LocLvl",FlashSubstitutes.FlashSubstitutes.parseInt((string)Parameters["LocLvl"]),0);

			// noop_delay arrives in seconds, so "20" becomes 20000 ms. Any result under 1000 is
			// replaced by 15000 further down.
			NoopDelay = FlashSubstitutes.FlashSubstitutes.parseInt((string)Parameters["noop_delay"]) * 1000;
			
			// The default Host is the host part of OuterPlaceForLocal, parsed with Uri.
			if (Host == null) Host = new Uri(OuterPlaceForLocal).Host;
			
			// The default HostPolicy is the same setting with its trailing slash removed.
			if (HostPolicy == null) HostPolicy = OuterPlaceForLocal.TrimEnd('/');

			if (Port == 0) Port = 8799;
			if (CdPort == 0) CdPort = 80;
			// This must follow the Host default above, because the fallback proxy URL is built
			// from Host on port 8803.
			if (ProxyUrl == null) ProxyUrl = "http://" + Host + ":8803";
			// The clamp runs before the conversion to milliseconds: 0 or 1 becomes 1000 ms, and 5
			// becomes 5000 ms.
			if (ProxyDelay < 2) ProxyDelay = 1;
			if (UserId == 0) UserId = 100;
			if (AuthId == 0) AuthId = 101;
			if (ActionsXmlUrl == null) ActionsXmlUrl = "files/xml/actions.xml";
			if (FlAssets1Url == "") FlAssets1Url = "fl_assets_p1.swf";
			if (ObjectTypesXmlUrl == null && IsLocal) ObjectTypesXmlUrl = "files/xml/objecttypes.xml";
			
			if (NoopDelay < 1000) NoopDelay = 15000;
			ProxyDelay *= 1000;

			// Values stored from global settings are applied last, so they override anything
			// parsed from the FlashVars.
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(FlashVarsFromGlobalSettings))
				foreach (var prop in FlashVarsFromGlobalSettings.Keys) 
					this[prop] = FlashVarsFromGlobalSettings[prop];
		}
		
		/// <summary>
		/// Removes one leading slash, prefixes the global outer host when it is set, then
		/// unescapes; e.g. "/xml/a.xml" becomes that host followed by "xml/a.xml". A url that
		/// IsTrue rejects gives an empty string.
		/// </summary>
		private string createFullUrlForLocal (string url) {
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(url)) {
				if (url[0] == '/') url = url.Substring(1);
				if (FlashSubstitutes.FlashSubstitutes.IsTrue(GlobalSettings.OuterPlaceForLocal)) url = GlobalSettings.OuterPlaceForLocal + url;
				return FlashSubstitutes.FlashSubstitutes.unescape(url);
			} else return string.Empty;
		}
		
		public void setUrlVariable(string variableName, object variableValue, object defaultValue = null, bool dontCreateFullUrlForLocal = false) {
			// Only a null unescaped value falls back to the default, which is converted to a
			// string. An empty string is kept, and a null default stays null.
			this[variableName] = (FlashSubstitutes.FlashSubstitutes.unescape(variableValue) ?? defaultValue?.ToString());
			// The full-URL rewrite is skipped when dontCreateFullUrlForLocal is set, as it is for
			// the asset URLs and gender.
			if (IsLocal && !dontCreateFullUrlForLocal) this[variableName] = createFullUrlForLocal((string) this[variableName]);
		}
		
		/// <summary>
		/// Uses the same first-match extraction as the base HTML parser, but sends the result
		/// through parseFlashvarsOriginal, so the location defaults are applied as well.
		/// </summary>
		public void ParseLocationPHP (object unspecifiedData) {
			var data = (string) unspecifiedData;

			// параметры прогрузки игрового контента в HTML нашего редизайна
			// в новом клиенте слишком избыточная реализация атр-ов в html (обработка и создание новых параметров переменных)
			// анализ и парсинг редуцирован до предельно необходимого минимума
			// решение временное (на период тестирования), возможно, адаптация и переиспользование HTML, полностью готового для SWF
			// в этом случае не нужно врукопашную грузить конфиги, описание, контент, действия и пр. СОБЕРЕТ САМ
			
			var _reg = new System.Text.RegularExpressions.Regex("'flashvars'.+'(.*)'");
			var matches = _reg.Matches(data);
			
			if (matches.Count == 0) {
				TMLogger.instance.error("LocationClientConfig.parseLocationPHP: no matches");
				return;
			}
			
			var _data = matches[0].Groups[1].Success ? matches[0].Groups[1].Value : string.Empty;
			// parse data as FlashVars
			var _vars = new FlashURLVariables(_data);
			// pass parsed resutl to basic parser for extract params and create config
			parseFlashvarsOriginal(null, _vars);
		}
		
		/// <summary>
		/// Overwrites host, ports and proxy URL from child elements of x without applying defaults.
		/// A missing child makes SelectSingleNode return null, and reading its InnerText then
		/// throws NullReferenceException.
		/// </summary>
		public void SetConnectionParameters (XmlNode x) {
			Host = x.SelectSingleNode("host").InnerText;
			Port = FlashSubstitutes.FlashSubstitutes.parseInt(x.SelectSingleNode("port").InnerText);
			CdPort = FlashSubstitutes.FlashSubstitutes.parseInt(x.SelectSingleNode("cd_port").InnerText);
			ProxyUrl = x.SelectSingleNode("proxy_url").InnerText;
		}
		
		/// <summary>
		/// The object is kept so that a later parseFlashvarsOriginal reapplies these values over
		/// the FlashVars.
		/// </summary>
		public void addFlashVarsFromGlobalSettings (FlashObject flashVarsFromGlobalSettings) {
			FlashVarsFromGlobalSettings = flashVarsFromGlobalSettings;
			foreach (var prop in flashVarsFromGlobalSettings.Keys) 
				this[prop] = flashVarsFromGlobalSettings[prop];
		}
		
		/// <summary>
		/// Clearing instance lets a new config be built without the singleton error being logged.
		/// </summary>
		public override void Dispose () {
			instance = null;
			Parameters = null;
			FlashVarsFromGlobalSettings = null;
			base.Dispose();
		}
	}
}
