/*
 * Checks the chat commands dispatcher. After signing in, the test registers a fake in
 * Boot.Registry for each of twelve responder interfaces; each fake records its interface's name
 * when its named method is called. It then publishes one JsActionMarkupEvent with sixteen
 * commands. Twelve calls from twelve distinct interfaces show that each command with a registered
 * responder reached it exactly once. The other four commands reach none of these fakes;
 * reloadChatActions instead shows up as another request for xml/chatacts.php.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Start;
using VelroLix.Markup;
using Xunit;
using ZenbeRix.Common.PublicAccess;
using ZenbeRix.PromoIcons.Scripts;
using ZenbeRix.TempEffects.Scripts;

namespace Game.Tests.Chat
{
    /// <summary>025's dispatcher: each chat command of a JS action reaches the registry's responders for it.</summary>
    public class ChatCommandsTests : LoginTest
    {
        [Fact]
        public void EachKnownCommandReachesItsRespondersAndUnknownOnesAreIgnored()
        {
            StartProgram();
            SignIn("hero", "hero123");
            // Waiting for the first chat actions load makes the request count taken below a
            // baseline that the initial load will not raise.
            RunUntil(() => Boot.ChatValues.ChatActs.Value != null);
            var calls = new List<string>();
            void Responder<T>(string method) where T : class
            {
                // The fake returns null from its named method after recording the interface's
                // name; the method name string has to match the interface's member exactly.
                Fake<T>.Of(out var fake, (method, _ => { calls.Add(typeof(T).Name); return null; }));
                Boot.Registry.Register(fake);
            }
            Responder<IUpdateCurrentPlayerChatCommandResponder>("RespondToUpdateCurrentPlayerChatCommand");
            Responder<IShowApplicationRatingChatCommandResponder>("RespondToShowApplicationRatingChatCommand");
            Responder<IBattleEndedChatCommandResponder>("RespondToBattleEndedChatCommand");
            Responder<IRefreshPaperdollChatCommandResponder>("RespondToRefreshPaperdollChatCommand");
            Responder<IJsLocFrameChatCommandResponder>("RespondToJsLocFrameChatCommand");
            Responder<IReloadLocationsModuleChatCommandResponder>("RespondToReloadLocationModuleChatCommand");
            Responder<IReloadLocationsObjectsChatCommandResponder>("RespondToReloadLocationsObjectChatCommand");
            Responder<IReloadQuestWaypointsChatCommandResponder>("RespondToReloadQuestWaypointsChatCommand");
            Responder<IReloadTempEffectsCommandResponder>("RespondToReloadTempEffectsChatCommand");
            Responder<IReloadPromotionalCommandResponder>("RespondToReloadPromotionalChatCommand");
            // This responder's method is named Reload, not RespondTo…, so the string passed
            // differs from the others.
            Responder<IInventoryReloadResponder>("Reload");
            Responder<IReloadRaidGroupsResponder>("RespondToReloadRaidGroupsCommand");
            // Counted before publishing, so only a load caused by reloadChatActions raises the
            // count.
            var chatActsLoads = Server.Requests.Count(r => r.Path == "xml/chatacts.php");

            Boot.ChatValues.JsActions.Publish(new JsActionMarkupEvent(new List<string> { "update_current_player", "show_rate_application",
                "battle_ended", "refreshPaperdoll", "js_locFrame()", "reloadlocationmodule", "reloadobjects", "reload_quest_waypoints",
                "reloadTemporaryEffects", "reloadPromotional", "backpack.reload", "update_group_list", "reloadChatActions", "no_such_command",
                "show_window", "BonusSets" }));

            // Asserted right after Publish with no waiting, so dispatching to the responders
            // happens synchronously.
            Assert.Equal(12, calls.Count);
            // Distinct catches a command that reached one responder twice while another was
            // missed, which the count alone would miss.
            Assert.Equal(12, calls.Distinct().Count());
            // The players lists model answers reloadChatActions: the context menu's actions are loaded again.
            RunUntil(() => Server.Requests.Count(r => r.Path == "xml/chatacts.php") > chatActsLoads);
        }
    }
}
