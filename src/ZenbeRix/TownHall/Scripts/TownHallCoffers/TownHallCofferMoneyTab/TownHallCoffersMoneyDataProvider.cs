/*
 * Sends the coffers requests to the main host. Each public method resolves its services on first
 * use, builds a heraldxml.php query with a t= action and its parameters, and fetches it
 * asynchronously through XmlDataProvider. The caller's callback receives either the response root
 * element or an object deserialized with XmlSerializer. Load failures only reach the log through
 * HandleError. The class also loads remote textures from the statics host into UI images.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace ZenbeRix.TownHall.Scripts.TownHallCoffers.TownHallCofferMoneyTab
{
    /// <summary>
    /// Found by the money compound with GetComponent, so it lives on the same GameObject as that
    /// compound.
    /// </summary>
    public class TownHallCoffersMoneyDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider;
        private IStaticsHostUrlProvider _staticsProvider;
        private XmlDataProvider xmlProvider;
        private ITexturesFactory texturesFactory;
        /// <summary>
        /// Guards the one-time lookup in InitProviders.
        /// </summary>
        private bool isProvidersInited = false;

        /// <summary>
        /// Every public method calls this first, so the services are resolved on first use instead
        /// of in a Unity lifecycle method.
        /// </summary>
        private  void InitProviders()
        {
            if (!isProvidersInited)
            {
                mainProvider = Convergence.Ask<IMainHostNameProvider>();
                _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();
                xmlProvider = Convergence.Ask<XmlDataProvider>();
                texturesFactory = Convergence.Ask<ITexturesFactory>();
                isProvidersInited = true;
            }
        }

        /// <summary>
        /// isReal selects both the action and the parameter name. For example, true, type 2 and 500
        /// give "xml/heraldxml.php?t=setMoneyReal&amp;clanMoneyReal=500&amp;clanMoneyType=2".
        /// </summary>
        public void AddMoneyToClanCoffer(bool isReal, int clanMoneyType, long clanMoney, Action<XElement> handler)
        {
            InitProviders();
            string postfix = "xml/heraldxml.php?t=" +
                             (isReal ? "setMoneyReal" : "setMoney") + (isReal ? "&clanMoneyReal=" : "&clanMoney=") + clanMoney + 
                             "&clanMoneyType=" + clanMoneyType;
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + postfix,
                xDocument =>
                {
                    // The caller gets the raw root element and reads attributes such as error
                    // itself.
                    handler(xDocument.Root);
                },
                HandleError, false);
        }
        /// <summary>
        /// Поставить взносы
        /// </summary>
        /// <param name="entryCrystal"></param>
        /// <param name="entryGold"></param>
        /// <param name="monthlyCrystal"></param>
        /// <param name="monthlyGold"></param>
        /// <param name="handler"></param>
        public void SetFee(long entryCrystal, long entryGold, long monthlyCrystal, long monthlyGold, Action<XElement> handler)
        {
            InitProviders();
            // The $ prefixes have no placeholders, so this is plain concatenation of the four fee
            // values, in the order entry crystal, entry gold, monthly crystal, monthly gold.
            string postfix = $"xml/heraldxml.php?t=clanSaveFees" +
                             $"&clanMoneyRealEntFee=" + entryCrystal + 
                             $"&clanMoneyEntFee=" + entryGold + 
                             $"&clanMoneyRealMonFee=" + monthlyCrystal + 
                             $"&clanMoneyMonFee=" + monthlyGold;
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + postfix,
                xDocument =>
                {
                    handler(xDocument.Root);
                },
                HandleError, false);
        }

        /// <summary>
        /// Получить данные о плательщиках взносов
        /// </summary>
        /// <param name="handler"></param>
        public void GetPayers(Action<TownHallXmlStructures.TownHallPayersDataRoot> handler)
        {
            InitProviders();
            string postfix = "xml/heraldxml.php?t=clanUsersFees";
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + postfix,
                xDocument =>
                {
                    // The whole response document is deserialized into the payers root type before
                    // the handler runs.
                    XmlSerializer serializer = new XmlSerializer(typeof(TownHallXmlStructures.TownHallPayersDataRoot));
                    var result = (TownHallXmlStructures.TownHallPayersDataRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(result);
                },
                HandleError, false);
        }

        /// <summary>
        /// Сохранение нового взноса участника
        /// </summary>
        /// <param name="changes"></param>
        /// <param name="handler"></param>
        public void SetPayers(string changes,Action<XElement> handler)
        {
            InitProviders();
            // changes is appended without URL encoding, so it must already be in the form the
            // server parses.
            string postfix = $"xml/heraldxml.php?t=clanUsersSetFees" +
                             $"&clanListUsersSetFees=" + changes;
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + postfix,
                xDocument =>
                {
                    handler(xDocument.Root);
                },
                HandleError, false);
        }

        /// <summary>
        /// Получить данные о должниках
        /// </summary>
        /// <param name="handler"></param>
        public void GetDebtors(Action<TownHallXmlStructures.TownHallDebtorsDataRoot> handler)
        {
            InitProviders();
            string postfix = "xml/heraldxml.php?t=clanUsersDebts";
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + postfix,
                xDocument =>
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(TownHallXmlStructures.TownHallDebtorsDataRoot));
                    // The whole response document is deserialized into the debtors root type in
                    // the same way as for GetPayers.
                    var result = (TownHallXmlStructures.TownHallDebtorsDataRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(result);
                },
                HandleError, false);
        }
        /// <summary>
        /// Выставление должников
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="handler"></param>
        public void SetDebtors(string ids,Action<XElement> handler)
        {
            InitProviders();
            // ids is appended unencoded, in the same way as changes in SetPayers.
            string postfix = $"xml/heraldxml.php?t=clanUsersDropDebts" +
                             $"&clanListUsersDropDebts=" + ids;
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + postfix,
                xDocument =>
                {
                    handler(xDocument.Root);
                },
                HandleError, false);
        }

        /// <summary>
        /// Fetches path from the statics host and shows it as a sprite with a centred pivot and 1
        /// pixel per unit, resized to its native size.
        /// </summary>
        public void LoadTextureData(Image img,string path)
        {
            InitProviders();
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + path, texture =>
            {
                // Unity's null check also treats a destroyed Image as null, so a texture that
                // arrives after the image is gone is dropped.
                if (img != null )
                {
                    img.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                    img.SetNativeSize();
                    img.enabled = true;
                }
            });
        }
        /// <summary>
        /// Failures are only logged; the caller's handler is never called on this path, so a caller
        /// waiting on it gets no reply.
        /// </summary>
        private void HandleError(string error)
        {
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
}
