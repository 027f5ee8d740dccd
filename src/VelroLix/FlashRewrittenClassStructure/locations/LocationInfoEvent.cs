/*
 * Event that carries the LocationInfo it concerns, such as the one whose data has just become
 * available.
 */
namespace VelroLix.FlashRewrittenClassStructure.locations
{
	using FlashSubstitutes.flash.events;
    using System.Runtime.CompilerServices;

    public class LocationInfoEvent : FlashEvent
	{
		public LocationInfo info;

		public LocationInfoEvent(string type, LocationInfo info) : base(type, true, false, null)
        {
			this.info = info;
		}
	}
}
