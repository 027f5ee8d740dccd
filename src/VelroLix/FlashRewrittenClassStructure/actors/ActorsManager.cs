/*
 * Registers this player-actor coordinator on the server connection, the settings manager and the
 * global map, and turns a successful handshake into follow-up requests for player info and then
 * player status. The constructor publishes the object through the static instance field. init must
 * run next, because it stores the server that addListeners, removeListeners and the handshake
 * handler all use. removeListeners detaches the same twelve handler and event pairs from the same
 * three sources that addListeners registers on.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.events;
using UnityEngine;
using static VelroLix.FlashRewrittenClassStructure.io.SettingsManager;

// handling all the player actions

namespace VelroLix.FlashRewrittenClassStructure.actors
{
    /// <summary>
    /// Is itself an event dispatcher, and the public string constants below are event names
    /// declared on it.
    /// </summary>
    public class ActorsManager : FlashEventDispatcher
    {
        public const string EventLocationChange = "eventLocationChange";
        public const string EventPlayerPathComplete = "eventPlayerPathComplete";
        public const string EventMoveRequest = "eventMoveRequest";
        public const string EventPlayerMoveDesireAccepted = "eventPlayerMoveDesireAccepted";
        public const string EventPlayerMoveDesireDeclined = "eventPlayerMoveDesireDeclined";

        public const int ForcedPlayerX = 4, ForcedPlayerY = 1;
        public const int ServerMoveTimeout = 0;

        /// <summary>
        /// Set by the constructor, so it always holds the most recently constructed manager, and a
        /// second construction replaces it.
        /// </summary>
        public static ActorsManager instance;

        private bool isFirstPlayerStatus = true;
        private FlashArray __path;

        private locations.GameGridCell lastRequestedCellToMove;

        private FlashObject botInfos;
        /// <summary>
        /// Nothing is stored here: each read returns whatever PlayerActorInfo.instance holds at
        /// that moment, and that field is set by the PlayerActorInfo constructor.
        /// </summary>
        public PlayerActorInfo playerInfo { get => PlayerActorInfo.instance; }
        private bool moveForFight;
        private uint timeoutTId;

        private int lastActorId = 1000000;
        private bool isMoveComplete = true;
        private bool isPlayerMoveDesireChanged = false;
        private bool __isLastMovePathFindShrink;
        private locations.GameGridCell __lastFindPathCheckLastCell;
        private bool isDisposed;

        /// <summary>
        /// Publishes itself through instance and creates an empty bot-info object; server stays
        /// unset until init runs, so addListeners and removeListeners must not be reached before
        /// that.
        /// </summary>
        public ActorsManager()
        {
            instance = this;
            botInfos = new FlashObject();
        }

        /// <summary>
        /// Stores the server before calling addListeners because that method registers on it.
        /// SettingsManager.instance and GlobalMap.instance must also exist already, since
        /// addListeners dereferences both.
        /// </summary>
        public void init(net.Server s)
        {
            server = s;
            addListeners();
        }

        /// <summary>
        /// Hooks nine server events, two settings change events and the global map's move-desire
        /// event. The trailing arguments follow the Flash addEventListener signature: no capture
        /// phase, priority 0 and a weak reference.
        /// </summary>
        private void addListeners()
        {
            server.addEventListener("CA_HANDSHAKE", onHandshake, false, 0, true);
            server.addEventListener("CA_STATUS", onPlayerStatusCommand, false, 0, true);
            server.addEventListener("CA_INFO", onPlayerInfo, false, 0, true);
            server.addEventListener("CA_MOVE", onMove, false, 0, true);
            server.addEventListener("CA_CHANGE_LOCATION", onChangeLocation, false, 0, true);
            server.addEventListener("eventScriptMove", onScriptMoveResult, false, 0, true);
            server.addEventListener("eventScriptMoveFailed", onScriptMoveFailed, false, 0, true);
            server.addEventListener("eventScriptTeleport", onScriptTeleportResult, false, 0, true);
            server.addEventListener("eventScriptTeleportFailed", onScriptTeleportFailed, false, 0, true);
            io.SettingsManager.instance.addEventListener("isMoveModeIsPeace", onMoveModeIsPeaceChange, false, 0, true);
            io.SettingsManager.instance.addEventListener("isScrollModeCenter", onScrollModeCenterChange, false, 0, true);
            locations.GlobalMap.instance.addEventListener("eventPlayerMoveDesireChange", onGlobalMapPlayerMoveDesireChange, false, 0, true);
        }

        /// <summary>
        /// Removes each handler by the same event name and source it was added with, so server and
        /// both singletons must still be reachable when this runs.
        /// </summary>
        private void removeListeners()
        {
            server.removeEventListener("CA_HANDSHAKE", onHandshake);
            server.removeEventListener("CA_STATUS", onPlayerStatusCommand);
            server.removeEventListener("CA_INFO", onPlayerInfo);
            server.removeEventListener("CA_MOVE", onMove);
            server.removeEventListener("CA_CHANGE_LOCATION", onChangeLocation);
            server.removeEventListener("eventScriptMove", onScriptMoveResult);
            server.removeEventListener("eventScriptMoveFailed", onScriptMoveFailed);
            server.removeEventListener("eventScriptTeleport", onScriptTeleportResult);
            server.removeEventListener("eventScriptTeleportFailed", onScriptTeleportFailed);
            io.SettingsManager.instance.removeEventListener("isMoveModeIsPeace", onMoveModeIsPeaceChange);
            io.SettingsManager.instance.removeEventListener("isScrollModeCenter", onScrollModeCenterChange);
            locations.GlobalMap.instance.removeEventListener("eventPlayerMoveDesireChange", onGlobalMapPlayerMoveDesireChange);
        }

        /// <summary>
        /// The cast requires the dispatched event to be a ServerCommandEvent, otherwise it throws
        /// InvalidCastException. On success it asks the server for player info first and player
        /// status second.
        /// </summary>
        private void onHandshake(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
            if (e.IsSuccess)
            {
                server.requestPlayerInfo();
                server.requestPlayerStatus();
            }
            else
            {

            }
        }

        private void onPlayerInfo(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
            if (e.IsSuccess)
            {

            }
        }

        private bool isLastMoveTeleport = false;
        private int lastTeleportTransitionId;
        private ui.RerequestDialog rerequestDialog;
        private int playerStatusTimeStamp;
        private uint nextMoveOnPathEarlyIId;

        private void onPlayerStatusCommand(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onMove(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onChangeLocation(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onScriptMoveResult(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onScriptMoveFailed(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onScriptTeleportResult(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onScriptTeleportFailed(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onMoveModeIsPeaceChange(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onScrollModeCenterChange(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private void onGlobalMapPlayerMoveDesireChange(FlashEvent unspecifiedEvent)
        {
            net.ServerCommandEvent e = (net.ServerCommandEvent)unspecifiedEvent;
        }

        private loader.LoaderEnhancer requestTeleportLoaderEnchancer;
        private net.Server server;
        private int toMoveX;
        private int toMoveY;
        private object toMovelocationId;
    }
}
