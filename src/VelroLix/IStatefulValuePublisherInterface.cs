namespace VelroLix
{
	/// <summary>
	/// A publisher that also keeps a state it can reset (the stateful value assets).
	/// </summary>
	public interface IStatefulValuePublisherInterface<T> : IValuePublisherInterface<T>, IStatefulPublisherInterface
	{
	}
}
