/*
 * Wraps the slot server calls. Each typed load builds a query on the slot script, puts the main
 * host in front, fetches the XML and deserializes the whole document into the requested structure
 * before calling the handler. The exit signal skips deserializing and passes back the raw root
 * element. Chip pictures come from the statics host and are stored as sprites keyed by chip id,
 * and ReturnTexture hands a texture back to the shared factory. Failed fetches are only logged.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using UnityEngine;

namespace ZenbeRix.SlotAndBonuses.Scripts
{
    /// <summary>
    /// The slots' requests to the main host (xml/slotsxml.php: the machine, a spin, the combinations, the daily bonus),
    /// the exit link, and the chips' pictures from the statics host.
    /// </summary>
    public class SlotsAndBonusesDataProvider : ConvergedMonoBehaviour
    {
        /// <summary>
        /// The path is relative to the main host. Each typed query adds its t parameter, so a spin
        /// at multiplier 5 asks for xml/slotsxml.php?t=roll&amp;mult=5.
        /// </summary>
        private const string Script = "xml/slotsxml.php";

        /// <summary>
        /// Asked anew on each access, not cached in a field.
        /// </summary>
        private string MainHost => Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();

        private XmlDataProvider XmlProvider => Convergence.Ask<XmlDataProvider>();

        public void LoadSlotData(Action<SlotsAndBonusesXmlStructures.SlotData> handler) => Fetch($"{Script}?t=slots", handler);

        public void LoadComboData(Action<SlotsAndBonusesXmlStructures.CombinationsData> handler) => Fetch($"{Script}?t=combo", handler);

        public void LoadDailyBonusData(Action<SlotsAndBonusesXmlStructures.DailyBonusData> handler) => Fetch($"{Script}?t=bonus", handler);

        /// <summary>A spin at the button's multiplier.</summary>
        public void RollSpin(int mult, Action<SlotsAndBonusesXmlStructures.SpinResultData> handler) => Fetch($"{Script}?t=roll&mult={mult}", handler);

        public void SendExitSignal(string link, Action<XElement> handler) =>
            XmlProvider.FetchAsync(MainHost + link, xDocument => handler(xDocument.Root), HandleError, false);

        /// <summary>Loads a chip's picture into the sprites under its id, then calls back.</summary>
        public void LoadTextureData(Dictionary<int, Sprite> sprites, int id, string pic, Action callback)
        {
            var statics = Convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl();
            Convergence.Ask<ITexturesFactory>().GetRemoteTextureAsync(statics + "files/" + pic, texture =>
            {
                // Overwrites any sprite already stored under that id, with the pivot at the
                // picture's centre and one pixel per unit.
                sprites[id] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                callback?.Invoke();
            });
        }

        public void ReturnTexture(Texture2D texture) => Convergence.Ask<ITexturesFactory>().ReturnTextureToFactory(texture);

        /// <summary>
        /// T's XmlRoot must match the reply's root element, or XmlSerializer throws inside the
        /// success callback.
        /// </summary>
        private void Fetch<T>(string query, Action<T> handler) =>
            XmlProvider.FetchAsync(MainHost + query,
                xDocument => handler((T)new XmlSerializer(typeof(T)).Deserialize(xDocument.CreateReader())), HandleError, false);

        private void HandleError(string error)
        {
            Debug.LogError("Slots and Bonuses: XML document failed to load. " + error);
        }
    }
}
