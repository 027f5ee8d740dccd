/*
 * Fetches locobot actor prototype data as XML from the main host and keeps it for later reads.
 * Awake registers the component with the convergence, which later calls ReadyUp. ReadyUp waits for
 * the host-name provider if it is not ready yet, shows the global preloader and starts the fetch.
 * On success the XML root is deserialized, IsReady is set and OnReady is raised; errors only end
 * the preloader and show a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Prototypes.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Prototypes
{
    internal class PrototypesDataProvider : MonoBehaviour, IPrototypesDataProvider, IMustReadyOnApplicationStart, IReady
    {
        public event Action OnReady;

        [SerializeField]
        private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        public bool IsReady { get; private set; }

        private PrototypesDataRoot prototypesDatasRoot;
        private IGlobalPreloader blocker;

        private void Awake()
        {
            convergence.Register(this);
        }

        public List<LocobotActorPrototypeData> GetLocobotsActorsPrototypesDatas()
        {
            // ToList hands callers a new list, so changing it leaves the stored data alone; before
            // HandleSuccess has run, the root is null and this throws.
            return prototypesDatasRoot.LocobotsActorsPrototypesDatas.ToList();
        }
        
        public void ReadyUp()
        {
            IMainHostNameProvider mainHostNameProvider = convergence.Ask<IMainHostNameProvider>();
            
            if(mainHostNameProvider.IsReady)
            {
                string mainHostUrl = mainHostNameProvider.GetMainHostUrl();
                blocker = convergence.Ask<IGlobalPreloader>();
                blocker?.LoadBegin();
                convergence.Ask<IXmlLoader>().FetchAsync(mainHostUrl + "xml/locobotxml.php?unity", HandleSuccess, HandleError, false);
            }
            else
            {
                // When the host is not ready yet, the same fetch is deferred until its OnReady
                // fires.
                mainHostNameProvider.OnReady += () =>
                {
                    string mainHostUrl = mainHostNameProvider.GetMainHostUrl();
                    blocker = convergence.Ask<IGlobalPreloader>();
                    blocker?.LoadBegin();
                    convergence.Ask<IXmlLoader>().FetchAsync(mainHostUrl + "xml/locobotxml.php?unity", HandleSuccess, HandleError, false);
                };
            }
        }

        private void HandleError(string error)
        {
            // The preloader is ended on both outcomes so it is not left showing; blocker is null
            // when no preloader is registered.
            blocker?.LoadEnd();
            convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessageVerbose(error);
        }

        private void HandleSuccess(XDocument xDocument)
        {
            blocker?.LoadEnd();
            prototypesDatasRoot = XmlSerialization.Deserialize<PrototypesDataRoot>(xDocument.Root);
            // IsReady is set before OnReady, so handlers already see the provider as ready.
            IsReady = true;
            OnReady?.Invoke();
        }
    }
}
