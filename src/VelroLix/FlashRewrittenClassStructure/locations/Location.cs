/*
 * Represents one location on the global map: it owns the location's LocationInfo and its GameGrid,
 * and converts the location's map coordinates into a background pixel offset. Construction only
 * stores the display layers and builds the actors launcher. init must follow: it copies the
 * coordinates through the Px/Py setters, builds the grid and subscribes to server events. Map get
 * and update events are subscribed only when the global map shows neighbouring locations or the
 * location is the player's own.
 */
using FlashSubstitutes;
using ufs = VelroLix.FlashRewrittenClassStructure.utils;
using FlashSubstitutes.flash.display;
using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.net;
using VelroLix.FlashRewrittenClassStructure.io;
using VelroLix.FlashRewrittenClassStructure.actors;
using VelroLix.FlashRewrittenClassStructure.loader;
using VelroLix.FlashRewrittenClassStructure.utils;
using VelroLix.FlashRewrittenClassStructure.locations.statics;

namespace VelroLix.FlashRewrittenClassStructure.locations
{
	public partial class Location : FlashEventDispatcher
	{
		public const string EventLocationLoaded = "eventLocationLoaded";
        public LocationInfo Info;
		public LocationBackground Background;
		public GameGrid Grid;
		public bool _isLocationLoading = false;

		public bool _isLocationLoaded = false;
		private FlashSprite _cache1Layer;
		private FlashSprite _objectsLayerBottom;
		private FlashSprite _objectsLayerMiddle;
		private FlashSprite _objectsLayerTop;
		private FlashSprite _objectsLayerSuperTop;
         public int BackgroundX = 0;
		public int BackgroundY = 0;


		private bool _isMapInfoGetted;
		private int _mapInfoRequestId;
		private int _mapInfoRequestByScriptId;

		private bool _isCellInfosLoaded;

		private ActorsMovementLauncher _actorsPool;
		private bool _isFreezed = true;
		private bool _isDisposed;
		
		private FlashArray _objectsOnMap = new FlashArray();
		private bool _objectTypeProcess;
		private bool _objectTypePartialReload;
		private static int _ignoreBuildTime = -777;

        private bool _skipLoadingObjectTypes = false;

        public Location(LocationInfo locationinfo, FlashSprite cache1Layer, FlashSprite objectsLayerBottom, FlashSprite objectsLayerMiddle, FlashSprite objectsLayerTop, FlashSprite objectsLayerSuperTop)
        {
			this.Info = locationinfo;
			this._objectsLayerBottom = objectsLayerBottom;
			this._objectsLayerMiddle = objectsLayerMiddle;
			this._objectsLayerTop = objectsLayerTop;
			this._objectsLayerSuperTop = objectsLayerSuperTop;

			// The launcher receives this instance before init has run, so Grid is still null at
			// that point.
			this._actorsPool = new ActorsMovementLauncher(this);
		}

		public void init()
        {
			// Assigning through the setters writes the same values back to Info and also computes
			// BackgroundX and BackgroundY.
			this.Px = this.Info.X;
			this.Py = this.Info.Y;
			this.createGrid();
			this.Info.Server.addEventListener("CA_MAP_INFO", wrapListenerUtil.wrapListener("Location.onMapInfo", new FlashEventDispatcher.Listener(this.onMapInfo), false), false, 0, true);
			this.Info.Server.addEventListener("eventScriptMapInfo", wrapListenerUtil.wrapListener("Location.onScriptMapInfo", new FlashEventDispatcher.Listener(this.onScriptMapInfo), false), false, 0, true);
			SettingsManager.instance.addEventListener("isShowAnimation", wrapListenerUtil.wrapListener("Location.onShowAnimationSettingChange", new FlashEventDispatcher.Listener(this.onShowAnimationSettingChange), false), false, 0, true);
			// GlobalMap.instance and PlayerActorInfo.instance must both exist before init, because
			// both are read here.
			if (GlobalMap.instance.IsNeighboringLocations || this.Info.Id == PlayerActorInfo.instance.locationId)
            {
				this.Info.Server.addEventListener("CA_LOCID_MAP_GET", wrapListenerUtil.wrapListener("Location.onMapGet", new FlashEventDispatcher.Listener(this.onMapGet), false), false, 0, true);
				this.Info.Server.addEventListener("CE_MAP_UPDATE", wrapListenerUtil.wrapListener("Location.onMapUpdate", new FlashEventDispatcher.Listener(this.onMapUpdate), false), false, 0, true);
			}
		}

        public bool SkipLoadingObjectTypes
        {
            get => this._skipLoadingObjectTypes; set => this._skipLoadingObjectTypes = value;
        }

        private void createGrid()
        {
            this.Grid = new GameGrid(this);
            this.Grid.init();
        }

		private void onMapGet(FlashEvent unspecifiedEvent)
        {
			var e = (net.ServerCommandEvent)unspecifiedEvent;
			
			// A failed answer leaves the stored cell infos untouched.
			if (e.IsSuccess)
            {
				var locationId = ((int)e.Args[0]);
				var cells = ((FlashArray)e.Args[1]);
				// Args[0] carries the location id; the handler also receives answers for other
				// locations and ignores them here.
				if (locationId != this.Info.Id)
					return;
				this.clearMapCellInfos();
			}
		}

		private void onMapUpdate(FlashEvent unspecifiedEvent)
        {
			var e = (ServerCommandEvent)unspecifiedEvent;

			var locationId = (int)e.Args[0];
			var data = e.Args[1];
		}

		public void setMapCellInfos(FlashArray infos)
        {
		}

		public int Px
        {
			get { 
				return this.Info.X; 
			}
			set {
				this.Info.X = value;
				// A location spans 13 cells of 60 pixels, so each step in X moves the background
				// by 780 pixels: Px 2 gives 1560.
				this.BackgroundX = value * GridCellBase.Width * 13;
				if (this.Background != null)
					this.Background.X = this.BackgroundX;
			}
		}

		public int Py
        {
			get { 
				return this.Info.Y; 
			}
			set {
				this.Info.Y = value;
				// Evaluated left to right in integers: value·44·10, then /4, then ·3, which is 330
				// pixels per location row (ten rows overlapping by a quarter height). Py 2 gives
				// 880, 220, 660. The offset is kept even while Background is null.
				this.BackgroundY = value * GridCellBase.Height * 10 / 4 * 3;
				if (this.Background != null)
					this.Background.Y = this.BackgroundY;
			}
		}
    }
}
