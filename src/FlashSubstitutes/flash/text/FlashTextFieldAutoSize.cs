/*
 * String constants naming text field auto-size modes: none, left, center, right.
 */
namespace FlashSubstitutes.flash.text{
	public static class FlashTextFieldAutoSize{
		public const string   Center = "center";
		public const string   Left   = "left";
		public const string   None   = "none";
		public const string   Right  = "right";

	}
}
