/*
 * Fetches and deserializes the pet's XML data, sends item action requests to the main host, and
 * loads remote avatar textures into UI images. Service references are resolved in Awake, so the
 * other methods rely on Awake having run first; results reach callers only through callbacks.
 */
using System;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using Prividex.Code.Abstractions.TexturesFactory;

namespace ZenbeRix.Pet.Scripts
{
    public class PetPaperdollDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider;
        private IStaticsHostUrlProvider _staticsProvider;
        private XmlDataProvider xmlProvider;
        private ITexturesFactory texturesFactory;
        
        protected override void Awake()
        {
            base.Awake();
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            texturesFactory = Convergence.Ask<ITexturesFactory>();
        }

        #region XML

        /// <summary>
        /// Deserializes the whole response into PetData with XmlSerializer and passes it to
        /// handler; a failed fetch goes to HandleError, which only logs, so handler is not called.
        /// </summary>
        internal void LoadPetData(Action<PetXmlStructures.PetData> handler)
        {
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/persxml.php?mode=pet", xDocument =>
            {
                var deserializer = new System.Xml.Serialization.XmlSerializer(typeof(PetXmlStructures.PetData));
                var data = (PetXmlStructures.PetData)deserializer.Deserialize(xDocument.CreateReader());
                handler.Invoke(data);
            }, HandleError, false);
        }
        
        public void OpenPetInfo(long id)
        {
        }
        
        /// <summary>
        /// Shows the global preloader while the request runs and closes it on both success and
        /// failure. The link is appended to the main host URL followed by "&amp;acnt=1", so it
        /// should already carry a query string. On failure OnComplete is not called and a localized
        /// connection error is shown.
        /// </summary>
        public void SendAction(IItemModel itemModel, IItemActionData actionData, Action<XDocument> OnComplete)
        {
            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + actionData.Link + "&acnt=1", xDocument =>
            {
                Convergence.Ask<IGlobalPreloader>().LoadEnd();
                OnComplete?.Invoke(xDocument);
            }, error =>
            {
                Convergence.Ask<IGlobalPreloader>().LoadEnd();
                Convergence.Ask<IMessageDisplay>().ShowMessage(
                    Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
            }, false);
        }
        
        #endregion

        #region Assets

        public void LoadTextureData(Image img, string path)
        {
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, texture =>
            {
                // The image may be destroyed before the texture arrives. The sprite spans the full
                // texture, pivots at its center and uses 1 pixel per unit.
                if (img != null)
                {
                    img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                    img.gameObject.SetActive(true);
                }
            });
        }

        #endregion

        private void HandleError(string error)
        {
            Debug.LogError("Questlog: XML document  failed to load, sorry. " + error);
        } 
    }
}
