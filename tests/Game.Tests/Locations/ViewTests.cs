/*
 * Three tests of the map view, each starting from a signed-in program. The first checks that the
 * location camera centres on the hero and that its orthographic size follows the MapScale setting.
 * The second checks that once QuestArrowKostylchik is destroyed, the quest arrow no longer reacts
 * to a setting change. The third checks that the locations connection states reach a responder
 * registered before any scene is built, both on the first connection and again after a chat action
 * reloads the module. Timing relies on RunUntil polling and Frames stepping.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.Locations.Client.Abstractions;
using Start;
using UnityEngine;
using VelroLix.Markup;
using Xunit;

namespace Game.Tests.Locations
{
    public class ViewTests : LocationsTest
    {
        [Fact]
        public void TheCameraFollowsTheHeroZoomsWithTheMapScaleAndTheQuestArrowShows()
        {
            EnterMap();
            var camera = Find("LocationsCamera").GetComponent<Camera>();
            // Both positions are cast to Vector2, which drops z, so only the plane position has to
            // match.
            RunUntil(() => (Vector2)camera.transform.position == (Vector2)Find("Actors/hero").transform.position);
            Ask<ISettings>().SetSetting(FloatSettings.MapScale, 0.5f);
            // Two frames give the setting change time to reach the camera before the size is read.
            Frames(2);
            // At scale 0.5 the size must be half the screen height, for example 300 for a
            // 600-pixel screen.
            Assert.Equal(Screen.height / 2f, camera.orthographicSize);
            // The waypoint is in the location to the east.
            RunUntil(() => Find("QuestArrow").GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void ADestroyedQuestArrowNoLongerRunsOnTheFramesAndSettings()
        {
            EnterMap();
            var arrow = Find("QuestArrow").GetComponent<SpriteRenderer>();
            RunUntil(() => arrow.enabled);
            // Unity destroys objects at the end of the frame, so one frame runs before the setting
            // is changed.
            Object.Destroy(Find("QuestArrowKostylchik"));
            Frames(1);
            Ask<ISettings>().SetSetting(BoolSettings.DontTrackQuests, true);
            Frames(2);
            // The arrow is still enabled after DontTrackQuests was set to true, so nothing acted
            // on that setting once the object was gone.
            Assert.True(arrow.enabled);
        }

        [Fact]
        public void TheConnectionStateReachesItsRespondersAndTheChatCommandReloadsTheMap()
        {
            var states = new List<object>();
            StartProgram(() =>
            {
                // Registered inside the beforeScenes callback so that the responder is already in
                // place for the first Connecting state; it records only the first argument of each
                // call.
                Boot.LocationsRegistry.Register(Fake<ILocationsClientConnectionStateChangeResponder>.Of(
                    ("RespondToLocationsConnectionStateChange", args => { states.Add(args[0]); return null; })));
            });
            SignIn("hero", "hero123");
            RunUntil(() => Find("Actors/hero") != null);
            Assert.Equal(new object[] { ClientConnectionState.Connecting, ClientConnectionState.Connected }, states);

            Boot.ChatValues.JsActions.Publish(new JsActionMarkupEvent(new List<string> { "reloadlocationmodule" }));
            // Five states in all: the two from the first connection, then the three from the
            // reload.
            RunUntil(() => states.Count == 5 && Find("Actors/hero") != null);
            // GetRange(2, 3) skips the first connection's two states and checks the reload's three
            // in order.
            Assert.Equal(new object[] { ClientConnectionState.NotConnected, ClientConnectionState.Connecting, ClientConnectionState.Connected }, states.GetRange(2, 3));
        }
    }
}
