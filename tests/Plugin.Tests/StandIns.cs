using System.Net;
using System.Net.Sockets;
using Stubs;

namespace Plugin.Tests
{
	/// <summary>
	/// Запуск сервисов-заменителей на свободном порту loopback
	/// </summary>
	internal static class StandIns
	{
		public static ServiceStandIns Start(out string server)
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			server = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
			listener.Stop();
			return new ServiceStandIns("services.json", server);
		}
	}
}
