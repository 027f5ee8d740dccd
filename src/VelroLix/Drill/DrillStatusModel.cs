/*
 * Converts the deserialized drilling XML root into typed, read-only values. The two users are
 * split by their contractor flag and by the hero id, and the session id, window state and money
 * are parsed to ints and an enum. User and UserDrill do the same for each participant and each
 * drill entry.
 */
namespace VelroLix.Drill
{
    using VelroLix;

    public class DrillStatusModel
    {
        public readonly User We;
        public readonly User NotWe;
        public readonly User ContractorUser;
        public readonly User ClientUser;
        public readonly int Id;
        public readonly TradelikeWindowState State;
        public readonly int Money;
        
        public DrillStatusModel(VelroLix.XmlModels.Drill.Root rawModel, int heroId)
        {
            // Only the first two user entries are read, so at least two must be present.
            var user1 = new User(rawModel.User[0]);
            var user2 = new User(rawModel.User[1]);
            // If the first user is flagged as contractor, the first user is the contractor and the
            // second is the client. If neither is flagged, the roles flip, and if both are
            // flagged, both roles point at the first user.
            ContractorUser = user1.IsContractor ? user1 : user2;
            ClientUser = !user1.IsContractor ? user1 : user2;
            // When neither id equals heroId, We falls back to the second user and NotWe to the
            // first.
            We = user1.Id == heroId ? user1 : user2;
            NotWe = user1.Id != heroId ? user1 : user2;
            Id = rawModel.Id.ToInt32();
            // The numeric status is cast straight into the enum without any range check.
            State = (TradelikeWindowState)rawModel.Status.ToInt32();
            Money = rawModel.Money.ToInt32();
        }
    }

    public class User
    {
        public readonly bool IsContractor;
        public readonly string Name;
        public readonly UserDrill[] Drills;
        public readonly int Id;
        public readonly TradelikeUserStatus Status;
        public readonly int Money;
        public readonly int Tax;
        public readonly int MinPay;
        public readonly int MaxPay;
        public DrillItem Item;

        public User(VelroLix.XmlModels.Drill.User user)
        {
            IsContractor = user.Driller.ToBool();
            Name = user.Nick;
            // Drills stays null when the XML has no drills element, which DrillModel checks before
            // reading it.
            if (user.Drills != null)
            {
                Drills = new UserDrill[user.Drills.Drill.Count];
                for (int i = 0; i < Drills.Length; i++) Drills[i] = new UserDrill(user.Drills.Drill[i]);
            }
            Id = user.Id.ToInt32();
            Status = (TradelikeUserStatus)user.Status.ToInt32();
            Money = user.Money.ToInt32();
            Tax = user.Tax.ToInt32();
            MinPay = user.Min_pay.ToInt32();
            MaxPay = user.Max_pay.ToInt32();
            // Item stays null when the XML has no item, and DrillModel checks for null before
            // using it.
            if (user.Item != null)Item = new DrillItem(user.Item);
        }
    }

    public class UserDrill
    {
        public readonly int Id;
        public UserDrill(VelroLix.XmlModels.Drill.Drill drill)
        {
            Id = drill.Id.ToInt32();
        }
    }
}
