/*
 * Fetches the drill list XML from DrillListUrl and deserializes its root into a DrillDataRoot,
 * which is handed to the caller's handler. Every IUIBlocker is blocked for the whole request.
 * Awake must have run before LoadDrillData, because the loader is resolved there.
 */
using System;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Utils;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Abstractions.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.Data
{
    internal class DrillDataProvider : ConvergedMonoBehaviour
    {
        private IXmlLoader xmlLoader;

        protected override void Awake()
        {
            base.Awake();
            xmlLoader = Convergence.Ask<IXmlLoader>();
        }
        public void LoadDrillData(Action<DrillDataRoot> handler)
        {
            // The paths provider is asked for on every call rather than cached in Awake.
            var paths = Convergence.Ask<DrillPathsProvider>();
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            // UI stays blocked until the reply arrives; on the error path it unblocks and then
            // throws.
            xmlLoader.FetchAsync(paths.DrillListUrl,
                xDocument =>
                {
                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                    // Unblocking happens before deserializing, so if deserialization throws, the
                    // UI is not left blocked.
                    var root = XmlSerialization.Deserialize<DrillDataRoot>(xDocument.Root);
                    handler.Invoke(root);
                },
                error =>
                {
                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                    throw new Exception($"Could not load drill data, sorry. Error: {error}");
                },
                false);
        }
    }
}
