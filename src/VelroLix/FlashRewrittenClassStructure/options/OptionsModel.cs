/*
 * Builds the option set: update creates each Option with its cookie key, localized label and
 * default, and gathers them into the options array in a fixed order. The typed properties expose
 * the individual options, dispose drops them, and calling update again rebuilds them.
 */
namespace VelroLix.FlashRewrittenClassStructure.options {
	using System.Collections.Generic;
	
	
	public class OptionsModel {

        /// <summary>
        /// Mixed list of Option&lt;bool&gt; and Option&lt;string&gt; objects built in update. It is
        /// typed as object because the two generic types share no base other than object.
        /// </summary>
        private object[] __options;

		public object[] options {
			get {
				return __options;
			}
		}
		
		
		/// <summary>
		/// Each backing field is replaced with a new Option on every update call, so an instance
		/// obtained earlier is no longer the one held here.
		/// </summary>
		private Option<bool> __musicOn;
		
		public Option<bool> musicOn {
			get {
				return __musicOn;
			}
		}
		
		private Option<bool> __soundOn;
		
		public Option<bool> soundOn {
			get {
				return __soundOn;
			}
		}
		
		private Option<bool> __showAnimation;
		
		public Option<bool> showAnimation {
			get {
				return __showAnimation;
			}
		}

        private Option<bool> __useProxy;

        public Option<bool> useProxy {
            get {
                return __useProxy;
            }
        }

        private Option<bool> __locationHq;

        public Option<bool> locationHq {
            get {
                return __locationHq;
            }
        }

		private Option<string> __language;
		
		public Option<string> language {
			get {
				return __language;
			}
		}

		private Option<bool> __chatShowLocations;

		/// <summary>
		/// Exposed as showLocations although the field is named __chatShowLocations. The cookie key
		/// is "show_locations".
		/// </summary>
		public Option<bool> showLocations {
			get {
				return __chatShowLocations;
			}
		}

		private Option<bool> __chatShowExtendChatList;
		
		public Option<bool> chatShowExtendChatList {
			get {
				return __chatShowExtendChatList;
			}
		}
		
		private Option<bool> __chatShowAvatars;
		
		public Option<bool> chatShowAvatars {
			get {
				return __chatShowAvatars;
			}
		}

        private Option<bool> __backpackHintsOff;

        public Option<bool> backpackHintsOff {
            get {
                return __backpackHintsOff;
            }
        }

        private Option<bool> __systemMessagesOff;

        public Option<bool> systemMessagesOff {
            get {
                return __systemMessagesOff;
            }
        }

        private Option<bool> __showNicks;

        public Option<bool> showNicks
		{
			get
			{
				return __showNicks;
			}
		}

		private Option<bool> __itemAnimationOff;

		public Option<bool> itemAnimationOff
		{
			get
			{
				return __itemAnimationOff;
			}
		}

		private Option<bool> __backpackNewItemShow;

		public Option<bool> backpackNewItemShow
		{
			get
			{
				return __backpackNewItemShow;
			}
		}

		private Option<bool> __trophiesWindowsOff;

		public Option<bool> trophiesWindowsOff
		{
			get
			{
				return __trophiesWindowsOff;
			}
		}

        private Option<bool> __backpackLight;

        public Option<bool> backpackLight
        {
            get
            {
                return __backpackLight;
            }
        }

		/// <summary>
		/// Fills everything at construction, so the properties are non-null until dispose.
		/// </summary>
		public OptionsModel()
		{
			update();
		}
		
		/// <summary>
		/// Labels come from Language.instance.format at call time, so rerunning update picks up the
		/// current localisation. Every constructor call also resets the static shared object of its
		/// Option type, so after this method all Option&lt;bool&gt; options share the one created
		/// last.
		/// </summary>
		public void update()
		{
			__musicOn = new Option<bool>("music_on", Language.instance.format("common.OptionsModel_music_on"), true);
			__soundOn = new Option<bool>("sound_on", Language.instance.format("common.OptionsModel_sound_on"), true);
			__showAnimation = new Option<bool>("show_animation", Language.instance.format("common.OptionsModel___showAnimation"), true);
            __showNicks = new Option<bool>("show_nicks", Language.instance.format("common.OptionsModel___showNicks"), true);
            // These two options have no field or property and are reachable only through the
            // options array, at positions 4 and 5.
            Option<bool> fightAnimation = new Option<bool>("fight_animation", Language.instance.format("common.OptionsModel_fight_animation"), true);
            Option<bool> fightAnimationHigh = new Option<bool>("fight_animation_high", Language.instance.format("common.OptionsModel_fight_animation_high"), false);
            __locationHq = new Option<bool>("location_hq", Language.instance.format("common.OptionsModel_location_hq"), false);
            __chatShowLocations = new Option<bool>("show_locations", Language.instance.format("common.OptionsModel_show_locations"), true);
            __chatShowExtendChatList = new Option<bool>("show_extend_chat_list", Language.instance.format("common.OptionsModel_show_extend_chat_list"), true);
            __chatShowAvatars = new Option<bool>("show_avatars", Language.instance.format("common.OptionsModel_show_avatars"), true);
            __useProxy = new Option<bool>("use_proxy", Language.instance.format("common.OptionsModel___useProxy"), true);
            // The only string option, which defaults to "en" when no value is stored.
            __language = new Option<string>("language", Language.instance.format("common.OptionsModel_language"), "en");

            __backpackHintsOff = new Option<bool>("backpackHintsOff", Language.instance.format("common.OptionsModel_backpackHintsOff"), false);
            __itemAnimationOff = new Option<bool>("itemAnimationOff", Language.instance.format("common.OptionsModel___itemAnimationOff"), false);
            __systemMessagesOff = new Option<bool>("systemMessagesOff", Language.instance.format("common.OptionsModel_systemMessagesOff"), false);
            // This second assignment replaces the one above, so useProxy ends up with a default of
            // false.
            __useProxy = new Option<bool>("use_proxy", Language.instance.format("common.OptionsModel___useProxy"), false);
            __backpackNewItemShow = new Option<bool>("backpackNewItemShow", Language.instance.format("common.OptionsModel_backpackNewItemShow"), true);
            __trophiesWindowsOff = new Option<bool>("trophiesWindowsOff", Language.instance.format("common.OptionsModel_trophiesWindowsOff"), false);
            __backpackLight = new Option<bool>("backpackLight", Language.instance.format("common.OptionsModel_backpackLight"), false);

            // The array follows this order rather than the order of the fields, with 18 entries in
            // total.
            List<object> optionsList = new List<object> { __musicOn, __soundOn, __showAnimation, __showNicks,
                fightAnimation, fightAnimationHigh, __locationHq, __chatShowLocations, __useProxy,
                __chatShowExtendChatList, __language, __backpackHintsOff, __itemAnimationOff,
                __systemMessagesOff, __useProxy, __backpackNewItemShow, __trophiesWindowsOff,__backpackLight };

			// ToArray copies the list, so the array is a fixed snapshot until the next update.
			__options = optionsList.ToArray();
		}
		
		/// <summary>
		/// Drops every option; the properties return null until update is called again.
		/// </summary>
		public void dispose()
		{
            // The shared objects held by Option are not touched here, so values already flushed
            // stay stored.
            this.__options = null;
            this.__musicOn = null;
            this.__soundOn = null;
            this.__showAnimation = null;
            this.__useProxy = null;
            this.__locationHq = null;
            this.__language = null;
            this.__chatShowLocations = null;
            this.__chatShowExtendChatList = null;
            this.__chatShowAvatars = null;
            this.__backpackHintsOff = null;
            this.__systemMessagesOff = null;
            this.__showNicks  = null;
            this.__itemAnimationOff = null;
            this.__backpackNewItemShow = null;
            this.__trophiesWindowsOff = null;
            this.__backpackLight = null;
		}
				
	}

}
