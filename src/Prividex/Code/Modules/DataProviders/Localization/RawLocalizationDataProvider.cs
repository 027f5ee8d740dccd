/*
 * Downloads a localization XML document from the main host and answers "branch.key" lookups from
 * it, caching each answer. ReadyUp waits for the hostname provider if it is not ready yet, then
 * FetchLocalizationFile resets the cache, builds the URL and starts an asynchronous fetch.
 * HandleDataReady stores the document, sets IsReady and raises OnReady. GetLocalizedString needs
 * FetchLocalizationFile to have run first, because the cache is created there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace Prividex.Code.Modules.DataProviders.Localization
{
    internal class RawLocalizationDataProvider : ConvergedMonoBehaviour, IRawLocalizationDataProvider, IMustReadyOnApplicationStart
    {
        public XDocument RawLocalizationData { get; private set; }

        public event Action OnReady;
        public bool IsReady { get; private set; }

        private Dictionary<string, string> dictionary;
        private IMainHostNameProvider hostnameProvider;

        public void ReadyUp()
        {
            hostnameProvider = Convergence.Ask<IMainHostNameProvider>();
            
            if (hostnameProvider.IsReady)
            {
                FetchLocalizationFile();
            }
            else
            {
                hostnameProvider.OnReady += FetchLocalizationFile;
            }
        }

        private void HandleDataReady(XDocument data)
        {
            RawLocalizationData = data;

            IsReady = true;
            
            OnReady?.Invoke();
        }

        public string GetLocalizedString(string key)
        {
            string result;

            // On a cache miss, "menu.title" splits into branch "menu" and id "title". The result
            // is the text of the first child of the root's "menu" element whose id attribute is
            // "title".
            if (!dictionary.TryGetValue(key, out result))
            {
                var keys = key.Split('.');
                
                if (keys.Length != 2)
                    throw new Exception($"Unsupported localized string format '{key}', sorry. Format should be: 'branch.key'.");

                var branch = keys[0];
                var key1 = keys[1];
                
                result = RawLocalizationData?.Root
                    ?.Element(branch)
                    ?.Elements()
                    .FirstOrDefault(element => element.Attribute("id")?.Value == key1)
                    ?.Value;
                
                // A key with no matching element falls back to the key itself, and that fallback
                // is cached too. This includes lookups made before the document arrives, which
                // keep returning the key until the next fetch resets the cache.
                if (result == null)
                    result = key;

                dictionary.Add(key, result);
            }

            return result;
        }

        private void FetchLocalizationFile()
        {
            dictionary = new Dictionary<string, string>();

            var hostname = hostnameProvider.GetMainHostUrl();
            
            // The random rnd value makes each request URL differ, for example
            // "...fl_locale.xml?rnd=48213".
            var uri = string.Format(
                "{0}files/admin/localization/xml/ru/fl_locale.xml?rnd={1}",
                hostname,
                UnityEngine.Random.Range(1, int.MaxValue)
            );

            // A failed load throws from the error callback instead of marking the provider ready.
            Convergence.Ask<XmlDataProvider>().FetchAsync(
                uri, 
                HandleDataReady, 
                error => { throw new Exception("Fatal error: could not load Localizations file, sorry. Error was: " + error); }, 
                true
            );
        }
    }
}
