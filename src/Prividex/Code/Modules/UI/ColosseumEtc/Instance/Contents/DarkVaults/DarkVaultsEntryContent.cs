/*
 * Drives the Dark Vaults entry screen by polling a status XML every five seconds through
 * DarkVaultsEntryDataLoader and redrawing the screen from each response. Polling starts only once
 * the player model is populated, because the player's race decides which team count is checked for
 * vacancy. A response switches between an entered view, whose countdown asks for status again when
 * it ends, and a not-entered view with vacancy, team size and slot purchase controls. Enter and
 * slot purchases go through the same loader and end by asking for status, and isDestroyed stops
 * late callbacks from touching the UI.
 */
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using System;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.DarkVaults
{
    internal class DarkVaultsEntryContent : MonoBehaviour
    {
        [SerializeField] private DarkVaultsEntryContentBindings bindings = default!;

        private ITweener tweener = default!;
        /// <summary>
        /// Set in OnDestroy. Loader callbacks can arrive after destruction and check it before
        /// touching bindings.
        /// </summary>
        private bool isDestroyed;
        private DarkVaultsEntryDataLoader dataLoader = default!;
        /// <summary>
        /// The initial Timer label text, kept as a template whose %time% placeholder is replaced on
        /// every countdown step.
        /// </summary>
        private string timerFormat = default!;
        private ITween? timerTween;
        private ITween? statusCallTween;
        private Races race;
        private string maximumTeamSizeFormat = default!;
        private ColosseumEtcInstanceExitController exitController = default!;
        private string availableSlotsFormat = default!;
        /// <summary>
        /// The price read from the last status that showed zero current slots. BuySlot hands it to
        /// the dialog.
        /// </summary>
        private long slotPrice;
        private IGlobalPreloader blocker = default!;
        /// <summary>
        /// True from a purchase's refresh until the next status response, so the global blocker is
        /// begun once and ended once.
        /// </summary>
        private bool awaitsSlotRefresh;
        /// <summary>
        /// Written from the btlg_id attribute whenever slots are shown, and sent with a slot
        /// purchase.
        /// </summary>
        private int ruleId;

        private void Start()
        {
            tweener = MainConvergence.Ask<ITweener>();
            dataLoader = MainConvergence.Ask<DarkVaultsEntryDataLoader>();
            blocker = MainConvergence.Ask<IGlobalPreloader>();
            exitController = MainConvergence.Ask<ColosseumEtcInstanceExitController>();
            // Exit stays blocked until a status response shows the player has not entered.
            exitController.DisallowExit();

            // The labels are read as templates before Timer is cleared, because later updates
            // overwrite their text.
            timerFormat = bindings.Timer.text;
            availableSlotsFormat = bindings.AvailableSlotsText.text;
            bindings.Timer.text = "";
            maximumTeamSizeFormat = bindings.MaximumTeamSize.text;
            // Enter stays disabled until a status response reports a vacancy.
            bindings.EnterButton.interactable = false;
            bindings.EnterButton.onClick.AddListener(Enter);
            bindings.BuySlotButton.onClick.AddListener(BuySlot);
            bindings.EnteredSub.SetActive(false);
            bindings.NotEnteredSub.SetActive(false);

            IPlayerModel playerModel = MainConvergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
            if (playerModel.IsPopulated)
            {
                HandlePlayerModel();
                return;
            }

            // The model is not populated yet, so wait for the event. The handler unsubscribes
            // itself on its first call, so HandlePlayerModel runs once from it.
            playerModel.OnPopulated += HandleModelOnPopulated;

            void HandleModelOnPopulated()
            {
                playerModel.OnPopulated -= HandleModelOnPopulated;
                HandlePlayerModel();
            }

            void HandlePlayerModel()
            {
                // The race is stored before polling starts, so HandleStatus never reads it before
                // it is known.
                race = playerModel.Race;
                AskStatusPeriodically();
            }
        }

        private void BuySlot()
        {
            BuyVaultSlot buySlot = MainConvergence
                .Ask<IUiManager>()
                .OpenUiByPrefab(bindings.BuySlotPrefab);
            buySlot.Setup(slotPrice, () =>
            {
                dataLoader.BuySlot(ruleId, () =>
                {
                    // The global blocker covers the refresh after a purchase so the slot count is
                    // not seen out of date.
                    // The next status response, whichever request it answers, lifts the blocker.
                    if (!awaitsSlotRefresh)
                    {
                        awaitsSlotRefresh = true;
                        blocker.LoadBegin();
                    }
                    dataLoader.AskStatusNowIfNotBusy(HandleStatus);
                });
            });
        }

        private void AskStatusPeriodically()
        {
            // The request is skipped if a status or enter request is in flight. The call
            // reschedules itself after 5 seconds either way, and killing the stored tween in
            // OnDestroy ends the loop.
            dataLoader.AskStatusNowIfNotBusy(HandleStatus);
            statusCallTween = tweener.DelayedCall(5, () => AskStatusPeriodically());
        }

        private void HandleStatus(XDocument xDocument)
        {
            // This is ended before the isDestroyed check, so a purchase's blocker is released even
            // when this screen is already gone.
            if (awaitsSlotRefresh)
            {
                awaitsSlotRefresh = false;
                blocker.LoadEnd();
            }

            if (isDestroyed)
            {
                return;
            }

            XElement? xRoot = xDocument.Root;
            if (xRoot == null)
            {
                throw new Exception("DarkVaultsEntryContent got null xDocument Root in status.");
            }

            XElement? xRequest = xRoot.Element("request");

            // A missing attribute converts to 0, which means false. Non-numeric text makes
            // Convert.ToInt32 throw.
            bool isUserInRequest = Convert.ToBoolean(
                value: Convert.ToInt32(xRequest?.Attribute("user_in_request")?.Value));
            bindings.EnteredSub.SetActive(isUserInRequest);
            bindings.NotEnteredSub.SetActive(!isUserInRequest);

            // A missing or unparsable count falls back to 0.
            _ = int.TryParse(xRequest?.Attribute("gnome")?.Value, out int gnomesCount);
            _ = int.TryParse(xRequest?.Attribute("human")?.Value, out int humansCount);

            if (isUserInRequest)
            {
                exitController.DisallowExit();

                bindings.EnteredDwarfsMembersCount.text = gnomesCount.ToString();
                bindings.EnteredHumansMembersCount.text = humansCount.ToString();

                // This is the number of seconds left before the countdown ends. A missing
                // attribute gives 0.
                int timeLeft = Convert.ToInt32(xRequest?.Attribute("remaining_time")?.Value);

                // Starting at -1 makes the first setter call always write the label. Later calls
                // with the same whole second are skipped, so with 90 seconds left the text is
                // rewritten only at 90, 89, 88 and so on. The previous tween is killed so only one
                // countdown runs.
                int secondsForTween = -1;
                timerTween?.Kill();
                timerTween = tweener.TweenAnythingTo(
                    getter: () => timeLeft,
                    setter: seconds =>
                    {
                        if (seconds == secondsForTween)
                        {
                            return;
                        }

                        secondsForTween = seconds;
                        timeLeft = seconds;
                        string timeString = TimeSpanToHumanReadable.ToColonDelimited(timeLeft);
                        bindings.Timer.text = timerFormat.Replace("%time%", timeString);
                    },
                    0,
                    Math.Max(timeLeft, 1));
                // When the countdown finishes, status is requested at once instead of waiting for
                // the next poll.
                timerTween.OnComplete(
                    () => dataLoader.AskStatusNowIfNotBusy(HandleStatus));
            }
            else
            {
                exitController.AllowExit();

                bindings.NotEnteredDwarfsMembersCount.text = gnomesCount.ToString();
                bindings.NotEnteredHumansMembersCount.text = humansCount.ToString();

                _ = int.TryParse(xRequest?.Attribute("max_users")?.Value, out int maxUsers);

                // Dwarf players are matched with the gnome count and Human players with the human
                // count. Any other race throws.
                int teamSizeForRace = race switch
                {
                    Races.Dwarf => gnomesCount,
                    Races.Human => humansCount,
                    _ => throw new Exception($"{nameof(DarkVaultsEntryContent)} does not support race '{race}', sorry."),
                };

                // Vacancy means room left in the player's own race team. For example, with
                // max_users 10 and 7 of that race, 3 remain and Enter is enabled. With 10 of 10,
                // or a missing max_users read as 0, Enter is disabled.
                bool hasVacancy = maxUsers - teamSizeForRace > 0;
                bindings.VacancyIndicator.SetActive(hasVacancy);
                bindings.NoVacancyIndicator.SetActive(!hasVacancy);
                bindings.MaximumTeamSize.text = maximumTeamSizeFormat.Replace("%max_team_size%", maxUsers.ToString());
                bindings.EnterButton.interactable = hasVacancy;

                // Slot controls appear only when total_slots parses to a positive number.
                if (int.TryParse(xRequest?.Attribute("total_slots")?.Value, out int totalSlotsCount) && totalSlotsCount > 0)
                {
                    bindings.SlotsRoot.SetActive(true);

                    // ruleId is needed later by BuySlot, so a response that shows slots without an
                    // integer btlg_id throws.
                    bool hasRuleId = int.TryParse(xRequest?.Attribute("btlg_id")?.Value, out ruleId);
                    if (!hasRuleId)
                    {
                        throw new Exception("Rule id absent or is not an integer, this is a bug, sorry.");
                    }

                    _ = int.TryParse(xRequest?.Attribute("current_slots")?.Value, out int currentSlots);
                    bindings.AvailableSlotsText.text = availableSlotsFormat
                        .Replace("%current%", currentSlots.ToString())
                        .Replace("%total%", totalSlotsCount.ToString());

                    // The buy button shows only when no slots remain. The price is re-read then;
                    // otherwise slotPrice keeps its previous value.
                    if (currentSlots == 0)
                    {
                        bindings.BuySlotButtonRoot.SetActive(true);
                        long.TryParse(xRequest?.Attribute("slot_price")?.Value, out slotPrice);
                    }
                    else
                    {
                        bindings.BuySlotButtonRoot.SetActive(false);
                    }
                }
                else
                {
                    bindings.SlotsRoot.SetActive(false);
                }
            }
        }

        private void Enter()
        {
            // The button is disabled at once to block repeat clicks. It stays disabled on success,
            // is re-enabled on failure, and the status refresh then redraws the screen.
            bindings.EnterButton.interactable = false;
            dataLoader.Enter(success =>
            {
                if (isDestroyed)
                {
                    return;
                }

                bindings.EnterButton.interactable = !success;
                dataLoader.AskStatusNowIfNotBusy(HandleStatus);
            });
        }

        private void OnDestroy()
        {
            // Killing statusCallTween ends the five-second loop, and isDestroyed makes pending
            // loader callbacks return early.
            timerTween?.Kill();
            statusCallTween?.Kill();
            isDestroyed = true;
        }
    }
}
