namespace VelroLix.Chat
{
    /// <summary>
    /// A chat message's type, the number the server sends in the message's "type" (Log is the client's own battle log).
    /// </summary>
    public enum ChatMessageType
    {
        Public,
        Addressed,
        Private,
        System,
        Admin,
        Cron,
        Popup,
        Log,
    }
}
