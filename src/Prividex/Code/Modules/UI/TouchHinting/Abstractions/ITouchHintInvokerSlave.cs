namespace Prividex.Code.Modules.UI.TouchHinting.Abstractions
{
    /// <summary>
    /// An element that shows its hint on a tap: TouchHintInvokerMaster shows the tapped one and hides
    /// the one shown before.
    /// </summary>
    public interface ITouchHintInvokerSlave
    {
        void ShowTouchHint();

        void HideTouchHint();
    }
}
