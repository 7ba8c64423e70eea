using Resto.Front.Api.Data.Orders;
using UniversalCommunicatorClientLibrary.Models;

namespace Plugin.App.Interfaces
{
	/// <summary>
	/// Конвертер заказа в запрос UniversalCommunicator
	/// </summary>
	public interface IOrderConverter
	{
		/// <summary>
		/// Метод формирует запрос продажи по заказу
		/// </summary>
		SaleRequest GetSaleRequest(ref IOrder order, bool usePinPad);
	}
}
