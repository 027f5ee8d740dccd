/*
 * Serializable data types for animation scenes and texture regions, with value-based equality and
 * hash codes. AnimationScene's hash mixes its name, frame count, sequence count and each
 * sequence's position and hash, while its Equals compares the sequence arrays by reference.
 * TextureArea can be divided or multiplied component-wise by a Vector2 and keeps its texture and
 * id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public class AnimationScene
    {
        public string Name;
        [SerializeField]
        private int _framesCount = 60;
        public int FramesCount
        {
            get => _framesCount;
            set
            {
                // Zero or negative values become 1, so -5 is stored as 1; serialized data sets the
                // field directly and bypasses this check.
                if (value > 0)
                    _framesCount = value;
                else
                    _framesCount = 1;
            }
        }
        public RenderingSequence[] Sequences;

        public override bool Equals(object obj)
        {
            AnimationScene scene = obj as AnimationScene;
            return scene != null &&
                   Name == scene.Name &&
                   FramesCount == scene.FramesCount &&
                   EqualityComparer<RenderingSequence[]>.Default.Equals(Sequences, scene.Sequences);
        }

        public override int GetHashCode()
        {
            var hashCode = -1481674707;
            if (Name != null)
                hashCode = hashCode * -1521134295 + Name.GetHashCode();
            hashCode = hashCode * -1521134295 + FramesCount.GetHashCode();

            // A null array adds nothing, while an empty one still mixes in length 0; each index is
            // mixed even for a null element, so moving a sequence to another position changes the
            // hash.
            if (Sequences != null)
            {
                hashCode = hashCode * -1521134295 + Sequences.Length.GetHashCode();
                for (int i = 0; i < Sequences.Length; i++)
                {
                    hashCode = hashCode * -1521134295 + i.GetHashCode();

                    if (Sequences[i] == null)
                        continue;

                    hashCode = hashCode * -1521134295 + Sequences[i].GetHashCode();
                }
            }

            return hashCode;
        }
    }

    [Serializable]
    public class SpriteMap
    {
        public TextureArea[] Areas;
    }

    [Serializable]
    public class TextureArea
    {

        public int TextureId;

        /// <summary>
        /// Not serialized, so it is null after loading until assigned, yet it still takes part in
        /// Equals and GetHashCode.
        /// </summary>
        [NonSerialized]
        public Texture2D Texture;

        public float X;
        public float Y;
        public float Width;
        public float Height;

        public static TextureArea operator /(TextureArea a, Vector2 b)
        {
            // Example: X 128 and Width 64 divided by (256, 512) give X 0.5 and Width 0.25, while Y
            // and Height are divided by 512.
            TextureArea result = new TextureArea
            {
                X = a.X / b.x,
                Y = a.Y / b.y,
                Width = a.Width / b.x,
                Height = a.Height / b.y,

                Texture = a.Texture,
                TextureId = a.TextureId,
            };

            return result;
        }

        public static TextureArea operator *(TextureArea a, Vector2 b)
        {
            TextureArea result = new TextureArea
            {
                X = a.X * b.x,
                Y = a.Y * b.y,
                Width = a.Width * b.x,
                Height = a.Height * b.y,

                Texture = a.Texture,
                TextureId = a.TextureId,
            };

            return result;
        }

        public override bool Equals(object obj)
        {
            TextureArea area = obj as TextureArea;
            return area != null &&
                   TextureId == area.TextureId &&
                   EqualityComparer<Texture2D>.Default.Equals(Texture, area.Texture) &&
                   X == area.X &&
                   Y == area.Y &&
                   Width == area.Width &&
                   Height == area.Height;
        }

        public override int GetHashCode()
        {
            var hashCode = 814794961;
            hashCode = hashCode * -1521134295 + TextureId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Texture2D>.Default.GetHashCode(Texture);
            hashCode = hashCode * -1521134295 + X.GetHashCode();
            hashCode = hashCode * -1521134295 + Y.GetHashCode();
            hashCode = hashCode * -1521134295 + Width.GetHashCode();
            hashCode = hashCode * -1521134295 + Height.GetHashCode();
            return hashCode;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"TextureId = {TextureId}");
            sb.AppendLine($"X = {X}");
            sb.AppendLine($"Y = {Y}");
            sb.AppendLine($"Width = {Width}");
            sb.AppendLine($"Height = {Height}");

            return sb.ToString();
        }
    }
}
