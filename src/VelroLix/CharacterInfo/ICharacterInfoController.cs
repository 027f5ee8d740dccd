using UnityEngine;

namespace VelroLix.CharacterInfo
{
    /// <summary>
    /// The open profile window's shared overlays, which the medals' pointer handling shows: the shade, the medal
    /// hint and the buy-medal window.
    /// </summary>
    public interface ICharacterInfoController
    {
        GameObject ShadeObject { get; }
        GameObject MedalHint { get; }
        GameObject BuyMedalWindow { get; }
    }
}
