/*
 * Holds everything known about one location: its id, title, timing fields, map coordinates, server
 * connection and static object managers. SetData parses a binary data blob by building a new
 * LocationDataParser with one block handler per section, and records success in IsDataSetted.
 * LocationInfosManager checks IsDataSetted before fetching the data again. The object and
 * animation block handlers share the two managers built in the constructor.
 */
using FlashSubstitutes;
using System.Runtime.CompilerServices;
using data = VelroLix.FlashRewrittenClassStructure.locations.data;
using bDef = VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions;
using statics = VelroLix.FlashRewrittenClassStructure.locations.statics;

namespace VelroLix.FlashRewrittenClassStructure.locations
{
	public class LocationInfo
	{
		public int Id;
		public string Name;
		public int ServerBuildTime;
		public string Title;
		public uint TitleColor;

		private data.LocationDataParser _parser;
		private bDef.DataBlockBuildTime _dataBlockBuildTime;
		private bDef.DataBlockSurface _dataBlockSurface;
		private bDef.DataBlockTransitions _dataBlockTransitions;
		private bDef.DataBlockObjects _dataBlockObjects;
		private bDef.DataBlockFlags _dataBlockFlags;
		private bDef.DataBlockNeighbours _dataBlockNeighbours;
		private bDef.DataBlockBehavior _dataBlockBehavior;

		public statics.StaticObjectsManager StaticObjectsManager;
		public statics.StaticObjectTypesManager StaticObjectTypesManager;
		private bDef.DataBlockAnimations _dataBlockAnimations;

		public int BackgroundTime;
		public int BackgroundSize;
		public int DataTime;
		public int DataSize;
		public bool IsDataSetted = false;

		/// <summary>
		/// Coordinates start at 100 until they are set.
		/// </summary>
		private int _x = 100;
		private int _y = 100;

		public net.Server Server;

		public int X
		{
			get { return this._x; }
			set
			{
				// Either branch ends with _x equal to value; the check only skips rewriting an
				// unchanged value once _x has moved away from its starting 100.
				if (this._x != 100 && value == this._x)
					return;
				this._x = value;
			}
		}
		public int Y
		{
			get { return this._y; }
			set
			{
				if (this._y != 100 && value == this._y)
					return;
				this._y = value;
			}
		}

		public LocationInfo(int id)
        {
            this.Id = id;


            // The types manager is built first because the objects manager takes it as a
            // constructor argument.
            this.StaticObjectTypesManager = new statics.StaticObjectTypesManager(id);
            this.StaticObjectsManager = new statics.StaticObjectsManager(id, this.StaticObjectTypesManager);
		}

        public bool SetData(FlashSubstitutes.flash.utils.FlashByteArray data)
		{
			// Every call builds new block handlers and a new parser, so a repeated call never adds
			// blocks to an earlier parser.
			this._dataBlockBuildTime = new bDef.DataBlockBuildTime();
			this._dataBlockSurface = new bDef.DataBlockSurface();
			this._dataBlockBehavior = new bDef.DataBlockBehavior();
			this._dataBlockTransitions = new bDef.DataBlockTransitions();
			this._dataBlockObjects = new bDef.DataBlockObjects(this.StaticObjectsManager, this.StaticObjectTypesManager);
			this._dataBlockFlags = new bDef.DataBlockFlags();
			this._dataBlockNeighbours = new bDef.DataBlockNeighbours();
			this._dataBlockAnimations = new bDef.DataBlockAnimations(this.StaticObjectsManager, this.StaticObjectTypesManager);
			this._parser = new data.LocationDataParser();

			this._parser.AddDataBlock(this._dataBlockBuildTime);
			this._parser.AddDataBlock(this._dataBlockSurface);
			this._parser.AddDataBlock(this._dataBlockBehavior);
			this._parser.AddDataBlock(this._dataBlockTransitions);
			this._parser.AddDataBlock(this._dataBlockObjects);
			this._parser.AddDataBlock(this._dataBlockFlags);
			this._parser.AddDataBlock(this._dataBlockNeighbours);
			this._parser.AddDataBlock(this._dataBlockAnimations);
			var result = this._parser.ParseData(data);
			// IsDataSetted becomes true only on success and nothing here sets it back, so a later
			// failed parse keeps an earlier true.
			if (result)
				this.IsDataSetted = true;
			return result;
		}
	}
}
