/*
 * Editor-creatable asset holding a Rect through ValueBase storage.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "RectValue", menuName = "ElteDex/Values/Simple/RectValue")]
    public class RectValue : ValueBase<Rect>
    {
    }
}
