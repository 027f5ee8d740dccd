/*
 * Chat user carrying profile details such as clan, rank, race, level, gag state and priest data,
 * built from the XML chat user model. The constructor turns the model's string fields into
 * numbers, enums and booleans. Equals and GetHashCode cover every field, including those of the
 * base User, so two instances are equal only when all their data matches.
 */
using System.Collections.Generic;
using Prividex.Code.Common;

namespace VelroLix.Chat {
    public class ExtendedUser : User {
        public string Clan;
        public Rank Rank;
        public ActorRace Race;
        public int Level;
        public bool IsInCombat;
        public bool GotGag;
        public int GagTime;
        public string GagReason;
        public string ClanLink;
        public string ClanIcon;
        public bool IsOnline;
        public bool IsNeighbour;
        public string AdvisorIcon;
        public bool IsPriest;
        public Priest Priest;

        public override string ToString() => "User: {{ Id: {0}, Nick: {1} }}".Fmt(Id, Nick);

        /// <summary>
        /// Requires obj to be an ExtendedUser, then checks base equality on Nick and Id before
        /// every extra field; Rank and Priest are compared by their own value equality.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is ExtendedUser user &&
                   base.Equals(obj) &&
                   Nick == user.Nick &&
                   Id == user.Id &&
                   Clan == user.Clan &&
                   EqualityComparer<Rank>.Default.Equals(Rank, user.Rank) &&
                   Race == user.Race &&
                   Level == user.Level &&
                   IsInCombat == user.IsInCombat &&
                   GotGag == user.GotGag &&
                   GagTime == user.GagTime &&
                   GagReason == user.GagReason &&
                   ClanLink == user.ClanLink &&
                   ClanIcon == user.ClanIcon &&
                   IsOnline == user.IsOnline &&
                   IsNeighbour == user.IsNeighbour &&
                   AdvisorIcon == user.AdvisorIcon &&
                   IsPriest == user.IsPriest &&
                   EqualityComparer<Priest>.Default.Equals(Priest, user.Priest);
        }

        /// <summary>
        /// Mixes the base hash with each field in the same order Equals checks them, so equal users
        /// hash alike.
        /// </summary>
        public override int GetHashCode() {
            var hashCode = 1333705023;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Nick);
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Clan);
            hashCode = hashCode * -1521134295 + Rank.GetHashCode();
            hashCode = hashCode * -1521134295 + Race.GetHashCode();
            hashCode = hashCode * -1521134295 + Level.GetHashCode();
            hashCode = hashCode * -1521134295 + IsInCombat.GetHashCode();
            hashCode = hashCode * -1521134295 + GotGag.GetHashCode();
            hashCode = hashCode * -1521134295 + GagTime.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(GagReason);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClanLink);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClanIcon);
            hashCode = hashCode * -1521134295 + IsOnline.GetHashCode();
            hashCode = hashCode * -1521134295 + IsNeighbour.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(AdvisorIcon);
            hashCode = hashCode * -1521134295 + IsPriest.GetHashCode();
            hashCode = hashCode * -1521134295 + Priest.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Numeric fields go through ToInt32 on the model's values; Race is cast from that number
        /// to ActorRace.
        /// </summary>
        public ExtendedUser(VelroLix.XmlModels.Chat.User user) : base(user.Nick, user.Id.ToInt32()) {

            Clan = user.Clan;
            Rank = new Rank(user.Rank);
            Id = user.Id.ToInt32();
            Race = (ActorRace)user.Race.ToInt32();
            Level = user.Level.ToInt32();
            // Flags count as true for any value other than exactly "0": "1" gives true, "0" gives
            // false.
            IsInCombat = user.Combat != "0";
            GotGag = user.Gag != "0";
            GagTime = user.Gag_time.ToInt32();
            GagReason = user.Gag_reason;
            ClanLink = user.Clan_lnk;
            ClanIcon = user.Clan_ico;
            IsOnline = user.Online != "0";
            IsNeighbour = user.Neig != "0";
            AdvisorIcon = user.Advisor_icon;
            // IsPriest depends only on whether the model has a priest element; Priest is built
            // either way and holds null Text and Icon when it is absent.
            IsPriest = user.Priest != null;
            Priest = new Priest(user.Priest);
        }
    }
}
