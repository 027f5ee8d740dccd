/*
 * Holds an actor's identity, appearance and position, and reports changes to listeners as
 * FlashEvents. Moves go through SetPos, which keeps the previous coordinates and then raises
 * EventCoordsChange. Setting the moving flag raises EventMovingStatusChange. getModelUrl builds
 * the model asset path from race, size and custom model id, or from bot data looked up through
 * ActorsManager.
 */
using System;
using FlashSubstitutes;
using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.config;
using VelroLix.FlashRewrittenClassStructure.net;
using VelroLix.FlashRewrittenClassStructure.utils;

namespace VelroLix.FlashRewrittenClassStructure.actors {
	public class ActorInfo : FlashEventDispatcher {
		public const string EventCoordsChange = "eventCoordsChange";
		public const string EventMovingStatusChange = "eventMovingStatusChange";
		public int Id = -1;
		public sbyte RaceId = -1;
		private int __x = 0;
		private int __y = 0;
		private bool __isMoving = false;
		public int LastX = 0;
		public int LastY = 0;
		public bool IsBig;
		public int Level;
		public int Gender;
		public string Nick;
		public int CustomModelId;
		private int __locationId;
		public Server Server;

		/// <summary>
		/// Gives e.g. "ActorInfo 5" for Id 5, which ToString wraps as "[ActorInfo 5]"; an actor
		/// whose Id was never set shows -1.
		/// </summary>
		public string DollarSign { get{ return string.Format("{0} {1}", "ActorInfo", Id); }}
		public override string ToString (){ return "[" + DollarSign + "]"; }

		public int X { get {return __x;}}
		public int Y { get {return __y;}}
		public bool isMoving {
			get {return __isMoving;}
			set {
				if (__isMoving != value) __isMoving = value;
				dispatchEvent(new FlashEvent(EventMovingStatusChange, true));
            }
        }

		/// <summary>
		/// The old coordinates are copied into LastX/LastY before they are overwritten, so
		/// EventCoordsChange listeners can compare the previous and new positions.
		/// </summary>
		public void SetPos (int x, int y) {
			LastX = __x;
			LastY = __y;
			__x = x;
			__y = y;
			dispatchEvent(new FlashEvent(EventCoordsChange, true));
		}

		/// <summary>
		/// A player gets ActorsPath plus either the padded custom model id with "_mini" or a race
		/// name, e.g. race 1 that is not big gives "dwarfmini". IsBot is false only for race 1 or
		/// 2, so one of the race branches always sets the name.
		/// </summary>
		public virtual string getModelUrl () {
			string _url = null;
			var _conf = ClientApp.instance.conf;
			if (!IsBot) {
				if (FlashSubstitutes.FlashSubstitutes.IsTrue(CustomModelId)){
					_url = TMStringUtil.padZero(CustomModelId, 8) + "_mini";
				}
                else{
					if (RaceId == 1) _url = "dwarf"; 
					else if (RaceId == 2) _url = "human"; 
					if (!IsBig) _url += "mini";
				}
				_url = _conf.ActorsPath + _url;
				
				if (ConfigBase.IsLocal) _url = GlobalSettings.OuterPlaceForLocal + _url;
			} else {
				// A bot is looked up by CustomModelId, and with no bot info the error model path
				// is returned. Only the part of bot.url before the first ".swf" is kept, so
				// "guard.swf" becomes "locations/locobots/guard".
				var bot = botInfo;
				if (!FlashSubstitutes.FlashSubstitutes.IsTrue(bot)) return getDefaultModelUrl();
				
				_url = "locations/locobots/" + bot.url.Split(new string[] { ".swf" }, StringSplitOptions.None) [0];
				if (ConfigBase.IsLocal) _url = GlobalSettings.OuterPlaceForLocal + "files/" + _url; else _url = GlobalSettings.OuterPlaceForLocal + _url;		
			}
			
			return _url;
		}
		
		private string getDefaultModelUrl () { return ConfigBase.FilesFolderUrl + "actors/error"; }
		public BotInfo botInfo {get { return ActorsManager.instance.getBotInfo(CustomModelId); }}
		/// <summary>
		/// Any RaceId other than 1 or 2, including the default -1, counts as a bot.
		/// </summary>
		public bool IsBot {get{ return RaceId != 1 && RaceId != 2; }}

		public int locationId { get { return __locationId; } set { if (value == __locationId) return; __locationId = value; } }
		
		public void dispose() {}
	}
}
