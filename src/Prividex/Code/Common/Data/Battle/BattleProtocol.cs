/*
 * Numeric protocol codes for battle traffic, held as constants and nested enums in one static
 * class with no methods or state. The int constants give byte offsets and field widths. Each enum
 * maps names to fixed numbers in a chosen underlying type: short, byte, sbyte or the default int.
 * Many enums mix implicit and explicit values, so a member's number depends on its position and on
 * the nearest explicit value above it. Adding, removing or reordering members changes the numbers
 * every user of the enum sees.
 */
namespace Prividex.Code.Common.Data.Battle
{
    /// <summary>
    /// Only constants and nested types, so nothing needs initialising; the enums are reached as
    /// BattleProtocol.CommandNames and so on.
    /// </summary>
    public static class BattleProtocol
    {
        /// <summary>
        /// Offsets and lengths are byte counts; the sequence id starts at byte 0 and spans four
        /// bytes.
        /// </summary>
        public const int PayloadOffset = 2;
        public const int SeqId = 0;
        public const int SeqIdLength = 4;
        /// <summary>
        /// Two bytes matches the short underlying type of CommandNames.
        /// </summary>
        public const int CommandIdLength = 2;
        /// <summary>
        /// Two bytes matches the short underlying type of CommandStatuses.
        /// </summary>
        public const int CommandStatusLength = 2;

        /// <summary>
        /// Bit flags, so targets combine with bitwise OR; AutoOnly is zero and thus sets no bit.
        /// </summary>
        public enum AbilityTargetFlags : short
        {
            AutoOnly = 0,
            Self = 1 << 0,
            OwnPet = 1 << 1,
            FriendlyPlayer = 1 << 2,
            FriendlyPet = 1 << 3,
            DirectOpponent = 1 << 4,
            DirectOpponentsPet = 1 << 5,
            IndirectOpponent = 1 << 6,
            IndirectOpponentsPet = 1 << 7,
            WholeField = 1 << 8,
            /// <summary>
            /// The highest bit is 9, value 512; OR-ing all ten flags gives 1023, well inside the
            /// short range.
            /// </summary>
            FieldChipOrRowOrColumn = 1 << 9,
        }

        /// <summary>
        /// Byte-backed and implicitly numbered, so Spell is 0 and ATPermanent is 5.
        /// </summary>
        public enum AbilityTypes : byte
        {
            Spell,
            Consumable,
            AutoAbility,
            ATEffect,
            ATTrap,
            ATPermanent,
        }

        /// <summary>
        /// Values are wire codes; SuperGameSkull is pinned to 8, leaving 5 to 7 unnamed.
        /// </summary>
        public enum ChipTypes : byte
        {
            /// <summary>
            /// Empty is 0, so a default ChipTypes value is Empty.
            /// </summary>
            Empty,
            Green,
            Red,
            Blue,
            Skull,
            SuperGameSkull = 8,
        }

        /// <summary>
        /// Byte codes 0 to 2 in declaration order.
        /// </summary>
        public enum ClientListEventTypes : byte
        {
            AddNewClient,
            ClientChange,
            ClientDisconnect,
        }

        /// <summary>
        /// Explicit values interleave with implicit ones: Status is 5, Init follows TurnsLeft as
        /// 18.
        /// </summary>
        public enum CommandNames : short
        {
            Invalid = 0,
            Handshake,
            Noop,
            User,
            Event,
            Status,
            /// <summary>
            /// Declaration order does not follow value order: ClientList is 7 and Move is 10, so
            /// codes 6, 8 and 9 have no name, and GetBotType at 19 is the highest.
            /// </summary>
            ClientInfo = 15,
            ClientList = 7,
            SpellsList = 14,
            GetField = 16,
            Move = 10,
            CastSpell = 11,
            CaseSpellExt = 12,
            Noop2 = 13,
            TurnsLeft = 17,
            Init,
            GetBotType = 19,
        }

        /// <summary>
        /// Implicit numbering from Invalid = 0, so inserting a member shifts every later status
        /// code.
        /// </summary>
        public enum CommandStatuses : short
        {
            Invalid = 0,
            /// <summary>
            /// Success is 1, so a zero or default-initialised status reads as Invalid, not Success;
            /// PendingEnd ends the list at 10.
            /// </summary>
            Success,
            Failed,
            WrongParam,
            AlreadyExists,
            Expired,
            NotFound,
            NotReady,
            WrongState,
            Pending,
            PendingEnd,
        };

        /// <summary>
        /// No base type is given, so this enum is int-backed; values 4 and 6 have no member.
        /// </summary>
        public enum CustomServerMessageTypes
        {
            Unset,
            PlayAnimation,
            TestMessage,
            BattleLogMessage,
            PlayAbilityAutoAnimation = 5,
            Log = 7,
        }

        /// <summary>
        /// SelfDisconnect and SelfCrash lie far outside the Num range.
        /// </summary>
        public enum EventIds : short
        {
            /// <summary>
            /// Short-backed, so 666, 999 and the values from 1000 to 1003 all fit.
            /// </summary>
            Invalid = 0,
            NoOp,
            Shutdown,
            Status,
            ClientList,
            FieldChanged,
            StatsChanged,
            GameState,
            GameOver,
            Disconnect,
            ClientDead,
            SpellList,
            Prompts,
            ClientDisqualified,
            GameDisbanded,
            /// <summary>
            /// Num is 15, the count of members from Invalid through GameDisbanded.
            /// </summary>
            Num,
            SelfDisconnect = 666,
            SelfCrash = 999,
            /// <summary>
            /// Implicit counting resumes after SelfCrash, so PlayerWentOffline is 1000 and
            /// SoulHarvest is 1003.
            /// </summary>
            PlayerWentOffline,
            PlayerWentOnline,
            ExtendedClientInfo,
            SoulHarvest,
        }

        /// <summary>
        /// Numbering starts at 1, so a zero value has no named change type.
        /// </summary>
        public enum FieldChangeTypes : sbyte
        {
            /// <summary>
            /// The last member, BlockSpell, is 20, within the sbyte limit of 127.
            /// </summary>
            CollectHorizontal = 1,
            CollectVertical,
            Explosion,
            CollectCustomChips,
            ChangeChips,
            FallChipsInDirection,
            ChangeStateDetails,
            SwapChips,
            FailSwapChips,
            ChipsLevelUpByType,
            InstantNotification,
            BuffEnded,
            BuffAdded,
            SpellCast,
            GlobalChipsReplace,
            GlobalChipsLevelChange,
            CustomServerMessage,
            ReplaceWholeField,
            StateStorageChange,
            BlockSpell,

        }

        /// <summary>
        /// Int-backed; NotSet is 0 and the default, and MobPts is 10.
        /// </summary>
        public enum GameModes
        {
            NotSet,
            Duel,
            Single,
            Pve,
            Sparring,
            Classic,
            Advanced,
            Super,
            Standart,
            Bot,
            MobPts,
        }

        /// <summary>
        /// Gaps after TurnsLeft (31) and before ManaCollect10 (38) leave codes 32 to 37 unnamed.
        /// </summary>
        public enum InstantNotificationTypes : byte
        {
            Unset = 0,
            CriticalHit,
            CounterStrike,
            ArmorPierce,
            Stun,
            Block,
            Fortune,
            Thief,
            Vampire,
            Push,
            ArmorPierce1,
            ArmorPierce2,
            ArmorPierce3,
            OwnerTurn,
            ManaCollect1,
            SkullCollect,
            Armor,
            NoArmor,
            Luck,
            StunChr,
            ManaCollect2,
            ManaCollect3,
            ApplyDamage,
            Heal,
            WrongAction,
            Timeout,
            ManaCollectCons,
            ManaCollectCons2,
            ManaCollectCons3,
            SelfDamage,
            FieldNumber,
            /// <summary>
            /// FieldNumber is already 30, so 31 here matches implicit counting; a member added
            /// above FieldNumber would push it to 31 and give it the same value as TurnsLeft.
            /// </summary>
            TurnsLeft = 31,
            ManaCollect10 = 38,
            ManaCollect11,
            ManaCollect12,
            ManaCollect13,
            ManaCollect14,
            ManaCollect15,
            NT_FURY_DMG,
            NT_OPP_APPLY_DAMAGE,
            NT_ACTION_DENIED,
            NT_FIGHT_END,
            INTTeamSquareColoredChangeKostyl,
            FieldKineticManaChange,
            FieldThermalManaChange,
            FieldHiggsManaChange,
            FieExperienceChanged,
            OppExperienceChanged,
            FieGenoTokensCountChanged,
            OppGenoTokensCountChanged,
            FieLevelChanged,
            OppLevelChanged,
            MonsterInfoChipsCollectionIncreased,
            OppDamaged,
            FieldHpDecreased,
            FieldHpIncreased,
            FieldHpChanged,
            FieldManaChanged,
            OppManaChanged,
            AddMP,
            AreaDamage,
            Burn,
            BurnDMG,
            Combo33,
            Combo333,
            Combo34,
            Combo43,
            Combo44,
            Combo444,
            Cure,
            DamageMultiplierEnded,
            DamageMultiplierStarted,
            DirectDamage,
            End,
            Epidemy,
            FieldEffect,
            FieldEventEnded,
            FieldEventStarted,
            FightLoose,
            FightWon,
            FullEnd,
            Miss,
            NoChipsCanMove,
            NormalChipAttack,
            Poison,
            PoisonDMG,
            StopTimeWarning,
            StopTimeWarningCancel,
            /// <summary>
            /// Counting on from ManaCollect10 at 38 makes Weakness 94, below the byte limit of 255.
            /// </summary>
            Weakness,
        }

        public enum LogType
        {
            Unset = 0,
            /// <summary>
            /// Only two values; anything from 1 to 99 or above 100 has no name.
            /// </summary>
            PassiveAbility = 100,

        }

        /// <summary>
        /// Starts at 1; codes 8 and 9 are unnamed between SuperBlue and Yellow.
        /// </summary>
        public enum ManaKinds : byte
        {
            /// <summary>
            /// Zero, the default of the type, has no member; HIGGS ends the list at 18.
            /// </summary>
            Red = 1,
            Green,
            Blue,
            HealthPoints,
            SuperRed,
            SuperGreen,
            SuperBlue,
            Yellow = 10,
            Violet,
            Pink,
            Orange,
            Cyan,
            White,
            KINETIC,
            THERMAL,
            HIGGS,
        }
    }
}
