/*
 * Holds the global map's event names, its static instance and its viewport offsets; Location.init
 * reads instance.IsNeighboringLocations to decide whether a location subscribes to map data.
 */
namespace VelroLix.FlashRewrittenClassStructure.locations
{
    using actors;
    using FlashSubstitutes.flash.display;
    using FlashSubstitutes.flash.events;
    using FlashSubstitutes.flash.geom;
    using FlashSubstitutes;
    using net;
    using System.Runtime.CompilerServices;

    public class GlobalMap : FlashEventDispatcher
    {
        public const string EventAdjoiningLocationsDataLoaded = "eventAdjoiningLocationsDataLoaded";
        public const string EventCurrentLocationDataLoaded = "eventCurrentLocationDataLoaded";
        public const string EventShowGame = "eventShowGame";
        public const string EventInitComplete = "eventInitComplete";
        public const string EventCurrentLocationChange = "eventCurrentLocationChange";
        public const string EventPlayerMoveDesireChange = "eventPlayerMoveDesireChange";
        public const int VisibleRadius = 9;

        public static GlobalMap instance;

        private FlashObject locations;

        private GlobalMapLayersContainer layersContainer;

        /// <summary>
        /// 0x3f6 is 1014 and 0x15e is 350, so FocusDX and FocusDY start at 507 and 175.
        /// </summary>
        public static int ResizeDX = 0x3f6;
        public static int ResizeDY = 0x15e;
        /// <summary>
        /// Static fields are initialised in textual order, so these halves are taken once from the
        /// starting Resize values and do not follow later changes to ResizeDX or ResizeDY.
        /// </summary>
        public static int FocusDX = ResizeDX / 2;
        public static int FocusDY = ResizeDY / 2;

        /// <summary>
        /// When true, every Location subscribes to the map get and update events, not only the
        /// player's location.
        /// </summary>
        public bool IsNeighboringLocations;

        internal void ResetPlayerMoveDesire()
        {
        }
    }
}
