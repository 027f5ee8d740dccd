/*
 * Represents one mail letter as a ScriptableObject built from a LetterData record. Construct
 * flattens the record, copying the nested sender fields into From-prefixed properties.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Item;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Mail.Scripts
{
    public class LetterModel : ScriptableObject
    {
        /// <summary>
        /// UNSET is 0, so a model that was never constructed reads as UNSET.
        /// </summary>
        public enum LetterType
        {
            UNSET = 0,
            ADMIN = 1,
            USER = 2,
            COD = 3
        }

        public int Id { get; set; }
        
        public LetterModel.LetterType Type { get; set; }
        
        /// <summary>
        /// Construct does not set TabType, so it stays at its default unless assigned elsewhere.
        /// </summary>
        public LetterTabType TabType { get; set; }

        public long Ctime { get; set; }

        public int Ltime { get; set; }

        public bool Attach { get; set; }

        public int Money { get; set; }

        public bool Read { get; set; }

        public long Expire { get; set; }

        public bool Retrieve { get; set; }

        public int ClanId { get; set; }

        public long FromUid { get; set; }

        public string FromName { get; set; }

        public int FromOnline { get; set; }

        public int FromNotebook { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public string AttachMsg { get; set; }

        public List<FullItemData> Items { get; set; }

        public void Construct(LetterData data)
        {
            Id = data.Id;
            // A numeric cast does not validate, so a type value outside 0–3 becomes an unnamed
            // LetterType rather than an error.
            Type = (LetterModel.LetterType) data.Type;
            Ctime = data.Ctime;
            Ltime = data.Ltime;
            Attach = data.Attach;
            Money = data.Money;
            Read = data.Read;
            Expire = data.Expire;
            Retrieve = data.Retrieve;
            ClanId = data.ClanId;
            // data.From must be non-null; otherwise this throws, leaving the fields above set and
            // the rest at their old values.
            FromUid = data.From.Uid;
            FromName = data.From.Name;
            FromOnline = data.From.Online;
            FromNotebook = data.From.Notebook;
            Subject = data.Subject;
            Message = data.Message;
            AttachMsg = data.AttachMsg;
            // Assigns the same list reference, so changes to either list show in both.
            Items = data.Items;
        }
    }
}
