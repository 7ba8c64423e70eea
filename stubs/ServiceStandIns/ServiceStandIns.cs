// Stand-in for the Universal Communicator service (it drives the fiscal registrar) and for the chain's
// organization and menu services: one HttpListener on a loopback prefix, answering from a data file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
	/// <summary>
	/// Сервисы-заменители: UniversalCommunicator, организации и меню сети
	/// </summary>
	public sealed class ServiceStandIns : IDisposable
	{
		private readonly JObject _data;
		private readonly HttpListener _listener = new HttpListener();

		/// <summary>
		/// Признак открытой фискальной смены
		/// </summary>
		public bool ShiftOpen { get; private set; }

		/// <summary>
		/// Принятые возвраты
		/// </summary>
		public List<JObject> Refunds { get; } = new List<JObject>();

		/// <summary>
		/// Полученные запросы: метод, путь и код ответа
		/// </summary>
		public List<string> Requests { get; } = new List<string>();

		/// <summary>
		/// Конструктор: данные из файла, прослушивание адреса prefix
		/// </summary>
		public ServiceStandIns(string dataFile, string prefix)
		{
			_data = JObject.Parse(File.ReadAllText(dataFile));
			_listener.Prefixes.Add(prefix);
			_listener.Start();
			Task.Run(Listen);
		}

		/// <summary>
		/// Запуск программой: [адрес] [файл данных]
		/// </summary>
		public static void Main(string[] args)
		{
			var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5055/";
			using var services = new ServiceStandIns(args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "services.json"), prefix);
			Console.WriteLine($"Service stand-ins listen on {prefix}; Enter stops them");
			Console.ReadLine();
		}

		private async Task Listen()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}

				using var reader = new StreamReader(context.Request.InputStream);
				var (status, answer) = Answer(context.Request, reader.ReadToEnd());
				var request = $"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath} {status}";
				Console.WriteLine(request);
				lock (Requests)
					Requests.Add(request);
				context.Response.StatusCode = status;
				var body = Encoding.UTF8.GetBytes(answer?.ToString(Formatting.None) ?? string.Empty);
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		private (int, JToken?) Answer(HttpListenerRequest request, string body)
		{
			var path = request.Url.AbsolutePath.Trim('/');
			var service = path.StartsWith("organizations/") ? "Organizations" : path.StartsWith("menu/") ? "Menu" : "UniversalCommunicator";

			if (request.Headers["Authorization"] != $"Bearer {_data[service]["Token"]}")
				return (401, null);

			if (service == "Organizations")
			{
				var organization = _data[service]["Terminals"][Uri.UnescapeDataString(path.Substring("organizations/".Length))];
				return organization == null ? (404, null) : (200, organization);
			}

			lock (Refunds)
			{
				switch (path)
				{
					case "menu/items":
						return (200, _data["Menu"]["Items"]);
					case "cashnumber":
						return (200, _data["UniversalCommunicator"]["CashNumber"]);
					case "zreport/open" when !ShiftOpen:
					case "zreport/close" when ShiftOpen:
						ShiftOpen = !ShiftOpen;
						return (200, null);
					case "zreport/open":
					case "zreport/close":
						return (409, null);
					case "refund":
						var refund = JObject.Parse(body);
						var information = refund["Information"] as JObject;
						if (!ShiftOpen || information == null || new[] { "DateTime", "FiscalSign", "ReceiptSeq", "TerminalId" }.Any(q => string.IsNullOrEmpty((string)information[q])))
							return (409, null);
						Refunds.Add(refund);
						return (200, null);
					default:
						return (404, null);
				}
			}
		}

		/// <inheritdoc/>
		public void Dispose() => _listener.Close();
	}
}
