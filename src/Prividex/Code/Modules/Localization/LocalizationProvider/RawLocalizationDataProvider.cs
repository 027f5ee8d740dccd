/*
 * Registers itself with the convergence on Awake. When ReadyUp is called, it waits until both the
 * host name provider and the game model provider are ready, then fetches the localization XML from
 * the host URL joined to the model's relative link. A successful fetch stores the document, sets
 * IsReady and raises OnReady. Keys of the form "branch.key" are resolved against that document and
 * memoized, misses included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine;

namespace Prividex.Code.Modules.Localization.LocalizationProvider
{
    internal class RawLocalizationDataProvider : MonoBehaviour, IRawLocalizationDataProvider, IMustReadyOnApplicationStart, IReady, Prividex.Code.Common.Abstractions.IRawLocalizationDataProvider
    {
        [SerializeField] private AbstractConvergence convergence;
        public XDocument RawLocalizationData { get; private set; }
        public event Action OnReady;
        public bool IsReady { get; private set; }
        /// <summary>
        /// Cache of resolved keys, created only when the fetch starts, so lookups must not come
        /// before that.
        /// </summary>
        private Dictionary<string, string> dictionary;

        private void Awake()
        {
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        public void ReadyUp()
        {
            var hostnameProvider = convergence.Ask<IMainHostNameProvider>();
            var gameModelProvider = convergence.Ask<IGameModelProvider>();
            // AttemptNow can be reached from both immediate checks and both OnReady subscriptions,
            // so this flag keeps the fetch to one start.
            var started = false;
            
            void AttemptNow()
            {
                // Whichever dependency becomes ready last triggers the fetch. If the host is ready
                // and the model is not, the first call returns, and the model's later OnReady call
                // runs the fetch.
                if (started || !hostnameProvider.IsReady || !gameModelProvider.IsReady)
                    return;
                started = true;
                
                dictionary = new Dictionary<string, string>();
                var mainHostUrl = hostnameProvider.GetMainHostUrl();
                var relativeLocalizationLink = gameModelProvider.GetGameModel().LocalizationLink;
                // Plain concatenation: host "A/" plus link "b.xml" gives "A/b.xml", so any
                // separator must come from the two parts.
                var fullLocalizationLink = mainHostUrl + relativeLocalizationLink;
                // A failed load throws from the error callback instead of leaving the provider not
                // ready.
                convergence.Ask<IXmlLoader>().FetchAsync(
                    fullLocalizationLink, 
                    HandleDataReady, 
                    error => throw new Exception("Fatal error: could not load Localizations file, sorry. Error was: " + error),
                    true,
                    true
                    );
            }
            
            if(hostnameProvider.IsReady)
                AttemptNow();
            else
                hostnameProvider.OnReady += AttemptNow;

            if(gameModelProvider.IsReady)
                AttemptNow();
            else
                gameModelProvider.OnReady += AttemptNow;
        }

        /// <summary>
        /// IsReady and OnReady follow the assignment, so listeners can already read
        /// RawLocalizationData.
        /// </summary>
        private void HandleDataReady(XDocument data)
        {
            RawLocalizationData = data;
            IsReady = true;
            OnReady?.Invoke();
        }
        
        /// <summary>
        /// When nothing is found, the key itself is returned, so a missing entry shows as
        /// "branch.key".
        /// </summary>
        public string GetLocalizedString(string key) => GetLocalizedStringOrNull(key) ?? key;

        public string GetLocalizedStringOrNull(string key)
        {
            // The cache also holds null for keys that were not found, so repeated misses skip the
            // XML search.
            if (dictionary.TryGetValue(key, out var retVal))
                return retVal;
            
            var parts = key.Split('.');
            // Exactly one dot is required: "menu.start" passes, while "menu" or "a.b.c" throws.
            if (parts.Length != 2)
                throw new Exception(
                    "Unsupported localized string format '" + key + "', sorry. Format should be: 'branch.key'.");
            var branch = parts[0];
            var keyInBranch = parts[1];
            // Takes the root's first child element named branch and returns the first of its
            // children whose id attribute equals keyInBranch. A missing level at any step yields
            // null.
            retVal = RawLocalizationData?
                .Root?
                .Element(branch)?
                .Elements()
                .FirstOrDefault(element => element.Attribute("id")?.Value == keyInBranch)?
                .Value;

            dictionary.Add(key, retVal);

            return retVal;
        }
    }
}
