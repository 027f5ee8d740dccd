namespace VelroLix
{
	/// <summary>
	/// Интерфейс, отвечающий за получение значения от стейтфул публишера 
	/// </summary>
	public interface IValueReaderInterface<T>
	{
		/// <summary>
		/// Current value held by the publisher.
		/// </summary>
		T Value { get; }
	}
}
