namespace VelroLix
{
	/// <summary>
	/// В первую очередь для <see cref="VelroLix.SingleMultipleValueSource"/>, <see cref="VelroLix.PublishersChainParallelSource"/>
	/// (все публикаторы, имплементирующие IMultipleValueSourcePublisherInterface. 
	/// на данный момент только <see cref="VelroLix.SingleMultipleValueSource"/>)
	/// Если нам нужно публиковать значение-данные, 
	/// который через UniRx-ивент должны получить все подписчики, имплементирующие IMultipleValueReactiveSourceSubscriberInterface
	/// 
	/// Единственный метод данного интерфейса - Publish
	/// </summary>
	public interface IValuePublisherInterface<T>
	{
		/// <summary>
		/// Action used to publish a value to subscribers.
		/// </summary>
		System.Action<T> Publish { get; }
	}
}
