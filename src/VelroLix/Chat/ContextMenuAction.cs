/*
 * Immutable value describing one context menu action on a user, with equality and hashing over all
 * six fields, so two actions built from the same arguments compare equal. Id, ObjId, ObjType and
 * Chat default to 0 when omitted.
 */
using System;
using System.Collections.Generic;

namespace VelroLix.Chat {
    [Serializable]
    public struct ContextMenuAction {
        public readonly int Id;
        public readonly ContextMenuActionType Type;
        public readonly User Target;
        public readonly int ObjId;
        public readonly int ObjType;
        public readonly int Chat;

        public ContextMenuAction(ContextMenuActionType type, User target, int id = 0, int objId = 0, int objType = 0, int chat = 0) {
            Id = id;
            Type = type;
            Target = target;
            ObjId = objId;
            ObjType = objType;
            Chat = chat;
        }

        /// <summary>
        /// Target is compared through User.Equals via the default comparer, which also treats two
        /// null targets as equal.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is ContextMenuAction action &&
                   Id == action.Id &&
                   Type == action.Type &&
                   EqualityComparer<User>.Default.Equals(Target, action.Target) &&
                   ObjId == action.ObjId &&
                   ObjType == action.ObjType &&
                   Chat == action.Chat;
        }

        public override int GetHashCode() {
            // Each field's hash is folded in by multiplying the running value and adding, so field
            // order affects the result; it covers the same fields as Equals.
            var hashCode = -1773607759;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + Type.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<User>.Default.GetHashCode(Target);
            hashCode = hashCode * -1521134295 + ObjId.GetHashCode();
            hashCode = hashCode * -1521134295 + ObjType.GetHashCode();
            hashCode = hashCode * -1521134295 + Chat.GetHashCode();
            return hashCode;
        }

        public override string ToString() => "ContextMenuAction: {{ Type: {0}, Target: {1}, Id: {2}, ObjId: {3}, ObjType: {4}, Chat: {5} }}".Fmt(Type, Target, Id, ObjId, ObjType, Chat);
    }
}
