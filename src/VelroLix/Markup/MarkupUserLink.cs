/*
 * Immutable user link that holds an id, a nick and a gender.
 */
namespace VelroLix.Markup
{
    public class MarkupUserLink : MarkupLinkBase
    {
        public readonly int Id;
        public readonly int Gender;
        public readonly string Nick;

        /// <summary>
        /// Gender keeps its default of 0 here, the same as an explicit 0.
        /// </summary>
        public MarkupUserLink(int id, string nick)
        {
            Id = id;
            Nick = nick;
        }

        public MarkupUserLink(int id, int gender, string nick)
        {
            Id = id;
            Gender = gender;
            Nick = nick;
        }
    }
}
