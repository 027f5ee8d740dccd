namespace VelroLix.Markup
{
    /// <summary>
    /// An event carried by a chat message's markup (MarkupTextParser.ParseEvent) instead of text to show.
    /// </summary>
    public interface IMarkupEvent
    {
    }
}
