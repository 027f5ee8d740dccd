namespace VelroLix.FlashRewrittenClassStructure.locations
{
	using FlashSubstitutes.flash.display;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Background sprite tagged with the id of its location.
    /// </summary>
    public class LocationBackground : FlashSprite
	{
		public int LocationId;

		public LocationBackground(int locationId)
        {
			this.LocationId = locationId;
		}
	}
}
