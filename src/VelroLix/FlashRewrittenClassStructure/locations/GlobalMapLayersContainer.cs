/*
 * Declares the event names and tuning constants for the map's layer container; the constructor
 * sets nothing up.
 */
namespace VelroLix.FlashRewrittenClassStructure.locations
{
    using FlashSubstitutes.flash.display;
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.geom;
    using FlashSubstitutes;
    using System.Timers;
    using System.Runtime.CompilerServices;

    public class GlobalMapLayersContainer
    {
        public const string EventCellRollOver = "eventCellRollOver";
        public const string EventCellClick = "eventCellClick";
        public const string EventCellCtrlClick = "eventCellCtrlClick";
        public const string EventCellDoubleClick = "eventCellDoubleClick";
        public const string EventGameFieldLeave = "eventGameFieldLeave";
        public const string EventStopScrollTend = "eventStopScrollTend";
        /// <summary>
        /// This is the same string as GlobalMap.EventInitComplete, so a listener tells the two
        /// apart by the dispatcher it is registered on, not by the name.
        /// </summary>
        public const string EventInitComplete = "eventInitComplete";
        public const string EventC2bgInitError = "eventC2bgInitError";
        public const int FocusMoveDuration = 2;
        public const int C2bgsInitErrorDelay = 1000;
        public const int C2bgsInitErrorTriesCount = 30;
        public const float DefaultTendKoef = 0.9f;

        public GlobalMapLayersContainer()
        {
        }
    }
}
