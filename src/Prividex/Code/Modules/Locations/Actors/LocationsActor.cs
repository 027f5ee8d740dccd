/*
 * Drives one actor on a location map: it loads the actor's animated sprite sequence from a URL,
 * shows it on a grid cell, and moves it between cells. Run stores the settings from RunData, then
 * reloads client data, which shows preloader renderers and starts the download after a frame
 * delay. When the first frame arrives, the preloader is swapped for the sprite and the label,
 * indicators and shadow are placed from its bounds. Short moves tween with a direction-named
 * sequence, then hold a matching breath pose for 3–5 s before the IDLE1/IDLE2/IDLEBREATH loop
 * starts. Long moves teleport. An override sequence name replaces every idle choice until it is
 * cleared, and Shutdown stops all coroutines, tweens and handlers.
 */
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Locations.Actors.Abstractions;
using Prividex.Code.Modules.Locations.ActorsMetadataProvider.Abstractions;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using Prividex.Code.Modules.Prototypes.Abstractions;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Locations.Actors
{
    internal class LocationsActor : AbstractLocationsActor, ILocationsActor
    {
        /// <summary>
        /// A label color applies when the actor's level minus the current player's level lies
        /// within From..To, with both ends inclusive.
        /// </summary>
        [Serializable]
        private struct ColorCodeRule
        {
            [SerializeField] private int playerLevelOffsetFrom;
            [SerializeField] private int playerLevelOffsetTo;
            [SerializeField] private Color color;

            internal int PlayerLevelOffsetFrom => playerLevelOffsetFrom;
            internal int PlayerLevelOffsetTo => playerLevelOffsetTo;
            internal Color Color => color;
        }

        [SerializeField] private Renderer[] preloaderRenderers;
        [SerializeField] private TextMeshPro labelField;
        [SerializeField] private Transform currentPlayerIndicator;
        [SerializeField] private Transform questBotIndicator;
        [SerializeField] private float labelOffsetY;
        [SerializeField] private float currentPlayerIndicatorOffsetY;
        [SerializeField] private float questBotIndicatorOffsetY;
        [SerializeField] private Transform rendererRoot;
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private GameObject shadow;
        [SerializeField] private AbstractPvrSequence sequencePlayer;
        /// <summary>
        /// Checked in list order; the first matching rule wins.
        /// </summary>
        [SerializeField] private List<ColorCodeRule> colorCodeRules;
        /// <summary>
        /// Cached in InitializeOnce; MoveTo and SetPosition depend on it, so Run must have been
        /// called first.
        /// </summary>
        private Transform thisTransform;
        /// <summary>
        /// Last movement sequence name; once the tween ends it decides which facing the breath pose
        /// uses.
        /// </summary>
        private string sequenceNameBeforeIdlePending;
        private Coroutine pendingIdleCoroutine;

        private ITween movementTween;
        private string labelFormat;
        private Coroutine playCoroutine;
        private bool isInitializedOnce;
        private Coroutine idleCoroutine;
        /// <summary>
        /// Set by the loop-point handler; the idle loop waits on it so sequence changes happen only
        /// at a loop boundary.
        /// </summary>
        private bool nextIdleflag;
        private LocobotActorPrototypeData botActorPrototypeData;
        /// <summary>
        /// -1e-06 for the current player, 0 otherwise; SetPosition adds it to every z.
        /// </summary>
        private float zOffset;
        private ActorMetadata metadata;
        /// <summary>
        /// Captured once; pivot offsets are always added to this base, so repeated applications
        /// never accumulate.
        /// </summary>
        private Vector3 rendererRootOriginalLocalPosition;
        private string animationSequenceOverride;
        private bool isAnimationSequenceOverridden;
        /// <summary>
        /// Median local bounds measured at the first frame; label and indicator heights are derived
        /// from bounds.max.y.
        /// </summary>
        private Rect bounds;
        private IPrototypesDataProvider prototypes;
        private bool isCurrentPlayer;
        private SortingLayer sortingLayer;
        private int delayFactor;
        private string staticsHostUrl;
        private Grid grid;
        private ITweener tweener;
        private float movementTime;
        private int currentPlayerLevel;

        internal ClientData ClientData { get; private set; }
        internal Vector2Int CurrentGlobalCell { get; private set; }
        internal string CacheBreaker { get; private set; }
        public int Id { get; private set; }
        /// <summary>
        /// Recolors the label only when the value actually changes.
        /// </summary>
        internal int CurrentPlayerLevel
        {
            get => currentPlayerLevel;
            set
            {
                if (currentPlayerLevel == value)
                {
                    return;
                }
                currentPlayerLevel = value;
                ColorTheLabel();
            }
        }

        /// <summary>
        /// Order matters: InitializeOnce caches the transform and label template, Initialize
        /// supplies prototypes, the sorting layer, the delay and the grid used by
        /// ProcessClientData, and the teleport needs the grid and the cached transform.
        /// </summary>
        public override void Run(RunData runData, string cacheBreaker)
        {
            CacheBreaker = cacheBreaker;
            InitializeOnce();
            Initialize(runData);
            ProcessClientData(runData.ClientData);
            InnerTeleportToCell(runData.GlobalCell);
        }

        /// <summary>
        /// The label template is read from the label's authored text before ProcessClientData
        /// clears it; the ??= keeps that first template. The label is then placed 1e-07 below the
        /// actor's z at that moment.
        /// </summary>
        private void InitializeOnce()
        {
            if (!isInitializedOnce)
            {
                thisTransform = transform;
                labelFormat ??= labelField.text;
                var labelFieldTransform = labelField.transform;
                var labelPosition = labelFieldTransform.position;
                labelPosition.z = thisTransform.position.z - 1e-07f;
                labelFieldTransform.position = labelPosition;
                isInitializedOnce = true;
                rendererRootOriginalLocalPosition = rendererRoot.localPosition;
            }
        }

        private void Initialize(RunData runData)
        {
            metadata = runData.Metadata;
            zOffset = runData.IsCurrentPlayer ? -1e-06f : 0f;
            ClientData = runData.ClientData;
            prototypes = runData.Prototypes;
            isCurrentPlayer = runData.IsCurrentPlayer;
            CurrentPlayerLevel = runData.CurrentPlayerLevel;
            sortingLayer = runData.SortingLayer;
            delayFactor = runData.DelayFactor;
            staticsHostUrl = runData.StaticsHostUrl;
            grid = runData.Grid;
            tweener = runData.Tweener;
            movementTime = runData.MovementTime;
            currentPlayerIndicator.gameObject.SetActive(false);
            questBotIndicator.gameObject.SetActive(false);
            // Each time the sequence starts playing, the one-shot first-frame handler is armed.
            sequencePlayer.OnPlayStart += HandlePlayStart;
        }

        /// <summary>
        /// Swaps the metadata and cache breaker and reloads the sequence without moving the actor.
        /// </summary>
        internal void ReloadClientData(ClientData clientData, ActorMetadata metadata, string cacheBreaker)
        {
            this.metadata = metadata;
            CacheBreaker = cacheBreaker;
            ProcessClientData(clientData);
        }

        /// <summary>
        /// Resets the visuals to the preloader state, stops any running play, idle or pending-idle
        /// work, clears the sequence filter, and then starts the delayed load.
        /// </summary>
        private void ProcessClientData(ClientData clientData)
        {
            ClientData = clientData;
            name = clientData.Name;
            Id = clientData.Id;
            if (ClientData.IsBotRace)
            {
                // List.Find returns null when no prototype has TypeId equal to ArticuleId.
                botActorPrototypeData = prototypes.GetLocobotsActorsPrototypesDatas()
                    .Find(data => data.TypeId == ClientData.ArticuleId);
            }
            ColorTheLabel();
            // The preloader stays visible until HandleFirstFrame swaps it for the sprite.
            foreach (var renderer in preloaderRenderers)
            {
                renderer.enabled = true;
            }
            spriteRenderer.enabled = false;
            // The label stays empty until the first frame; only bots get text then.
            labelField.text = null;
            var imageFormat = PlatformSpecifics.SwitchRuntimePlatform("rgba8888_pvr", "rgba8888_pvr", "rgba8888_pvr", "rgba8888_pvr", "etc2_pvr", "etc2_pvr", "rgba8888_pvr");
            spriteRenderer.sortingLayerID = sortingLayer.id;
            // Stopping an earlier Play prevents a reload during its frame delay from starting a
            // second download.
            if (playCoroutine != null)
            {
                StopCoroutine(playCoroutine);
            }
            sequencePlayer.Stop();
            shadow.SetActive(false);
            StopIdle();
            StopPendingIdle();
            SetSequence(null);
            playCoroutine = StartCoroutine(Play());
            return;

            // Waits delayFactor frames before loading; with delayFactor 3, the load starts three
            // frames later. ArticuleId is zero-padded to eight digits, so 42 becomes 00000042 in
            // the descriptor URL.
            IEnumerator Play()
            {
                for (var i = 0; i < delayFactor; i++)
                {
                    yield return null;
                }
                var cacheBreaker = CacheBreaker;
                // Bots loop their sequence with no name filter and get no idle cycle.
                if (ClientData.IsBotRace)
                {
                    sequencePlayer.PlayFromUrl(new AbstractPvrSequence.Parameters
                    {
                        CacheBreaker = cacheBreaker,
                        DescriptorUrl = $"{staticsHostUrl}files/locations/locobots/{imageFormat}/{ClientData.ArticuleId:D8}.json",
                        Fps = 24,
                        Loop = true,
                        StartFromRandomFrame = true
                    });
                }
                else
                {
                    // Idle starts before loading, so a name filter is already set when frames
                    // arrive.
                    DoIdle();
                    sequencePlayer.PlayFromUrl(new AbstractPvrSequence.Parameters
                    {
                        CacheBreaker = cacheBreaker,
                        DescriptorUrl = $"{staticsHostUrl}files/actors/{imageFormat}/{ClientData.ArticuleId:D8}.json",
                        Fps = 24,
                        Loop = true,
                        StartFromRandomFrame = true
                    });
                }
                playCoroutine = null;
            }
        }

        /// <summary>
        /// The current player's own label is never recolored. Example: actor level 12 and player
        /// level 10 give offset 2, which matches a rule with From 1 and To 3. If no rule matches,
        /// the color stays as it was.
        /// </summary>
        private void ColorTheLabel()
        {
            if (!isCurrentPlayer)
            {
                foreach (var rule in colorCodeRules)
                {
                    var offset = ClientData.Level - CurrentPlayerLevel;
                    if (offset < rule.PlayerLevelOffsetFrom || offset > rule.PlayerLevelOffsetTo)
                    {
                        continue;
                    }
                    labelField.color = rule.Color;
                    break;
                }
            }
        }

        /// <summary>
        /// Animations are chosen by a name-contains filter on the sequence player; null clears the
        /// filter.
        /// </summary>
        private void SetSequence(string sequence)
        {
            sequencePlayer.FilterNameContains = sequence;
        }

        /// <summary>
        /// Stops pending-idle and idle work. A non-null name pins that sequence and reapplies its
        /// pivot offset. Null clears the pin and restarts idle; StartPendingIdle and DoIdle also
        /// honor the pin while it is set.
        /// </summary>
        public override void AnimationSequenceOverride(string sequenceName)
        {
            if (pendingIdleCoroutine != null)
            {
                StopCoroutine(pendingIdleCoroutine);
                pendingIdleCoroutine = null;
            }
            if (idleCoroutine != null)
            {
                StopCoroutine(idleCoroutine);
                idleCoroutine = null;
            }
            if (sequenceName != null)
            {
                isAnimationSequenceOverridden = true;
                animationSequenceOverride = sequenceName;
                SetSequence(animationSequenceOverride);
                ApplyPivotOffsets();
                return;
            }
            isAnimationSequenceOverridden = false;
            animationSequenceOverride = null;
            DoIdle();
        }

        public override void UpdateShadow()
        {
            ApplyShowShadow();
        }

        private void ApplyShowShadow()
        {
            shadow.SetActive(metadata.ShowShadow);
        }

        public override void UpdatePivotOffsets()
        {
            ApplyPivotOffsets();
            ApplyLabelPositioning();
        }

        public override void UpdateCurrentPlayerIndicatorPosition()
        {
            ApplyCurrentPlayerIndicatorPosition();
        }

        /// <summary>
        /// Uses the metadata's integer pointer position, with z 0, when enabled; otherwise places
        /// the indicator above the bounds top by the configured offset.
        /// </summary>
        private void ApplyCurrentPlayerIndicatorPosition()
        {
            currentPlayerIndicator.localPosition = metadata.UseCustomPointerPosition
                ? (Vector3Int)metadata.CustomPointerPosition
                : new Vector3(0, bounds.max.y + currentPlayerIndicatorOffsetY);
        }

        /// <summary>
        /// Raised by the sequence player at a loop point; this releases the idle loop's waits.
        /// </summary>
        private void HandleIdleLoopPointReach()
        {
            nextIdleflag = true;
        }

        /// <summary>
        /// Does nothing unless an idle coroutine is running.
        /// </summary>
        private void StopIdle()
        {
            if (idleCoroutine == null)
            {
                return;
            }
            sequencePlayer.OnLoopPointReached -= HandleIdleLoopPointReach;
            StopCoroutine(idleCoroutine);
            idleCoroutine = null;
        }

        /// <summary>
        /// Hides or shows the label component without touching its text.
        /// </summary>
        internal bool SuppressName
        {
            set => labelField.enabled = !value;
        }

        public bool IsQuestTracked
        {
            set => questBotIndicator.gameObject.SetActive(value);
        }

#pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// Removing before adding keeps exactly one subscription even if playback restarts before a
        /// frame is processed.
        /// </summary>
        private void HandlePlayStart()
        {
            sequencePlayer.OnFrameProcessed -= HandleFirstFrame;
            sequencePlayer.OnFrameProcessed += HandleFirstFrame;
        }
#pragma warning restore CS0618 // Type or member is obsolete

        /// <summary>
        /// Runs once per play start. Bots get the label template with %nickname% replaced by the
        /// prototype title and %level% by the level; players get no text. Offsets must be applied
        /// before label positioning, because the label height reads rendererRoot's shifted
        /// position.
        /// </summary>
        private void HandleFirstFrame()
        {
            sequencePlayer.OnFrameProcessed -= HandleFirstFrame;
            foreach (var rendererParticipant in preloaderRenderers)
            {
                rendererParticipant.enabled = false;
            }
            spriteRenderer.enabled = true;
            bounds = sequencePlayer.GetLocalBoundsMedian();
            labelField.text = ClientData.IsBotRace ? labelFormat.Replace("%nickname%", botActorPrototypeData.Title).Replace("%level%", ClientData.Level.ToString()) : null;
            if (isCurrentPlayer)
            {
                currentPlayerIndicator.gameObject.SetActive(true);
                ApplyCurrentPlayerIndicatorPosition();
            }
            if (ClientData.IsBotRace)
            {
                // The quest marker sits above the bounds top by its own offset.
                questBotIndicator.localPosition = new Vector3(0, bounds.max.y + questBotIndicatorOffsetY);
            }
            ApplyPivotOffsets();
            ApplyLabelPositioning();
            ApplyShowShadow();
        }

        /// <summary>
        /// Label y is the bounds top, plus how far pivot offsets moved rendererRoot from its base,
        /// plus labelOffsetY. Example: max.y 40, root raised 5 and offset 8 give y 53.
        /// </summary>
        private void ApplyLabelPositioning()
        {
            labelField.transform.localPosition = new Vector3(0,
                bounds.max.y + (rendererRoot.localPosition.y - rendererRootOriginalLocalPosition.y) + labelOffsetY);
        }

        /// <summary>
        /// Starts from the base position, adds the common offset, then adds the offset of the
        /// sequence whose name equals the current filter exactly. Arrays that do not have exactly
        /// two entries are ignored. Example: common [0,4] and MOVE^R [2,-1] shift the root by
        /// (2,3).
        /// </summary>
        private void ApplyPivotOffsets()
        {
            var localPosition = rendererRootOriginalLocalPosition;
            var visualOffsets = metadata.VisualOffsets;
            if (visualOffsets != null)
            {
                var common = visualOffsets.CommonOffset;
                if (common != null && common.Length == 2)
                {
                    var commonV2 = new Vector2Int(common[0], common[1]);
                    localPosition += new Vector3(commonV2.x, commonV2.y);
                }
                var sequencesOffsets = visualOffsets.SequencesOffsets;
                if (sequencesOffsets != null)
                {
                    var sequenceName = sequencePlayer.FilterNameContains;
                    if (sequenceName != null)
                    {
                        var specific = sequencesOffsets.Find(metadata1 => metadata1.SequenceName == sequenceName)?.Offset;
                        if (specific != null && specific.Length == 2)
                        {
                            var specificV2 = new Vector2Int(specific[0], specific[1]);
                            localPosition += new Vector3(specificV2.x, specificV2.y);
                        }
                    }
                }

            }
            rendererRoot.localPosition = localPosition;
        }

        /// <summary>
        /// Kills any running tween and snaps to the rounded world center of the cell; non-bots
        /// resume idle, and DoIdle does nothing if idle is already running.
        /// </summary>
        private void InnerTeleportToCell(Vector2Int globalCell)
        {
            CurrentGlobalCell = globalCell;
            movementTween?.Kill();
            movementTween = null;
            var centerWorld = grid.GetCellCenterWorld((Vector3Int)globalCell);
            SetPosition(Vector3Int.RoundToInt(centerWorld));
            if (!ClientData.IsBotRace)
            {
                DoIdle();
            }
        }

        /// <summary>
        /// Does nothing when the cell is unchanged. The start cell is read from the actual
        /// transform, which may be mid-tween, rather than from CurrentGlobalCell.
        /// </summary>
        public override void MoveTo(Vector2Int newGlobalCell)
        {
            if (CurrentGlobalCell == newGlobalCell)
            {
                return;
            }
            StopIdle();
            StopPendingIdle();
            var cellChunk = grid.WorldToCell(thisTransform.position);
            var cellDistance = newGlobalCell - (Vector2Int)cellChunk;
            // A move of more than 2 cells on either axis teleports instead of animating.
            if (Mathf.Abs(cellDistance.x) > 2 || Mathf.Abs(cellDistance.y) > 2)
            {
                InnerTeleportToCell(newGlobalCell);
                return;
            }
            var newCellCenterWorld = grid.GetCellCenterWorld((Vector3Int)newGlobalCell);
            // Direction comes from the signs of the world delta between cell centers. Example:
            // delta (32,-16) has y<0 and x>0, which selects MOVE^DR; a zero delta falls through to
            // IDLEBREATH.
            var signs = Vector3Int.RoundToInt(newCellCenterWorld - grid.GetCellCenterWorld(cellChunk));
            var sequenceName = signs.y switch
            {
                0 when signs.x > 0 => "MOVE^R",
                0 when signs.x < 0 => "MOVE^L",
                > 0 when signs.x >= 0 => "MOVE^UR",
                > 0 when signs.x < 0 => "MOVE^UL",
                < 0 when signs.x > 0 => "MOVE^DR",
                < 0 when signs.x <= 0 => "MOVE^DL",
                _ => "IDLEBREATH"
            };
            sequenceNameBeforeIdlePending = sequenceName;
            SetSequence(sequenceName);
            ApplyPivotOffsets();
            // Updated before the tween ends, so a repeated MoveTo to the same target returns
            // early.
            CurrentGlobalCell = newGlobalCell;
            movementTween?.Kill();
            // Linear interpolation over movementTime; the setter pins z to the target before
            // SetPosition adds the depth terms. On completion the tween is cleared and the breath
            // pose begins.
            movementTween = tweener.TweenAnythingTo(
                () => thisTransform.position,
                value => SetPosition(new Vector3(value.x, value.y, newCellCenterWorld.z)),
                newCellCenterWorld,
                movementTime
            );
            movementTween.SetEase(TweenerEasing.Linear);
            movementTween.OnComplete(() =>
            {
                movementTween = null;
                StartPendingIdle();
            });
        }

        /// <summary>
        /// Every position write passes through here, so depth always follows y through the
        /// translation factor plus the current-player offset.
        /// </summary>
        private void SetPosition(Vector3 value)
        {
            value.z += value.y * LocationsConstants.PositionYZTranslationFactor + zOffset;
            thisTransform.position = value;
        }

#pragma warning disable CS0618 // Type or member is obsolete
        /// <summary>
        /// Maps the last move to a matching breath facing, holds it for a random 3–5 s, then hands
        /// over to DoIdle. The pinned override sequence, if any, wins. MoveTo stops any earlier
        /// pending idle before a new one can start.
        /// </summary>
        private void StartPendingIdle()
        {
            IEnumerator Idle()
            {
                string idleSequenceName;
                switch (sequenceNameBeforeIdlePending)
                {
                    case "MOVE^L":
                        idleSequenceName = "BREATH^L";
                        break;
                    case "MOVE^R":
                        idleSequenceName = "BREATH^R";
                        break;
                    case "MOVE^DL":
                        idleSequenceName = "BREATH^DL";
                        break;
                    case "MOVE^DR":
                        idleSequenceName = "BREATH^DR";
                        break;
                    case "MOVE^UL":
                        idleSequenceName = "BREATH^UL";
                        break;
                    case "MOVE^UR":
                        idleSequenceName = "BREATH^UR";
                        break;
                    default:
                        idleSequenceName = "IDLEBREATH";
                        break;
                }
                SetSequence(isAnimationSequenceOverridden ? animationSequenceOverride : idleSequenceName);
                ApplyPivotOffsets();
                var stepTimestamp = 0f;
                var totalTime = UnityEngine.Random.Range(3f, 5f);
                while (stepTimestamp < totalTime)
                {
                    yield return null;
                    stepTimestamp += Time.deltaTime;
                }
                DoIdle();
                pendingIdleCoroutine = null;
            }
            pendingIdleCoroutine = StartCoroutine(Idle());
        }
#pragma warning restore CS0618 // Type or member is obsolete

        /// <summary>
        /// With an override pinned, this stops the idle loop and shows the override. If the loop is
        /// already running it does nothing. Otherwise it subscribes to loop points and starts the
        /// cycle.
        /// </summary>
        private void DoIdle()
        {
            if (isAnimationSequenceOverridden)
            {
                if (idleCoroutine != null)
                {
                    StopCoroutine(idleCoroutine);
                    idleCoroutine = null;
                }
                SetSequence(animationSequenceOverride);
                return;
            }
            if (idleCoroutine != null)
            {
                return;
            }
            sequencePlayer.OnLoopPointReached -= HandleIdleLoopPointReach;
            sequencePlayer.OnLoopPointReached += HandleIdleLoopPointReach;
#pragma warning disable CS0618 // Type or member is obsolete
            idleCoroutine = StartCoroutine(Idle());
            // Shows IDLE1 or IDLE2 at random until one loop point, then IDLEBREATH for 10–15 s,
            // then waits for the next loop point. The flag is reset before each wait, so loop
            // points reached earlier do not count.
            IEnumerator Idle()
            {
                do
                {
                    SetSequence(UnityEngine.Random.Range(0, 2) == 0 ? "IDLE1" : "IDLE2");
                    ApplyPivotOffsets();
                    nextIdleflag = false;
                    do
                    {
                        yield return null;
                    }
                    while (!nextIdleflag);

                    SetSequence("IDLEBREATH");
                    ApplyPivotOffsets();
                    var stepTimestamp = 0f;
                    var totalTime = UnityEngine.Random.Range(10f, 15f);
                    while (stepTimestamp < totalTime)
                    {
                        yield return null;
                        stepTimestamp += Time.deltaTime;
                    }
                    nextIdleflag = false;
                    do
                    {
                        yield return null;
                    }
                    while (!nextIdleflag);
                }
                while (true);
            }
#pragma warning restore CS0618 // Type or member is obsolete
        }

        /// <summary>
        /// Cancels the breath-pose hold started after a move, if any.
        /// </summary>
        private void StopPendingIdle()
        {
            if (pendingIdleCoroutine != null)
            {
                StopCoroutine(pendingIdleCoroutine);
                pendingIdleCoroutine = null;
            }
        }

        /// <summary>
        /// Returns the actor to an inert state: coroutines, tween and handlers stop, visuals and
        /// indicators are hidden, the override is cleared and CurrentGlobalCell is reset to (0,0).
        /// Run subscribes the play-start handler again.
        /// </summary>
        internal void Shutdown()
        {
            StopIdle();
            StopPendingIdle();
            movementTween?.Kill();
            if (playCoroutine != null)
            {
                StopCoroutine(playCoroutine);
                playCoroutine = null;
            }
            sequencePlayer.OnPlayStart -= HandlePlayStart;
#pragma warning disable CS0618 // Type or member is obsolete
            sequencePlayer.OnFrameProcessed -= HandleFirstFrame;
#pragma warning restore CS0618 // Type or member is obsolete
            sequencePlayer.Stop();
            SetSequence(null);
            spriteRenderer.enabled = false;
            isAnimationSequenceOverridden = false;
            IsQuestTracked = false;
            labelField.text = null;
            currentPlayerIndicator.gameObject.SetActive(false);
            shadow.SetActive(false);
            CurrentGlobalCell = default;
        }

        /// <summary>
        /// Explicit interface members that expose the component's own GameObject and Transform.
        /// </summary>
        GameObject ILocationsActor.gameObject => gameObject;
        Transform ILocationsActor.transform => transform;
    }
}
