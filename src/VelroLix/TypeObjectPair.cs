/*
 * Pairs an object type from the location XML with a MapObjectsStruct and gives the pair value
 * equality. Two pairs are equal when both parts compare equal under the default comparers, and the
 * hash folds both parts' hashes into a fixed seed by multiply-and-add, so equal pairs hash alike.
 */
using System.Collections.Generic;

namespace VelroLix
{
	public class TypeObjectPair
	{
		public readonly VelroLix.XmlModels.Location.Objects.Type Type;
		public readonly MapObjectsStruct Object;

		public TypeObjectPair(VelroLix.XmlModels.Location.Objects.Type type, MapObjectsStruct @object)
		{
			Type   = type;
			Object = @object;
		}

		public override string ToString() =>
			$"Object: id={Object.Id}, name={Object.Name}, description={Object.Description}; Type: id={Type.Id}, Title:{Type.Title}";

		public override bool Equals(object obj)
		{
			var other = obj as TypeObjectPair;
			return other != null
			       && EqualityComparer<VelroLix.XmlModels.Location.Objects.Type>.Default.Equals(Type, other.Type)
			       && EqualityComparer<MapObjectsStruct>.Default.Equals(Object, other.Object);
		}

		public override int GetHashCode()
		{
			int hash = 1605498703;
			hash = hash * -1521134295 + EqualityComparer<VelroLix.XmlModels.Location.Objects.Type>.Default.GetHashCode(Type);
			hash = hash * -1521134295 + Object.GetHashCode();
			return hash;
		}
	}
}
