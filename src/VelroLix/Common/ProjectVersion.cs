/*
 * Asset that exposes a version string read from a linked text asset, plus a list of extra paths.
 */
using UnityEngine;

namespace VelroLix.Common
{
    [CreateAssetMenu(fileName = "ProjectVersion", menuName = "ElteDex/ProjectVersion", order = 0)]
    public class ProjectVersion : ScriptableObject
    {
        [Tooltip("Куда-то еще сохранить нннада?")]
        [SerializeField]
        private string[] _copiesPaths;

        [SerializeField]
        private TextAsset _versionText;

        public string Value => _versionText.text;
        /// <summary>
        /// Returns the stored array itself, so callers share it.
        /// </summary>
        public string[] CopiesPaths => _copiesPaths;
    }
}
