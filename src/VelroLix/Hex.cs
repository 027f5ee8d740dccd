using FlashSubstitutes.flash.utils;

using System.Text;

namespace VelroLix
{
    public static class Hex
    {
        /**
         * Produces a string from the ByteArray of hex values.
         * @param array The byte array to convert.
         * @return The string representation of the bytes.
         */
        public static string fromArray(FlashByteArray array, bool colons = false)
        {
            // Writes two lowercase hex digits per byte with no separator, e.g. bytes 0x0A and 0xFF
            // give "0aff".
            var a = array.ToByteArray();
            var s = new StringBuilder(a.Length * 2);
            foreach (var b in a)
                s.AppendFormat("{0:x2}", b);
            return s.ToString();
        }
    }
}
