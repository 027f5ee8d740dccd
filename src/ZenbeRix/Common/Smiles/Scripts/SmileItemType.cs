namespace ZenbeRix.Common.Smiles.Scripts
{
    /// <summary>
    /// Where a smile cell is shown: in the selection window (a toggle that picks it) or in a chat message.
    /// </summary>
    public enum SmileItemType
    {
        Selector,
        Chat,
    }
}
