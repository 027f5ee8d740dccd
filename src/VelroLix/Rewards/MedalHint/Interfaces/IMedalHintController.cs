namespace VelroLix.Rewards.MedalHint.Interfaces
{
    /// <summary>
    /// Shows a medal's hint or info panel and hides it.
    /// </summary>
    public interface IMedalHintController
    {
        void Show(Medal medal, bool readOnly = true);
        void Hide();
    }
}
