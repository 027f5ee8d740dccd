/*
 * Supplies the BattleSpecColumn that BattleSpecsCompound.SetNewOrder reads to choose the sort
 * column.
 */
using UnityEngine;

namespace VelroLix.CharacterInfo.Specs
{
    public class BattleSpecColumnHolder : MonoBehaviour
    {
        [SerializeField]
        private BattleSpecColumn _column;


        public BattleSpecColumn Column => _column;
    }
}
