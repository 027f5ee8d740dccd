/*
 * Loads the temporary-effects XML through the base raw loader and hands callers a TempEffectsModel
 * built from the Root.
 */
using System;
using Prividex.Code.PrividexLocalization;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.AsyncWebRequester;
using Prividex.Code.Prividex.Code.AsyncWebRequester;
using SolroNex.Extensions;
using UnityEngine;
using VelroLix.XmlModels.TempEffects;
using Root = VelroLix.XmlModels.TempEffects.Root;

namespace VelroLix.TempEffects
{
    public class TempEffectsModelLoaderController :
        RawModelLoaderController<VelroLix.XmlModels.TempEffects.Root>
    {
        public TempEffectsModelLoaderController(IConvergence convergence, GameObject gameObject) :
            base("srv/user/bpxml?mode=timeitems", convergence, gameObject)
        {
        }

        /// <summary>
        /// Wraps the caller's callback so it receives a constructed TempEffectsModel; the
        /// deserialization-error callback and logXml are forwarded unchanged.
        /// </summary>
        public void LoadModel(
            Action<TempEffectsModel> callback,
            Action onXmlDeserializationError,
            bool logXml = false) => base.LoadRawModel(
                rawModel => callback(new TempEffectsModel(rawModel)),
                onXmlDeserializationError,
                string.Empty,
                logXml);
    }
}
