/*
 * Loads the promotional icons feed. The base RawModelLoaderController gets the request path, and
 * LoadModel wraps each deserialized PromoIconsRoot into a PromotionalIconsModel.
 * PromotionalIconsCompound calls LoadRawModel directly instead and builds the model itself.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using System;
using ZenbeRix.PromoIcons.Scripts;
using UnityEngine;

namespace VelroLix.PromotionalIcons
{
    public class PromotionalIconsModelLoaderController : RawModelLoaderController<PromoIconsRoot>
    {
        
        public PromotionalIconsModelLoaderController(IConvergence convergence, GameObject gameObject) : base("xml/promotional.php", convergence, gameObject)
        {

        }

        public void LoadModel(Action<PromotionalIconsModel> callback, System.Action onXmlDeserializationError, bool logXml = false)
            => LoadRawModel(rawModel => callback.Invoke(new PromotionalIconsModel(rawModel)),
                            onXmlDeserializationError,
                            string.Empty,
                            logXml);
    }
}
