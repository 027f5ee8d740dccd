/*
 * Holds the values read from the top XML document by the main data provider: one property per
 * named param, plus the whole document.
 */
using System.Xml.Linq;
using Prividex.Code.Common.Interfaces.MainData;

namespace Prividex.Code.Modules.MainModule
{
// ReSharper disable once ClassNeverInstantiated.Global
// ReSharper disable once UnusedType.Global
// ReSharper disable once InconsistentNaming
    internal class TopData : ITopData
    {
        /// <summary>
        /// Setters are internal, so only code in this assembly, here the provider's response
        /// handler, fills these values. The provider passes a TopData on only when this one is
        /// non-blank.
        /// </summary>
        public string ShopLink { get; internal set; }
        public string ItemsInfoLink { get; internal set; }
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
        public string PreloaderStyle { get; internal set; }
        public string Season { get; internal set; }
        public string Language { get; internal set; }
        /// <summary>
        /// Holds the AccIco value after URL unescaping.
        /// </summary>
        public string AccountFrameImagePath { get; internal set; }
        /// <summary>
        /// This is 0 when the SlotsFreeRollCount param is absent, since Convert.ToInt32 maps null
        /// to 0.
        /// </summary>
        public int SlotsFreeRollsCount { get; internal set; }
        public string SoundThemeIndex { get; internal set; }
        public string SoundThemeData { get; internal set; }
        public string SoundThemeIndexXml { get; internal set; }
        public string SoundPath { get; internal set; }
        public string LocID { get; internal set; }
        public string InCombat { get; internal set; }
        public string LocalizationLink { get; internal set; }
        public string OtherMenusLink { get; internal set; }
        public string SocNetShop { get; internal set; }
        /// <summary>
        /// Filled from the chipsUrl param's value as is; nothing parses it here.
        /// </summary>
        public string BattleChipsXmlString { get; internal set; }
        public string GooglePurchaseUrl { get; internal set; }
        public string AppGalleryPurchaseUrl { get; internal set; }
        public string SteamPurchaseUrl { get; internal set; }
        public string ShopIconTimeShop { get; internal set; }

        /// <summary>
        /// The complete fetched document, kept so that params not mapped to a property can still be
        /// read.
        /// </summary>
        public XDocument RawData { get; internal set; }
    }
}
