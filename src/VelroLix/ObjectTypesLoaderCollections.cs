/*
 * Carriers for the loader's output. LocationIdXmlNodePair ties a location id to its parsed XML
 * node, the fullness of the load and the single object id asked for, which defaults to -1 when
 * none was. LocationIdXmlNodePairBoolPair adds the ReloadOnly flag that the loader sets for a
 * reload of a location whose period object is present.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
	public class LocationIdXmlNodePairBoolPair
	{
		public LocationIdXmlNodePair Pair;
		public bool ReloadOnly;

		public LocationIdXmlNodePairBoolPair(LocationIdXmlNodePair pair, bool reloadOnly)
		{
			Pair       = pair;
			ReloadOnly = reloadOnly;
		}
	}
	
	

	public class LocationIdXmlNodePair
	{
		public readonly int Id;
		public readonly VelroLix.XmlModels.Location.Objects.Location Location;
		public readonly Fullness Fullness;
		public readonly int ObjectId;

		public LocationIdXmlNodePair(int                                    id,
		                             VelroLix.XmlModels.Location.Objects.Location node,
		                             Fullness fullness,
			int objectId = -1)
		{
			Id       = id;
			Location = node;
			Fullness = fullness;
			ObjectId = objectId;
		}
	}
}
