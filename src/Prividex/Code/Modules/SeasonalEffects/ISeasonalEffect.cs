/*
 * Contract for an effect tied to a named season that can be switched on or off.
 */
#nullable enable

namespace Prividex.Code.Modules.SeasonalEffects
{
	internal interface ISeasonalEffect
	{
		internal string Season { get; }


		internal bool Active { get; set; }
	}
}
