/*
 * Serializable per-sprite record; playback cuts each frame from its atlas at X, Y with size W by
 * H, sorts frames by Name, and can replace the mesh from VerticesUV and TriangleIndices.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.PvrSequence.Json
{
    [Serializable]
    public struct SpriteDescriptor
    {
        public string Name;
        public int X;
        public int Y;
        public int W;
        public int H;
        public int OX;
        public int OY;
        public float OCX;
        public float OCY;
        public float OW;
        public float OH;
        public Vector2[] VerticesUV;
        public ushort[] TriangleIndices;
    }
}
