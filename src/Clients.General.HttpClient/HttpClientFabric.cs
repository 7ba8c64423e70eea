using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Clients.General.HttpClient.Models.Configurations;
using Newtonsoft.Json;

namespace Clients.General.HttpClient
{
	/// <summary>
	/// Фабрика http клиентов для обмена данными с сервисами в формате JSON
	/// </summary>
	public class HttpClientFabric
	{
		private readonly HttpClientOptions _httpClientOptions;
		private readonly JsonSerializerSettings _jsonSettings;

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		public HttpClientFabric(HttpClientOptions httpClientOptions, JsonConvertOptions jsonConvertOptions)
		{
			_httpClientOptions = httpClientOptions;
			_jsonSettings = new JsonSerializerSettings { NullValueHandling = jsonConvertOptions.NullValueHandling };
		}

		/// <summary>
		/// Метод отправляет запрос сервису с его токеном и возвращает ответ; отказ сервиса приводит к исключению
		/// </summary>
		public T Send<T>(HttpMethod method, string server, string path, string token, object? body = null)
		{
			using var client = new System.Net.Http.HttpClient { Timeout = _httpClientOptions.Timeout };
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
			using var request = new HttpRequestMessage(method, new Uri(new Uri(server), path));

			if (body != null)
				request.Content = new StringContent(JsonConvert.SerializeObject(body, _jsonSettings), Encoding.UTF8, "application/json");

			using var response = client.SendAsync(request).GetAwaiter().GetResult();
			response.EnsureSuccessStatusCode();

			return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().GetAwaiter().GetResult(), _jsonSettings);
		}
	}
}
