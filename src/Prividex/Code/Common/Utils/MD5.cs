/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns 32 lowercase hex characters, two per
 * byte.
 */
using System.Security.Cryptography;
using System.Text;

namespace Prividex.Code.Common.Utils {
	public static class MD5 {
		public static string FromString (string @string) {
			var hashedBytes = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(@string));

			var sb = new StringBuilder();
			foreach (byte hashedByte in hashedBytes) {
				sb.Append(hashedByte.ToString("x2"));
			}

			return sb.ToString();
		}
	}
}
