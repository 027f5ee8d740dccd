/*
 * A markup link that carries one integer id, set at construction and read-only.
 */
namespace VelroLix.Markup
{
	public class MarkupBattleMobLink : MarkupLinkBase
	{
		public readonly int Id;
		public MarkupBattleMobLink(int id)
		{
			Id = id;
		}
	}
}
