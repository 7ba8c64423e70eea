using System;

namespace Clients.General.HttpClient.Models.Configurations
{
	/// <summary>
	/// Настройки создаваемых http клиентов
	/// </summary>
	public class HttpClientOptions
	{
		/// <summary>
		/// Время ожидания ответа сервиса
		/// </summary>
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);
	}
}
