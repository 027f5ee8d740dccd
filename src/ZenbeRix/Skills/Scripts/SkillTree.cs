namespace ZenbeRix.Skills.Scripts
{
    /// <summary>
    /// The skill tree a school belongs to.
    /// </summary>
    public enum SkillTree
    {
        Common,
        Element,
        Other,
    }

    /// <summary>
    /// A spell book of the skills window's model.
    /// </summary>
    public class Book
    {
    }
}
