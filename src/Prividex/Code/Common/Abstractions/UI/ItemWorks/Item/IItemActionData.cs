/*
 * One custom item action: a title, a flag for whether to show a form, a link, the Acode and
 * UnpackId strings, and the ManyActions and Multiplier ints.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemActionData
    {
        string Title { get; }
        bool ShowForm { get; }
        string Link { get; }
        int ManyActions { get; }
        string Acode { get; }
        string UnpackId { get; }
        int Multiplier { get; }
    }
}
