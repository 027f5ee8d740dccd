/*
 * Declares a one-method contract that shows an image identified by a URL string.
 */
namespace Prividex.Code.Modules.UI.ExternalImageDisplay.Abstractions
{
    public interface IExternalImageDisplay
    {
        void ShowImage(string url);
    }
}
