using System;

namespace VelroLix
{
	/// <summary>
	/// Lifecycle of a service, with optional completion callbacks.
	/// </summary>
	public interface IService
	{
		/// <summary>
		/// Запуск реакции/логики сервиса
		/// </summary>
		void Initialize( Action onFinishCallback = null, params object[] arguments );
		/// <summary>
		/// Остановка реакции/логики сервиса (должно это быть в финале каждой ответственности, но можно кинуть колбэк)
		/// </summary>
		void Deinitialize( Action onFinishCallback = null, params object[] arguments );
	}
}
