using Newtonsoft.Json;

namespace Plugin.Sdk.Extensions
{
	/// <summary>
	/// Расширения строк
	/// </summary>
	public static class StringExtensions
	{
		/// <summary>
		/// Метод преобразует JSON строку в объект
		/// </summary>
		public static T JsonToObject<T>(this string json) => JsonConvert.DeserializeObject<T>(json);
	}
}
