/*
 * Lists four named time formats.
 */
namespace ZenbeRix.Common.Universal {
	public enum TimeLocalizationFormat {
		/// <summary>
		/// Members get implicit values 0 to 3 in declaration order.
		/// </summary>
		DoubleDot,
		HintExpire2,
		Common,
		DaysHoursMinutesSeconds,
	}
}
