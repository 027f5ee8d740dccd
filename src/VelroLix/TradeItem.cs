/*
 * Holds one tradeable item as plain serializable fields and defines equality over all of them.
 * Equals compares every field in declaration order, by value for the numbers and strings and by
 * reference for the three arrays, and GetHashCode folds the same fields in the same order,
 * mirroring Equals field for field. Any field added later needs a matching line in both methods.
 */
namespace VelroLix
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// As a struct it is copied on assignment, but a copy shares the Slots, Stats and Actions
    /// arrays with its source, so changing an element through one copy is visible through the
    /// other.
    /// </summary>
    [Serializable]
    public struct TradeItem
    {
        public int Sort;
        public string Tab;
        public string Bnschrs;
        public string Armbnschrs;
        public int NotForClan;
        public int ClanBonusAllow;
        public int ImgUnity;
        public int Expire;
        public int Forbidden;
        public int TypeId;
        public int Bpslot;
        public int Id;
        public int Cost;
        public int CostReal;
        public int CostOrg;
        public int CostRealOrg;
        public int CostTeeth;
        public int CostTeethOrg;
        public int Sale;
        public int SaleAbs;
        public int Amount;
        public int Flags;
        public int FlagsGrp2;
        public string Color;
        public int ArtId;
        public ActorRace Race;
        public int Level;
        public int ObjYype;
        /// <summary>
        /// Compared and hashed by reference, so an item rebuilt with a new array holding the same
        /// slots does not equal the old one; Stats and Actions behave the same way.
        /// </summary>
        public int[] Slots;
        public int SlotNum;
        public int AsLot;
        public int SetId;
        public string Img;
        public string ImgBack;
        public int StrengthCur;
        public int StrengthMax;
        public int ShopLimit;
        public int MaxBuyCount;
        public int ShopItemId;
        public int ImprMax;
        public string Title;
        public string Body;
        public string Type;
        public string BaseSlot;
        public string Properties; //All item params in one serialized stirng. Client will deserialize it into separate item properties
        public TradeItemStat[] Stats;
        public TradeItemAction[] Actions;
        public string Sid;

        /// <summary>
        /// Fields are public and mutable, so an item used as a dictionary key or set member must
        /// not change afterwards, or it will hash to the wrong bucket.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null and objects of any other type return false here; a boxed TradeItem passes and
            // is unboxed below into a local copy.
            if (!(obj is TradeItem))
                return false;

            var other = (TradeItem)obj;
            // Strings use ==, which compares content, and two null strings are equal; the chain
            // stops at the first differing field.
            return Sort == other.Sort
                && Tab == other.Tab
                && Bnschrs == other.Bnschrs
                && Armbnschrs == other.Armbnschrs
                && NotForClan == other.NotForClan
                && ClanBonusAllow == other.ClanBonusAllow
                && ImgUnity == other.ImgUnity
                && Expire == other.Expire
                && Forbidden == other.Forbidden
                && TypeId == other.TypeId
                && Bpslot == other.Bpslot
                && Id == other.Id
                && Cost == other.Cost
                && CostReal == other.CostReal
                && CostOrg == other.CostOrg
                && CostRealOrg == other.CostRealOrg
                && CostTeeth == other.CostTeeth
                && CostTeethOrg == other.CostTeethOrg
                && Sale == other.Sale
                && SaleAbs == other.SaleAbs
                && Amount == other.Amount
                && Flags == other.Flags
                && FlagsGrp2 == other.FlagsGrp2
                && Color == other.Color
                && ArtId == other.ArtId
                && Race == other.Race
                && Level == other.Level
                && ObjYype == other.ObjYype
                && EqualityComparer<int[]>.Default.Equals(Slots, other.Slots)
                && SlotNum == other.SlotNum
                && AsLot == other.AsLot
                && SetId == other.SetId
                && Img == other.Img
                && ImgBack == other.ImgBack
                && StrengthCur == other.StrengthCur
                && StrengthMax == other.StrengthMax
                && ShopLimit == other.ShopLimit
                && MaxBuyCount == other.MaxBuyCount
                && ShopItemId == other.ShopItemId
                && ImprMax == other.ImprMax
                && Title == other.Title
                && Body == other.Body
                && Type == other.Type
                && BaseSlot == other.BaseSlot
                && Properties == other.Properties
                && EqualityComparer<TradeItemStat[]>.Default.Equals(Stats, other.Stats)
                && EqualityComparer<TradeItemAction[]>.Default.Equals(Actions, other.Actions)
                && Sid == other.Sid;
        }

        /// <summary>
        /// Starts from a fixed seed and, for each field, multiplies the running hash by a fixed
        /// factor and adds that field's hash, so field order matters: swapping the values of Sort
        /// and Id generally changes the result.
        /// </summary>
        public override int GetHashCode()
        {
            // The multiplications overflow for most inputs; unchecked lets them wrap around
            // instead of throwing when the project compiles with overflow checking on.
            unchecked
            {
                const int factor = -1521134295;
                var hash = 1627151690;
                // An int's hash code is the int itself, so numeric fields add their raw values at
                // each step.
                hash = hash * factor + Sort.GetHashCode();
                // A null string adds 0, in line with Equals treating two nulls as equal.
                hash = hash * factor + (Tab?.GetHashCode() ?? 0);
                hash = hash * factor + (Bnschrs?.GetHashCode() ?? 0);
                hash = hash * factor + (Armbnschrs?.GetHashCode() ?? 0);
                hash = hash * factor + NotForClan.GetHashCode();
                hash = hash * factor + ClanBonusAllow.GetHashCode();
                hash = hash * factor + ImgUnity.GetHashCode();
                hash = hash * factor + Expire.GetHashCode();
                hash = hash * factor + Forbidden.GetHashCode();
                hash = hash * factor + TypeId.GetHashCode();
                hash = hash * factor + Bpslot.GetHashCode();
                hash = hash * factor + Id.GetHashCode();
                hash = hash * factor + Cost.GetHashCode();
                hash = hash * factor + CostReal.GetHashCode();
                hash = hash * factor + CostOrg.GetHashCode();
                hash = hash * factor + CostRealOrg.GetHashCode();
                hash = hash * factor + CostTeeth.GetHashCode();
                hash = hash * factor + CostTeethOrg.GetHashCode();
                hash = hash * factor + Sale.GetHashCode();
                hash = hash * factor + SaleAbs.GetHashCode();
                hash = hash * factor + Amount.GetHashCode();
                hash = hash * factor + Flags.GetHashCode();
                hash = hash * factor + FlagsGrp2.GetHashCode();
                hash = hash * factor + (Color?.GetHashCode() ?? 0);
                hash = hash * factor + ArtId.GetHashCode();
                hash = hash * factor + Race.GetHashCode();
                hash = hash * factor + Level.GetHashCode();
                hash = hash * factor + ObjYype.GetHashCode();
                // Array hash codes come from the array reference, consistent with the reference
                // comparison in Equals.
                hash = hash * factor + (Slots?.GetHashCode() ?? 0);
                hash = hash * factor + SlotNum.GetHashCode();
                hash = hash * factor + AsLot.GetHashCode();
                hash = hash * factor + SetId.GetHashCode();
                hash = hash * factor + (Img?.GetHashCode() ?? 0);
                hash = hash * factor + (ImgBack?.GetHashCode() ?? 0);
                hash = hash * factor + StrengthCur.GetHashCode();
                hash = hash * factor + StrengthMax.GetHashCode();
                hash = hash * factor + ShopLimit.GetHashCode();
                hash = hash * factor + MaxBuyCount.GetHashCode();
                hash = hash * factor + ShopItemId.GetHashCode();
                hash = hash * factor + ImprMax.GetHashCode();
                hash = hash * factor + (Title?.GetHashCode() ?? 0);
                hash = hash * factor + (Body?.GetHashCode() ?? 0);
                hash = hash * factor + (Type?.GetHashCode() ?? 0);
                hash = hash * factor + (BaseSlot?.GetHashCode() ?? 0);
                hash = hash * factor + (Properties?.GetHashCode() ?? 0);
                hash = hash * factor + (Stats?.GetHashCode() ?? 0);
                hash = hash * factor + (Actions?.GetHashCode() ?? 0);
                hash = hash * factor + (Sid?.GetHashCode() ?? 0);
                // Equal hashes do not imply equal items, so collections still call Equals to
                // decide.
                return hash;
            }
        }
    }
}
