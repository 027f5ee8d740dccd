/*
 * Fetches the smile catalogue as XML and starts playback of single smile animations.
 * LoadSmilesData builds the URL from the main host, deserializes the reply into SmilesDataRoot and
 * passes it to the caller. LoadSmile picks the asset path for the running platform and plays it
 * from the statics host through the given sequence component. The three providers are resolved in
 * Awake, so both loads need Awake to have run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Xml;
using Prividex.Code.Common.Interfaces;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.PvrSequence.Abstractions;

namespace ZenbeRix.Common.Smiles.Scripts
{
    public class SmilesDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider;

        private IStaticsHostUrlProvider _staticsProvider;

        private XmlDataProvider basicProvider;

        protected override void Awake()
        {
            base.Awake();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            basicProvider = Convergence.Ask<XmlDataProvider>();
            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
        }

        public void LoadSmilesData(Action<SmilesDataRoot> handler)
        {
            // Errors are routed to HandleError, which only logs and does not call the handler.
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/smiles.php", xDocument =>
            {
                var serializer = new XmlSerializer(typeof(SmilesDataRoot));
                var xmlData = (SmilesDataRoot)serializer.Deserialize(xDocument.CreateReader());
                handler.Invoke(xmlData);
            }, HandleError, false);
        }

        public void LoadSmile(RawImage raw, AbstractPvrSequence pvr, Smile data)
        {
            string url;
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    url = data.ImgAndroid;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    url = data.ImgIos;
                    break;
                case RuntimePlatform.WebGLPlayer:
                    url = data.ImgWebgl;
                    break;
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.LinuxEditor:
                case RuntimePlatform.LinuxPlayer:
                    url = data.ImgDesktop;
                    break;
                default:
                    // Any platform not listed above throws here rather than skipping the smile.
                    throw new Exception(String.Format("Application platform '{0}' is not supported, sorry.", Application.platform));

            }
            // For example "smiles/7.xml" becomes "smiles/7.json"; a null path stays null through
            // the null-conditional call.
            url = url?.Replace(".xml", ".json");

            // Only paths containing .webm or .json are played; empty paths and other formats
            // return without touching the image.
            if (string.IsNullOrEmpty(url) || (url.IndexOf(".webm") < 0 && url.IndexOf(".json") < 0))
                return;

            // Shows the image once playback begins; SmilesManager.LoadSmile hides it before
            // calling here, so nothing half-loaded is shown.
            pvr.OnPlayStart += () => raw.enabled = true;
            pvr.PlayFromUrl(_staticsProvider.GetStaticsHostUrl() + url, 15);
        }

        private void HandleError(string error)
        {
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
}
