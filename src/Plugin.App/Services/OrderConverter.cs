/*
 * Builds a SaleRequest from an order: the company fields come from the organization client, the
 * staff name from the waiter, and the cash and card sums from the order's payments.
 */
using System;
using System.Linq;
using Clients.Bellissimo.Interfaces;
using Plugin.App.Interfaces;
using Resto.Front.Api.Data.Orders;
using UniversalCommunicatorClientLibrary.Models;

namespace Plugin.App.Services
{
	/// <inheritdoc cref="IOrderConverter"/>
	public class OrderConverter : IOrderConverter
	{
		private readonly IOrganizationClient _organizationClient;

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		public OrderConverter(IOrganizationClient organizationClient)
		{
			_organizationClient = organizationClient;
		}

		/// <inheritdoc/>
		public SaleRequest GetSaleRequest(ref IOrder order, bool usePinPad)
		{
			// A null organization stops the conversion with ArgumentNullException, so no request
			// is built without company data.
			var organization = _organizationClient.GetOrganization() ??
							   throw new ArgumentNullException("organization", "Не удалось получить данные организации терминала");

			// Payments of other kinds enter neither sum, and a kind with no payments sums to 0;
			// e.g. cash 300 and 200 with card 150 give ReceivedCash 500 and ReceivedCard 150. With
			// no waiter, StaffName is null.
			return new SaleRequest
			{
				CompanyName = organization.Name,
				CompanyAddress = organization.Address,
				CompanyInn = organization.Inn,
				StaffName = order.Waiter?.Name,
				UsePinPad = usePinPad,
				SaleParams = new SaleParams
				{
					ReceivedCash = order.Payments.Where(q => q.Kind == PaymentTypeKind.Cash).Sum(q => q.Sum),
					ReceivedCard = order.Payments.Where(q => q.Kind == PaymentTypeKind.Card).Sum(q => q.Sum)
				}
			};
		}
	}
}
