/*
 * Immutable description of one menu entry: its caption, its action type and the server ids passed
 * on to ContextMenuAction. ObjId, ObjType and Chat default to 0, which the fixed entries use along
 * with id 0.
 */
namespace VelroLix {

    using System;
    [Serializable]
    public struct ChatContextMenuItemInfo
    {
        public readonly string Title;
        public readonly Chat.ContextMenuActionType Action;
        public readonly int Id;
        public readonly int ObjId;
        public readonly int ObjType;
        public readonly int Chat;
        public ChatContextMenuItemInfo(int id, string title, Chat.ContextMenuActionType action, int objId = 0, int objType = 0, int chat = 0) {
            Id = id;
            Title = title;
            Action = action;
            ObjId = objId;
            ObjType = objType;
            Chat = chat;
        }
    }
    
}
