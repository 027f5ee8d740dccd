using System;

namespace VelroLix
{
	/// <summary>
	/// В первую очередь для <see cref="VelroLix.SingleMultipleValueSource"/>, <see cref="VelroLix.PublishersChainParallelSource"/>
	/// Если нам нужно получать пойманный источником UniRx-unified ивент/сущность, типизированный T
	/// </summary>
	public interface IReactiveValueSubscriberInterface<T>
	{
		IObservable<T> ReactiveValue { get; }
	}
}
