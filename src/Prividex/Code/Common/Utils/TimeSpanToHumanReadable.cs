/*
 * Formats durations as colon-separated days, hours, minutes and seconds. Output starts from the
 * largest nonzero unit, or from the unit the shortening option forces, and includes every smaller
 * unit after it.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Common.Utils
{
	public static class TimeSpanToHumanReadable
	{
		/// <summary>
		/// The &gt;= tests in ToColonDelimited rely on this declaration order from seconds up to
		/// days; TrimLeadingZeros becomes NoShortening before any test.
		/// </summary>
		public enum ColonDelimitedShortening
		{
			NoShortening,
			ToSeconds,
			ToMinutes,
			ToHours,
			ToDays,
			/// <summary>
			/// As NoShortening, and the first unit without its leading zero: 65 s gives "1:05".
			/// </summary>
			TrimLeadingZeros,
		}
		
		public static string ToColonDelimited(TimeSpan timeSpan, ColonDelimitedShortening shortening)
		{
			var trimLeadingZeros = shortening == ColonDelimitedShortening.TrimLeadingZeros;
			if( trimLeadingZeros ) shortening = ColonDelimitedShortening.NoShortening;
			var days = timeSpan.Days;
			var hours = timeSpan.Hours;
			var minutes = timeSpan.Minutes;
			var seconds = timeSpan.Seconds;

			var parts = new List< string >();
			var alreadyAnyFilled = false;
			
			// 3725 seconds with NoShortening skips days and gives "01:02:05"; with ToDays it gives
			// "0:01:02:05". A zero span with NoShortening gives an empty string.
			if( days != 0 || shortening >= ColonDelimitedShortening.ToDays )
			{
				alreadyAnyFilled = true;
				parts.Add( $"{days}" );
			}
			
			if( hours != 0 || alreadyAnyFilled || shortening >= ColonDelimitedShortening.ToHours )
			{
				alreadyAnyFilled = true;
				parts.Add( $"{hours:D2}" );
			}
			
			if( minutes != 0 || alreadyAnyFilled || shortening >= ColonDelimitedShortening.ToMinutes )
			{
				alreadyAnyFilled = true;
				parts.Add( $"{minutes:D2}" );
			}
			
			if( seconds != 0 || alreadyAnyFilled || shortening >= ColonDelimitedShortening.ToSeconds )
			{
				parts.Add( $"{seconds:D2}" );
			}

			// "01" becomes "1", and "00" trims to empty and then pads back to "0".
			if( trimLeadingZeros && parts.Count > 0 ) parts[0] = parts[0].TrimStart( '0' ).PadLeft( 1, '0' );

			return string.Join( ':', parts );
		}
		
		public static string ToColonDelimited( long seconds, ColonDelimitedShortening shortening = ColonDelimitedShortening.NoShortening ) => ToColonDelimited( TimeSpan.FromSeconds( seconds ), shortening );
		
		public static string ToColonDelimitedHoursMinutes( TimeSpan timeSpan )
		{
			// Reads only the Hours component, so 26 hours gives "02:00".
			return $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}";
		}
	}
}
