/*
 * Supplies two string paths: one to the action file and one for gift dropping.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemMainActionsPathsProvider
    {
        string GetPathToActionFile();
        string GetPathToDropGift();
    }
}
