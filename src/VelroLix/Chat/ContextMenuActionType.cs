namespace VelroLix.Chat
{
    /// <summary>
    /// What a context-menu item does: the menu's own items, the server's action codes (parsed by name from
    /// the chat's action list) and the actions other windows publish on the same channel. The names the
    /// windows wait for stand for the menu's members of the same meaning.
    /// </summary>
    public enum ContextMenuActionType
    {
        NONE,
        info,
        CopyToClipboard,
        sendMessage,
        sendPrivateMessage,
        sendMail,
        addToFriends,
        removeFromFriends,
        addToIgnore,
        removeFromIgnore,
        imposeStamp,
        info_new_window,
        incr_inv,
        tradeinv,
        clninv,
        clndism,
        relationshipinv,
        complain,
        GiftAnItem,
        ClanPlayerInviteConfirm,
        CharacterInfo = info,
        Mail = sendMail,
        Marriage = relationshipinv,
        StampApply = imposeStamp,
        ToPrivateMsg = sendPrivateMessage,
        ClanPlayerInvite = clninv,
        ClanPlayerDismiss = clndism,
    }
}
