/*
 * Keeps link-search settings on a component and a static FindLinks helper, but both the
 * component's find and FindLinks only log an error, and FindLinks returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VelroLix
{
    public class LinksFinder : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.Object _whatToFind;

        [SerializeField]
        UnityEngine.Object[] _ignoreObjects;

        [SerializeField]
        McPtr _findAllLinks = new McPtr()
            {
                BackgroundColor = Color.yellow * 0.3f,
                ButtonWidth = 160f,
                ContentColor = Color.white,
            };
        private void find()
        {
            Debug.LogError("[LinksFinder] It not suposed to work outside of Unity Editor.");
        }
    }
    public static class LinksFinderUtil
    {
        /// <summary>
        /// Every argument is ignored, so callers get null and must handle it before enumerating.
        /// </summary>
        public static IEnumerable<UnityEngine.Object> FindLinks(UnityEngine.Object targetToFind, McPtr ptr= null, params UnityEngine.Object[] ignoreObjects)
        {
            Debug.LogError("[FindableScriptableObject] find was called. This works only in editor.");
            return null;
        }
    }
}
