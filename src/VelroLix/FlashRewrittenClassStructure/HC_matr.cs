/*
 * A translation-only matrix: components 1, 0, 0, 1 with the given integer dx and dy as offsets.
 */
namespace VelroLix.FlashRewrittenClassStructure
{
public class HC_matr : FlashSubstitutes.flash.geom.FlashMatrix
{
	public HC_matr(int _dx, int _dy) : base(1, 0, 0, 1, _dx, _dy)
		{
		}
    

}
}
