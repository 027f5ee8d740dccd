using System;

using UniRx;

namespace VelroLix
{
	/// <summary>
	/// Интерфейс, отвечающий за получение события о ПОЛУЧЕНИИ группой подписчиков значения, которое уже ОПУБЛИКОВАЛИ
	/// <see cref="VelroLix.SingleMultipleValueSource"/>
	/// <see cref="VelroLix.PublishersChainParallelSource"/>
	/// </summary>
	public interface IMultipleValueReactiveSourceSubscriberInterface
	{
		/// <summary>
		/// Fires once all subscribers have received the published value.
		/// </summary>
		IObservable<Unit> AllUpdated { get; }
	}

	/// <summary>
	/// Интерфейс, отвечающий за получение события о ПОЛУЧЕНИИ группой подписчиков значения, которое уже ОПУБЛИКОВАЛИ
	/// <see cref="VelroLix.SingleMultipleValueSource"/>
	/// <see cref="VelroLix.PublishersChainParallelSource"/>
	/// </summary>
	public interface IMultipleValueReactiveSourceSubscriberInterface<T>
	{
		/// <summary>
		/// Typed form of the all-updated event.
		/// </summary>
		IObservable<T> AllUpdated { get; }
	}
}
