using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Tavern.Scripts
{
    /// <summary>
    /// The tavern's requests to the main host (xml/tavernxml.php: the characters present, a character's dialogs, a
    /// dialog's step) and its pictures from the statics host, kept until the window hands them back.
    /// </summary>
    public class TavernDataProvider : ConvergedMonoBehaviour
    {
        private const string Script = "xml/tavernxml.php";

        private readonly List<Texture2D> textures = new List<Texture2D>();

        private string MainHost => Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();

        private XmlDataProvider XmlProvider => Convergence.Ask<XmlDataProvider>();

        public void LoadNpcListData(Action<NpcListDataRoot> handler) =>
            Fetch($"{Script}?t=npcs", handler);

        public void LoadDialogListData(int npcId, Action<DialogListDataRoot> handler) =>
            Fetch($"{Script}?t=dialogs&npc_id={npcId}", handler);

        /// <summary>
        /// A dialog's step: its start, or the step after the answer of that index (-1: none given yet).
        /// </summary>
        public void LoadDialogData(int npcId, int dialogId, int answerIndex, Action<DialogDetailData> handler) =>
            Fetch($"{Script}?t=dialog&npc_id={npcId}&dialog_id={dialogId}" + (answerIndex >= 0 ? $"&answer={answerIndex}" : ""), handler);

        /// <summary>
        /// The character's action, a link relative to the main host.
        /// </summary>
        public void LoadNpcAction(string action, Action<XDocument> handler) =>
            XmlProvider.FetchAsync(MainHost + action, handler, HandleError, false);

        public void SendExitSignal(string link, Action<XElement> handler) =>
            XmlProvider.FetchAsync(MainHost + link, xDocument => handler(xDocument.Root), HandleError, false);

        public void LoadTextureData(Image img, string path)
        {
            var statics = Convergence.Ask<IStaticsHostUrlProvider>().GetStaticsHostUrl();
            Convergence.Ask<ITexturesFactory>().GetRemoteTextureAsync(statics + "files/" + path, texture =>
            {
                textures.Add(texture);
                // The screen may have gone while the picture was loading.
                if (img == null) return;
                img.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
                img.enabled = true;
            });
        }

        public void ReturnAllTextures()
        {
            var factory = Convergence.Ask<ITexturesFactory>();
            textures.ForEach(factory.ReturnTextureToFactory);
            textures.Clear();
        }

        private void Fetch<T>(string query, Action<T> handler) =>
            XmlProvider.FetchAsync(MainHost + query,
                xDocument => handler((T)new XmlSerializer(typeof(T)).Deserialize(xDocument.CreateReader())), HandleError, false);

        private void HandleError(string error)
        {
            Debug.LogError("Tavern: XML document failed to load. " + error);
        }
    }
}
