namespace Prividex.Code.Modules.UI.UiContext.Abstractions
{
    /// <summary>
    /// A window's context (item info, ammunition group info) kept on the back stack, so that
    /// IUiContextLauncher can open that window again.
    /// </summary>
    public interface IAbstractUiContext
    {
    }
}
