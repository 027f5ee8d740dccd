namespace ZenbeRix.Popups.HTML.Scripts
{
    /// <summary>
    /// The HTML popup's decor, named by the chat message's window type; any other type is Unset (no decor).
    /// </summary>
    public enum HTMLPopupType
    {
        Unset,
        LevelUp,
        Award,
    }
}
