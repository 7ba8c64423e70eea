namespace Clients.Bellissimo.Models
{
	/// <summary>
	/// Настройки подключения к сервисам сети
	/// </summary>
	public class BellissimoConfig
	{
		/// <summary>
		/// Url адрес микросервиса организаций
		/// </summary>
		public string OrganizationUrl { get; set; }

		/// <summary>
		/// Токен аутентификации микросервиса организаций
		/// </summary>
		public string OrganizationToken { get; set; }

		/// <summary>
		/// Url адрес микросервиса меню
		/// </summary>
		public string MenuUrl { get; set; }

		/// <summary>
		/// Токен аутентификации микросервиса меню
		/// </summary>
		public string MenuToken { get; set; }

		/// <summary>
		/// Идентификатор терминала
		/// </summary>
		public string TerminalId { get; set; }
	}
}
