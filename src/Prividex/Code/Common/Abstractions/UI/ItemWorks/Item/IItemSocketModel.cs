/*
 * Socket display model with settable front and back textures, each next to its own change event;
 * names, label text, ExpiresIn and IncArtId are read-only.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemSocketModel
    {
        event Action OnBackTextureChange;
        event Action OnFrontTextureChange;
        string BackImageName { get; }
        Texture2D BackTexture { get; set; }
        Texture2D FrontTexture { get; set; }
        string FrontImageName { get; }
        string LabelText { get; }
        int ExpiresIn { get; }
        long IncArtId { get; }
    }
}
