/*
 * Enters a map and checks the location socket server that ServerInitializer keeps in its private
 * _server field. The server must finish initializing with the test server's locations port and
 * user 1001 in LocationClientConfig, yet stay unconnected.
 */
using System.Reflection;
using UniRx;
using Game.Tests.Locations;
using UnityEngine.Engine;
using VelroLix;
using VelroLix.FlashRewrittenClassStructure.config;
using Xunit;

namespace Game.Tests.MapClient
{
    /// <summary>007's map client as the program creates it: its ServerInitializer beside the map that runs (162's).</summary>
    public class MapClientStartTests : LocationsTest
    {
        [Fact]
        public void TheServerInitializerBuildsTheFlashServerFromTheMapsParamsAndLeavesItUnconnected()
        {
            EnterMap();
            var initializer = EngineLoop.FindPath("ServerInitializer").GetComponent<ServerInitializer>();
            // _server is private, so it is read by reflection.
            var socketServer = (LocationSocketServer) typeof(ServerInitializer).GetField("_server", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(initializer);
            var initialized = false;
            socketServer.Initialized.Subscribe(value => initialized = value);
            RunUntil(() => initialized);

            Assert.Equal((Server.LocationsPort, 1001), (LocationClientConfig.instance.Port, LocationClientConfig.instance.UserId));
            // Fifty more frames give any connect attempt time to show before IsConnected is
            // checked.
            Frames(50);
            Assert.False(socketServer.IsConnected);
        }
    }
}
