namespace Plugin.App.Enums
{
	/// <summary>
	/// Статус доступа к сервису
	/// </summary>
	public enum AccessStatus
	{
		/// <summary>
		/// Не проверено
		/// </summary>
		None,

		/// <summary>
		/// Успешно
		/// </summary>
		Success,

		/// <summary>
		/// Ошибка
		/// </summary>
		Fail
	}
}
