/*
 * Editor-creatable asset holding a GameObject reference through ValueBase's stored field.
 */
namespace VelroLix
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "GameObjectValue", menuName = "ElteDex/Values/Simple/GameObjectValue")]
    public class GameObjectValue : ValueBase<GameObject>
    {
    }
}
