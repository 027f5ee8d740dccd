/*
 * Typed pool contract: register prototypes, take instances of a prototype (optionally as another
 * type) and return them.
 */
using System;

namespace VelroLix
{
	public interface IPool<T> : IPoolBase
	{
		IObservable<bool> IsInitialized { get; }
		void AddThings(PoolStruct<T>[] newThings);
		T GetNewInstanceOf(T prototype);
		T2 GetNewInstanceOf<T2>(T prototype);
		void ReturnInstanceToPool(T prototype, params T[] instances);
	}
}
