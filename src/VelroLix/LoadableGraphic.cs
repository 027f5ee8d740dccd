/*
 * Packs an animated graphic, made of its JSON-serializable description and its textures, into one
 * byte array, and rebuilds it, creating runtime sprites on load. The layout is a 16-byte header
 * holding the manifest version, then a 4-byte JSON length, the UTF-8 JSON, a 4-byte texture block
 * length and the block of length-prefixed PNGs. Integers go through BitConverter and so use the
 * platform's byte order. Deserialize reads the parts in that order and validates each declared
 * length with checkLength. It then fills Sprites and Pivots on each RenderingSequence, or marks
 * the result invalid with a DebugMessage if sprite creation fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace VelroLix
{
    [Serializable]
    public class LoadableGraphic
    {
        #region Data

        public LoadableGraphicManifest Manifest = new LoadableGraphicManifest { Version = 1 };
        public AnimationScene[] Scenes;
        public int FrameDuration = 3;
        /// <summary>
        /// Runtime only: excluded from the JSON and carried instead in the binary texture block.
        /// </summary>
        [NonSerialized]
        public Texture2D[] Textures;
        public int DefaultSceneIndex = -1;
        public Vector2 Offset;
        public Vector2 Pivot = Vector2.one * 0.5f;
        public Vector2 Offset2;
        public Vector2Int FrameSize;
        public string[] AdditionalInfo;
        /// <summary>
        /// Cleared by Deserialize when a Sprite.Create call fails; DebugMessage then holds the
        /// collected details.
        /// </summary>
        public bool IsValid { get; private set; } = true;
        public bool RandomizeStart = false;
        [NonSerialized]
        public string FileName;
        
        // debug info
        public string DebugMessage { get; private set; }

        #endregion

        #region System.Object.Overrides

        /// <summary>
        /// Arrays are compared with the default comparer, which for arrays is reference equality.
        /// Two graphics are therefore equal only when they share the same Scenes and Textures
        /// instances and the same default scene index.
        /// </summary>
        public override bool Equals(object obj)
        {
            var data = obj as LoadableGraphic;
            return data != null &&
                   DefaultSceneIndex == data.DefaultSceneIndex &&
                   EqualityComparer<AnimationScene[]>.Default.Equals(Scenes, data.Scenes) &&
                   EqualityComparer<Texture2D[]>.Default.Equals(Textures, data.Textures);
        }

        /// <summary>
        /// Folds several fields, then each array's length and every element together with its
        /// index; null elements are skipped, but their index still shifts the result.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 365395367;
            hashCode = hashCode * -1521134295 + DefaultSceneIndex.GetHashCode();
            hashCode = hashCode * -1521134295 + FrameDuration.GetHashCode();
            hashCode = hashCode * -1521134295 + Pivot.GetHashCode();
            hashCode = hashCode * -1521134295 + FrameSize.GetHashCode();
            if (Scenes != null)
            {
                hashCode = hashCode * -1521134295 + Scenes.Length.GetHashCode();
                for (int i = 0; i < Scenes.Length; i++)
                {
                    hashCode = hashCode * -1521134295 + i.GetHashCode();
                    if (Scenes[i] != null)
                        hashCode = hashCode * -1521134295 + Scenes[i].GetHashCode();
                }
            }
            if (Textures != null)
            {
                hashCode = hashCode * -1521134295 + Textures.Length.GetHashCode();
                for (int i = 0; i < Textures.Length; i++)
                {
                    hashCode = hashCode * -1521134295 + i.GetHashCode();
                    if (Textures[i] != null)
                        hashCode = hashCode * -1521134295 + Textures[i].GetHashCode();
                }
            }
            return hashCode;
        }

        #endregion

        #region Serialization/Deserialization

        /// <summary>
        /// Header size; only the first two bytes, holding the short version, are written, and the
        /// rest stay zero.
        /// </summary>
        private const int _metaBytesCount = 16;

        public static byte[] Serialize(LoadableGraphic value)
        {
            byte[] s = BitConverter.GetBytes(value.Manifest.Version);
            byte[] m = new byte[_metaBytesCount];
            Buffer.BlockCopy(s, 0, m, 0, s.Length);

            // JsonUtility leaves out the NonSerialized Textures and FileName, so the textures
            // travel only through texturesToBytes.
            var rawJson = JsonUtility.ToJson(value);
            var rawBytes = Encoding.UTF8.GetBytes(rawJson);
            var textures = value.Textures;
            
            var texturesBytes = texturesToBytes(textures);
            
            var rawJsonSize = rawBytes.Length;
            var jsonSizeBytes = BitConverter.GetBytes(rawJsonSize);
            var texturesSizeBytes = texturesBytes.Length;
            var texturesSizeSize = BitConverter.GetBytes(texturesSizeBytes);
            // Example: 100 bytes of JSON and one 500-byte PNG give 16 + 4 + 100 + 4 + (4 + 500) =
            // 628 bytes.
            var combinedBytes =
                new byte[_metaBytesCount+rawJsonSize + jsonSizeBytes.Length + texturesBytes.Length + texturesSizeSize.Length];

            var currentPosition = 0;
            Buffer.BlockCopy(m, 0, combinedBytes, currentPosition, m.Length);
            currentPosition += m.Length;
            Buffer.BlockCopy(jsonSizeBytes, 0, combinedBytes, currentPosition, jsonSizeBytes.Length);
            currentPosition += jsonSizeBytes.Length;
            Buffer.BlockCopy(rawBytes, 0, combinedBytes, currentPosition, rawBytes.Length);
            currentPosition += rawBytes.Length;
            Buffer.BlockCopy(texturesSizeSize, 0, combinedBytes, currentPosition, texturesSizeSize.Length);
            currentPosition += texturesSizeSize.Length;
            Buffer.BlockCopy(texturesBytes, 0, combinedBytes, currentPosition, texturesBytes.Length);

            return  combinedBytes;
        }
        
        
        /// <summary>
        /// Yields the finished graphic as its single step; all the work runs synchronously on the
        /// first MoveNext.
        /// </summary>
        public static IEnumerator DeserializeCoroutine(byte[] combinedBytes, 
            MyStopwatch stopwatch = null, string diagnosticInfo = null, string debugInfo = null)
        {
            yield return Deserialize(combinedBytes, stopwatch, diagnosticInfo, debugInfo);
        }
        
        public static LoadableGraphic Deserialize(byte[] combinedBytes, 
            MyStopwatch stopwatch = null, string diagnosticInfo = null, string debugInfo = null)
        {
            stopwatch?.Start(diagnosticInfo + " Bytes parsing");
            int currentPosition = 0;
            byte[] m = new byte[_metaBytesCount];
            Buffer.BlockCopy(combinedBytes, currentPosition, m, 0, _metaBytesCount);
            short s = BitConverter.ToInt16(m, 0);
            currentPosition += _metaBytesCount;
            const int jsonSizeBytesCount = 4;
            
            byte[] rawJsonSizeBytes = new byte[jsonSizeBytesCount];
            Buffer.BlockCopy(combinedBytes, currentPosition, rawJsonSizeBytes, 0, jsonSizeBytesCount);
            currentPosition += rawJsonSizeBytes.Length;
            var rawJsonSize = BitConverter.ToInt32(rawJsonSizeBytes, 0);
            // Rejects a negative or overlong declared JSON size with ArgumentException before the
            // array is allocated and copied.
            checkLength(rawJsonSize, combinedBytes.Length - currentPosition);
    
            var rawJsonBytes = new byte[rawJsonSize];
            Buffer.BlockCopy(combinedBytes, currentPosition, rawJsonBytes, 0, rawJsonSize);
            currentPosition += rawJsonSize;
            
            const int texturesSizeBytesCount = 4;
            byte[] texturesSizeBytes = new byte[texturesSizeBytesCount];
            Buffer.BlockCopy(combinedBytes, currentPosition, texturesSizeBytes, 0, texturesSizeBytesCount);
            currentPosition += texturesSizeBytes.Length;
            var texturesSize = BitConverter.ToInt32(texturesSizeBytes, 0);
            checkLength(texturesSize, combinedBytes.Length - currentPosition);
            
            var texturesBytes = new byte[texturesSize];
            Buffer.BlockCopy(combinedBytes, currentPosition, texturesBytes, 0, texturesSize);

            var rawJson = Encoding.UTF8.GetString(rawJsonBytes);
            var textures = bytesToTextures(texturesBytes, stopwatch, diagnosticInfo);
            // The JSON is parsed after the textures are decoded, and Textures is attached by hand
            // because the JSON never held it.
            var result = JsonUtility.FromJson<LoadableGraphic>(rawJson);
            result.Textures = textures;
            
            // assigning runtime-necessary sprites
            var spritesCache = new List<Sprite>();
            var pivotsCache = new List<Vector2>();
            // Sprites and pivots are gathered per sequence and cleared after each one, so a
            // sequence's arrays hold one entry per frame of its bits, in bit order. Example: bits
            // covering frames 0 to 3 and 3 to 5 yield five entries, and the first three share one
            // sprite.
            for (int i = 0; i < result.Scenes.Length; i++)
            for (int j = 0; j < result.Scenes[i].Sequences.Length; j++)
            {
                for (int k = 0; k < result.Scenes[i].Sequences[j].Bits.Length; k++)
                {
                    AnimationBit bit = result.Scenes[i].Sequences[j].Bits[k];
                    // TextureId indexes the decoded texture list. This lookup sits outside the
                    // try, so an out-of-range id throws out of Deserialize instead of marking the
                    // result invalid.
                    bit.Area.Texture = textures[bit.Area.TextureId];
                    var area = bit.Area;
                    Rect rect = new Rect(area.X, area.Y, area.Width, area.Height);
                    var pivot = new Vector2(bit.PivotX, bit.PivotY);
                    try
                    {
                        // Every sprite uses the graphic-wide Pivot; the bit's own pivot is kept
                        // separately in Pivots.
                        var sprite = Sprite.Create(bit.Area.Texture, rect, result.Pivot);
                        // A bit whose FrameFinish is not above FrameStart adds nothing.
                        for (int m1 = bit.FrameStart; m1 < bit.FrameFinish; m1++)
                        {
                            spritesCache.Add(sprite);
                            pivotsCache.Add(pivot);
                        }
                    }
                    catch (Exception e)
                    {
                        var errorMsg = new StringBuilder();
                        errorMsg.AppendLine("Debug info: " + debugInfo);
                        errorMsg.AppendLine("Diagnostic info: " + diagnosticInfo);
                        errorMsg.AppendLine($"Initial exception InnerException: {e.InnerException}");
                        errorMsg.AppendLine($"Initial exception Message: {e.Message}");
                        errorMsg.AppendLine($"Initial exception StackTrace: {e.StackTrace}");
                        errorMsg.AppendLine($"Initial exception Source: {e.Source}");

                        // Later bits are still processed, but once the result is invalid, neither
                        // this sequence nor any later one receives Sprites or Pivots.
                        result.IsValid = false;
                        result.DebugMessage = errorMsg.ToString();
                    }
                }

                if (result.IsValid)
                {
                    result.Scenes[i].Sequences[j].Sprites = spritesCache.ToArray();
                    result.Scenes[i].Sequences[j].Pivots = pivotsCache.ToArray();
                }

                spritesCache.Clear();
                pivotsCache.Clear();
            }

            stopwatch?.Stop(diagnosticInfo + " Bytes parsing");
            return result;
        }

        /// <summary>
        /// Writes each texture as a 4-byte length followed by its PNG bytes; Textures and every
        /// entry in it must be non-null.
        /// </summary>
        private static byte[] texturesToBytes(Texture2D[] textures)
        {
            var ret = new List<byte>();
            for (int i = 0; i < textures.Length; i++)
            {
                var tb = textures[i].EncodeToPNG();
                ret.AddRange(BitConverter.GetBytes(tb.Length));
                ret.AddRange(tb);
            }

            return ret.ToArray();
        }

        private static Texture2D[] bytesToTextures(byte[] bytes, MyStopwatch stopwatch = null, string diagnosticInfo = null)
        {
            var ret = new List<Texture2D>();
            // The loop needs more than four bytes left to read a prefix, so up to four trailing
            // bytes are ignored and an empty block yields no textures.
            for (int i = 0; i < bytes.Length - sizeof(int);)
            {
                var size = BitConverter.ToInt32(bytes, i);
                i += sizeof(int);
                checkLength(size, bytes.Length - i);
                var tb = new byte[size];
                Buffer.BlockCopy(bytes, i, tb, 0, size);
                i += size;
                // The 1x1 texture is a placeholder that LoadImage resizes to the PNG's dimensions.
                var texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                texture.filterMode = FilterMode.Point;
                
                // Parsing time is paused around each LoadImage so that image decoding is timed
                // under its own label.
                stopwatch?.Stop(diagnosticInfo + " Bytes parsing");
                stopwatch?.Start(diagnosticInfo + " Bytes texture instantiating");
                
                texture.LoadImage(tb);
                
                stopwatch?.Stop(diagnosticInfo + " Bytes texture instantiating");
                stopwatch?.Start(diagnosticInfo + " Bytes parsing");
                ret.Add(texture);
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Shared guard: a declared length must be non-negative and must fit in the bytes
        /// remaining.
        /// </summary>
        private static void checkLength(int length, int available)
        {
            if (length < 0 || length > available)
                throw new ArgumentException($"Serialized graphic declares {length} bytes but only {available} remain.");
        }

        #endregion
    }

    [Serializable]
    public class LoadableGraphicManifest
    {
        public short Version = 0;
    }
}
