/*
 * Checks that Ask returns the first registered value of a type, that AskAll lists every value in
 * registration order, including duplicates, that Unregister removes only the first match, and that
 * an absent type gives null.
 */
using com.rensavik.Unity.Abstractions.Hub;
using Start;
using Xunit;

namespace Game.Tests.Core
{
    public class HubTests : EngineTest
    {
        [Fact]
        public void HubAnswersByTypeInRegistrationOrder()
        {
            AbstractHub hub = SceneBuilder.Add<com.rensavik.Unity.Hub.Hub>("Hub");
            hub.Register("a");
            hub.Register(1);
            hub.Register("b");
            hub.Register("a");
            Assert.Equal("a", hub.Ask<string>());
            Assert.Equal(new[] { "a", "b", "a" }, hub.AskAll<string>());
            hub.Unregister("a");
            Assert.Equal(new[] { "b", "a" }, hub.AskAll<string>());
            Assert.Null(hub.Ask<System.Text.StringBuilder>());
        }
    }
}
