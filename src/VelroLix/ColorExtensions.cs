/*
 * Color helpers that return a new color. ToAlpha replaces only alpha; MultiplyColor scales r, g
 * and b and keeps alpha.
 */
using UnityEngine;

namespace VelroLix
{
    public static class ColorExtensions
    {
        public static Color ToAlpha(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
        public static Color MultiplyColor(this Color color, float multiplier) =>
            new Color(color.r * multiplier, color.g * multiplier, color.b * multiplier, color.a);
    }
}
