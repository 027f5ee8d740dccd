/*
 * Builds directory URLs for item images, backgrounds and videos by appending "files/" to the
 * statics host URL; all three return the same directory. The host provider is looked up in Start.
 * Calling any getter before this component's Start has run finds staticsHostUrlProvider still
 * null.
 */
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    class ItemPathsProvider : MonoBehaviour, IItemPathsProvider
    {
        private IStaticsHostUrlProvider staticsHostUrlProvider;

        #region CONVERGENCE

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        private void Start()
        {
            staticsHostUrlProvider = MainConvergence.Ask<IStaticsHostUrlProvider>();
        }

        #endregion

        public string GetPathToImagesDirectory()
        {
            // "files/" is appended directly, so the host URL must end with "/": "<host>/" gives
            // "<host>/files/".
            return $"{staticsHostUrlProvider.GetStaticsHostUrl()}files/";
        }

        public string GetPathToBackgroundsDirectory()
        {
            return $"{staticsHostUrlProvider.GetStaticsHostUrl()}files/";
        }

        public string GetPathToVideosDirectory()
        {
            return $"{staticsHostUrlProvider.GetStaticsHostUrl()}files/";
        }
    }
}
