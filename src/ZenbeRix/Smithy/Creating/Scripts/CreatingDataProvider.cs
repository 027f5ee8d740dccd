/*
 * Requests item-creation data from the game server as XML and loads the pictures shown for it.
 * Awake resolves every service from Convergence, and each other method relies on those fields. A
 * request method builds a query URL on the main host and calls XmlDataProvider.FetchAsync. The
 * returned XDocument is then either deserialized with XmlSerializer into one of the
 * CreatingXmlStructures types or passed on as its root element. Load failures are passed to
 * HandleError. LoadTextureData picks a per-platform picture path and, from its extension, shows it
 * as a sprite or plays it as a sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.Serialization;
using ZenbeRix.Smithy.Exchange.Scripts;
using ZenbeRix.Smithy.Reforging;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.PvrSequence.Abstractions;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using RuntimePlatform = UnityEngine.RuntimePlatform;

namespace ZenbeRix.Smithy.Creating.Scripts
{
    /// <summary>
    /// Holds no per-request state; each request hands its result only to the handler passed in.
    /// </summary>
    public class CreatingDataProvider : ConvergedMonoBehaviour
    {
        private ITexturesFactory texturesFactory;

        private IMainHostNameProvider mainProvider;
        private IStaticsHostUrlProvider _staticsProvider;

        private XmlDataProvider basicProvider;

        /// <summary>
        /// base.Awake runs before the lookups. Until this method has run, every service field is
        /// null, and calling any load or texture method throws a NullReferenceException.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            texturesFactory = Convergence.Ask<ITexturesFactory>();

            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            _staticsProvider = Convergence.Ask<IStaticsHostUrlProvider>();

            basicProvider = Convergence.Ask<XmlDataProvider>();
        }

        /// <summary>
        /// mode_type=1 asks for start data with no item attached. LoadCreatingInfoByItem sends
        /// mode_type=2 together with an item id.
        /// </summary>
        public void LoadCreatingInfo(Action<CreatingXmlStructures.CreatingInfoRoot> handler)
        {
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/create_item.php?mode=start&mode_type=1",
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(CreatingXmlStructures.CreatingInfoRoot));
                    var info = (CreatingXmlStructures.CreatingInfoRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(info);
                }, HandleError, false);
        }

        /// <summary>
        /// The id is appended without escaping, so it must already be safe inside a query string.
        /// </summary>
        public void LoadCreatingInfoByItem(string id, Action<CreatingXmlStructures.CreatingInfoRoot> handler)
        {
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/create_item.php?mode=start&mode_type=2&uitem=" + id,
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(CreatingXmlStructures.CreatingInfoRoot));
                    var info = (CreatingXmlStructures.CreatingInfoRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(info);
                }, HandleError, false);
        }

        /// <summary>
        /// This response's root element is "items", unlike the "root" used by the other requests.
        /// That is why it is deserialized into BackpackItemsRoot2, and only its item list reaches
        /// the handler.
        /// </summary>
        public void LoadCreatingInfoBySlot(int slotId, Action<List<FullItemData>> handler)
        {
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/create_item.php?mode=get_items&slot_id=" + slotId,
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(CreatingXmlStructures.BackpackItemsRoot2));
                    var info = (CreatingXmlStructures.BackpackItemsRoot2)serializer.Deserialize(xDocument.CreateReader());
                    handler(info.Items);
                }, HandleError, false);
        }

        /// <summary>
        /// Uses a different server path from the create_item.php requests but still passes only the
        /// item list to the handler.
        /// </summary>
        public void LoadBackpackItems(Action<List<FullItemData>> handler)
        {
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_upgrade&submode=give_items",
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(CreatingXmlStructures.BackpackItemsRoot));
                    var info = (CreatingXmlStructures.BackpackItemsRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(info.Items);
                }, HandleError, false);
        }

        public void CheckItemTitle(string title, string description, Action<XElement> handler)
        {
            // Title and description are escaped before going into the query string, so an '&' or
            // '#' in either stays part of its value.
            basicProvider.FetchAsync(
                mainProvider.GetMainHostUrl() + "xml/create_item.php?mode=check_title&title=" + Uri.EscapeDataString(title) + "&description=" +
                Uri.EscapeDataString(description), xDocument => { handler(xDocument.Root); }, HandleError, false);
        }

        /// <summary>
        /// The raw root element goes to the handler, which is left to read whatever the server put
        /// in it.
        /// </summary>
        public void CheckAura(int slot, Action<XElement> handler)
        {
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/create_item.php?mode=aura_check&slot=" + slot,
                xDocument => { handler(xDocument.Root); }, HandleError, false);
        }

        public void LoadAuraDatas(int slot, Action<CreatingXmlStructures.AuraRoot> handler)
        {
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/create_item.php?mode=aura_change&slot=" + slot,
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(CreatingXmlStructures.AuraRoot));
                    var info = (CreatingXmlStructures.AuraRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(info);
                }, HandleError, false);
        }

        /// <summary>
        /// An itemId of "-1" means no item, and the uitem parameter is left out. For example,
        /// modType 1, slot 3, lvl 10 and "-1" produce
        /// "xml/create_item.php?mode=stats&amp;mode_type=1&amp;slot=3&amp;level=10". An itemId of
        /// "55" adds "&amp;uitem=55".
        /// </summary>
        public void LoadCreatingData(int modType, int slot, int lvl, string itemId,
            Action<CreatingXmlStructures.CreatingDataRoot> handler)
        {
            string url = "xml/create_item.php?mode=stats&mode_type=" + modType + "&slot=" + slot + "&level=" + lvl;
            if (itemId != "-1")
                url = url + "&uitem=" + itemId;

            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + url,
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(CreatingXmlStructures.CreatingDataRoot));
                    var info = (CreatingXmlStructures.CreatingDataRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(info);
                }, HandleError, false);
        }

        /// <summary>
        /// The ids travel in a dictionary under the key "art_arr" instead of the query string. This
        /// call uses the FetchAsync overload that takes no HandleError callback.
        /// </summary>
        public void LoadArtInfo(string ids, Action<List<FullItemData>> handler)
        {
            var d = new Dictionary<string, string> { { "art_arr", ids } };

            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/artxml.php", d,
                xDocument =>
                {
                    var serializer = new XmlSerializer(typeof(ReforgingXmlStructures.ArtsRoot));
                    var info = (ReforgingXmlStructures.ArtsRoot)serializer.Deserialize(xDocument.CreateReader());
                    handler(info.Items);
                });
        }

        public void GetPriceWithRunes(float price, Action<int> handler)
        {
            // The float is formatted with the invariant culture, so the server always gets a dot
            // as decimal separator, e.g. "12.5". The response must hold a "price" element with an
            // integer, or Convert throws inside the callback.
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + "xml/create_item.php?mode=rune&fprice=" + price.ToString(CultureInfo.InvariantCulture),
                xDocument => { handler(Convert.ToInt32(xDocument.Root.Element("price").Value)); }, HandleError, false);
        }

        // бабки за крафт
        public void Pay(int modType, int slot, int level, int crystalPrice, int artPrice, int discountId, string newStats, string newIcon, string title, string desc, string item, int auraRule, bool saveIncr, long[] gemesIds, Action<XElement> handler)
        {
            // Both texts are sanitized first and then have any '<' and '>' removed, so neither
            // character reaches the server.
            title = InputSanitization.Sanitize(title);
            desc = InputSanitization.Sanitize(desc);

            title = title.Replace("<", "").Replace(">", "");
            desc = desc.Replace("<", "").Replace(">", "");

            // newStats and newIcon go into the query unescaped, so they must already be URL-safe.
            // Title and description are escaped below.
            string url = "xml/create_item.php?mode=save&mode_type=" + modType + "&slot=" + slot + "&level=" + level + "&price_cry=" + crystalPrice + "&price_art=" + artPrice + "&discount=" + discountId + "&new_chrs=" + newStats + "&pic=" + newIcon;
            // Title and description are checked after sanitizing, so a text that ends up empty is
            // left out of the query entirely.
            if (!string.IsNullOrEmpty(title))
                url = url + "&title=" + Uri.EscapeDataString(title);

            if (!string.IsNullOrEmpty(desc))
                url = url + "&description=" + Uri.EscapeDataString(desc);

            if(item != "-1")
                url = url + "&uitem=" + item;

            // A negative auraRule leaves the rule parameter out; zero and above are sent.
            if (auraRule >= 0)
                url = url + "&rule=" + auraRule;

            // save_incr is always sent, as 1 for true and 0 for false.
            url = url + "&save_incr=" + (saveIncr ? 1 : 0);

            // An empty array sends no geminfo at all; ids {4, 9} add "&geminfo=4,9". A null array
            // throws here at the Length check.
            if(gemesIds.Length > 0)
                url = url + "&geminfo=" + String.Join(",", gemesIds);
            
            basicProvider.FetchAsync(mainProvider.GetMainHostUrl() + url,
                xDocument => { handler(xDocument.Root); }, HandleError, false);
        }

        /// <summary>
        /// Looks up the purchase mediator from Convergence on each click rather than keeping it
        /// from Awake.
        /// </summary>
        public void BuyPremClick()
        {
            Convergence.Ask<IPurchaseUIMediator>().GoToPayments();
        }

        /// <summary>
        /// Selects the picture path for the running platform; any platform not listed throws before
        /// anything loads. The ".png" test comes before ".pvr", and anything that matches neither
        /// is treated as a sequence description.
        /// </summary>
        public void LoadTextureData(RawImage raw, Image img, CreatingXmlStructures.Picture data)
        {
            string path;

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    path = data.ImgAndroid;
                    break;
                case RuntimePlatform.IPhonePlayer:
                    path = data.ImgIos;
                    break;
                case RuntimePlatform.WebGLPlayer:
                    path = data.ImgWebgl;
                    break;

                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.LinuxEditor:
                    path = data.ImgDesktop;
                    break;

                default:
                    throw new Exception(String.Format(
                        "Application platform '{0}' is not supported, sorry.", Application.platform));
            }

            // IndexOf(...) > 0 only matches when the extension appears after the first character,
            // and anywhere in the path. So "a.png" goes to LoadTextureData2, while a path starting
            // with ".png" falls through to the later checks.
            if (path.IndexOf(".png") > 0)
            {
                LoadTextureData2(img, path);
            }
            else if (path.IndexOf(".pvr") > 0)
            {
                texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + "files/" + path, (texture) =>
                {
                    // img is checked when the texture arrives, not when the request starts. If the
                    // Image is destroyed while the download runs, Unity's null comparison skips
                    // the assignment.
                    if (img != null)
                    {
                        // The sprite covers the whole texture, pivots at its centre and uses one
                        // pixel per unit. SetNativeSize then sizes the Image to the texture's
                        // pixel dimensions.
                        img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                        img.SetNativeSize();
                        img.enabled = true;
                    }
                }, (string)null);
            }
            else
            {
                // Only the first ".xml" match matters here, since Replace swaps every occurrence,
                // e.g. "fx/a.xml" becomes "fx/a.json".
                path = path.Replace(".xml", ".json");

                // raw's GameObject must carry an AbstractPvrSequence component; without one,
                // pvrseq is null and the next line throws.
                AbstractPvrSequence pvrseq = raw.gameObject.GetComponent<AbstractPvrSequence>();

                // The RawImage is only enabled once playback starts, so it does not show anything
                // before the first frame.
                pvrseq.OnPlayStart += () => raw.enabled = true;

                pvrseq.PlayFromUrl(_staticsProvider.GetStaticsHostUrl() + "files/" + path, 15);
            }
        }
        
        /// <summary>
        /// Same sprite setup as the .pvr branch above, called with a path relative to the statics
        /// host's "files/" folder.
        /// </summary>
        public void LoadTextureData2(Image img, string path)
        {
            texturesFactory.GetRemoteTextureAsync(_staticsProvider.GetStaticsHostUrl() + "files/" + path, (texture) =>
            {
                if (img != null)
                {
                    img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height),
                        new Vector2(0.5f, 0.5f), 1f);
                    img.SetNativeSize();
                    img.enabled = true;
                }
            });
        }

        /// <summary>
        /// Only logs the error. The handler passed to the failed request is never called, so the
        /// caller gets no callback on failure.
        /// </summary>
        private void HandleError(string error)
        {
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
}
