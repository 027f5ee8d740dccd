namespace Prividex.Code.Modules.FullScreenController.Abstractions
{
    /// <summary>
    /// Switches the player between full screen and a window.
    /// </summary>
    public interface IFullScreenController
    {
        void ToggleFullScreen();
    }
}
