/*
 * Describes a raid window whose mode, body text and button label can be both read and set.
 */
namespace ZenbeRix.Common.PublicAccess
{
    public interface IGroupRaidExtraWindow
    {
        RaidExtraWindowMode Mode { get; set; }
        string DataText { get; set; }
        string DataButtonLabel { get; set; }
    }

    public enum RaidExtraWindowMode
    {
        None,
        CreateGroup,
        CheckReady,
        ExitWarning,
        /// <summary>
        /// These aliases share values: GroupMode and New equal CreateGroup (1), and WindowMode
        /// equals CheckReady (2). A switch therefore cannot list an alias and its original as
        /// separate cases.
        /// </summary>
        GroupMode = CreateGroup,
        New = CreateGroup,
        WindowMode = CheckReady,
    }
}
