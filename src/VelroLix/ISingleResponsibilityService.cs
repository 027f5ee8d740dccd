namespace VelroLix
{
	/// <summary>
	/// <see cref="IService"/>, но отвечающий за ОДНУ (простую) задачу (responsibility).
	/// В интерфейсе - за дополнительный метод Responsibility, доделывающий работу этого сервиса.
	/// 
	/// Сервис/ы, выполняющие какую-то ОДНУ единичную задачу. 
	/// Сервисы с таким функционалом создаются для того, чтобы разделить логику на слои и разгрузить сцену, ...
	/// Каждый такой игровой объект может получить доступ к состоянию других с помощью ASK механизма
	/// </summary>
	public interface ISingleResponsibilityService : IService
	{
		/// <summary>
		/// НОВАЯ метод, назначение = доделать работу (оплатить кассе покупку, поехать и сделать колб на парковку, ...)
		/// </summary>
		void Responsibility( System.Action onFinishCallback = null, params object[] arguments );
	}
}
