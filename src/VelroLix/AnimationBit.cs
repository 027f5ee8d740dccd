/*
 * One animation piece: a texture region, a pivot and the frame range it covers, with
 * component-wise scaling and value equality. LoadableGraphic.Deserialize turns each bit into one
 * sprite that is repeated for every frame from FrameStart up to, but not including, FrameFinish.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public class AnimationBit
    {
        #region Public

        public TextureArea Area;
        public float PivotX;
        public float PivotY;
        public int FrameStart;
        public int FrameFinish;
        
        #endregion
        #region Custom Operators

        /// <summary>
        /// Divides Area, through TextureArea's own operator, and the pivot component-wise by b. It
        /// returns a new bit and leaves a unchanged, copying the frame range as is. Example: a
        /// pivot of (10, 6) divided by (2, 3) gives (5, 2).
        /// </summary>
        public static AnimationBit operator /(AnimationBit a, Vector2 b)
        {
            var ret = new AnimationBit();
            ret.Area = a.Area / b;
            ret.PivotX = a.PivotX / b.x;
            ret.PivotY = a.PivotY / b.y;
            ret.FrameStart = a.FrameStart;
            ret.FrameFinish = a.FrameFinish;
            return ret;
        }

        /// <summary>
        /// Mirrors the division operator with multiplication, so a pivot of (5, 2) multiplied by
        /// (2, 3) gives (10, 6).
        /// </summary>
        public static AnimationBit operator *(AnimationBit a, Vector2 b)
        {
            var ret = new AnimationBit();
            ret.Area = a.Area * b;
            ret.PivotX = a.PivotX * b.x;
            ret.PivotY = a.PivotY * b.y;
            ret.FrameStart = a.FrameStart;
            ret.FrameFinish = a.FrameFinish;
            return ret;
        }

        #endregion

        #region System.Override

        public override bool Equals(object obj)
        {
            var data = obj as AnimationBit;
            return data != null &&
                   EqualityComparer<TextureArea>.Default.Equals(Area, data.Area) &&
                   PivotX == data.PivotX &&
                   PivotY == data.PivotY &&
                   FrameStart == data.FrameStart &&
                   FrameFinish == data.FrameFinish;
        }

        /// <summary>
        /// Folds each field into the seed with the same multiplier and skips Area when it is null.
        /// Every field is mutable, so changing one after the bit is used as a hash key strands the
        /// bit under its old hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -665268150;
            if (Area != null) hashCode = hashCode * -1521134295 + Area.GetHashCode();
            hashCode = hashCode * -1521134295 + PivotX.GetHashCode();
            hashCode = hashCode * -1521134295 + PivotY.GetHashCode();
            hashCode = hashCode * -1521134295 + FrameStart.GetHashCode();
            hashCode = hashCode * -1521134295 + FrameFinish.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(Area.ToString());
            sb.AppendLine($"PivotX = {PivotX}");
            sb.AppendLine($"PivotY = {PivotY}");
            sb.AppendLine($"FrameStart = {FrameStart}");
            sb.AppendLine($"FrameFinish = {FrameFinish}");

            return sb.ToString();
        }

        #endregion
    }
}
