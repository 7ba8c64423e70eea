/*
 * Sends refund and open or close fiscal session commands, and the cash number query, to
 * UniversalCommunicator through HttpClientFabric, using the server and token from the given
 * config. Every call catches any exception, logs it and returns false or null instead, so callers
 * learn of a failure only from the return value.
 */
using System;
using System.Net.Http;
using Clients.General.HttpClient;
using Serilog;
using UniversalCommunicatorClientLibrary.Models;

namespace UniversalCommunicatorClientLibrary
{
	/// <inheritdoc cref="IUniversalCommunicatorClient"/>
	public class UniversalCommunicatorClient : IUniversalCommunicatorClient
	{
		private readonly HttpClientFabric _fabric;
		private readonly ILogger _logger;
		private readonly UniversalCommutatorConfig _config;

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		public UniversalCommunicatorClient(HttpClientFabric fabric, ILogger logger, UniversalCommutatorConfig config)
		{
			_fabric = fabric;
			_logger = logger;
			_config = config;
		}

		#region Implementation of IUniversalCommunicatorClient

		/// <inheritdoc/>
		public bool Refund(RefundSaleRequest request) => Post("refund", request);

		/// <inheritdoc/>
		public bool OpenZReport() => Post("zreport/open", new { });

		/// <inheritdoc/>
		public bool CloseZReport() => Post("zreport/close", new { });

		#endregion

		/// <summary>
		/// Метод возвращает номер кассы, пустое значение при недоступности сервиса или отказе
		/// </summary>
		public string? CashNumber()
		{
			try
			{
				// The response body is parsed as JSON into a string; a failed status, a timeout or
				// an unparsable body all reach the catch below.
				return _fabric.Send<string>(HttpMethod.Get, _config.Server, "cashnumber", _config.Token);
			}
			catch (Exception ex)
			{
				// The null-conditional call lets the client run without a logger.
				_logger?.Error(ex, "Не удалось получить номер кассы UniversalCommunicator");
				return null;
			}
		}

		/// <summary>
		/// Метод отправляет команду UniversalCommunicator, true при успехе
		/// </summary>
		private bool Post(string path, object body)
		{
			try
			{
				// The response is read as object and discarded: Send throws on a non-success
				// status, so reaching the next line is what counts as success.
				_fabric.Send<object>(HttpMethod.Post, _config.Server, path, _config.Token, body);
				return true;
			}
			catch (Exception ex)
			{
				_logger?.Error(ex, "UniversalCommunicator отказал в выполнении {Path}", path);
				return false;
			}
		}
	}
}
