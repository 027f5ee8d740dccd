/*
 * String constants for paragraph alignment, with start and end alongside left, right, center and
 * justify.
 */
namespace FlashSubstitutes.flash.text{
	public static class FlashTextFormatAlign{
		public const string   Center  = "center";
		public const string   End     = "end";
		public const string   Justify = "justify";
		public const string   Left    = "left";
		public const string   Right   = "right";
		public const string   Start   = "start";

	}
}
