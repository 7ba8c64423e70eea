namespace Plugin.App.Interfaces
{
	/// <summary>
	/// Сервис номенклатуры (меню сети)
	/// </summary>
	public interface INomenclatureService
	{
		/// <summary>
		/// Метод загружает меню из сервиса меню
		/// </summary>
		void Start();
	}
}
