/*
 * Editor-creatable asset holding a float, read via Value, set via Publish.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "FloatValue", menuName = "ElteDex/Values/Simple/FloatValue")]
    public class FloatValue : ValueBase<float>
    {
    }
}
