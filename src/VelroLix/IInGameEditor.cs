namespace VelroLix
{
	/// <summary>
	/// Интерфейс, отвечающий за отрисовку части вью-модели инстанса/структуры данных
	/// </summary>
	public interface IInGameEditor
	{
		void OnInspectorGUI();
	}
}
