/*
 * Awaiter contract with a completion flag, a typed result and a continuation hook.
 */
using System.Runtime.CompilerServices;

namespace VelroLix
{
	public interface IAwaiter<T> : INotifyCompletion
	{
		bool IsCompleted { get; }
		T GetResult();
	}
}
