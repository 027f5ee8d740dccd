namespace ZenbeRix.Common.Smiles.Scripts
{
    /// <summary>
    /// Where an emoticon cell stands: in the picker, selectable, or in a chat message, as a plain image.
    /// </summary>
    public enum SmileItemType
    {
        Selector,
        Chat
    }
}
