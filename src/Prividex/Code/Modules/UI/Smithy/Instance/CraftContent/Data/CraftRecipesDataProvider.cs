/*
 * Loads the smithy recipe list from the server as XML, deserializes it into a CraftRecipesDataRoot
 * and passes it to the caller's callback. The XML loader is resolved once in Awake, so LoadRecipes
 * can only be used after Awake has run. Every registered UI blocker is blocked when a request
 * starts, and unblocked in both the success and the error callback before anything else happens.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data
{
    internal class CraftRecipesDataProvider : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Resolved in Awake and null before it.
        /// </summary>
        private IXmlLoader xmlLoader;

        protected override void Awake()
        {
            base.Awake();
            xmlLoader = Convergence.Ask<IXmlLoader>();
        }

        /// <summary>
        /// clanMode and afterFinish choose which of four list URLs to use. useClanResources only
        /// adds the craftByClan=1 query parameter.
        /// </summary>
        public void LoadRecipes(bool clanMode, bool useClanResources, bool afterFinish, Action<CraftRecipesDataRoot> handler)
        {
            CraftPathsProvider paths = Convergence.Ask<CraftPathsProvider>();
            // Input stays blocked from here until one of the two fetch callbacks runs.
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            Dictionary<string, string> queryParameters = new Dictionary<string, string>();
            if (useClanResources)
            {
                queryParameters.Add("craftByClan", "1");
            }

            string path = clanMode ? (afterFinish ? paths.ClanRecipesListAfterFinishUrl : paths.ClanRecipesListUrl) : (afterFinish ? paths.RegularRecipesListAfterFinishUrl : paths.RegularRecipesListUrl);
            xmlLoader.FetchAsync(path, queryParameters, xDocument =>
            {
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                // A null document here throws before the handler runs, and the UI stays unblocked.
                CraftRecipesDataRoot dataRoot = XmlSerialization.Deserialize<CraftRecipesDataRoot>(xDocument.Root);
                handler.Invoke(dataRoot);
            }, error =>
            {
                // On a failed request the handler is never called.
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                // The error is both shown to the player and written to the Unity log.
                Debug.LogError("Could not load " + (clanMode ? "clan" : "regular") + " craft recipes, sorry. Error: " + error);
            });
        }
    }
}
