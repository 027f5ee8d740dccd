/*
 * On each fast update, sets the `_Width` shader float to 1/44 (about 0.0227) on every listed
 * hexagon material.
 */
using DG.Tweening;
using UnityEngine;

namespace VelroLix
{
    public class HexagonsWidthAdjuster : FastUpdatableMonoBehaviour
    {
        [SerializeField] private Material[] _hexagonMaterials;
        protected override void FastUpdate()
        {
            for (int i = 0; i < _hexagonMaterials.Length; i++)
            {
                _hexagonMaterials[i].SetFloat("_Width", 1/44f);
            }
        }
    }
}
