namespace VelroLix
{
	/// <summary>
	/// Интерфейс, отвечающий за возможность сброса состояния публикатора
	/// Метод/реализующий класс сформирован так, что как только этот публикатор отпишется от вейта ВСЕХ подписчиков, 
	/// то сразу же и сбросится в исходное состояние!
	/// 
	/// В первую очередь для <see cref="VelroLix.SingleMultipleValueSource"/>, <see cref="VelroLix.PublishersChainParallelSource"/>
	/// (все публикаторы, имплементирующие IMultipleValueSourcePublisherInterface. 
	/// на данный момент только <see cref="VelroLix.SingleMultipleValueSource"/>) - чтобы ... 
	/// Так как он использует паттерн Count каждого типа-издателя-WaitingPublishers, 
	/// который иначе придется расчищать принудительно
	/// Реализует <see cref="VelroLix.SingleMultipleValueSource"/>
	/// </summary>
	public interface IStatefulPublisherInterface
	{
		/// <summary>
		/// Returns the publisher to its initial state.
		/// </summary>
		void ResetState();
	}
}
