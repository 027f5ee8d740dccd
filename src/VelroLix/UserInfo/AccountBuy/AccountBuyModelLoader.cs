/*
 * Points the generic raw-model loader at the account-list endpoint and converts each raw Root into
 * an AccountBuyModel before the caller sees it.
 */
using System;
using Prividex.Code.Common;

namespace VelroLix.UserInfo.AccountBuy
{
    using com.rensavik.Unity.Convergence.Abstractions;
    using VelroLix.XmlModels.CharacterInfo.UserInfo.AccountBuy;
    using UnityEngine;

    public class AccountBuyModelLoader : RawModelLoaderController<Root>
    {
        public AccountBuyModelLoader(IConvergence convergence, GameObject gameObject) :
            base("xml/persxml.php?mode=acc", convergence, gameObject) {
        }

        /// <summary>
        /// Each successful load gets a newly built model. Deserialization failures go only to
        /// onXmlDeserializationError, and logXml is passed through unchanged.
        /// </summary>
        public void LoadModel(Action<AccountBuyModel> callback, Action onXmlDeserializationError, bool logXml = false) {
            LoadRawModel(rawModel => callback.Invoke(new AccountBuyModel(rawModel)), onXmlDeserializationError,
                string.Empty, logXml);
        }
    }
}
