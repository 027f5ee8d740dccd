/*
 * Two-value enum splitting layout elements into static and dynamic.
 */
namespace VelroLix
{
	public enum LayoutElementType
	{
		Static,
		Dynamic
	}
}
