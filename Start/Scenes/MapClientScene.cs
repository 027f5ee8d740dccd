using com.rensavik.Unity.Convergence;
using VelroLix;
using VelroLix.FlashRewrittenClassStructure.config;
using VelroLix.Values.Simple;

namespace Start.Scenes
{
    /// <summary>
    /// 007's map client where the program has a place for it: its ServerInitializer, in the chat's scene, where the
    /// chat's value assets are. It publishes the registry into the chat's connector value, and once all is ready the
    /// main host and HttpServer's readiness, loads the map's params (game_unity.php ... onlyLoc) and builds the Flash
    /// client's server through FlashLocationServerInitializer into LocationSocketServer. Nothing asks that server to
    /// connect (its map service and state machine are not created): the locations main module (162) is the map that
    /// runs. The Flash client's outer host, its locations server's fallback, is the stand-in.
    /// </summary>
    internal static class MapClientScene
    {
        public static void Build(Convergence registry, ChatScene.Values values)
        {
            ConfigBase.OuterPlaceForLocal = Boot.ServerUrl;
            var flash = SceneBuilder.Add<FlashLocationServerInitializer>("FlashLocationServerInitializer",
                ("_stageHolder", SceneBuilder.Add<StageHolder>("StageHolder")), ("_locationSetting", SceneBuilder.Asset<LocationSettings>()),
                ("_objecttypesXmlUrl", SceneBuilder.Asset<StringValue>()), ("_locationDataPath", SceneBuilder.Asset<StringValue>()),
                ("_actionIconsXmlUrl", SceneBuilder.Asset<StringValue>()), ("_actionsXmlUrl", SceneBuilder.Asset<StringValue>()),
                ("_actionUrl", SceneBuilder.Asset<StringValue>()));
            SceneBuilder.Add<ServerInitializer>("ServerInitializer", ("_connector", registry), ("_convergenceConnector", values.Convergence),
                ("_flashServerInitializer", flash), ("_server", SceneBuilder.Asset<LocationSocketServer>()), ("_httpHost", values.HttpHost),
                ("_httpServer", values.HttpServer), ("_onlyLoc", SceneBuilder.Asset<XmlNodeValue>()), ("_onlyLocValue", SceneBuilder.Asset<OnlyLocValue>()));
            // Its game state listener publishes the state into the chat's value (after ServerInitializer, whose Start publishes
            // the registry it asks), beside the map's flags, which nothing here reads.
            SceneBuilder.Add<GlobalGameStateListener>("GlobalGameStateListener", ("_convergenceConnector", values.Convergence),
                ("_gameStates", values.GameState), ("_needToConnect", SceneBuilder.Asset<BoolValue>()), ("_isInteractable", SceneBuilder.Asset<BoolValue>()),
                ("_thereIsBattleInCurrentCell", SceneBuilder.Asset<BoolValue>()), ("_connected", SceneBuilder.Asset<BoolValue>()),
                ("_heroView", SceneBuilder.Asset<IActorViewReactiveStatefulValue>()), ("_mapGraph", SceneBuilder.Asset<NewLocationGraphValue>()),
                ("_gridIsOn", SceneBuilder.Asset<BoolReactiveStatefulValue>()), ("_unloadLocationsWhileInBattleUserSetting", SceneBuilder.Asset<BoolValue>()));
        }
    }
}
