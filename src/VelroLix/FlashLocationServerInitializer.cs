/*
 * Builds the location server from two XML documents. The game config's root/left_frame/fv node
 * supplies flashvars, and the localization root feeds a Language instance. Each fv entry goes into
 * a FlashObject and is also copied by reflection into any same-named public field of the location
 * settings. Those settings are then published to the serialized string values. Afterwards the
 * method creates the app, language and popup manager objects, builds the client config and facade,
 * and returns a Server initialized with that facade.
 */
using FlashSubstitutes;
using System.Reflection;
using System.Xml;
using VelroLix.FlashRewrittenClassStructure;
using VelroLix.FlashRewrittenClassStructure.config;
using VelroLix.FlashRewrittenClassStructure.popup;
using UnityEngine;
                
				
namespace VelroLix
{
    public class FlashLocationServerInitializer : MonoBehaviour
    {
        [SerializeField] private string _wsSocketPort = "9799";
        [SerializeField] private StageHolder _stageHolder;
        [SerializeField] private LocationSettings _locationSetting;
        [SerializeField] private StringValue _objecttypesXmlUrl;
        [SerializeField] private StringValue _locationDataPath;
        [SerializeField] private StringValue _actionIconsXmlUrl;
        [SerializeField] private StringValue _actionsXmlUrl;
        [SerializeField] private StringValue _actionUrl;

        public FlashRewrittenClassStructure.net.Server Initialize(XmlNode gamePhpMain, XmlNode localization)
        {
            XmlNode _configXML = gamePhpMain;
            XmlNode _languageXML = localization;

            const string _fvNodeName = "fv";
            var serverFlashvars = new FlashObject();
            // The check only logs a malformed config. Execution continues, and the lookup below
            // throws a NullReferenceException if any of the three nodes is missing.
            if (_configXML.SelectSingleNode("root") != null && _configXML.SelectSingleNode("root").SelectSingleNode("left_frame") != null && _configXML.SelectSingleNode("root").SelectSingleNode("left_frame").SelectSingleNode(_fvNodeName) != null)
            {
            }
            else
            {
                Debug.LogError("FlashLocationServerInitializer - invalid xml: " + _configXML.InnerText);
            }

            var fvNode = _configXML.SelectSingleNode("root").SelectSingleNode("left_frame").SelectSingleNode(_fvNodeName);

            // Only public instance fields are matched, and only by exact, case-sensitive name. The
            // value is assigned as a string, so a matching field of any other type makes SetValue
            // throw.
            FieldInfo[] fields = _locationSetting.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
            for (var i = 0; i < fvNode.ChildNodes.Count; i++)
            {
                var node = fvNode.ChildNodes[i];
                // Each child of fv needs name and value subnodes. A later duplicate name
                // overwrites the earlier entry in both the flashvars and the settings.
                var node_name = node.SelectSingleNode("name").InnerText;
                var value = node.SelectSingleNode("value").InnerText;
                serverFlashvars[node_name] = value;

                var curFields = System.Linq.Enumerable.Where(fields, f => f.Name == node_name);
                if (System.Linq.Enumerable.Any(curFields))
                {
                    var curField = System.Linq.Enumerable.First(curFields);
                    curField.SetValue(_locationSetting, value);
                }
            }

            _objecttypesXmlUrl.Publish(_locationSetting.objecttypesXmlUrl);
            _locationDataPath.Publish(_locationSetting.LocationDataPath);
            _actionIconsXmlUrl.Publish(_locationSetting.actionIconsXmlUrl);
            _actionsXmlUrl.Publish(_locationSetting.actionsXmlUrl);
            _actionUrl.Publish(_locationSetting.actionUrl);

            var _lang = _languageXML.SelectSingleNode("root");
            // Rewrites host to the protocol value, then "://", then the old host. Both keys are
            // expected to have come from fv.
            serverFlashvars["host"] = string.Format("{0}://{1}", serverFlashvars["protocol"], serverFlashvars["host"]);

            var ClientApp = new ClientApp();
            // Assigned before the facade exists so that the facade can be attached through
            // ClientApp.instance below.
            ClientApp.instance = ClientApp;

            var languageInstance = new Language(_lang);
            Language.instance = languageInstance;

            var globalPopupManager = new GlobalPopupManager();
            var AppContext = new TMAppContext(languageInstance, globalPopupManager, TMLogger.instance, TMResourceManager.instance);

            // An existing LocationClientConfig instance is reused, and a new one is built from
            // these flashvars, stage and context only when none exists. parseFlashvarsOriginal
            // runs on either with the current flashvars.
            var clientConfigInstance = LocationClientConfig.instance ?? new LocationClientConfig(serverFlashvars, _stageHolder.Stage, AppContext);
            clientConfigInstance.parseFlashvarsOriginal(new System.Action<string, uint>(TMLogger.instance.add), serverFlashvars);
            var context = new LocationClientFacade(clientConfigInstance, TMLogger.instance);
            ClientApp.instance.facade = context;

            // The server is initialized with the same facade that was attached to ClientApp above.
            var server = new FlashRewrittenClassStructure.net.Server();

            server.init(context);

            return server;
        }
    }
}
