/*
 * ScriptableObject value asset that holds an OnlyLoc XML root model.
 */
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "OnlyLocValue", menuName = "TMagic/Values/Simple/OnlyLocValue")]
    public class OnlyLocValue : ValueBase<XmlModels.OnlyLoc.Root>
    {
    }
}
