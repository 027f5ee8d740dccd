/*
 * Byte-order choice; default(FlashEndian) is LittleEndian, the first member.
 */
namespace FlashSubstitutes.flash.utils{
	public enum FlashEndian{
		LittleEndian,
		BigEndian
	}
}
