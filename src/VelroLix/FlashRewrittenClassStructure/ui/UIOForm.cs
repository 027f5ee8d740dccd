/*
 * Base form window holding layout defaults, button labels and button flags, which subclasses set
 * before calling init, plus arrays for fields and components. Close hides the window.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.utils;
using static FlashSubstitutes.FlashSubstitutes;
using static VelroLix.FlashRewrittenClassStructure.io.SettingsManager;

namespace VelroLix.FlashRewrittenClassStructure.ui {
	public class UIOForm : UIOWindow {

		public const string EventOk = "eventOk";
		public const string EventCancel = "eventCancel";
		public object Data;

		protected int _initBackgroundHeight;
		protected uint _initTextColor;
		protected FlashArray _fields;
		protected FlashArray _components;
		public bool IsNewPlaceComponentsStrategy;
		public bool IsModal;

		protected int _initDx = 50;
		protected int _initDy = 50;
		protected int _initEndDy = 50;
		protected int _initLabelsWidth = 120;
		protected int _initVerticalStep = 20;
		public bool InitCloseOnOk = false;
		public bool InitHaveOKButton = true;
		public bool InitHaveCancelButton = true;
		/// <summary>
		/// This field is static, so a value set through any instance applies to every form created
		/// afterwards; the UIOYesNoDialog constructor sets it to center this way.
		/// </summary>
		protected static string InitLabelsAlign = "right";
		protected int _initBackgroundSegments = 3;
		public string LabelOk = "OK";
		public string LabelCancel = "Cancel";
		public bool IsDraggable = false;

		public UIOForm() {
			_components = new FlashArray();
			_fields = new FlashArray();
		}

		public override void init() {
			base.init();
		}

		public virtual void centerComponentsContent() {
		}

		public void Close() {
			Hide();
		}
	}
}
