/*
 * Asset holding location connection, user, URL and path settings as public serialized fields.
 * Every field is a string, including ports, ids, flags and levels, so any numeric or boolean
 * meaning has to be parsed by whatever reads them. There is no logic, validation or defaulting
 * here.
 */
using UnityEngine;


namespace VelroLix
{
    [CreateAssetMenu(fileName = "LocationSettings", menuName = "TMagic/Location/Settings/LocationSettings")]
    public class LocationSettings:EditorBuildSimulatedScriptableObject
    {
        public string contentLnk;
        public string contentSelfSize;
        public string contentExtraSize;
        public string host;
        public string port;
        public string cd_port;
        public string crossHost;
        public string proxy_url;
        public string force_proxy;
        public string user_id;
        public string race_id;
        public string gender;
        public string auth_id;
        public string actionIconsXmlUrl;
        public string actionsXmlUrl;
        public string objecttypesXmlUrl;
        public string locationInfoXmlUrl;
        public string locationTitleXmlUrl;
        public string connectXmlUrl;
        public string actionUrl;
        public string MoveLnk;
        public string ChgLocLnk;
        public string LocationDataPath;
        public string ActorsDataPath;
        public string flAssetsUrl;
        public string flAssets3Url;
        public string flAssetsGfxUrl;
        public string LocLvl;
        public string ActorId;
        public string BugReportSysInfo;
        public string BugReportUrl;
        public string ExitGameCallback;
        public string ExtId;

        /// <summary>
        /// Kept as text like the rest, so readers must interpret its value themselves.
        /// </summary>
        public string useNewMoveCommand;

        public string locationBotsXmlUrl;
    }
}
