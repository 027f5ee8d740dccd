/*
 * Serializable pair of a UI anchored position and size delta.
 */
using UnityEngine;

namespace VelroLix
{
    [System.Serializable]
    public struct AnchoredPositionAndSize
    {
        public Vector2 AnchoredPosition;
        
        public Vector2 SizeDelta;
    }
}
