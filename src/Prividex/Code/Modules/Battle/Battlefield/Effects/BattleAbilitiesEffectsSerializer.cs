/*
 * Wraps a list of effect collections in one object, because Unity's JsonUtility cannot handle a
 * bare top-level list; ToJson sets the field only for the call.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects
{
    [Serializable]
	public class BattleAbilitiesEffectsSerializer
	{
	    public List<AbilityEffectsCollection> Collections;

	    public string ToJson(List<AbilityEffectsCollection> collections)
	    {
	        Collections = collections;
	        var json = JsonUtility.ToJson(this, true);
	        // Cleared so the instance keeps no reference to the caller's list.
	        Collections = null;
	        return json;
	    }
	}
}
