using System;

namespace Plugin.App.Models
{
	/// <summary>
	/// Данные для записи во внешние данные заказа
	/// </summary>
	public class SendExternalData
	{
		/// <summary>
		/// Идентификатор заказа
		/// </summary>
		public Guid Order { get; set; }

		/// <summary>
		/// Ключ внешних данных
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Внешние данные (JSON)
		/// </summary>
		public string ExternalData { get; set; }
	}
}
