using Newtonsoft.Json;

namespace Clients.General.HttpClient.Models.Configurations
{
	/// <summary>
	/// Настройки сериализации тел запросов и ответов
	/// </summary>
	public class JsonConvertOptions
	{
		/// <summary>
		/// Обработка пустых значений
		/// </summary>
		public NullValueHandling NullValueHandling { get; set; } = NullValueHandling.Include;
	}
}
