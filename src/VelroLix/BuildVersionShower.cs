/*
 * Shows the project version in a UI text when the component starts, with a leading v.
 */
using VelroLix.Common;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class BuildVersionShower : MonoBehaviour
    {
        [SerializeField]
        private Text _text;

        [SerializeField]
        private ProjectVersion _projectVersion;

        void Start()
        {
            _text.text = "v" + this._projectVersion.Value;     
        }

    }
}
