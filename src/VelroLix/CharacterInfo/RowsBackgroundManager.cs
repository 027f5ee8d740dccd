/*
 * Stripes only active rows, leaving inactive ones out of the count. For example, with row 1
 * inactive, rows 0 and 3 get a background and row 2 does not.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.CharacterInfo
{
    public class RowsBackgroundManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _gos;

        public void Manage()
        {
            int it = 0;
            for (int i = 0; i < _gos.Length; i++)
            {
                if (!_gos[i].activeSelf)
                {
                    continue;
                }

                _gos[i].GetComponent<Image>().enabled = (it++) % 2 == 0;
            }
        }
    }
}
