using System.Linq;
using Clients.Bellissimo.Clients;
using Clients.Bellissimo.Models;
using Clients.General.HttpClient;
using Clients.General.HttpClient.Models.Configurations;
using LazyCache;
using UniversalCommunicatorClientLibrary;
using UniversalCommunicatorClientLibrary.Models;
using Xunit;

namespace Plugin.Tests
{
	public class ClientsTests
	{
		/// <summary>
		/// One fabric is shared by all tests, with the default 30-second timeout and Include null
		/// handling.
		/// </summary>
		private static readonly HttpClientFabric Fabric = new HttpClientFabric(new HttpClientOptions(), new JsonConvertOptions());

		private static BellissimoConfig Bellissimo(string server, string token) => new BellissimoConfig
		{
			OrganizationUrl = server, OrganizationToken = token, MenuUrl = server, MenuToken = token, TerminalId = "terminal-1"
		};

		[Fact]
		public void RightTokensAnswerOrganizationMenuAndCashNumber()
		{
			using var services = StandIns.Start(out var server);
			var config = Bellissimo(server, "organization-token");
			// The menu token differs from the organization token, so each client is checked for
			// sending its own token.
			config.MenuToken = "menu-token";

			// Each client gets its own CachingService, so nothing cached by one call is visible to
			// another.
			Assert.Equal("1655000000", new OrganizationClient(config, null, new CachingService()).GetOrganization()?.Inn);
			Assert.Equal("Пицца Маргарита", new MenuItemsClient(config, null, new CachingService()).GetMenuItems().First().Name);
			Assert.Equal("0001", new UniversalCommunicatorClient(Fabric, null, new UniversalCommutatorConfig { Server = server, Token = "uc-token" }).CashNumber());

			config.TerminalId = "terminal-2";
			Assert.Null(new OrganizationClient(config, null, new CachingService()).GetOrganization());
		}

		[Fact]
		public void WrongTokensAreRefused()
		{
			using var services = StandIns.Start(out var server);
			var config = Bellissimo(server, "wrong");
			var communicator = new UniversalCommunicatorClient(Fabric, null, new UniversalCommutatorConfig { Server = server, Token = "wrong" });

			Assert.Null(new OrganizationClient(config, null, new CachingService()).GetOrganization());
			Assert.Empty(new MenuItemsClient(config, null, new CachingService()).GetMenuItems());
			Assert.Null(communicator.CashNumber());
			Assert.False(communicator.OpenZReport());
			// A refused open must leave the shift closed on the server side.
			Assert.False(services.ShiftOpen);
		}
	}
}
