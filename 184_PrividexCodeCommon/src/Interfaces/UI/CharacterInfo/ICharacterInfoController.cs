using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.CharacterInfo
{
    /// <summary>
    /// The open character info window: its shade, and the medal hint and buy-medal window it holds,
    /// which its medals tab shows over the window.
    /// </summary>
    public interface ICharacterInfoController
    {
        GameObject ShadeObject { get; }
        GameObject MedalHint { get; }
        GameObject BuyMedalWindow { get; }
    }
}
