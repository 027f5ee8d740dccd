/*
 * Shows the bidding phase of a Tower and Fortress match and sends bids. Setup must run first: it
 * captures label templates, resolves services and wires the buttons. Each status response goes to
 * ProcessBiddingState, which redraws team counts, a countdown to the start, prize and bid amounts,
 * participation and the stepper range, and records the largest raise still allowed. In crystal
 * mode, server amounts are divided by 100 for display and bids are multiplied by 100 before
 * sending. Bids and the refresh button end by calling the refresh callback given to Setup.
 */
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.TowerAndFortress.SubContents.Bidding
{
    internal class TowerAndFortressBiddingSubContent : MonoBehaviour
    {
        [SerializeField] private TowerAndFortressBiddingSubBindings bindings = default!;

        /// <summary>
        /// When true, server amounts are 100 times the displayed crystal values.
        /// </summary>
        private bool isCrystalMode = default!;
        private ITweener tweener = default!;
        private Action refreshStatusCallback = default!;
        private ColosseumEtcInstanceExitController exitController = default!;
        private ITween? battleTimerTween;
        private string timerFormat = default!;
        private string activeStartTimeFormat = default!;
        /// <summary>
        /// How much more the player may add on top of the current bid, in displayed units. It is
        /// long.MaxValue when there is no cap.
        /// </summary>
        private long realMaximumBid;
        private TowerAndFortressDataLoader dataLoader = default!;
        private ICurrentPlayerModelUpdater playerModelUpdater = default!;
        private bool isDestroyed;

        /// <summary>
        /// Reads the Timer and StartTime texts as templates, so it has to run before
        /// ProcessBiddingState first overwrites them.
        /// </summary>
        internal void Setup(bool isCrystalMode, Action refreshStatusCallback)
        {
            this.isCrystalMode = isCrystalMode;
            this.refreshStatusCallback = refreshStatusCallback;
            timerFormat = bindings.Timer.text;
            activeStartTimeFormat = bindings.StartTime.text;
            tweener = MainConvergence.Ask<ITweener>();
            exitController = MainConvergence.Ask<ColosseumEtcInstanceExitController>();
            dataLoader = MainConvergence.Ask<TowerAndFortressDataLoader>();
            playerModelUpdater = MainConvergence.Ask<ICurrentPlayerModelUpdater>();

            bindings.MakeMaximumBidButton.onClick.AddListener(HandleMakeMaximumBidButtonClick);
            bindings.MakeBidButton.onClick.AddListener(HandleMakeBidButtonClick);
            bindings.RefreshButton.onClick.AddListener(() => refreshStatusCallback());
        }

        private void HandleMakeBidButtonClick()
        {
            // The stepper value is in displayed units, so in crystal mode 5 is sent as 500. When
            // the bid call reports back, the player model is updated and a new status is
            // requested.
            dataLoader.Bid(
                forValue: bindings.CoinsMultiStepper.GetCurrentValue() * (isCrystalMode ? 100 : 1),
                callback: () =>
                {
                    if (isDestroyed)
                    {
                        return;
                    }

                    playerModelUpdater.UpdateCurrentPlayerModel();
                    refreshStatusCallback();
                });
        }

        private void HandleMakeMaximumBidButtonClick()
        {
            // Bids all remaining headroom. For example, with maxBid 500 and bid 200 it sends 300,
            // or 30000 in crystal mode.
            dataLoader.Bid(
                forValue: realMaximumBid * (isCrystalMode ? 100 : 1),
                callback: () =>
                {
                    if (isDestroyed)
                    {
                        return;
                    }

                    playerModelUpdater.UpdateCurrentPlayerModel();
                    refreshStatusCallback();
                });
        }

        internal void ProcessBiddingState(System.Xml.Linq.XElement xRoot)
        {
            System.Xml.Linq.XElement? xBidding = xRoot.Element("bidding");
            if (xBidding == null)
            {
                throw new Exception("TowerAndFortressMainContent got null xDocument.bidding in status.");
            }

            // team1 is shown as the dwarf count and team2 as the human count.
            bindings.DwarfsCount.text = xBidding.Attribute("team1")?.Value;
            bindings.HumansCount.text = xBidding.Attribute("team2")?.Value;

            // These are the seconds until the start. A missing attribute converts to 0.
            int remainingTimeToStartSeconds = Convert.ToInt32(xRoot.Attribute("update_in")?.Value);

            // The time of day of the next_update Unix timestamp, converted to local time, is shown
            // as the start time. A missing value gives 0, the Unix epoch.
            _ = int.TryParse(xRoot.Attribute("next_update")?.Value, out int nowTimestampLocal);
            var nowDateTime = DateTimeOffset.FromUnixTimeSeconds(nowTimestampLocal).DateTime.ToLocalTime();
            var activeStartTimeLocal = nowDateTime.TimeOfDay;

            // This uses the same whole-second filter as a countdown: -1 forces the first write,
            // and repeated seconds are skipped.
            int secondsForBattleTimerTween = -1;
            battleTimerTween?.Kill();
            battleTimerTween = tweener.TweenAnythingTo(
                getter: () => remainingTimeToStartSeconds,
                setter: seconds =>
                {
                    if (seconds == secondsForBattleTimerTween)
                    {
                        return;
                    }

                    secondsForBattleTimerTween = seconds;
                    remainingTimeToStartSeconds = seconds;
                    string timeString = TimeSpanToHumanReadable.ToColonDelimited(remainingTimeToStartSeconds);
                    bindings.Timer.text = timerFormat.Replace("%time%", timeString);
                },
                0,
                Math.Max(remainingTimeToStartSeconds, 1));
            // When the countdown ends, the refresh callback asks for a new status.
            battleTimerTween.OnComplete(refreshStatusCallback);

            long.TryParse(xRoot.Attribute("jackpot")?.Value, out long bigSum);
            long.TryParse(xRoot.Attribute("bid_sum")?.Value, out long bankSum);
            long.TryParse(xBidding.Attribute("min_rise")?.Value, out long minBid);
            long.TryParse(xBidding.Attribute("bid")?.Value, out long bid);
            long.TryParse(xBidding.Attribute("max_bid")?.Value, out long maxBid);

            // Integer division drops the remainder, so a server amount of 12345 shows as 123.
            if (isCrystalMode)
            {
                bigSum /= 100;
                bankSum /= 100;
                minBid /= 100;
                bid /= 100;
                maxBid /= 100;
            }

            // Each money view gets the amount in either the coin or the crystal slot, with 0 in
            // the other.
            bindings.Bonus.UpdateFromValues(
                coins: isCrystalMode ? 0 : bigSum,
                crystals: isCrystalMode ? bigSum : 0,
                glory: 0,
                productionTimestamp: 0);
            bindings.Bank.UpdateFromValues(
                coins: isCrystalMode ? 0 : bankSum,
                crystals: isCrystalMode ? bankSum : 0,
                glory: 0,
                productionTimestamp: 0);
            bindings.StartTime.text = activeStartTimeFormat.Replace("%start_time%", TimeSpanToHumanReadable.ToColonDelimitedHoursMinutes(activeStartTimeLocal));
            bindings.MinimumBid.UpdateFromValues(
                coins: isCrystalMode ? 0 : minBid,
                crystals: isCrystalMode ? minBid : 0,
                glory: 0,
                productionTimestamp: 0);
            bindings.YourBid.UpdateFromValues(
                coins: isCrystalMode ? 0 : bid,
                crystals: isCrystalMode ? bid : 0,
                glory: 0,
                productionTimestamp: 0);
            bindings.MaximumBid.UpdateFromValues(
                coins: isCrystalMode ? 0 : maxBid,
                crystals: isCrystalMode ? maxBid : 0,
                glory: 0,
                productionTimestamp: 0);

            // A missing is_accepted converts to 0, which means not participating. Exit is blocked
            // only while the bid is accepted.
            bool isAccepted = Convert.ToBoolean(
                value: Convert.ToInt32(xBidding.Attribute("is_accepted")?.Value));
            if (isAccepted)
            {
                exitController.DisallowExit();
            }
            else
            {
                exitController.AllowExit();
            }

            bindings.ParticipatingIndicator.SetActive(isAccepted);
            bindings.NotParticipatingIndicator.SetActive(!isAccepted);

            // A maxBid of 0 or less means no cap, so headroom is unlimited. Otherwise, for
            // example, maxBid 500 and bid 200 leave 300.
            realMaximumBid = maxBid <= 0 ? long.MaxValue : maxBid - bid;

            bindings.MakeMaximumBidButton.interactable = realMaximumBid > 0;
            // A normal bid needs room for at least the minimum raise: bid 200 and min_rise 50
            // against maxBid 500 enable it, while bid 480 does not.
            bindings.MakeBidButton.interactable = maxBid <= 0 || bid + minBid <= maxBid;
            // The maximum bid controls are hidden when there is no cap, or when the cap does not
            // exceed the minimum raise.
            bindings.maximumBidButtonRoot.SetActive(maxBid > 0 && maxBid > minBid);
            bindings.maximumBidRoot.SetActive(maxBid > 0 && maxBid > minBid);

            long correctedMinimum = minBid;
            long correctedMaximum = realMaximumBid;
            // The stepper's current value is clamped into the range from minBid to realMaximumBid.
            // For example, 30 with a range of 50 to 300 becomes 50.
            long correctedValue = (long)Mathf.Clamp(
                value: bindings.CoinsMultiStepper.GetCurrentValue(),
                min: correctedMinimum,
                max: correctedMaximum);
            bindings.CoinsMultiStepper.SetValuesWithoutNotify(
                minValue: correctedMinimum,
                maxValue: correctedMaximum,
                currentValue: correctedValue);
        }

        private void OnDestroy()
        {
            // Killing the countdown keeps its completion from calling refresh after destruction,
            // and isDestroyed guards the bid callbacks.
            battleTimerTween?.Kill();
            isDestroyed = true;
        }
    }
}
