/*
 * A markup link that stores one integer id, fixed when it is constructed.
 */
namespace VelroLix.Markup
{
	public class MarkupMobLink : MarkupLinkBase
	{
		public readonly int Id;
		public MarkupMobLink(int id)
		{
			Id = id;
		}
	}
}
