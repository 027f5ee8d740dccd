/*
 * Toggles the specs button. SetModel shows it only for editable profiles, SetActiveSpecs sets it
 * directly, and whichever runs last wins.
 */
using UnityEngine;

namespace VelroLix.CharacterInfo
{
    internal class CharacterInfoView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _specsButtonGO;

        internal void SetModel(CharacterInfoModel model)
        {
            _specsButtonGO.SetActive(!model.UserInfo.ReadOnly);
        }

        internal void SetActiveSpecs(bool value)
        {
            _specsButtonGO.SetActive(value);
        }
    }
}
