/*
 * Loads the time-bonus promo feed. It gives its request path to the RawModelLoaderController base,
 * and LoadModel wraps each deserialized Root into a PromoModel before calling the caller back.
 */
using com.rensavik.Unity.Convergence.Abstractions;
using System;
using VelroLix.XmlModels.Promo;
using UnityEngine;

namespace VelroLix.Promo
{
    public class PromoModelLoaderController : RawModelLoaderController<Root>
    {

        public PromoModelLoaderController(IConvergence convergence, GameObject gameObject) : base("xml/infoxml.php?mode=timebonus", convergence, gameObject)
        {

        }

        public void LoadModel(Action<PromoModel> callback, Action onXmlDeserializationError)
            => LoadRawModel(rawModel => callback.Invoke(new PromoModel(rawModel)),
                            onXmlDeserializationError,
                            "",
                            false);
    }
}
