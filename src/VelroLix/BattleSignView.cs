/*
 * Shows a battle sign's ally and rival counts as text and applies its accumulated alpha through
 * the IGridObject on the same GameObject.
 */
using UnityEngine;
using TMPro;

namespace VelroLix
{
    public class BattleSignView : MonoBehaviour
    {
        [SerializeField] private TextMeshPro allyCount;
        [SerializeField] private TextMeshPro rivalCount;

        public void UpdateView(BattleSignInfo info)
        {
            allyCount.text  = info.AllyRaceCount.ToString();
            rivalCount.text = info.RivalRaceCount.ToString();

            GetComponent<IGridObject>().SetAlpha(info.SignAlpha);
        }
    }
}
