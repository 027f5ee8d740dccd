/*
 * Three static helpers, each of which joins its arguments into one space-separated string and
 * skips null entries.
 */
using VelroLix.FlashRewrittenClassStructure;
using VelroLix.FlashRewrittenClassStructure.popup;
using VelroLix.FlashRewrittenClassStructure.utils;

using Color = UnityEngine.Color;

namespace VelroLix
{
    public static class Cc
    {
        public static void logch(params object[] strs)
        {
            var res = new System.Text.StringBuilder();

            // The separator is chosen by index, not by whether anything was appended before. For
            // example, ("a", null, "b") gives "a b", while (null, "x") gives " x" with a leading
            // space.
            for (var i = 0; i < strs.Length; i++)
            {
                if (strs[i] == null)
                    continue;

                if (i > 0)
                    res.Append(" ");

                res.Append(strs[i].ToString());
            }
        }

        public static void warnch(params object[] strs)
        {
            var res = new System.Text.StringBuilder();

            for (var i = 0; i < strs.Length; i++)
            {
                if (strs[i] == null)
                    continue;

                if (i > 0)
                    res.Append(" ");

                res.Append(strs[i].ToString());
            }
        }

        public static void error(params object[] strs)
        {
            var res = new System.Text.StringBuilder();

            for (var i = 0; i < strs.Length; i++)
            {
                if (strs[i] == null)
                    continue;

                if (i > 0)
                    res.Append(" ");

                res.Append(strs[i].ToString());
            }
        }
    }
}
