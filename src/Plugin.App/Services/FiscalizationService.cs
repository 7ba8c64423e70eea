/*
 * Keeps fiscal receipt data per order in an in-memory cache keyed by order id, and every ten
 * seconds writes each cached entry into its order's external data, then drops it from the cache.
 * GetFiscalInfo reads the cache first and falls back to the order's stored external data, so the
 * data is found both before and after that background write. Refunds rebuild a sale request from
 * the order and attach the original receipt's identifiers. Opening and closing the session call
 * the communicator client and show the operator a message with the outcome. Printable documents
 * are built as XML markup for the fiscal details and for a feedback QR code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using DynamicData;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Security;
using Serilog;
using UniversalCommunicatorClientLibrary;
using UniversalCommunicatorClientLibrary.Models;

namespace Plugin.App.Services
{
	/// <inheritdoc cref="IFiscalizationService"/>
	public class FiscalizationService : IFiscalizationService, IDisposable
	{
		private readonly ILogger _logger;
		private readonly IOperationService _operationService;
		private readonly ICredentials _credentials;
		private readonly IOrderConverter _orderConverter;
		private readonly IUniversalCommunicatorClient _communicatorClient;
		private readonly CancellationTokenSource _tokenSource = new CancellationTokenSource();
		/// <summary>
		/// Owns the ten-second timer subscription, so disposing it stops the background writes into
		/// orders.
		/// </summary>
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		/// <summary>
		/// Кэшированные данные фискализации
		/// </summary>
		private readonly SourceCache<SendExternalData, Guid> _saleResponseCache =
			new SourceCache<SendExternalData, Guid>(x => x.Order);

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		public FiscalizationService(
			ILogger logger,
			IOperationService operationService,
			ICredentials credentials,
			IOrderConverter orderConverter,
			IUniversalCommunicatorClient communicatorClient)
		{
			_logger = logger;
			_operationService = operationService;
			_credentials = credentials;
			_communicatorClient = communicatorClient;
			_orderConverter = orderConverter;

			// The first flush runs ten seconds after construction and then repeats on each tick
			// until the service is disposed.
			Observable
				.Interval(TimeSpan.FromSeconds(10))
				.Subscribe(async _ => await AddedInfoToOrder(_tokenSource.Token))
				.DisposeWith(_disposable);
		}

		#region Implementation of IFiscalizationService

		/// <inheritdoc/>
		public SaleResponseInfo? GetFiscalInfo(Guid orderId)
		{
			try
			{
				// Entries stay in the cache until the background flush has written them, so the
				// cache is checked before the order itself.
				var externalData = _saleResponseCache.Items?
					.FirstOrDefault(q => q.Order == orderId);

				if (externalData != null)
					return externalData.ExternalData.JsonToObject<SaleResponseInfo>();

				// A missing order is reported as ArgumentNullException, which is logged and
				// rethrown to the caller.
				var order = _operationService.GetOrderById(orderId) ??
							throw new ArgumentNullException(nameof(orderId), $"Не удалось найти запрашиваемый заказ с id - {orderId}");

				// Returns null when the order has no data under this key, which makes the whole
				// result null.
				var orderJson = _operationService.TryGetOrderExternalDataByKey(order, "UniversalCommunicator");

				return orderJson?.JsonToObject<SaleResponseInfo>();
			}
			catch (ArgumentNullException ex)
			{
				_logger?.Information(ex, "[Error] При запросе данных фискализация для заказа произошел сбой {0}", ex.Message);
				throw;
			}
			catch (Exception ex)
			{
				_logger?.Information(ex, "[Error] При запросе данных фискализация для заказа произошел не предвиденный сбой {0}", ex.Message);
				// Both handlers only log and rethrow; TryRefundOrder catches these and turns them
				// into a failed refund.
				throw;
			}
		}

		/// <inheritdoc/>
		public void AddFiscalInfo(SendExternalData info)
		{
			// The cache is keyed by Order, so a second entry for the same order replaces the first
			// if it has not been flushed yet.
			_saleResponseCache.AddOrUpdate(info);
		}

		/// <inheritdoc/>
		public Document GetFiscalData(
			SaleResponseInfo fiscalData,
			string cashNumber)
		{
			// Each child of the root element is one printed line; each pair element holds a label
			// in its left attribute and a value in its right attribute.
			var document = new Document { Markup = new XElement("left") };

			document.Markup.Add(new XElement("left", "Фискальная информация"));

			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Номер версии ВК"),
				new XAttribute("right", cashNumber)));

			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Серийный номер ФМ"),
				new XAttribute("right", fiscalData.TerminalId)));

			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Номер чека"),
				new XAttribute("right", $"№ {fiscalData.ReceiptSeq}")));

			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Фискальный признак"),
				new XAttribute("right", fiscalData.FiscalSign)));

			// The response time must be a 14-digit yyyyMMddHHmmss string and is reprinted as
			// dd.MM.yyyy HH:mm:ss. ParseExact throws FormatException on any other shape.
			document.Markup.Add(new XElement("pair",
				new XAttribute("left", "Дата и время"),
				new XAttribute("right", DateTime.ParseExact(fiscalData.DateTime, "yyyyMMddHHmmss", CultureInfo.CurrentCulture).ToString("dd.MM.yyyy HH:mm:ss"))));

			document.Markup.Add(new XElement("qrcode",
				new XAttribute("size", "normal"),
				new XAttribute("correction", "medium"),
				fiscalData.QrCodeURL));

			return document;
		}

		/// <inheritdoc/>
		public Document GetFeedbackQR(string orderId, string organizationId)
		{
			var feedbackUrl = new UriBuilder("https://feedback.pizzeria.example/qr");
			// Both ids are placed into the query as given, without URL encoding.
			feedbackUrl.Query = $"orderId={orderId}&organizationId={organizationId}";

			// This document is rooted in a center element rather than the left element used for
			// the fiscal block.
			var document = new Document { Markup = new XElement("center") };

			document.Markup.Add(new XElement("qrcode",
				new XAttribute("size", "normal"),
				new XAttribute("correction", "medium"),
				feedbackUrl.Uri.ToString()));

			return document;
		}

		/// <inheritdoc/>
		public bool TryRefundOrder(ref IOrder order)
		{
			try
			{
				var fiscalData = GetFiscalInfo(order.Id);

				// An order with no fiscal data has no receipt to reverse, so it counts as a
				// successful refund.
				if (fiscalData == null)
					return true;

				var sale = _orderConverter.GetSaleRequest(ref order, false);

				// The refund copies the sale fields and adds the original receipt's time, fiscal
				// sign, sequence number and terminal id.
				var request = new RefundSaleRequest
				{
					CompanyAddress = sale.CompanyAddress,
					CompanyInn = sale.CompanyInn,
					CompanyName = sale.CompanyName,
					ExtraInfo = sale.ExtraInfo,
					SaleParams = sale.SaleParams,
					StaffName = sale.StaffName,
					UsePinPad = sale.UsePinPad,
					PinPadType = sale.PinPadType,
					PrinterSize = sale.PrinterSize,
					Information = new RefundInformation
					{
						DateTime = fiscalData.DateTime,
						FiscalSign = fiscalData.FiscalSign,
						ReceiptSeq = fiscalData.ReceiptSeq,
						TerminalId = fiscalData.TerminalId
					}
				};

				// Payment amounts come from the original fiscal response and replace those the
				// converter computed from the current order.
				request.SaleParams.ReceivedCard = fiscalData.ReceivedCard;
				request.SaleParams.ReceivedCash = fiscalData.ReceivedCash;

				if (_communicatorClient.Refund(request))
				{
					_logger?.Information("Для заказа {Num}:{Id} успешно выполнен возврат", order.Number, order.Id);
					_operationService.AddNotificationMessage("Возврат успешно выполнен", TimeSpan.FromSeconds(15));
					return true;
				}

				_logger?.Information("Не удалось выполнить возврат для заказа {Num}:{Id}", order.Number, order.Id);
				// A refused refund shows an error for two minutes and returns false.
				_operationService.AddErrorMessage("Не удалось выполнить возврат, проверьте доступность ФР", TimeSpan.FromMinutes(2));
				return false;
			}
			catch (ArgumentNullException ex)
			{
				_operationService.AddErrorMessage(ex.Message, TimeSpan.FromMinutes(2));
				_logger?.Error(ex, "process fiscalization return exception");
				return false;
			}
			catch (Exception ex)
			{
				// Any failure, including a missing order from GetFiscalInfo, becomes an error
				// message and a false result instead of an exception.
				_operationService.AddErrorMessage(ex.Message, TimeSpan.FromMinutes(2));
				_logger?.Error(ex, "process fiscalization return exception");
				return false;
			}
		}

		/// <inheritdoc/>
		public bool CloseFiscalSession()
		{
			// The operator sees the outcome for twenty seconds in both cases, and only a failure
			// is written to the log.
			if (_communicatorClient.CloseZReport())
			{
				_operationService.AddNotificationMessage("Смена успешно закрыта", "iiko-universal-communicator", TimeSpan.FromSeconds(20));
				return true;
			}

			_operationService.AddErrorMessage("Произошел сбой при закрытии смены", "iiko-universal-communicator", TimeSpan.FromSeconds(20));
			_logger?.Error("Произошел сбой при закрытии смены");
			return false;
		}

		/// <inheritdoc/>
		public bool OpenFiscalSession()
		{
			// Same flow as closing: a notification on success, and an error message plus a log
			// entry on failure.
			if (_communicatorClient.OpenZReport())
			{
				_operationService.AddNotificationMessage("Смена успешно открыта", "iiko-universal-communicator", TimeSpan.FromSeconds(20));
				return true;
			}

			_operationService.AddErrorMessage("Произошел сбой при открытии смены", "iiko-universal-communicator", TimeSpan.FromSeconds(20));
			_logger?.Error("Произошел сбой при открытии смены");
			return false;
		}

		#endregion Implementation of IFiscalizationService

		#region Private Methods

		/// <summary>
		/// Метод фоновой записи данных фискализации в заказ
		/// </summary>
		private async Task AddedInfoToOrder(CancellationToken cancellationToken)
		{
			// Cancellation is checked once per tick, before the loop, and not between orders.
			if (cancellationToken.IsCancellationRequested)
				return;

			try
			{
				// Each entry is handled in its own try, so one failing order doesn't stop the
				// rest. A failed entry stays cached and is retried on the next tick.
				foreach (var saleResponse in _saleResponseCache.Items)
				{
					IOrder? order = null;

					try
					{
						order = _operationService.GetOrderById(saleResponse.Order) ??
								throw new ArgumentNullException("order", $"Не удалось найти запрашиваемый заказ по OrderId {saleResponse.Order}");

						// Deleted orders are not edited, but their entries are still removed
						// below, so their fiscal data is dropped.
						if (order.Status != OrderStatus.Deleted)
						{
							// Each entry gets its own edit session, submitted with the service
							// credentials.
							var editSession = PluginContext.Operations.CreateEditSession();
							editSession.AddOrderExternalData(saleResponse.Key, saleResponse.ExternalData, false, order);
							editSession.SubmitChanges(_credentials, null);
						}

						// Reached only after a successful submit or for a deleted order, so
						// unwritten data is never lost from the cache.
						_saleResponseCache.Remove(saleResponse);
					}
					catch (ArgumentNullException ex)
					{
						_logger?.Information(ex, "При попытки записи данных фискализации произошел сбой: {0}", ex?.Message);
					}
					catch (Exception ex)
					{
						_logger?.Information(ex, "При попытки записи данных фискализации в заказ [{0}:{1}] произошел сбой: {2}", order?.Number, order?.Id, ex.Message);
					}
				}
			}
			catch (Exception ex)
			{
				_logger?.Information(ex, "При выполнении метода AddedInfoToOrder произошел сбой:\r\n" + ex.Message);
			}
		}

		/// <inheritdoc/>
		public void Dispose()
		{
			// Disposes both the cache and the timer subscription held in _disposable, which ends
			// the periodic flush.
			_saleResponseCache?.Dispose();
			_disposable?.Dispose();

			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
