/*
 * Defines the identifiers and per-window settings used to manage UI screens. UiLayers and Uis name
 * a window's layer and kind. AbstractUiConfig is a Unity component: settings are assigned in the
 * inspector and read through read-only properties. A UI manager can then use these values to
 * decide stacking, which other windows to close, and how the shade behind the window behaves.
 */
using System.Linq.Expressions;
using System.Reflection.Emit;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Management.Abstractions
{
    /// <summary>
    /// The three layers are numbered 0 to 2 in declaration order, because none of them is given an
    /// explicit value.
    /// </summary>
    public enum UiLayers
    {
        Regular,
        Overlay,
        AboveBlocker
    }

    /// <summary>
    /// Unity stores enum fields by their integer value. Adding or reordering members shifts the
    /// numbers of every member after the change, so saved configs would then point to a different
    /// window.
    /// </summary>
    public enum Uis
    {
        /// <summary>
        /// Unset is the default value 0, so a config whose ui field was never set reads as Unset.
        /// [HideInInspector] marks it to be kept out of the inspector.
        /// </summary>
        [HideInInspector] Unset,
        InventoryAndPaperdoll,
        TavernMainWindow,
        MessageDisplay,
        TrashItemWindow,
        ItemCustomActions,
        ItemCustomActionMultiInvoker,
        GiftAnItem,
        Trade,
        ApplyRuneToItem,
        DestroyRune,
        PickRuneOut,
        EncrustItem,
        PickGemOut,
        EnchantItem,
        DisenchantItem,
        ImproveItem,
        UseKrine,
        UnpackItem,
        ApplySeal,
        Junkman,
        Transfor,
        MailMainWindow,
        /// <summary>
        /// The explicit 25 skips 23 and 24: MailMainWindow is 22, so MailNameBook and the members
        /// that follow keep fixed numbers.
        /// </summary>
        MailNameBook=25,
        SpellTree,
        BankWithInventory,
        YesNoWindow,
        FadingModalView,
        SkillSelectionWindow,
        BuyBankChestCell,
        ResetSkillPointsWindow,
        BuyBankSafeCell,
        BuyBankExtendedAccess,
        BuyBankChestCellsBulk,
        BankExchange,
        ItemCountWindow,
        TownHallRegistration,
        TownHallInputEditing,
        TownHallImageSelectionLarge,
        TownHallImageSelectionSmall,
        /// <summary>
        /// The explicit 44 skips 42 and 43 after TownHallImageSelectionSmall (41). Graveyard is
        /// therefore 45, and the numbering continues from there.
        /// </summary>
        TownHallCommon = 44,
        Graveyard,
        PlayWithDeathResultsWindow,
        TownHallSetFee,
        TownHallPayers,
        TownHallDebtors,
        Shop,
        BuyShopItem,
        ShopDiscountChoice,
        DropAlertWindow,
        Auction,
        CellInfo,
        ObjectInfo,
        IslandBuilder,
        CharacterInfoFromIButton,
        AuctionMakeBid,
        BuyMedalWindow,
        Smithy,
        InstantCraft,
        SmithyRepairChoiceCurrencyWindow,
        QuestlogWindow,
        Muting,
        CrystalTransfer,
        CustomDrillingWithInventory,
        ColosseumEtc,
        SlotsAndDailyBonuses,
        PayBonuses,
        Tutorial,
        CharacterInfoFromTopPanelButton,
        HTMLPopup,
        Rating,
        BuyNewbiePackageWindow,
        Settings,
        ChangeNickname,
        BattleWaiting,
        BattleTutorial,
        LotteryPopup,
        PromoPopup,
        BuyAccountDialog,
        DropPopup,
        EditorTargetAuthentication,
        SmithExchangeDiscountWindow,
        AwaitBrowserSocialAuth,
        VersionUpdateDownload,
        LuckyWheel,
        ClanActions,
        OtherFunctionsWindow,
        Migration,
        StepperForm,
        ItemInfo,
        Murder,
        AbilityInfo,
        TradeDialogWindow,
        WorldMap,
        ExternalImageDisplay,
        Clans,
        MobilePurchasingIndications,
        ClanMemberGradeChange,
        TempEffectWindowHint,
        MedalHint,
        BattleChaos,
        BattleTutorialMessageDisplay,
        MonsterInfo,
        SteamTargetAuthentication,
        MobileTargetAuthentication,
        StandaloneTargetAuthentication,
        Agreements,
        BuyBankChestCellCopy,
        Marriage,
        BonusSets,
        RatingTime,
        ErrorDisplay,
        GroupRaidMainWindow,
        GroupRaidExtraWindow,
        AmmunitionGroupInfo,
        BirjaSell,
        TempItemInfoUi,
        BuyVaultSlot,
        NYLetter,
        Payments,
        AUTHENTICATION,
        AuthenticationUi,
        SPIRIT_COLLECTOR,
        PreloaderTradeInvite,
        ActionsUiSystem,
        ItemInfoUiFactory,
        Paperdoll,
        TrainingWindow,
        NpcDialog,
        EdgeMonitorUi,
    }

    /// <summary>
    /// Each window prefab carries one of these components. Derived classes can add their own
    /// settings, because every field is protected.
    /// </summary>
    public abstract class AbstractUiConfig : MonoBehaviour
    {
        [SerializeField] protected Uis ui;

        [SerializeField] protected UiLayers layer;

        public Uis Ui => ui;
        public UiLayers Layer => layer;
        public bool Persistent => persistent;
        public bool CloseOtherNonPersistentUIs => closeOtherNonPersistentUIs;
        public bool ShadeClosesThisUi => shadeClosesThisUi;
        public bool TransparentShade => transparentShade;
        public bool CustomCloseLogic => customCloseLogic;
        public bool ShadeRaycastBypass => shadeRaycastBypass;
        [SerializeField] protected bool persistent;
        [SerializeField] protected bool closeOtherNonPersistentUIs;
        [SerializeField] protected bool customCloseLogic;
        [SerializeField] protected bool customDestroyLogic;
        [SerializeField] protected bool transparentShade;
        [SerializeField] protected bool shadeRaycastBypass;
        /// <summary>
        /// Only this setting and shadeClosesThisUi default to true. Every other bool starts false
        /// until it is set in the inspector.
        /// </summary>
        [SerializeField] protected bool closeOnGameStateChange = true;
        public bool CloseOnGameStateChange => closeOnGameStateChange;
        public bool CustomDestroyLogic => customDestroyLogic;
        [SerializeField] protected bool shadeClosesThisUi = true;
    }
}
