/*
 * Fixed build number that the location config copies into ClientBuildNumber.
 */
namespace VelroLix.FlashRewrittenClassStructure.config {
	public class LocationBuildNumber {
		public const int Build = 11435;
	}
}
