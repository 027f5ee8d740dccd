/*
 * Clone contract that returns T instead of object.
 */
namespace VelroLix
{
	public interface ICloneable<T>
	{
		T Clone();
	}
}
