using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services;
using Resto.Front.Api.Data.Orders;
using Stubs;
using UniversalCommunicatorClientLibrary.Models;
using Xunit;

namespace Plugin.Tests
{
	public class PluginTests
	{
		/// <summary>
		/// A sale receipt as the Universal Communicator returns it; one test cuts it to 40
		/// characters to get an order with unreadable fiscal data.
		/// </summary>
		private const string FiscalJson =
			"{\"TerminalId\":\"FM-1\",\"ReceiptSeq\":\"42\",\"FiscalSign\":\"123456\",\"DateTime\":\"20261210123000\",\"QrCodeURL\":\"t=20261210T1230&s=500.00\",\"ReceivedCard\":500}";

		[Fact]
		public void StartLoadsMenuAndKeepsSettingsButtonUntilDisposed()
		{
			var run = new PluginRun();
			Assert.Contains("GET /menu/items 200", run.Services.Requests);
			Assert.Equal(new[] { "Bellissimo: настройки" }, run.Host.Buttons.Keys);

			run.Dispose();
			Assert.Empty(run.Host.Buttons);
		}

		[Fact]
		public void SettingsComeFromCurrentFileElseBaseFileElseDefaults()
		{
			using var run = new PluginRun();
			var bellissimo = run.Resolve<BellissimoPluginConfigurationService>();
			var config = bellissimo.Get();
			Assert.Equal("terminal-1", config.TerminalId);

			config.TerminalId = "terminal-2";
			bellissimo.Save(config);
			// Save writes the current file, which a newly resolved service then loads ahead of the
			// base file.
			Assert.Equal("terminal-2", run.Resolve<BellissimoPluginConfigurationService>().Load().TerminalId);

			File.Delete(Path.Combine(run.Configs, "base.universal_communicator_config.xml"));
			// With neither a base file nor a current file, the service falls back to its built-in
			// default server.
			Assert.Equal("http://localhost:8090", run.Resolve<UniversalCommunicatorPluginConfigurationService>().Load().Server);
		}

		[Fact]
		public void FiscalInfoIsKeptThenWrittenIntoItsOrder()
		{
			using var run = new PluginRun();
			var fiscalization = run.Resolve<IFiscalizationService>();
			var order = run.Host.AddOrder();
			var deleted = run.Host.AddOrder();
			deleted.Status = OrderStatus.Deleted;
			var fiscalized = run.Host.AddOrder();
			fiscalized.ExternalData["UniversalCommunicator"] = FiscalJson;

			fiscalization.AddFiscalInfo(new SendExternalData { Order = order.Id, Key = "UniversalCommunicator", ExternalData = FiscalJson });
			fiscalization.AddFiscalInfo(new SendExternalData { Order = deleted.Id, Key = "UniversalCommunicator", ExternalData = FiscalJson });
			// Info added for a deleted order stays in memory until the background step drops it.
			// For an order already carrying the data, the info is read back from the order. An
			// unknown order id throws.
			Assert.Equal("42", fiscalization.GetFiscalInfo(deleted.Id)?.ReceiptSeq);
			Assert.Equal("FM-1", fiscalization.GetFiscalInfo(fiscalized.Id)?.TerminalId);
			Assert.Throws<ArgumentNullException>(() => fiscalization.GetFiscalInfo(Guid.NewGuid()));

			// Writing happens in the background, so the test polls every 200 ms for up to 20
			// seconds. It stops once the live order has the data and the deleted order's info is
			// gone.
			var wait = Stopwatch.StartNew();
			while ((run.Host.TryGetOrderExternalDataByKey(order, "UniversalCommunicator") == null || fiscalization.GetFiscalInfo(deleted.Id) != null) && wait.Elapsed.TotalSeconds < 20)
				Thread.Sleep(200);

			Assert.Equal(FiscalJson, run.Host.TryGetOrderExternalDataByKey(order, "UniversalCommunicator"));
			Assert.Null(fiscalization.GetFiscalInfo(deleted.Id));
			Assert.Empty(deleted.ExternalData);
		}

		[Fact]
		public void ReceiptBlocksCarryFiscalDataAndFeedbackQR()
		{
			using var run = new PluginRun();
			var fiscalization = run.Resolve<IFiscalizationService>();

			var fiscal = fiscalization.GetFiscalData(Newtonsoft.Json.JsonConvert.DeserializeObject<SaleResponseInfo>(FiscalJson), "0001").Markup;
			// The pairs come in this order: cash number, fiscal terminal, receipt number with a №
			// sign, fiscal sign, and DateTime turned from yyyyMMddHHmmss into dd.MM.yyyy HH:mm:ss.
			Assert.Equal(new[] { "0001", "FM-1", "№ 42", "123456", "10.12.2026 12:30:00" }, fiscal.Elements("pair").Select(q => (string)q.Attribute("right")));
			Assert.Equal("t=20261210T1230&s=500.00", fiscal.Element("qrcode")?.Value);

			var feedback = fiscalization.GetFeedbackQR("order-1", "organization-1").Markup;
			Assert.EndsWith("/qr?orderId=order-1&organizationId=organization-1", feedback.Element("qrcode")?.Value);
		}

		[Fact]
		public void RefundGoesWithOriginalReceiptOnlyForFiscalizedOrders()
		{
			using var run = new PluginRun();
			var fiscalization = run.Resolve<IFiscalizationService>();
			IOrder order = run.Host.AddOrder(new PaymentItem { Sum = 500, Kind = PaymentTypeKind.Card });
			((Order)order).ExternalData["UniversalCommunicator"] = FiscalJson;

			Assert.False(fiscalization.TryRefundOrder(ref order));
			Assert.Contains("error: Не удалось выполнить возврат, проверьте доступность ФР", run.Host.Messages);

			Assert.True(fiscalization.OpenFiscalSession());
			Assert.True(fiscalization.TryRefundOrder(ref order));
			Assert.Contains("notification: Возврат успешно выполнен", run.Host.Messages);
			var refund = Assert.Single(run.Services.Refunds);
			Assert.Equal("42", (string)refund["Information"]["ReceiptSeq"]);
			Assert.Equal("1655000000", (string)refund["CompanyInn"]);
			Assert.Equal("Иванов И.", (string)refund["StaffName"]);
			Assert.Equal(500m, (decimal)refund["SaleParams"]["ReceivedCard"]);

			IOrder notFiscalized = run.Host.AddOrder();
			// An order with no fiscal data counts as refunded without any request, as the single
			// recorded refund below shows.
			Assert.True(fiscalization.TryRefundOrder(ref notFiscalized));

			IOrder damaged = run.Host.AddOrder();
			((Order)damaged).ExternalData["UniversalCommunicator"] = FiscalJson.Substring(0, 40);
			Assert.False(fiscalization.TryRefundOrder(ref damaged));
			Assert.Single(run.Services.Refunds);
		}

		[Fact]
		public void RefundWithoutTerminalOrganizationIsRefused()
		{
			using var run = new PluginRun("terminal-2");
			var fiscalization = run.Resolve<IFiscalizationService>();
			Assert.True(fiscalization.OpenFiscalSession());
			IOrder order = run.Host.AddOrder();
			((Order)order).ExternalData["UniversalCommunicator"] = FiscalJson;

			Assert.False(fiscalization.TryRefundOrder(ref order));
			Assert.Contains(run.Host.Messages, q => q.StartsWith("error: Не удалось получить данные организации терминала"));
			Assert.Empty(run.Services.Refunds);
		}

		[Fact]
		public void FiscalShiftOpensAndClosesOnce()
		{
			using var run = new PluginRun();
			var fiscalization = run.Resolve<IFiscalizationService>();

			Assert.True(fiscalization.OpenFiscalSession());
			Assert.False(fiscalization.OpenFiscalSession());
			Assert.True(fiscalization.CloseFiscalSession());
			Assert.False(fiscalization.CloseFiscalSession());
			Assert.Equal(new[]
			{
				"notification from iiko-universal-communicator: Смена успешно открыта",
				"error from iiko-universal-communicator: Произошел сбой при открытии смены",
				"notification from iiko-universal-communicator: Смена успешно закрыта",
				"error from iiko-universal-communicator: Произошел сбой при закрытии смены"
			}, run.Host.Messages);
		}
	}
}
