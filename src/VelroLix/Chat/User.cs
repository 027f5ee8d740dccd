/*
 * Basic chat user identified by nickname and numeric id; two users are equal when both match, and
 * the hash uses the same two fields so it stays consistent with Equals.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace VelroLix.Chat {
    [Serializable]
    public class User {
        public string Nick;
        public int Id;

        public User(string nick, int id) {
            Nick = nick;
            Id = id;
        }

        /// <summary>
        /// Any User subclass passes the type check, so this comparison looks only at Nick and Id.
        /// </summary>
        public override bool Equals(object obj) {
            User user;
            return obj is User && (user = (User)obj) != null && Nick == user.Nick && Id == user.Id;
        }

        public override int GetHashCode() {
            var hashCode = -564326466;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Nick);
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            return hashCode;
        }

        public override string ToString() => "User: {{ Id: {0}, Nick: {1} }}".Fmt(Id, Nick);
    }
}
