/*
 * Supplies chip sprite lists, either for a chip set id or for the default set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleChipsAtlassing
    {
        List<Sprite> GetChipSpritesByChipSetId(string id);

        List<Sprite> GetDefaultChipSprites();
    }
}
