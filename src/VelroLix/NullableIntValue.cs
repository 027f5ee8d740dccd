/*
 * Editor-creatable asset holding an int that may also be null.
 */
namespace VelroLix
{
    using UnityEngine;
    
    [CreateAssetMenu(fileName = "NullableIntValue", menuName = "ElteDex/Values/Simple/NullableIntValue")]
    public class NullableIntValue : ValueBase<int?>
    {
        
    }
}
