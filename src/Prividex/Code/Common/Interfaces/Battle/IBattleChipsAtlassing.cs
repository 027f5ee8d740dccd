/*
 * Returns a list of chip sprites, either for a given chip set id or for the default set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleChipsAtlassing {
        List<Sprite> GetChipSpritesByChipSetId(string id);
        List<Sprite> GetDefaultChipSprites();
    }
}
