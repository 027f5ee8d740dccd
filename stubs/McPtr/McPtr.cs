// Stand-in for McPtr, an inspector helper that draws a button calling a method: only its drawing settings, kept.
using System;
using UnityEngine;

[Serializable]
public class McPtr
{
    public Color BackgroundColor;
    public Color ContentColor;
    public float ButtonWidth;
}
