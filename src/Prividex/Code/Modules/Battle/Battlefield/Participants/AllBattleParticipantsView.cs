/*
 * Shows a battle's participants as two fore views plus one bar per participant, placed in a left
 * or right container and driven by events from an AllBattleParticipantsModel. Setting Convergence
 * or calling the interface Run hands a tweener to the fore views. Bars added later get the same
 * tweener, so one of the two must come before any participant is added. SetModel subscribes to the
 * model's lifecycle events, but the fore-participant change events are subscribed only after the
 * model raises its initialize event. Bars are tracked in a dictionary keyed by participant model,
 * and the team counters are recomputed from the model after every add or remove.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.Battle;

namespace Prividex.Code.Modules.Battle.Battlefield.Participants
{
    internal class AllBattleParticipantsView : MonoBehaviour, IAllBattleParticipantsView
    {
        /// <summary>
        /// Fore views are placed in the scene and reused for every fore participant: Awake sets
        /// them up rather than instantiating them, and RemoveBar only clears them instead of
        /// destroying them.
        /// </summary>
        [SerializeField]
        private ExtendedOneBattleParticipantView leftForeView;

        [SerializeField]
        private ExtendedOneBattleParticipantView rightForeView;

        [SerializeField]
        private GameObject leftParticipantsContainer;

        [SerializeField]
        private GameObject rightParticipantsContainer;

        /// <summary>
        /// Seconds a removed participant's bar stays before it is destroyed. Awake reads it once
        /// into a cached WaitForSeconds, so changing it later at runtime has no effect.
        /// </summary>
        [SerializeField]
        private float participantBarDefeatRemovalDelay;

        [SerializeField]
        private TextMeshProUGUI leftCounter;

        [SerializeField]
        private TextMeshProUGUI rightCounter;

        [SerializeField]
        private GameObject participantBarPrefab;

        [SerializeField]
        private GameObject superGameIndicator;

        private AllBattleParticipantsModel model;
        private ITweener tweener;
        /// <summary>
        /// Maps each participant model to its instantiated bar, with each model present at most
        /// once. HandleParticipantAdded checks this, and an entry is removed only when a non-fore
        /// bar is destroyed.
        /// </summary>
        private Dictionary<OneBattleParticipantModel, GameObject> participantModelToBar;
        private WaitForSeconds participantRemovalDelay;
        

        /// <summary>
        /// Raised with a user id when any bar's or fore view's character info button is clicked;
        /// every view's own event is forwarded here.
        /// </summary>
        internal event Action<int> OnCharacterInfoButtonClick;

        private IConvergence convergence;
        internal IConvergence Convergence
        {
            get => convergence;
            set
            {
                // Setting this asks the convergence for a tweener and shares it with both fore
                // views. Bars added later receive the same tweener in HandleParticipantAdded.
                convergence = value;
                tweener = Convergence.Ask<ITweener>();
                leftForeView.Tweener = tweener;
                rightForeView.Tweener = tweener;
            }
        }

        private void Awake()
        {
            // Cached so that each delayed removal yields the same wait object instead of
            // allocating a new one.
            participantRemovalDelay = new WaitForSeconds(participantBarDefeatRemovalDelay);
            participantModelToBar = new Dictionary<OneBattleParticipantModel, GameObject>();
            if (superGameIndicator != null)
                superGameIndicator.SetActive(false);
            if (leftCounter != null)
                leftCounter.text = 0.ToString();
            if (rightCounter != null)
                rightCounter.text = 0.ToString();
            MyAssert.IsNotNull(leftForeView, "AllBattleParticipantsView, Awake, leftForeView");
            // Setup(true) marks the left fore view as friendly, which selects the friendly
            // nickname colors; the right view gets false and uses the enemy colors.
            leftForeView.Setup(true);
            leftForeView.OnCharacterInfoButtonClick += (userId) => OnCharacterInfoButtonClick?.Invoke(userId);
            MyAssert.IsNotNull(rightForeView, "AllBattleParticipantsView, Awake, rightForeView");
            rightForeView.Setup(false);
            rightForeView.OnCharacterInfoButtonClick += (userId) => OnCharacterInfoButtonClick?.Invoke(userId);
        }

        internal void SetModel(AllBattleParticipantsModel allBattleParticipantsModel)
        {
            // Drops the handlers from any previous model first, so setting the same model twice
            // leaves only one set of handlers.
            if (model != null)
                UnsubscribeFromEvents();

            model = allBattleParticipantsModel;
            MyAssert.IsNotNull(model, "AllBattleParticipantsView, SetModel, model");

            // The fore-change events are not subscribed here; Initialize adds them once the model
            // reports that its participants are ready.
            model.OnParticipantsInitialize += Initialize;
            model.OnParticipantAdded += HandleParticipantAdded;
            model.OnParticipantRemoved += HandleParticipantRemoved;
            model.OnClear += HandleParticipantsCleared;
            model.OnGameModeChange += UpdateParticipantGameMode;
        }

        private void UnsubscribeFromEvents()
        {
            if (model != null)
            {
                model.OnParticipantsInitialize -= Initialize;
                // Removing a handler that was never added does nothing for C# events, so this
                // works whether or not Initialize has run.
                model.OnLeftForeParticipantIdChange -= HandleLeftForeParticipantChange;
                model.OnRightForeParticipantIdChange -= HandleRightForeParticipantChange;
                model.OnParticipantAdded -= HandleParticipantAdded;
                model.OnParticipantRemoved -= HandleParticipantRemoved;
                model.OnClear -= HandleParticipantsCleared;
                model.OnGameModeChange -= UpdateParticipantGameMode;
            }
        }

        internal void Shutdown()
        {
            // Cancels any pending delayed bar removals before the tracking dictionary is emptied.
            StopAllCoroutines();

            UnsubscribeFromEvents();

            MyAssert.IsNotNull(participantModelToBar, "AllBattleParticipantsView, Shutdown, participantModelToBar");
            participantModelToBar.Clear();

            model = null;
        }

        /// <summary>184's contract, as the tutorial's field (020) runs the view: the tweener given, not asked.</summary>
        void IAllBattleParticipantsView.Run(ITweener givenTweener)
        {
            tweener = givenTweener;
            leftForeView.Tweener = givenTweener;
            rightForeView.Tweener = givenTweener;
        }

        /// <summary>
        /// The interface passes the abstract model, and the cast requires the concrete
        /// AllBattleParticipantsModel; any other implementation throws InvalidCastException.
        /// </summary>
        void IAllBattleParticipantsView.SetModel(IAllBattleParticipantsModel allBattleParticipantsModel) =>
            SetModel((AllBattleParticipantsModel)allBattleParticipantsModel);

        void IAllBattleParticipantsView.Shutdown() => Shutdown();

        private void HandleParticipantAdded(OneBattleParticipantModel participantModel)
        {
            MyAssert.IsNotNull(participantModel, "AllBattleParticipantsView, HandleParticipantAdded, participantModel");
            MyAssert.IsNotNull(model, "AllBattleParticipantsView, HandleParticipantAdded, model");

            // A participant is friendly when its team matches the model's left team; for example,
            // TeamId 2 with LeftTeamId 2 goes to the left container, and any other team goes to
            // the right.
            bool isFriendly = participantModel.TeamId == model.LeftTeamId;
            GameObject participantsContainer = isFriendly ? leftParticipantsContainer : rightParticipantsContainer;
            // Without a prefab or a container no bar is made, but the counters below are still
            // refreshed.
            if (participantBarPrefab != null && participantsContainer != null)
            {
                GameObject bar = Instantiate(participantBarPrefab, participantsContainer.transform);
                MyAssert.IsNotNull(bar, "AllBattleParticipantsView, HandleParticipantAdded, bar");
                BasicOneBattleParticipantView barView = bar.GetComponent<BasicOneBattleParticipantView>();
                MyAssert.IsNotNull(barView, "AllBattleParticipantsView, HandleParticipantAdded, barView");
                barView.Setup(isFriendly);
                // The tweener must be set before Model, because assigning Model runs the health
                // update, which asserts that a tweener is present.
                barView.Tweener = tweener;
                barView.Model = participantModel;
                barView.OnCharacterInfoButtonClick += (userId) => OnCharacterInfoButtonClick?.Invoke(userId);
                MyAssert.IsNotNull(participantModelToBar, "AllBattleParticipantsView, HandleParticipantAdded, participantModelToBar");
                // A duplicate model is reported through FireException before Add, which would
                // itself throw on a duplicate key.
                if (participantModelToBar.ContainsKey(participantModel))
                    TraceExtensions.FireException(this, new Action<OneBattleParticipantModel>(HandleParticipantAdded), "participantModelToBar");
                participantModelToBar.Add(participantModel, bar);
            }

            UpdateCounters();
        }

        private void UpdateParticipantGameMode()
        {
            MyAssert.IsNotNull(leftForeView, "AllBattleParticipantsView, UpdateParticipantGameMode, leftForeView");
            MyAssert.IsNotNull(model, "AllBattleParticipantsView, UpdateParticipantGameMode, model");
            leftForeView.GameMode = model.GameMode;
            MyAssert.IsNotNull(rightForeView, "AllBattleParticipantsView, UpdateParticipantGameMode, rightForeView");
            // In Super mode the left fore view shows Super while the right one is forced to
            // Standart and the indicator is shown. Any other mode goes to both fore views and
            // hides the indicator.
            if (model.GameMode == GameModes.Super)
            {
                rightForeView.GameMode = GameModes.Standart;
                if (superGameIndicator != null)
                    superGameIndicator.SetActive(true);
            }
            else
            {
                rightForeView.GameMode = model.GameMode;
                if (superGameIndicator != null)
                    superGameIndicator.SetActive(false);
            }
        }

        private void HandleParticipantsCleared()
        {
            MyAssert.IsNotNull(participantModelToBar, "AllBattleParticipantsView, HandleParticipantsCleared, participantModelToBar");
            // ToArray takes a snapshot of the bars, because RemoveBar removes dictionary entries
            // while the loop runs.
            foreach (GameObject bar in participantModelToBar.Values.ToArray())
                RemoveBar(bar);
        }

        private void HandleParticipantRemoved(OneBattleParticipantModel participantModel, bool immediate)
        {
            MyAssert.IsNotNull(participantModelToBar, "AllBattleParticipantsView, HandleParticipantRemoved, participantModelToBar");
            // An unknown model leaves bar null, so no removal is scheduled and only the counters
            // update.
            participantModelToBar.TryGetValue(participantModel, out GameObject bar);
            if (bar != null)
                StartCoroutine(_());

            // Counters update at once from the model, before the delayed bar removal runs.
            UpdateCounters();

            // Waits the configured delay unless immediate is set, then removes the bar. The bar is
            // checked again because something else, such as a clear, may have destroyed it during
            // the wait, and a destroyed Unity object compares equal to null.
            IEnumerator _()
            {
                MyAssert.IsNotNull(participantRemovalDelay, "AllBattleParticipantsView, HandleParticipantRemoved, participantRemovalDelay");
                if (!immediate)
                    yield return participantRemovalDelay;
                if (bar != null)
                    RemoveBar(bar);
            }
        }

        private void RemoveBar(GameObject bar)
        {
            MyAssert.IsNotNull(bar, "AllBattleParticipantsView, RemoveBar, bar");
            BasicOneBattleParticipantView key = bar.GetComponent<BasicOneBattleParticipantView>();
            // A bar that carries the extended view is treated as a fore view: it is only cleared,
            // and it stays both in the scene and in the dictionary.
            if (key is ExtendedOneBattleParticipantView forebar)
            {
                forebar.Clear();
            }
            else
            {
                // Destroy takes effect at the end of the frame, but the dictionary entry is
                // removed now, keyed by the model that the bar's view holds.
                Destroy(bar);
                MyAssert.IsNotNull(participantModelToBar, "AllBattleParticipantsView, RemoveBar, participantModelToBar");
                MyAssert.IsNotNull(key.Model, "AllBattleParticipantsView, RemoveBar, Model");
                participantModelToBar.Remove(key.Model);
            }
        }

        private void UpdateCounters()
        {
            if (leftCounter != null)
            {
                MyAssert.IsNotNull(model, "AllBattleParticipantsView, UpdateCounters, model");
                // Counts come from the model rather than from the dictionary, so participants that
                // have no bar are still counted.
                leftCounter.text = model.CountParticipantsOfTeam(model.LeftTeamId).ToString();
            }
            if (rightCounter != null)
            {
                MyAssert.IsNotNull(model, "AllBattleParticipantsView, UpdateCounters, model 2");
                rightCounter.text = model.CountParticipantsOfTeam(model.RightTeamId).ToString();
            }
        }

        private void Initialize()
        {
            MyAssert.IsNotNull(model, "AllBattleParticipantsView, Initialize, model");
            // A fore view gets a model only when the id is good and a participant is returned;
            // otherwise the view keeps whatever it already showed.
            if (model.IsLeftParticipantIdGood && model.GetLeftForeParticipant() != null)
            {
                MyAssert.IsNotNull(leftForeView, "AllBattleParticipantsView, Initialize, leftForeView");
                leftForeView.Model = model.GetLeftForeParticipant();
            }
            if (model.IsRightParticipantIdGood && model.GetRightForeParticipant() != null)
            {
                MyAssert.IsNotNull(rightForeView, "AllBattleParticipantsView, Initialize, rightForeView");
                rightForeView.Model = model.GetRightForeParticipant();
            }
            UpdateParticipantGameMode();
            // Removing each handler before adding it keeps exactly one handler of each kind when
            // the model initializes more than once.
            model.OnLeftForeParticipantIdChange -= HandleLeftForeParticipantChange;
            model.OnRightForeParticipantIdChange -= HandleRightForeParticipantChange;
            model.OnLeftForeParticipantIdChange += HandleLeftForeParticipantChange;
            model.OnRightForeParticipantIdChange += HandleRightForeParticipantChange;
        }

        private void HandleLeftForeParticipantChange()
        {
            MyAssert.IsNotNull(leftForeView, "AllBattleParticipantsView, HandleLeftForeParticipantChange, leftForeView");
            // The left view is always cleared first, so a bad id or a missing participant leaves
            // it empty.
            leftForeView.Clear();
            MyAssert.IsNotNull(model, "AllBattleParticipantsView, HandleLeftForeParticipantChange, model");
            if (model.IsLeftParticipantIdGood && model.GetLeftForeParticipant() != null)
                leftForeView.Model = model.GetLeftForeParticipant();
        }

        private void HandleRightForeParticipantChange()
        {
            MyAssert.IsNotNull(model, "AllBattleParticipantsView, HandleRightForeParticipantChange, model");
            // Unlike the left side, a bad right id sets Model to null, which unsubscribes and
            // clears. A good id whose participant is missing leaves the current model in place.
            if (!model.IsRightParticipantIdGood)
                rightForeView.Model = null;
            else if (model.GetRightForeParticipant() != null)
            {
                MyAssert.IsNotNull(rightForeView, "AllBattleParticipantsView, HandleRightForeParticipantChange, rightForeView");
                rightForeView.Model = model.GetRightForeParticipant();
            }
        }
    }
}
