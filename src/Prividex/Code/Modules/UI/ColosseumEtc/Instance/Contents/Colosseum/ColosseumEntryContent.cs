/*
 * Drives the Colosseum entry panel. Start caches text templates, shows race flags once the player
 * model is populated, and starts polling status through ColosseumEntryDataLoader with a delay of 5
 * between polls. Each status reply switches between the entered and not-entered views. When
 * entered, it fills the entry number, team counts and a countdown, then asks for the listed
 * members' team info to rebuild the member rows. Exit from the instance stays blocked from Start
 * until a status reports no active request, and isDestroyed stops late replies from reaching
 * destroyed UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI.CharacterInfo;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.Colosseum
{
    internal class ColosseumEntryContent : MonoBehaviour
    {
        [SerializeField]
        private ColosseumEntryContentBindings bindings;

        private ITweener tweener;

        /// <summary>
        /// Set in OnDestroy; HandleStatus and the join callback return early once it is true.
        /// </summary>
        private bool isDestroyed;

        private ColosseumEntryDataLoader dataLoader;

        /// <summary>
        /// Template taken from the Timer's design-time text; its %time% placeholder is replaced on
        /// each countdown change.
        /// </summary>
        private string timerFormat;

        private ITween? timerTween;

        private string entryNumberFormat;

        private List<string> currentMembersIds;

        private List<GameObject> currentMembers;

        private ITween statusCallTween;

        private ColosseumEtcInstanceExitController exitController;

        private void Start()
        {
            currentMembersIds = new List<string>();
            currentMembers = new List<GameObject>();

            tweener = MainConvergence.Ask<ITweener>();
            dataLoader = MainConvergence.Ask<ColosseumEntryDataLoader>();
            exitController = MainConvergence.Ask<ColosseumEtcInstanceExitController>();

            // Exit stays blocked until a status reply says the player has no active request.
            exitController.DisallowExit();

            // The label is cleared after its text is cached, so nothing shows until the countdown
            // first changes value.
            timerFormat = bindings.Timer.text;
            bindings.Timer.text = null;
            entryNumberFormat = bindings.EntryNumber.text;

            bindings.EnterButton.onClick.AddListener(Enter);

            bindings.EnteredSub.SetActive(false);
            bindings.NotEnteredSub.SetActive(false);

            var playerModel = MainConvergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();

            // The race may not be loaded yet; the local handler then waits for OnPopulated and
            // unsubscribes itself so it runs once.
            if (playerModel.IsPopulated)
            {
                HandlePlayerModel();
            }
            else
            {
                playerModel.OnPopulated += HandlePopulatedPlayerModel;
            }

            AskStatusPeriodically();

            void HandlePopulatedPlayerModel()
            {
                playerModel.OnPopulated -= HandlePopulatedPlayerModel;

                HandlePlayerModel();
            }

            // Left flags mark the player's race and right flags the other race; a race other than
            // Human or Dwarf leaves all four hidden.
            void HandlePlayerModel()
            {
                Races race = playerModel.Race;

                bindings.LeftHumanFlag.SetActive(race == Races.Human);
                bindings.LeftDwarfFlag.SetActive(race == Races.Dwarf);
                bindings.RightHumanFlag.SetActive(race == Races.Dwarf);
                bindings.RightDwarfFlag.SetActive(race == Races.Human);
            }
        }

        /// <summary>
        /// The loader skips the request if a status call is in flight; the loop re-arms itself each
        /// time, and the handle lets OnDestroy stop it.
        /// </summary>
        private void AskStatusPeriodically()
        {
            dataLoader.AskStatusNowIfNotBusy(HandleStatus);
            statusCallTween = tweener.DelayedCall(5, AskStatusPeriodically);
        }

        private void HandleTeamInfo(System.Xml.Linq.XDocument xDocument)
        {
            currentMembers.ForEach(UnityEngine.Object.Destroy);
            currentMembers.Clear();

            var infoUsers = xDocument.Root?.Elements("user").ToList();

            if (infoUsers is not null)
            {
                for (int i = 0; i < infoUsers.Count; i++)
                {
                    var xElement = infoUsers[i];

                    var teamMember = UnityEngine.Object.Instantiate(bindings.TeamMemberPrefab, bindings.TeamMembersContainer.transform, false);

                    // Even indices (0, 2, 4...) get the dark background, giving alternating row
                    // shading.
                    teamMember.Setup(xElement, i % 2 == 0);

                    currentMembers.Add(teamMember.gameObject);
                }
            }
        }

        private void HandleStatus(System.Xml.Linq.XDocument xDocument)
        {
            if (isDestroyed) return;

            var xElement = xDocument.Root;

            if (xElement == null)
            {
                throw new Exception("ColosseumEntryContent got null xDocument Root in status.");
            }

            // in_request is parsed as an integer, then as a boolean: "1" gives true and "0" gives
            // false. A missing attribute converts null to 0, so it is also false.
            bool inRequest = Convert.ToBoolean(Convert.ToInt32(xElement.Attribute("in_request")?.Value));

            bindings.EnteredSub.SetActive(inRequest);
            bindings.NotEnteredSub.SetActive(!inRequest);

            if (inRequest)
            {
                exitController.DisallowExit();

                currentMembersIds.Clear();

                var members = xElement.Elements("user");

                foreach (var member in members)
                {
                    var id = member.Attribute("id")?.Value;

                    if (string.IsNullOrWhiteSpace(id))
                    {
                        throw new Exception("This is ColosseumEntryContent. Team info member doesn't have id in status, sorry.");
                    }

                    currentMembersIds.Add(id);
                }

                if (!currentMembersIds.Any())
                {
                    throw new Exception("This is ColosseumEntryContent. Status has no members, sorry.");
                }

                bindings.EntryNumber.text = entryNumberFormat.Replace("%entry_id%", xElement.Attribute("req_id")?.Value);

                var team = xElement.Attribute("team")?.Value;
                var team1Value = xElement.Attribute("team1")?.Value;
                var team2Value = xElement.Attribute("team2")?.Value;

                // team says which side the player is on; with team="2", team2 is shown as mine and
                // team1 as the opponent's.
                switch (team)
                {
                    case "1":
                        bindings.MyTeamMembersCount.text = team1Value;
                        bindings.OpponentTeamMembersCount.text = team2Value;
                        break;
                    case "2":
                        bindings.MyTeamMembersCount.text = team2Value;
                        bindings.OpponentTeamMembersCount.text = team1Value;
                        break;
                    default:
                        throw new Exception($"{nameof(ColosseumEntryContentBindings)} does not support team '{team}', sorry.");
                }

                // Missing curtime or etime convert to 0. For example, curtime 1000 and etime 1090
                // give timeLeft 90.
                int currentColosseumSeconds = Convert.ToInt32(xElement.Attribute("curtime")?.Value);
                int endColosseumSeconds = Convert.ToInt32(xElement.Attribute("etime")?.Value);
                int timeLeft = endColosseumSeconds - currentColosseumSeconds;

                // Each status reply restarts the countdown from the server's times, so the
                // previous tween is stopped first.
                timerTween?.Kill();

                // Tweens the captured timeLeft toward 0. Math.Max keeps the last argument at least
                // 1, so a timeLeft of 0 or below still passes 1.
                timerTween = tweener.TweenAnythingTo(
                    () => timeLeft,
                    seconds =>
                    {
                        // The label is rewritten only when the whole-second value changes, e.g.
                        // from 90 to 89.
                        if (seconds != timeLeft)
                        {
                            timeLeft = seconds;

                            string time = TimeSpanToHumanReadable.ToColonDelimited(timeLeft, TimeSpanToHumanReadable.ColonDelimitedShortening.TrimLeadingZeros);

                            bindings.Timer.text = timerFormat.Replace("%time%", time);
                        }
                    },
                    0,
                    Math.Max(timeLeft, 1));

                // When the countdown ends, status is asked again at once rather than waiting for
                // the next poll.
                timerTween.OnComplete(() => dataLoader.AskStatusNowIfNotBusy(HandleStatus));

                dataLoader.AskMyTeamInfoNowIfNotBusy(currentMembersIds, HandleTeamInfo);
            }
            else
            {
                exitController.AllowExit();
                bindings.EnterButton.interactable = true;
            }
        }

        private void Enter()
        {
            bindings.EnterButton.interactable = false;

            dataLoader.Enter(
                bindings.FightWithGhostsToggle.isOn,
                (success) =>
                {
                    if (isDestroyed) return;

                    // A successful join keeps the button disabled and a failed one re-enables it;
                    // the status request then switches the view.
                    bindings.EnterButton.interactable = !success;

                    dataLoader.AskStatusNowIfNotBusy(HandleStatus);
                });
        }

        private void OnDestroy()
        {
            timerTween?.Kill();

            statusCallTween?.Kill();

            isDestroyed = true;
        }

    }
}
