/*
 * Editor-creatable asset holding a single string via ValueBase.
 */
namespace VelroLix
{
    using UnityEngine;
    
    [CreateAssetMenu(fileName = "StringValue", menuName = "ElteDex/Values/Simple/StringValue")]
    public class StringValue : ValueBase<string>
    {
        
    }
}
