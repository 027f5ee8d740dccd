/*
 * Builds battle chip sprites from remote images. It waits until both the game model and the
 * localization provider are ready, then parses the chips XML from the game model and starts one
 * texture download per chip element. Once every download has succeeded, it packs the textures into
 * one atlas and groups the sprites by battlefield size, indexed by mana kind. chipDatas and
 * textures are parallel lists by element index, and chipElementsCount counts down the downloads
 * still outstanding. IsReady and OnReady fire either at once when there are no chip elements or
 * after packing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using UnityEngine;
using VelroLix;

namespace Prividex.Code.Modules.Battle.Battlefield
{
    internal class BattleChipsAtlassing : ConvergedMonoBehaviour, IMustReadyOnApplicationStart
    {
        /// <summary>
        /// Per-chip record; Sprite stays null until the atlas is packed.
        /// </summary>
        private class ChipData
        {
            internal BattlefieldSizes Size { get; set; }
            internal byte ManaKind { get; set; }
            internal Sprite Sprite { get; set; }
        }

        /// <summary>
        /// Starts as the number of chip elements and is decremented by each successful download, so
        /// zero means all textures have arrived.
        /// </summary>
        private int chipElementsCount;
        private List<ChipData> chipDatas;
        private List<Texture2D> textures;
        private Dictionary<BattlefieldSizes, Sprite[]> chipSprites;
        private IRawLocalizationDataProvider localization;

        /// <summary>
        /// Returns a new list each call. chipSprites is null until packing finishes, and a size
        /// with no chips is absent, so either case throws here.
        /// </summary>
        internal List<Sprite> GetChipSprites(BattlefieldSizes size) => chipSprites[size].ToList();

        #region IMustReadyOnApplicationStart

        public event Action OnReady;
        public bool IsReady { get; private set; }

        public void ReadyUp()
        {
            IGameModelProvider gameModelProvider = Convergence.Ask<IGameModelProvider>();
            if (gameModelProvider.IsReady)
            {
                // localization is still null at this point, so this call returns early through the
                // guard in Execute; the real run comes from the check below or from an OnReady
                // event.
                Execute();
            }
            else
            {
                gameModelProvider.OnReady += Execute;
            }
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            if (localization.IsReady)
            {
                Execute();
            }
            else
            {
                localization.OnReady += Execute;
            }

            void Execute()
            {
                // Execute can be reached from either provider's readiness, so it does nothing
                // until both are ready.
                if (!gameModelProvider.IsReady || localization == null || !localization.IsReady)
                    return;
            
                ITextureProvider textureProvider = Convergence.Ask<ITextureProvider>();
                string mainHostUrl = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
                string dataXml = gameModelProvider.GetGameModel().BattleChipsXmlString;
                XDocument document;
                try
                {
                    document = XDocument.Parse(dataXml);
                }
                catch (Exception)
                {
                    // Rethrows with the raw XML text so the bad input can be seen.
                    throw new Exception($"Could not parse top chips data, sorry. The data was: {dataXml}");
                }

                // A missing chips root yields null, which is treated as zero elements.
                var elements = document.Element("chips")?.Elements("chip").ToList();
                chipElementsCount = elements?.Count ?? 0;
                // Filled with nulls so the download callbacks can assign by index in any
                // completion order.
                chipDatas = new List<ChipData>(new ChipData[chipElementsCount]);
                if (elements != null && elements.Count > 0)
                {
                    textures = new List<Texture2D>(new Texture2D[chipElementsCount]);
                    for (var i = 0; i < chipElementsCount; i++)
                    {
                        // A per-iteration copy, because the for loop variable is shared, and a
                        // lambda capturing i would see its final value.
                        int currentIndex = i;
                        var element = elements[i];
                        // Only "6x6" maps to Small; "10x10", any other value and a missing
                        // attribute all map to Large.
                        var size = element?.Attribute("game")?.Value switch
                        {
                            "6x6" => BattlefieldSizes.Small,
                            "10x10" => BattlefieldSizes.Large,
                            _ => BattlefieldSizes.Large,
                        };
                        // A missing or unparsable manaType leaves manaKind at 0.
                        byte.TryParse(element?.Attribute("manaType")?.Value, out byte manaKind);
                        var chipData = new ChipData
                        {
                            Size = size,
                            ManaKind = manaKind,
                        };
                        chipDatas[i] = chipData;
                        string url = mainHostUrl + element?.Attribute("file")?.Value;
                        textureProvider.GetRemoteTextureAsync(
                            url,
                            texture => HandleTextureLoadSuccess(currentIndex, texture),
                            error => HandleTextureLoadError(url, error)
                        );
                    }
                }
                else
                {
                    // With no chip elements the component is ready right away, with no sprites.
                    IsReady = true;
                    OnReady?.Invoke();
                }
            }
        }

        #endregion

        /// <summary>
        /// Downloads may finish in any order; the index keeps each texture aligned with its
        /// ChipData. A failed download never decrements the count, so packing does not happen.
        /// </summary>
        private void HandleTextureLoadSuccess(int index, Texture2D texture)
        {
            textures[index] = texture;
            chipElementsCount--;
            if (chipElementsCount == 0)
            {
                PackTexturesToAtlas();
            }
        }

        /// <summary>
        /// Shows the localized connection error message before throwing.
        /// </summary>
        private void HandleTextureLoadError(string url, string error)
        {
            Convergence.Ask<IMessageDisplay>().ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
            throw new Exception($"Could not load battle chip image from URL '{url}', sorry. Error was: {error}");
        }

        private void PackTexturesToAtlas()
        {
            // Drops any texture that arrived as null together with its ChipData so both lists stay
            // aligned; i-- re-checks the element that shifted into slot i.
            for (var i = 0; i < textures.Count; i++)
            {
                if (textures[i] == null)
                {
                    textures.RemoveAt(i);
                    chipDatas.RemoveAt(i);
                    i--;
                }
            }
            var atlasTexture = new Texture2D(2048, 2048);
            // Padding of 2 pixels, a maximum of 2048, and the atlas made no longer readable; the
            // returned rects are in 0..1 UV space.
            var rects = atlasTexture.PackTextures(textures.ToArray(), 2, 2048, true);
            // The source textures have been copied into the atlas, so they are destroyed.
            textures.ForEach(Destroy);
            textures.Clear();
            textures = null;
            var dataPerSize = new Dictionary<BattlefieldSizes, byte>();
            for (int i = 0; i < chipDatas.Count; i++)
            {
                var rect = rects[i];
                // Converts UV rects to pixels using the packed atlas's actual size, e.g. x 0.25 on
                // a 1024-wide atlas becomes 256.
                rect.x *= atlasTexture.width;
                rect.y *= atlasTexture.height;
                rect.width *= atlasTexture.width;
                rect.height *= atlasTexture.height;
                // Pivot at the centre and 1 pixel per unit.
                chipDatas[i].Sprite = Sprite.Create(atlasTexture, rect, Vector2.one / 2, 1f);
                if (dataPerSize.ContainsKey(chipDatas[i].Size))
                {
                    // Tracks the highest mana kind per size so each array can be sized to hold it.
                    dataPerSize[chipDatas[i].Size] = Math.Max(dataPerSize[chipDatas[i].Size], chipDatas[i].ManaKind);
                }
                else
                {
                    dataPerSize.Add(chipDatas[i].Size, chipDatas[i].ManaKind);
                }
            }

            chipSprites = new Dictionary<BattlefieldSizes, Sprite[]>();
            foreach ((BattlefieldSizes size, byte maxMana) in dataPerSize)
            {
                // Length is max + 1 so the highest kind is a valid index; mana kinds 0 and 2 give
                // length 3 with slot 1 left null.
                chipSprites.Add(size, new Sprite[maxMana + 1]);
            }

            foreach (var chipData in chipDatas)
            {
                var sprites = chipSprites[chipData.Size];
                // Two chips with the same size and mana kind collide, and the later one overwrites
                // the earlier.
                sprites[chipData.ManaKind] = chipData.Sprite;
            }
            IsReady = true;
            OnReady?.Invoke();
        }
    }
}
