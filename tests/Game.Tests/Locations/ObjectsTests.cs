using System.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Locations
{
    public class ObjectsTests : LocationsTest
    {
        private int ObjectTypeRequests => Server.Requests.Count(r => r.Path == "xml/locationxml.php");

        /// <summary>Clicks the object once the map answers it under its place (its art loaded).</summary>
        private void ClickObject(string name)
        {
            var resolver = Boot.LocationsRegistry.Ask<IInteractableLocationsObjectUnderPointerResolver>();
            RunUntil(() => Find("Objects/" + name) is { } o && resolver.GetInteractableLocationsObjectUnderWorldPoint2D(o.transform.position)?.transform == o.transform);
            Frames(5);
            Command($"click {Map}Objects/{name}");
        }

        [Fact]
        public void HoveringAnObjectHintsItsTitleAndClickingItWalksToItAndCallsItsActionWhichChangesTheState()
        {
            EnterMap();
            ClickObject("Tavern 12");
            RunUntil(() => Find("ObjectHint/text").GetComponent<TMPro.TMP_Text>().text == "Tavern");
            // The action's icon shows over the tavern on the way.
            RunUntil(() => Find("ActionIndicator/animator").GetComponent<Animator>().runtimeAnimatorController?.name == "Enter");
            Assert.True(Find("ActionIndicator/renderer").GetComponent<Renderer>().enabled);
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.Tavern, 20);
            RunUntil(() => HeroCell == new Vector2Int(4, 3));
            Assert.True(Requested("action.php?xml=1&obj_type=7&obj_id=12"));
        }

        [Fact]
        public void ObjectsReloadEveryTenSecondsWhileTheLocationHasAChangingObjectAndOnTheChatCommand()
        {
            EnterMap();
            RunUntil(() => Find("Objects/Tavern 12") != null);
            var before = ObjectTypeRequests;
            Frames(10, 1.05f);
            RunUntil(() => ObjectTypeRequests > before);
            before = ObjectTypeRequests;
            // As the chat commands' dispatcher (025) calls its responders.
            Boot.Registry.AskAll<IReloadLocationsObjectsChatCommandResponder>().ForEach(r => r.RespondToReloadLocationsObjectChatCommand());
            RunUntil(() => ObjectTypeRequests > before);
            Assert.NotNull(Find("Objects/Tavern 12"));
        }
    }
}
