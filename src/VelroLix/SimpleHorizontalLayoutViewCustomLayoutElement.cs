/*
 * Marker read by SimpleHorizontalLayoutView: elements with IgnoreWidth are skipped when choosing a
 * predecessor, and PlaceAfter replaces the predecessor outright.
 */
using UnityEngine;

namespace VelroLix
{
    public class SimpleHorizontalLayoutViewCustomLayoutElement : MonoBehaviour
    {
        [Tooltip("Этот элемент не будет влиять на позиции других элементов")]
        public bool IgnoreWidth;
        [Tooltip("Если не null, мы поместим его не после предыдущего элемента, а после указанного здесь")]
        public RectTransform PlaceAfter;
    }
}
