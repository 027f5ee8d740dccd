/*
 * Each item action has one fixed string code, held as a public const field.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Item
{
    public static class ItemActionCodes
    {
        /// <summary>
        /// C# const values are copied into each compiled caller, so changing a code means
        /// rebuilding every assembly that uses it.
        /// </summary>
        public const string ApplyRuneToItem = "enchant";
        public const string PickRuneOut = "rune_out";
        public const string DestroyRune = "uugrune";
        public const string EncrustItem = "pastegem";
        public const string PickGemOut = "gemgetout";
        public const string EnchantItem = "sharpen";
        public const string TakeOutEnchantmentFromItem = "sharpen_out";
        public const string DisenchantItem = "unsrpn";
        /// <summary>
        /// The five improvement codes differ only by suffix, so any code matching must compare the
        /// whole string exactly.
        /// </summary>
        public const string ImproveItem = "itemimpr";
        public const string ImproveItem2 = "itemimpr_2";
        public const string ImproveItemV = "itemimpr_v";
        public const string ImproveItemV2 = "itemimpr_v2";
        public const string ImproveItemR = "itemimpr_r";
        /// <summary>
        /// Several member names differ from their string values, so search by the literal when
        /// tracing where a code is used.
        /// </summary>
        public const string UseKrine = "random";
        public const string Unpack = "unpack";
        public const string ApplySeal = "pechatinv";
        public const string GiftAnItem1 = "giftme";
        public const string Transfor = "transfor";
        public const string Murder = "murder";
    }
}
