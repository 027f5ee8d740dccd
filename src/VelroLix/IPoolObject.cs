namespace VelroLix
{
	/// <summary>
	/// То, что должен реализовывать MonoBehaviour, если хочешь получать оповещения о событиях с пулом
	/// Если реализую интерфейс в MonoBehaviour - то обязательно должны быть префаб! А иначе наша логика ретёрнинга объекта в пул будет очень страдать
	/// </summary>
	public interface IPoolObject
	{
		/// <summary>
		/// для конструкторов, подключения каких-то внешних зависимостей и прочего
		/// </summary>
		void OnAfterCreatedInPool();
		/// <summary>
		/// для включения и прочей суеты с восстановлением в первоначальное состояние (напимер для метода Show() )
		/// </summary>
		void OnBeforeExitPool();
		/// <summary>
		/// для скрытия (setActive(false) и прочей обратной суеты, например для метода Hide() )
		/// </summary>
		void OnBeforeReturnToPool();
	}
}
