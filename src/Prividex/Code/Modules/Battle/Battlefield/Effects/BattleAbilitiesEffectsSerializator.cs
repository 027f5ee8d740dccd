/*
 * Turns ability effect collections into indented JSON by briefly placing them in the public field
 * that JsonUtility serializes.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects
{
    [System.Serializable]
    public class BattleAbilitiesEffectsSerializator
    {
        public List<AbilityEffectsCollection> Collections;

        public string ToJSON(List<AbilityEffectsCollection> collections)
        {
            Collections = collections;

            var json = JsonUtility.ToJson(this, true);

            // Cleared afterwards so the instance keeps no reference between calls.
            Collections = null;

            return json;
        }
    }
}
