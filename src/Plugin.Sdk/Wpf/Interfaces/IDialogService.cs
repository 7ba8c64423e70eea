namespace Plugin.Sdk.Wpf.Interfaces
{
	/// <summary>
	/// Сервис диалогов с пользователем
	/// </summary>
	public interface IDialogService
	{
		/// <summary>
		/// Метод задает вопрос и возвращает true, если выбран ответ yes
		/// </summary>
		bool ShowYesNo(string title, string message, string yes, string no);
	}
}
