/*
 * Turns the deserialized XML user-info tree into flat view models. CharacterInfoModel keeps the
 * raw Type and builds a UserInfo. UserInfo copies text fields, converts numeric strings with
 * ToInt32, and wraps professions, stats, personal-data lines and marriage data in the small
 * classes below. Personal-data lines are also scanned by name so that dates, server and Skype get
 * their own properties. The hero id, clan id, opening mode and both currencies come from the
 * caller rather than from the XML.
 */
using System;
using Prividex.Code.Common;

namespace VelroLix.CharacterInfo
{
    /// <summary>
    /// Top-level model given to the view and, through its UserInfo, to the character-info
    /// sub-controllers.
    /// </summary>
    public class CharacterInfoModel
    {
        public UserInfo UserInfo { get; set; }
        public string Type { get; set; }

        public CharacterInfoModel(XmlModels.CharacterInfo.UserInfo.Root userInfoRawModel, long heroId, long clanId,
            bool openedFromTop, decimal crystals, decimal arts)
        {
            UserInfo = new UserInfo(userInfoRawModel.User_info, heroId, clanId, openedFromTop, crystals, arts);
            Type = userInfoRawModel.Type;
        }
    }

    public class UserInfo
    {
        public decimal Crystals { get; private set; }
        public decimal Arts { get; private set; }
        public bool ReadOnly { get; private set; }
        public string Name { get; set; }
        public string Bot { get; set; }
        public string Skype { get; set; }
        public int BirthdayYear { get; set; }
        public int BirthdayMonth { get; set; }
        public int BirthdayDay { get; set; }
        public int ArrivalYear { get; set; }
        public int ArrivalMonth { get; set; }
        public int ArrivalDay { get; set; }
        public int LastSeenYear { get; set; }
        public int LastSeenMonth { get; set; }
        public int LastSeenDay { get; set; }
        public string Server { get; set; }
        public string Region { get; set; }
        public string Position { get; set; }
        public Profession[] Profs { get; set; }
        public Stat[] Stats { get; set; }
        public Line[] PersonalData { get; set; }
        public string PersonalName { get; set; }
        public string PersonalMotto { get; set; }
        public string PersonalAbout { get; set; }
        public Married Married { get; set; }
        public bool Status { get; set; }
        public bool Invisibility { get; set; }
        public string Sentence { get; set; }

        public UserInfo(XmlModels.CharacterInfo.UserInfo.User_info userInfo, long heroId, long clanId,
            bool openedFromTop, decimal crystals, decimal arts)
        {
            UserId = userInfo.User_id.ToInt32();
            ClanId = clanId;
            // The profile is editable only when it was opened from the top list and shows the
            // hero's own character. For example, openedFromTop true with UserId 42 and heroId 42
            // gives false; heroId 7, or openedFromTop false, gives true.
            ReadOnly = !openedFromTop || UserId != heroId;
            Name = userInfo.Name;
            Bot = userInfo.Bot;
            Region = userInfo.Region;
            Position = userInfo.Position;
            // A missing Profs node leaves Profs null rather than empty, and the same holds for
            // Stats and PersonalData below, so readers must check for null.
            if (userInfo.Profs != null)
            {
                Profs = new Profession[userInfo.Profs.Prof.Count];
                for (int i = 0; i < userInfo.Profs.Prof.Count; i++)
                    Profs[i] = new Profession(userInfo.Profs.Prof[i]);
            }

            if (userInfo.Stats != null)
            {
                Stats = new Stat[userInfo.Stats.Stat.Count];
                for (int i = 0; i < userInfo.Stats.Stat.Count; i++)
                    Stats[i] = new Stat(userInfo.Stats.Stat[i]);
            }

            if (userInfo.Personal_data != null)
            {
                PersonalData = new Line[userInfo.Personal_data.Line.Count];
                // Every line is kept in PersonalData whether or not its name matches a branch. The
                // branches only copy selected values into their own properties, and the first
                // match in this order wins.
                for (int i = 0; i < PersonalData.Length; i++)
                {
                    var name = userInfo.Personal_data.Line[i].Name;
                    var value = userInfo.Personal_data.Line[i].Value;

                    // Dates are split on '.' as day.month.year, so "05.11.1990" gives day 5, month
                    // 11, year 1990. A value with fewer than three parts throws
                    // IndexOutOfRangeException.
                    if (name.Contains("рожден"))
                    {
                        string[] birthdayString = value.Split('.');
                        BirthdayDay = birthdayString[0].ToInt32();
                        BirthdayMonth = birthdayString[1].ToInt32();
                        BirthdayYear = birthdayString[2].ToInt32();
                    }
                    else if (name.Contains("прибыт"))
                    {
                        // Arrival date uses the same day.month.year split as the birth date.
                        string[] arrivinDate = value.Split('.');
                        ArrivalDay = arrivinDate[0].ToInt32();
                        ArrivalMonth = arrivinDate[1].ToInt32();
                        ArrivalYear = arrivinDate[2].ToInt32();
                    }
                    else if (name.Contains("посещен"))
                    {
                        // Last-visit date, with the same split; any date fields whose line is
                        // absent stay 0.
                        string[] lastlineDate = value.Split('.');
                        LastSeenDay = lastlineDate[0].ToInt32();
                        LastSeenMonth = lastlineDate[1].ToInt32();
                        LastSeenYear = lastlineDate[2].ToInt32();
                    }
                    else if (name.Contains("Сервер"))
                        Server = value;
                    else if (name.Contains("Skype"))
                        Skype = value;

                    PersonalData[i] = new Line(name, value);
                }
            }
            // Both currencies are passed in from the current player's model, not read from the
            // XML, so another player's profile still carries the viewer's balances.
            Crystals = crystals;
            Arts = arts;
            PersonalName = userInfo.Personal_name;
            PersonalMotto = userInfo.Personal_motto;
            PersonalAbout = userInfo.Personal_about;
            // Married is always constructed, so userInfo.Married must be present, because its
            // constructor reads its fields directly.
            Married = new Married(userInfo.Married);
            // Any nonzero status counts as true, whereas Invisibility below is true only for
            // exactly 1; a value of 2 gives Status true but Invisibility false.
            Status = userInfo.Status.ToInt32() != 0;
            Avatar = userInfo.Avatar;
            Level = userInfo.Level.ToInt32();
            HpCurrent = userInfo.Hp_cur.ToInt32();
            HpMax = userInfo.Hp_max.ToInt32();
            HpTime = userInfo.Hp_time.ToInt32();
            Rank = userInfo.Rank;
            RankIcon = userInfo.Rank_icon;
            Clan = userInfo.Clan;
            // This overwrites the clanId argument stored earlier in the constructor, so the final
            // ClanId comes from the XML.
            ClanId = Convert.ToInt64(userInfo.ClanId);
            ClanIconBig = userInfo.Clan_icon_big;
            Account = userInfo.Account;
            AccountIcon = userInfo.Acc_icon;
            AccStats = userInfo.Acc_stats;
            Sentence = userInfo.Penalty;
            Invisibility = userInfo.Invisibility.ToInt32() == 1;
            AccountExpire = userInfo.AccountExpire.ToInt32();
        }

        public long UserId { get; set; }
        public string Avatar { get; set; }
        public int Level { get; set; }
        public int HpCurrent { get; set; }
        public int HpMax { get; set; }
        public int HpTime { get; set; }
        public string Rank { get; set; }
        public string RankIcon { get; set; }
        public string Clan { get; set; }
        public long ClanId { get; set; }
        public string ClanIcon { get; set; }
        public string ClanIconBig { get; set; }
        public string Account { get; set; }
        public int AccountExpire { get; set; }
        public string AccountIcon { get; set; }
        public string AccStats { get; set; }
    }

    /// <summary>
    /// Marriage details: Image is stored as ArtSwf, and ArtId is converted to int.
    /// </summary>
    public class Married
    {
        public Married(XmlModels.CharacterInfo.UserInfo.Married married)
        {
            Nick = married.Nick;
            ArtSwf = married.Image;
            ArtId = married.ArtId.ToInt32();
        }

        public string Nick { get; set; }
        public string ArtSwf { get; set; }
        public int ArtId { get; set; }
    }

    /// <summary>
    /// One name/value pair from the personal-data block, kept exactly as received.
    /// </summary>
    public class Line
    {
        public Line(string lineName, string lineValue)
        {
            Name = lineName;
            Value = lineValue;
        }

        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Keeps Value as text, unlike Profession, which converts it to int.
    /// </summary>
    public class Stat
    {
        public Stat(XmlModels.CharacterInfo.UserInfo.Stat stat)
        {
            Name = stat.Name;
            Value = stat.Value;
            Image = stat.Image;
        }

        public string Name { get; set; }
        public string Value { get; set; }
        public string Image { get; set; }
    }

    public class Profession
    {
        public Profession(XmlModels.CharacterInfo.UserInfo.Prof prof)
        {
            Name = prof.Name;
            Value = prof.Value.ToInt32();
        }

        public string Name { get; set; }
        public int Value { get; set; }
    }
}
