/*
 * Editor-creatable asset holding an IInGameEditor reference, read and written through ValueBase.
 */
namespace VelroLix
{
    using UnityEngine;
    
    [CreateAssetMenu(fileName = "IInGameEditorValue", menuName = "ElteDex/Values/Simple/IInGameEditorValue")]
    public class IInGameEditorValue : ValueBase<IInGameEditor>
    {
    }
}
