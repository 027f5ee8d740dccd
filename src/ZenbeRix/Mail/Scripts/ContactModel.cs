/*
 * Holds one name-book contact as a ScriptableObject whose properties stay at their defaults until
 * Construct copies in a MailNameBookContactData record's friend id, nick, clan and rank fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class ContactModel : ScriptableObject
    {
        public int Id { get; set; }
        public int FriendId { get; set; }
        public string FriendNick { get; set; }
        public string FriendClan { get; set; }
        public string FriendClanIcon { get; set; }
        public string FriendRank { get; set; }
        public string FriendRankIcon { get; set; }

        /// <summary>
        /// Copies every field straight across without checks, so null or empty strings in the
        /// record pass through unchanged.
        /// </summary>
        public void Construct(MailNameBookContactData data)
        {
            Id = data.Id;
            FriendId = data.FriendId;
            FriendNick = data.FriendNick;
            FriendClan = data.FriendClan;
            FriendClanIcon = data.FriendClanIcon;
            FriendRank = data.FriendRank;
            FriendRankIcon = data.FriendRankIcon;
        }
    }
}
