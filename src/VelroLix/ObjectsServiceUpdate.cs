/*
 * Bundles a list of type/object pairs with a list of actions so both travel as one update. The
 * readonly fields fix which lists are held, not what the lists contain.
 */
using System.Collections.Generic;
using VelroLix.XmlModels.Location.Objects;

namespace VelroLix
{
	public class ObjectsServiceUpdate
	{
		public readonly List<TypeObjectPair> Objects;
		public readonly List<Action> XmlActions;

		public ObjectsServiceUpdate(List<TypeObjectPair> objects, List<Action> xmlActions)
		{
			Objects = objects;
			XmlActions = xmlActions;
		}
	}
}
