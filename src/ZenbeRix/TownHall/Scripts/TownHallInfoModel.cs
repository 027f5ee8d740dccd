/*
 * Turns a parsed town hall lobby snapshot into Unity ScriptableObject models.
 * TownHallInfoModel.Construct takes the XML root and first rebuilds ClanUsers. It then resolves
 * the chief, the creator and each assistant by id against that fresh list, building a separate
 * user model only when no member matches. Because of this order, the member list must exist before
 * the role lookups run. A matched role holder is the same instance as its ClanUsers entry, so
 * setting its Grade changes the member entry too. The scalar fields are then parsed from the XML
 * strings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenbeRix.TownHall.Scripts
{
    public class TownHallInfoModel : ScriptableObject
    {
        public List<TownHallUserModel> ClanAssistants { get; set; } = new List<TownHallUserModel>();
        public List<TownHallUserModel> ClanUsers { get; set; } = new List<TownHallUserModel>();

        public TownHallUserModel ClanChief { get; set; }
        public TownHallUserModel ClanCreator { get; set; }
        
        public string Title { get; set; } = "";
        public string Url { get; set; } = "";
        public string Type { get; set; } = "";
        public int Id { get; set; } = 0;
        public string Icon { get; set; } = "";
        public long Etime { get; set; } = 0;
        public long Timestamp { get; set; } = 0;
        public int ClanGrade { get; set; } = 0;
        public long Ctime { get; set; } = 0;
        public long LiderChange { get; set; } = 0;
        public int MaxUsersCount { get; set; } = 0;
        public int CurrentUsersCount { get; set; } = 0;
        public int MaxBuyCount { get; set; } = 0;
        public int CurrentBuyCount { get; set; } = 0;
        public int BuyClanSlotPrice { get; set; } = 0;
        public bool ButtonBuyAvailable { get; set; } = false;
        public int Price { get; set; } = 0;
        public long UserMoney { get; set; } = 0;
        public long UserMoneyReal { get; set; } = 0;
        public long UserMoneyTeeth { get; set; } = 0;
        public long ClanMoney { get; set; } = 0;
        public long ClanMoneyReal { get; set; } = 0;
        public int ClanEntranceMoneyFee { get; set; } = 0;
        public int ClanEntranceMoneyRealFee { get; set; } = 0;
        public int ClanMonthlyMoneyFee { get; set; } = 0;
        public int ClanMonthlyMoneyRealFee { get; set; } = 0;
        public long ClanLastFeesChanges { get; set; } = 0;
        public long ClanFeesChangesDelay { get; set; } = 0;
        public int MoneyDebt { get; set; } = 0;
        public int MoneyRealDebt { get; set; } = 0;
        public int MoneyDebtPrepayment { get; set; } = 0;
        public int MoneyRealDebtPrepayment { get; set; } = 0;
        public int CurrWarehouseSlots { get; set; } = 0;
        public int CurrWarehouseSlotPrice { get; set; } = 0;
        public string Flags { get; set; } = "";

        public void Construct(TownHallXmlStructures.TownHallLobbyDataRoot data)
        {
            // Destroys the previous member instances before clearing the list, so a repeated
            // Construct call does not leave the old ScriptableObjects behind.
            ClanUsers.ForEach(Destroy);
            ClanUsers.Clear();
            foreach (var user in data.ClanUsers.ClanUser)
            {
                ClanUsers.Add(ConstructUserModel(user));
            }

            // int.Parse throws a FormatException if the id is empty or not numeric, and that
            // aborts Construct part way through.
            ClanChief = GetUserModel(int.Parse(data.ClanChief.Id));
            if (ClanChief == null)
            {
                ClanChief = ConstructUserModel(data.ClanChief);
            }
            // When the chief was found in ClanUsers, this sets the Grade on that shared member
            // instance.
            ClanChief.Grade = TownHallUserGrade.Chief;
            
            ClanCreator = GetUserModel(int.Parse(data.ClanCreator.Id));
            if (ClanCreator == null)
            {
                ClanCreator = ConstructUserModel(data.ClanCreator);
            }
            // If the creator is the same member as the chief, this overwrites that instance's
            // Chief grade with Creator, so the last role assigned wins.
            ClanCreator.Grade = TownHallUserGrade.Creator;

            ClanAssistants.ForEach(Destroy);
            ClanAssistants.Clear();
            foreach (var user in data.ClanAssistants.ClanAssistant)
            {
                // Each assistant is looked up the same way as the chief. An assistant who is also
                // the chief or the creator ends up with the Assistant grade.
                var assistant = GetUserModel(int.Parse(user.Id));
                if (assistant == null)
                {
                    assistant = ConstructUserModel(user);
                }
                assistant.Grade = TownHallUserGrade.Assistant;
                ClanAssistants.Add(assistant);
            }
            
            Title = data.Title;
            Url = data.Url;
            Type = data.Type;
            Id = int.Parse(data.Id);
            Icon = data.Icon;
            Etime = long.Parse(data.Etime);
            Timestamp = long.Parse(data.Timestamp);
            ClanGrade = int.Parse(data.ClanGrade);
            Ctime = long.Parse(data.Ctime);
            LiderChange = long.Parse(data.LiderChange);
            MaxUsersCount = int.Parse(data.MaxUsersCount);
            CurrentUsersCount = int.Parse(data.CurrentUsersCount);
            MaxBuyCount = int.Parse(data.MaxBuyCount);
            CurrentBuyCount = int.Parse(data.CurrentBuyCount);
            BuyClanSlotPrice = int.Parse(data.BuyClanSlotPrice);
            // Only the exact string "1" gives true. Values such as "0", "true", an empty string or
            // null all give false.
            ButtonBuyAvailable = data.ButtonBuyAvailable == "1";
            Price = int.Parse(data.Price);
            UserMoney = long.Parse(data.UserMoney);
            UserMoneyReal = long.Parse(data.UserMoneyReal);
            UserMoneyTeeth = long.Parse(data.UserMoneyTeeth);
            ClanMoney = long.Parse(data.ClanMoney);
            ClanMoneyReal = long.Parse(data.ClanMoneyReal);
            ClanEntranceMoneyFee = int.Parse(data.ClanEntranceMoneyFee);
            ClanEntranceMoneyRealFee = int.Parse(data.ClanEntranceMoneyRealFee);
            ClanMonthlyMoneyFee = int.Parse(data.ClanMonthlyMoneyFee);
            ClanMonthlyMoneyRealFee = int.Parse(data.ClanMonthlyMoneyRealFee);
            ClanLastFeesChanges = long.Parse(data.ClanLastFeesChanges);
            ClanFeesChangesDelay = long.Parse(data.ClanFeesChangesDelay);
            MoneyDebt = int.Parse(data.MoneyDebt);
            MoneyRealDebt = int.Parse(data.MoneyRealDebt);
            MoneyDebtPrepayment = int.Parse(data.MoneyDebtPrepayment);
            MoneyRealDebtPrepayment = int.Parse(data.MoneyRealDebtPrepayment);
            CurrWarehouseSlots = int.Parse(data.CurrWarehouseSlots);
            // An empty or missing slot price keeps the current value, which is 0 on a new model.
            // Every other numeric field here throws if its string is empty.
            if(!string.IsNullOrEmpty(data.CurrWarehouseSlotPrice))
                CurrWarehouseSlotPrice = int.Parse(data.CurrWarehouseSlotPrice);
            Flags = data.Flags;
        }

        /// <summary>
        /// Each call makes a new ScriptableObject instance, and the list or property that stores it
        /// becomes its owner.
        /// </summary>
        private TownHallUserModel ConstructUserModel(TownHallXmlStructures.ClanUser data)
        {
            var model = CreateInstance<TownHallUserModel>();
            model.Construct(data);
            return model;
        }

        /// <summary>
        /// Does a linear scan of ClanUsers only and returns the first match, or null. A chief or
        /// assistant built outside the member list is not found here.
        /// </summary>
        public TownHallUserModel GetUserModel(int id)
        {
            foreach (var user in ClanUsers)
            {
                if (user.Id == id)
                    return user;
            }
            return null;
        }
        
        /// <summary>
        /// Reads the player's own grade from ClanGrade, not from the ClanChief model. It returns
        /// true only when the value is 1.
        /// </summary>
        public bool PlayerIsChief()
        {
            return ClanGrade == 1;
        }
        
        public bool PlayerIsAssistant()
        {
            // Also reads the player's own ClanGrade and returns true only when the value is 5.
            return ClanGrade == 5;
        }
    }

    /// <summary>
    /// One clan member as shown in the town hall. Construct sets its data from a single XML member
    /// entry, and the owning info model assigns its Grade.
    /// </summary>
    public class TownHallUserModel : ScriptableObject
    {
        public int Id { get; set; } = 0;
        public string Nick { get; set; } = "";
        public string RankTitle { get; set; } = "";
        public string RankIcon { get; set; } = "";
        public int UserMoneyDebt { get; set; } = 0;
        public int UserMoneyRealDebt { get; set; } = 0;
        /// <summary>
        /// Defaults to 1. Construct keeps this value when the XML gender is empty.
        /// </summary>
        public int Gender { get; set; } = 1;
        public bool IsPayer { get; set; } = false;
        public bool IsSelectedLikePayer { get; set; } = false;
        public bool IsSelectedLikeDebtor { get; set; } = false;
        /// <summary>
        /// Unlike the other members this is a public field, not a property. It stays Private unless
        /// a role is assigned after the model is built.
        /// </summary>
        public TownHallUserGrade Grade = TownHallUserGrade.Private;

        /// <summary>
        /// Id is required, and int.Parse throws if it is empty or not numeric. The debt and gender
        /// values are optional: an empty string leaves the default in place, so a member with no
        /// debt data reports 0 for both debts.
        /// </summary>
        public void Construct(TownHallXmlStructures.ClanUser data)
        {
            Id = int.Parse(data.Id);
            Nick = data.Nick;
            RankTitle = data.RankTitle;
            RankIcon = data.RankIcon;
            if(!string.IsNullOrEmpty(data.UserMoneyDebt))
                UserMoneyDebt = int.Parse(data.UserMoneyDebt);
            if(!string.IsNullOrEmpty(data.UserMoneyRealDebt))
                UserMoneyRealDebt = int.Parse(data.UserMoneyRealDebt);
            if(!string.IsNullOrEmpty(data.Gender))
                Gender = int.Parse(data.Gender);
        }
    }
}
