/*
 * Gift message, sender nick, and sender and recipient races, all held as strings.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IGiftData
    {
        string Message { get; }
        string FromNick { get; }
        string FromRace { get; }
        string ToRace { get; }
    }
}
