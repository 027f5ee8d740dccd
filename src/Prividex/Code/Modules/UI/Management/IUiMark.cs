namespace Prividex.Code.Modules.UI.Management
{
    /// <summary>
    /// Marks a component that holds a screen's window settings (UiMark).
    /// </summary>
    public interface IUiMark
    {
    }
}
