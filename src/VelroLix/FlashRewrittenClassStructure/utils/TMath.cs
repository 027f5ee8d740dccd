/*
 * random(n) floors Unity's Random.value times n; for example, a value of 0.42 with n 10 gives 4.
 */
using UnityEngine;

namespace VelroLix.FlashRewrittenClassStructure.utils
{
    public class TMath
    {
        public static int random(int n) { return Mathf.FloorToInt(UnityEngine.Random.value * n); }
    }
}
