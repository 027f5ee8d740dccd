/*
 * One animation sequence: its serialized bits, plus sprite and pivot arrays that exist only at
 * runtime and are filled per frame by LoadableGraphic.Deserialize.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public class RenderingSequence
    {
        #region Public

        public AnimationBit[] Bits;

        [NonSerialized]
        public Sprite[] Sprites;
        
        [NonSerialized]
        public Vector2[] Pivots;

        #endregion

        #region System.Override

        /// <summary>
        /// Bits is compared by array reference, so equal contents in separate arrays are not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var data = obj as RenderingSequence;
            return data != null &&
                   EqualityComparer<AnimationBit[]>.Default.Equals(Bits, data.Bits);
        }

        /// <summary>
        /// Adds the array length to the seed, then folds in each index and each non-null bit's
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = -1481613707;
            if (Bits != null)
            {
                hashCode += Bits.Length.GetHashCode();
                for (int i = 0; i < Bits.Length; i++)
                {
                    hashCode = hashCode * -152123295 + i.GetHashCode();
                    if (Bits[i] != null)
                        hashCode = hashCode * -152123295 + Bits[i].GetHashCode();
                }
            }

            return hashCode;
        }

        #endregion
    }
}
