/*
 * Editor-creatable asset storing a Gender value through ValueBase, with no added behaviour.
 */
namespace VelroLix
{
    using UnityEngine;
    
    [CreateAssetMenu(fileName = "GenderValue", menuName = "ElteDex/Values/Simple/GenderValue")]
    public class GenderValue : ValueBase<Gender>
    {
        
    }
}
