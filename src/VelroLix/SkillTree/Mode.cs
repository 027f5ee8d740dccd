namespace VelroLix.SkillTree
{
    /// <summary>
    /// How a skill is drawn and hinted: learned in full, being learned, not available yet, the next
    /// step to learn, or a plain button (a pet's ability).
    /// </summary>
    public enum Mode
    {
        Full,
        InProgress,
        NotAvailable,
        NextStep,
        Button,
    }
}
