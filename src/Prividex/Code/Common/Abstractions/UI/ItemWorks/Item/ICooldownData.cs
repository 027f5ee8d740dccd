/*
 * Read-only cooldown description with an int id, and title, value and description held as strings.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface ICooldownData
    {
        int Id { get; }
        string Title { get; }
        string Value { get; }
        string Description { get; }
    }
}
