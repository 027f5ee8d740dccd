/*
 * Editor-creatable asset holding a Transform reference via ValueBase.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "TransformValue", menuName = "ElteDex/Values/Simple/TransformValue")]
    public class TransformValue : ValueBase<Transform>
    {
    }
}
