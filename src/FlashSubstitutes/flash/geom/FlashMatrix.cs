/*
 * A six-value 2D transform matrix; the defaults give the identity, with A and D at 1 and the rest
 * at 0.
 */
using UnityEngine;

namespace FlashSubstitutes.flash.geom
{
    public class FlashMatrix
    {
        public float A, B, C, D, Tx, Ty;

        public FlashMatrix(float a = 1, float b = 0, float c = 0, float d = 1, float tx = 0, float ty = 0)
        {
            A = a;
            B = b;
            C = c;
            D = d;
            Tx = tx;
            Ty = ty;
        }
    }
}
