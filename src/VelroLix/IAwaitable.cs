/*
 * Lets a type be awaited by supplying a typed awaiter.
 */
namespace VelroLix
{
	public interface IAwaitable<T>
	{
		IAwaiter<T> GetAwaiter();
	}
}
