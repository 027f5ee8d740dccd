using System.Globalization;

namespace Prividex.Code.Common.Utils
{
    public static class StringExtension
    {
        /// <summary>
        /// This is a way to convert a number that is reported as string
        /// to a decimal value that can be used for calculations. The
        /// problem with decimal.Parse() is that the value is treated as
        /// local culture, while in our case en-US is needed. This extension
        /// method was added to cover that case.
        /// Example for culture issue: 45.5 is ok, 45,5 is not.       
        /// </summary>
        public static decimal ToDecimal(this string value)
        {
            // Null or empty input returns zero instead of throwing.
            decimal retval = decimal.Zero;
            if (string.IsNullOrEmpty(value))
            {
                return retval;
            }

            // NumberStyles.Any also accepts currency symbols, thousands separators and exponents,
            // so "1,234.5" parses; on failure TryParse sets retval to zero, which is the result
            // returned.
            decimal.TryParse(value, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out retval);
            return retval;
        }
    }
}
