namespace UniversalCommunicatorClientLibrary.Models
{
	/// <summary>
	/// Настройки подключения к UniversalCommunicator
	/// </summary>
	public class UniversalCommutatorConfig
	{
		/// <summary>
		/// Токен доступа
		/// </summary>
		public string Token { get; set; }

		/// <summary>
		/// Адрес сервиса
		/// </summary>
		public string Server { get; set; }

		/// <summary>
		/// Нефискальные источники оплаты
		/// </summary>
		public string NotFiscalSource { get; set; }

		/// <summary>
		/// Признак полной фискализации чека
		/// </summary>
		public bool UseFullFiscal { get; set; }
	}
}
