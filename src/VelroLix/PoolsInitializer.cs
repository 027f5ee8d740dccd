/*
 * On Start, calls Initialize with no callback on the Interface of each pool container assigned in
 * the inspector, in array order.
 */
using UnityEngine;

namespace VelroLix
{
    public class PoolsInitializer : MonoBehaviour
    {
        [SerializeField]
        private PoolBaseContainer[] _pools;

        private void Start()
        {
            for (int i = 0; i < _pools.Length; i++)
            {
                _pools[i].Interface.Initialize();
            }
        }
    }
}
