/*
 * Loads every chip texture listed in the battle config from the statics host, packs them into one
 * atlas, and serves per-set sprite lists indexed by mana type. ReadyUp first waits for the statics
 * host URL provider, then for the config provider, and then starts one remote load per chip while
 * counting the loads still outstanding. The last texture to arrive ends the global preloader block
 * and runs PackTexturesToAtlas. That method fills chipSetIdToSprites, sets IsReady and raises
 * OnReady, and the getters only work after this point.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Atlassing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Prividex.Code.Abstractions.TexturesFactory;
    using com.rensavik.Unity.Convergence.Abstractions;
    using Prividex.Code.Common.Interfaces;
    using Prividex.Code.Common.Interfaces.Battle;
    using Prividex.Code.Common.Interfaces.UI;
    using Prividex.Code.Common.Utils;
    using Prividex.Code.Modules.Battle.Battlefield.Config;
    using UnityEngine;

    internal class BattleChipsAtlassing : MonoBehaviour, IBattleChipsAtlassing, IMustReadyOnApplicationStart
    {
        [SerializeField] private AbstractConvergence convergence;

        /// <summary>
        /// Pairs a packed texture with its set id and mana type, so the packing rect at the same
        /// index can be sent back to the right list.
        /// </summary>
        private class ChipData
        {
            internal byte ManaKind { get; set; }
            internal string ChipSetId     { get; set; }
        }

        /// <summary>
        /// Sprites per chip set, where the list index equals the mana type and gaps hold null; only
        /// PackTexturesToAtlas fills it.
        /// </summary>
        private Dictionary<string, List<Sprite>>              chipSetIdToSprites;
        /// <summary>
        /// Loaded textures per set and mana type, filled by the load callbacks and read once when
        /// packing.
        /// </summary>
        private Dictionary<string, Dictionary<byte, Texture2D>> chipSetToManaTypeToTexture;
        public  event Action                                  OnReady;
        public  bool                                          IsReady { get; private set; }

        private void Awake()
        {
            this.convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        public List<Sprite> GetChipSpritesByChipSetId(string id)
        {
            // Before ReadyUp finishes this dictionary is unassigned, so an early call throws, and
            // an unknown id throws instead of returning null.
            if (!chipSetIdToSprites.TryGetValue(id, out var sprites))
            {
                throw new Exception("Requested chip set \"" + id + "\" does not exist, sorry.");
            }

            return sprites;
        }

        public List<Sprite> GetDefaultChipSprites()
        {
            // Takes whichever entry the dictionary enumerates first, and throws if no set was
            // packed.
            return this.chipSetIdToSprites.First().Value;
        }

        public void ReadyUp()
        {
            var blocker      = convergence.Ask<IGlobalPreloader>();
            var staticsHostUrlProvider = convergence.Ask<IStaticsHostUrlProvider>();
            if (staticsHostUrlProvider.IsReady)
            {
                InitWithStaticsHostReady();
            }
            else
            {
                staticsHostUrlProvider.OnReady += InitWithStaticsHostReady;
            }

            void InitWithStaticsHostReady()
            {
                // Detaching here keeps a later OnReady from running initialization a second time.
                staticsHostUrlProvider.OnReady -= InitWithStaticsHostReady;
                chipSetIdToSprites = new Dictionary<string, List<Sprite>>();
                chipSetToManaTypeToTexture = new Dictionary<string, Dictionary<byte, Texture2D>>();


                var texturesFactory     = convergence.Ask<ITexturesFactory>();

                var battleConfigProvider = convergence.Ask<BattleConfigProvider>();
                if (battleConfigProvider.IsReady)
                {
                    InitChips();
                }
                else
                {
                    battleConfigProvider.OnReady += InitChips;
                }

                void InitChips()
                {
                    var config = battleConfigProvider.GetBattleConfig();
                    if (config.ChipSets == null || !config.ChipSets.Any())
                    {
                        throw new Exception("Chip sets are empty, sorry.");
                    }

                    string staticsHost = staticsHostUrlProvider.GetStaticsHostUrl();
                    // Sum of chips across all sets, captured by every load callback; for example,
                    // sets of 3 and 2 chips give 5, so packing starts on the fifth arrival in any
                    // order.
                    int    chipTexturesToLoadCount = config.ChipSets.Sum(chipSetConfig => chipSetConfig.Chips.Count);
                    blocker.LoadBegin();

                    foreach (var chipSetConfig in config.ChipSets)
                    {
                        int chipsSetChipsCount = chipSetConfig.Chips.Count;

                        if (chipsSetChipsCount == 0)
                        {
                            throw new Exception("Chip set \"" + chipSetConfig.Id + "\" contains no chips, sorry.");
                        }
                        
                        var manaTypeToTexture = new Dictionary<byte, Texture2D>();

                        // Add throws if two chip sets share an id.
                        this.chipSetToManaTypeToTexture.Add(chipSetConfig.Id, manaTypeToTexture);

                        foreach (var chip in chipSetConfig.Chips)
                        {
                            string url = staticsHost + chip.File;

                            texturesFactory.GetRemoteTextureAsync(
                                new RunData
                                {
                                    Url = url,

                                    TextureHandler = t =>
                                    {
                                        // Loads finish in any order, and keying by mana type makes
                                        // that order irrelevant; a repeated mana type within one
                                        // set throws here.
                                        manaTypeToTexture.Add(chip.ManaType, t);

                                        if (--chipTexturesToLoadCount == 0)
                                        {
                                            blocker.LoadEnd();
                                            this.PackTexturesToAtlas(texturesFactory);
                                        }
                                    },

                                    ErrorHandler = () =>
                                    {
                                        // A failed load throws from the callback, so the count
                                        // never reaches zero and no atlas is built.
                                        throw new Exception($"Could not load chip texture, sorry. Chip mana type: {chip.ManaType}, chip set: {chipSetConfig.Id}, texture url: {url}");
                                    }
                                }
                            );
                        }
                    }
                }
            }
        }

        private void PackTexturesToAtlas(ITexturesFactory texturesFactory)
        {
            var allChips = new List<ChipData>();

            var packableTextures = new List<Texture2D>();
            foreach (var pair in chipSetToManaTypeToTexture)
            {
                string chipSetId        = pair.Key;
                var manaTypeToTexture = pair.Value;

                var sprites = new List<Sprite>();
                this.chipSetIdToSprites.Add(chipSetId, sprites);

                foreach (var subPair in manaTypeToTexture)
                {
                    byte manaType           = subPair.Key;
                    Texture2D texture = subPair.Value;

                    var chipData = new ChipData
                    {
                        ChipSetId = chipSetId,
                        ManaKind  = manaType
                    };

                    // Both lists grow together, so index i names the same chip here and in the
                    // rects returned by packing.
                    packableTextures.Add(texture);
                    allChips.Add(chipData);
                }
            }

            var atlas = new Texture2D(2048, 2048);
            // Padding is 2 px, the maximum size is 2048, and the atlas is left unreadable; because
            // the atlas can shrink to fit, its final size is read afterwards.
            var rects = atlas.PackTextures(packableTextures.ToArray(), 2, 2048, true);

            packableTextures.ForEach(texturesFactory.ReturnTextureToFactory);
            packableTextures.Clear();

            for (int i = 0; i < rects.Length; i++)
            {
                var rect = rects[i];

                // PackTextures returns rects in 0..1 units, and scaling by the final atlas size
                // gives pixels; for example, x 0.25 on a 2048-wide atlas becomes 512.
                rect.x *= atlas.width;
                rect.y *= atlas.height;
                rect.width *= atlas.width;
                rect.height *= atlas.height;

                var chipSprite = Sprite.Create(atlas, rect, Vector2.one/ 2f, 1);

                var chipData = allChips[i];

                var sprites = chipSetIdToSprites[chipData.ChipSetId];
                // Pads with nulls until index ManaKind exists; for example, ManaKind 3 with Count
                // 1 adds three nulls, while a start at or below zero adds none.
                for (int spriteIndex = chipData.ManaKind + 1 - sprites.Count; spriteIndex > 0; spriteIndex--)
                {
                    sprites.Add(null);
                }
                sprites[chipData.ManaKind] = chipSprite;
            }

            this.IsReady = true;
            this.OnReady?.Invoke();
        }
    }
}
