/*
 * Read-only item summary contract giving an articule id, articule color and text.
 */
namespace Prividex.Code.Common.Data.Item
{
    public interface IItemBrief
    {
        long ArticuleId { get; }

        string ArticuleColor { get; }

        string Text { get; }

    }
}
