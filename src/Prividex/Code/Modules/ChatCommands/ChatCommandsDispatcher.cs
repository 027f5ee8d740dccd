/*
 * Turns action strings arriving through chat markup into calls on responder services. A serialized
 * container exposes a reactive stream of JsActionMarkupEvent. Start subscribes to that stream, and
 * each event's Parameters are walked in order. A parameter starting with "OpenUrl:" has its suffix
 * passed to every IOpenUrlChatCommandResponder. Other parameters are matched exactly against a
 * fixed set of command names, and each match fans out to all responders of the matching interface
 * returned by MainConvergence.AskAll.
 */
using System;
using ZenbeRix.Common.PublicAccess;
using ZenbeRix.PromoIcons.Scripts;
using ZenbeRix.TempEffects.Scripts;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix;
using VelroLix.Chat.Interfaces;
using VelroLix.Markup;
using UniRx;
using UnityEngine;

namespace Prividex.Code.Modules.ChatCommands
{
	internal class ChatCommandsDispatcher : MonoBehaviour
	{
		/// <summary>
		/// Must be assigned in the inspector, because Start dereferences it without a check.
		/// </summary>
		[SerializeField]
		private JsActionReactiveValueSubscriberInterfaceInterfaceContainer chatJsActions;

		private void Start()
		{
			chatJsActions.Interface.ReactiveValue.Subscribe(OnJsAction);
		}

		/// <summary>
		/// Every parameter is logged before it is handled. A parameter that matches no prefix or
		/// case is only logged.
		/// </summary>
		private static void OnJsAction(JsActionMarkupEvent eventData)
		{
			for (int i = 0; i < eventData.Parameters.Count; i++)
			{
				string text = eventData.Parameters[i];
				Debug.Log("Chat Action: " + text);
				if (text.StartsWith("OpenUrl:"))
				{
					// Split cuts at every colon, so "OpenUrl:page" gives two parts, but a suffix
					// that itself contains a colon, such as "OpenUrl:a:b", gives three parts and
					// fails the length check.
					string[] parts = text.Split(':');
					if (parts.Length != 2)
					{
						MainConvergence.Ask<IBugReporter>().SendSilentBugReport("Failed to parse OpenUrl chat action", "Parameter: " + text, false);
						// This break leaves the for loop, not a switch, so the remaining
						// parameters of the same event are not processed after a silent bug
						// report.
						break;
					}

					// The suffix is captured by the delegate below, and each responder receives
					// the same string.
					string urlSuffix = parts[1];
					MainConvergence.AskAll<IOpenUrlChatCommandResponder>().ForEach(delegate(IOpenUrlChatCommandResponder responder)
					{
						responder.RespondToOpenUrlChatCommand(urlSuffix);
					});
					// Skips the switch, since a handled OpenUrl parameter can match none of its
					// exact names anyway.
					continue;
				}

				// The match is exact and case-sensitive; for example, "reloadframe" matches
				// nothing, while "reloadFrame" matches.
				switch (text)
				{
				case "update_current_player":
					MainConvergence.AskAll<IUpdateCurrentPlayerChatCommandResponder>().ForEach(delegate(IUpdateCurrentPlayerChatCommandResponder responder)
					{
						responder.RespondToUpdateCurrentPlayerChatCommand();
					});
					break;
				case "show_rate_application":
					MainConvergence.AskAll<IShowApplicationRatingChatCommandResponder>().ForEach(delegate(IShowApplicationRatingChatCommandResponder responder)
					{
						responder.RespondToShowApplicationRatingChatCommand();
					});
					break;
				case "battle_ended":
					MainConvergence.AskAll<IBattleEndedChatCommandResponder>().ForEach(delegate(IBattleEndedChatCommandResponder responder)
					{
						responder.RespondToBattleEndedChatCommand();
					});
					break;
				case "reloadFrame":
					MainConvergence.AskAll<IReloadFrameChatCommandResponder>().ForEach(delegate(IReloadFrameChatCommandResponder responder)
					{
						responder.RespondToReloadFrameChatCommand();
					});
					break;
				case "refreshPaperdoll":
					MainConvergence.AskAll<IRefreshPaperdollChatCommandResponder>().ForEach(delegate(IRefreshPaperdollChatCommandResponder responder)
					{
						responder.RespondToRefreshPaperdollChatCommand();
					});
					break;
				case "js_locFrame()":
					MainConvergence.AskAll<IJsLocFrameChatCommandResponder>().ForEach(delegate(IJsLocFrameChatCommandResponder responder)
					{
						responder.RespondToJsLocFrameChatCommand();
					});
					break;
				case "reloadlocationmodule":
					MainConvergence.AskAll<IReloadLocationsModuleChatCommandResponder>().ForEach(delegate(IReloadLocationsModuleChatCommandResponder responder)
					{
						responder.RespondToReloadLocationModuleChatCommand();
					});
					break;
				case "reloadobjects":
					MainConvergence.AskAll<IReloadLocationsObjectsChatCommandResponder>().ForEach(delegate(IReloadLocationsObjectsChatCommandResponder responder)
					{
						responder.RespondToReloadLocationsObjectChatCommand();
					});
					break;
				case "reload_quest_waypoints":
					MainConvergence.AskAll<IReloadQuestWaypointsChatCommandResponder>().ForEach(delegate(IReloadQuestWaypointsChatCommandResponder responder)
					{
						responder.RespondToReloadQuestWaypointsChatCommand();
					});
					break;
				case "reloadTemporaryEffects":
					MainConvergence.AskAll<IReloadTempEffectsCommandResponder>().ForEach(delegate(IReloadTempEffectsCommandResponder responder)
					{
						responder.RespondToReloadTempEffectsChatCommand();
					});
					break;
				case "reloadPromotional":
					MainConvergence.AskAll<IReloadPromotionalCommandResponder>().ForEach(delegate(IReloadPromotionalCommandResponder responder)
					{
						responder.RespondToReloadPromotionalChatCommand();
					});
					break;
				case "backpack.reload":
					MainConvergence.AskAll<IInventoryReloadResponder>().ForEach(delegate(IInventoryReloadResponder responder)
					{
						responder.Reload();
					});
					break;
				case "reloadChatActions":
					MainConvergence.AskAll<IReloadListsOfPlayersModelResponder>().ForEach(delegate(IReloadListsOfPlayersModelResponder responder)
					{
						responder.RespondToReloadChatActionsCommand();
					});
					break;
				case "update_group_list":
					MainConvergence.AskAll<IReloadRaidGroupsResponder>().ForEach(delegate(IReloadRaidGroupsResponder responder)
					{
						responder.RespondToReloadRaidGroupsCommand();
					});
					break;
				// Takes its argument from the next parameter, and only "BonusSets" opens a UI.
				// That argument is not skipped, so the loop visits it again as its own command:
				// ["show_window","BonusSets"] opens the window and then logs "BonusSets" without
				// matching any case.
				case "show_window":
					// If show_window is the last parameter, nothing is opened and no report is
					// sent.
					if (i + 1 < eventData.Parameters.Count)
					{
						string windowName = eventData.Parameters[i + 1];
						if (!(windowName == "BonusSets"))
						{
							break;
						}

						MainConvergence.Ask<IUiManager>().OpenArbitraryUi(Uis.BonusSets);
					}
					break;
				}
			}
		}
	}
}
