namespace Prividex.Code.Common.Utils
{
    /// <summary>
    /// Picks the word form that goes with a count.
    /// </summary>
    public static class SpellCountable
    {
        /// <summary>
        /// Russian plural: "one" for 1, 21, 31...; "few" for 2-4, 22-24...; "many" for 0, 5-20,
        /// 25-30... (11-14 take "many").
        /// </summary>
        public static string InRussian(int count, string one, string few, string many)
        {
            int lastTwo = System.Math.Abs(count) % 100;
            int last = lastTwo % 10;
            if (lastTwo >= 11 && lastTwo <= 14) return many;
            if (last == 1) return one;
            if (last >= 2 && last <= 4) return few;
            return many;
        }
    }
}
