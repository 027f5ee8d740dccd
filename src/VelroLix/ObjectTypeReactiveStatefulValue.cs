/*
 * Editor-creatable reactive stateful value holding an object Type from the location object XML
 * models.
 */
using VelroLix.XmlModels.Location.Objects;
using UnityEngine;

namespace VelroLix
{
    
	[CreateAssetMenu(fileName = "ObjectTypeReactiveStatefulValue", menuName =  "TMagic/Values/Reactive Stateful/ObjectTypeReactiveStatefulValue")]
	public class ObjectTypeReactiveStatefulValue : ReactiveStatefulValueBase<Type> { }
}
