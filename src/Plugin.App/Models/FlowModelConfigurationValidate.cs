using System;

namespace Plugin.App.Models
{
	/// <summary>
	/// Конфигурация, проходящая проверку перед сохранением
	/// </summary>
	public class FlowModelConfigurationValidate<T>
	{
		/// <summary>
		/// Ошибка проверки, null если ошибок нет
		/// </summary>
		public Exception? Exception { get; set; }

		/// <summary>
		/// Проверяемая конфигурация
		/// </summary>
		public T Configuration { get; set; }
	}
}
