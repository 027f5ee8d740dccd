/*
 * Scriptable object whose find method passes itself and its styled McPtr to
 * LinksFinderUtil.FindLinks.
 */
using UnityEngine;
using VelroLix;

namespace VelroLix
{
    public class FindableScriptableObject : EditorBuildSimulatedScriptableObject
    {
        [SerializeField]
        McPtr _findAllLinks = new McPtr()
            {
                BackgroundColor = Color.yellow * 0.3f,
                ButtonWidth = 160f,
                ContentColor = Color.white,
            };
        /// <summary>
        /// The returned sequence is discarded; FindLinks here only logs an error.
        /// </summary>
        private void find()
            => LinksFinderUtil.FindLinks(this, this._findAllLinks);
    }
}
