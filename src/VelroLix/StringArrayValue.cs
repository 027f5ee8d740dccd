/*
 * Editor-creatable asset holding an array of strings via ValueBase.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "StringArrayValue", menuName = "ElteDex/Values/Simple/StringArrayValue")]
    public class StringArrayValue : ValueBase<string[]>
    {
        
    }
}
