/*
 * Splits money into big (10000), medium (100) and small (1) coins, and joins them back: 1234567
 * gives 123, 45 and 67.
 */
namespace Prividex.Code.Common.Utils {
	public static class MoneyAndCoinsInterconverter {
		public static void ConvertMoneyToCoins (long money, out int bigCoins, out int mediumCoins, out int smallCoins) {
			bigCoins = (int) (money / 10000);
			// Negative amounts give negative coins, so -150 gives 0, -1 and -50.
			money -= (bigCoins * 10000L);
			mediumCoins = (int) (money / 100);
			money -= (mediumCoins * 100L);
			smallCoins = (int) money;
		}

		public static long ConvertCoinsToMoney (int bigCoins, int mediumCoins, int smallCoins) {
			return (bigCoins * 10000L) + (mediumCoins * 100L) + smallCoins;
		}
	}
}
