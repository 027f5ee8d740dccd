/*
 * Holds the client's view of the game: server links and settings filled in by the controller, the
 * latest raw main-data XML, and the current GameStates value. SetMainData stores the raw XML and
 * hint text, then maps the server's state string to a GameStates member. The controller reads
 * GameState before and after that call to decide what to notify. Writes to GameState raise
 * OnGameStateChange only when the value really changes, and ClearGameState resets it to None.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.MainData;
using UnityEngine;

namespace Prividex.Code.Modules.MainModule
{
    /// <summary>
    /// Being a ScriptableObject, instances come from ScriptableObject.CreateInstance rather than a
    /// constructor.
    /// </summary>
    internal class GameModel : ScriptableObject, IGameModel
    {
        #region Interface Variables

        private XDocument rawData;
        private GameStates gameState;

        public event Action OnGameStateChange;

        public XDocument RawData
        {
            // Each read returns a new XDocument copied from the stored one, so callers can edit
            // the result without touching the model's document, but every access costs a full
            // copy.
            get => new XDocument(rawData);
            private set => rawData = value;
        }

        public GameStates GameState
        {
            get => gameState;
            // Assigning the current value again does nothing, so two loads that both report Battle
            // raise OnGameStateChange only once.
            private set
            {
                if (value != gameState)
                {
                    gameState = value;

                    OnGameStateChange?.Invoke();
                }
            }
        }
        
        /// <summary>
        /// These link and settings properties are filled in by the controller from the top data;
        /// their internal setters leave outside assemblies read-only access.
        /// </summary>
        public string ShopLink { get; internal set; }
        public string ShopIconTimeShop { get; internal set; }
        
        public string AuctionLink { get; internal set; }
        public string MigrationLink { get; internal set; }

        public string MigrationText { get; internal set; }

        public string SmithyLink { get; internal set; }

        public string ClanLink { get; internal set; }
        public string MedalsLink { get; internal set; }

        public string SpellsLink { get; internal set; }

        public string ChatLink { get; internal set; }

        public string SlotsAndDailyBonusesLink { get; internal set; }

        public string FilesLink { get; internal set; }

        public string ItemsInfoLink { get; internal set; }

        public string PreloaderStyle { get; internal set; }

        public string Season { get; internal set; }

        public string Language { get; internal set; }

        public string SoundThemeIndex { get; internal set; }

        public string SoundThemeData { get; internal set; }

        public string SoundThemeIndexXml { get; internal set; }

        public string SoundPath { get; internal set; }

        public string LocID { get; internal set; }

        public string InCombat { get; internal set; }

        public string LocalizationLink { get; internal set; }

        public string OtherMenusLink { get; internal set; }

        public string SocNetShop { get; internal set; }

        public string BattleChipsXmlString { get; internal set; }

        public string GooglePurchaseUrl { get; internal set; }
        
        public string AppGalleryPurchaseUrl { get; internal set;} 
        
       
        public string SteamPurchaseUrl { get; internal set; }

        /// <summary>
        /// Unlike the link properties, only SetMainData writes this.
        /// </summary>
        public string LoaderHintText { get; private set; }

        #endregion

        #region Interface Implementations

        /// <summary>
        /// The raw XML and hint text are stored before the switch, so even an unmapped state leaves
        /// them updated. Matching is exact and case-sensitive: MainObject gives MainSquare, while
        /// mainobject falls to the default.
        /// </summary>
        public bool SetMainData(IMainData data)
        {
            RawData = data.RawData;
            LoaderHintText = data.LoaderHintText;

            switch (data.State)
            {
                case "MainObject":
                    GameState = GameStates.MainSquare;
                    break;

                case "CombatObject":
                    GameState = GameStates.Battle;
                    break;

                case "TradeObject":
                    GameState = GameStates.Trade;
                    break;

                case "Incr_tradeObject":
                    GameState = GameStates.IncreaseStatsTrade;
                    break;

                case "tavernBuildingObject":
                    GameState = GameStates.Tavern;
                    break;

                case "bankBuildingObject":
                    GameState = GameStates.Bank;
                    break;

                case "graveyrdBuildingObject":
                    GameState = GameStates.Cemetery;
                    break;

                case "ShopBuildingObject":
                    GameState = GameStates.Shop;
                    break;

                case "autobuyBuildingObject":
                    GameState = GameStates.AutoTrade;
                    break;

                case "heraldBuildingObject":
                    GameState = GameStates.Town;
                    break;

                case "islandbuildBuildingObject":
                    GameState = GameStates.IslandScene;
                    break;

                case "auctionBuildingObject":
                    GameState = GameStates.Auction;
                    break;

                case "multibldBuildingObject":
                    GameState = GameStates.Guild;
                    break;

                case "coliseumBuildingObject":
                    GameState = GameStates.DoubleBattle;
                    break;

                case "despairBuildingObject":
                    GameState = GameStates.DespairRoad;
                    break;

                case "bttlgroundBuildingObject":
                    GameState = GameStates.WorldArena;
                    break;

                case "slotsgameBuildingObject":
                    GameState = GameStates.SlotsGame;
                    break;

                case "CombatTryObject":
                    GameState = GameStates.EvolutionTrainingBattle;
                    break;

                case "luckywheelsBuildingObject":
                    GameState = GameStates.LuckyWheels;
                    break;

                case "battlechaosBuildingObject":
                    GameState = GameStates.Chaos;
                    break;

                case "craftBuildingObject":
                    GameState = GameStates.Smithy;
                    break;

                // Any unmapped string, null included, sets Unknown, logs an error and returns
                // false; the controller answers that false by leaving through the exit link.
                default:
                    GameState = GameStates.Unknown;
                    Debug.LogError("Game state '" + data.State + "' not supported, sorry");
                    return false;
            }

            return true;
        }

        public void ClearGameState()
        {
            // Goes through the GameState setter, so OnGameStateChange fires only if the state was
            // not already None.
            GameState = GameStates.None;
        }

        #endregion
    }
}
