using System;
using Plugin.App.Models;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Print;
using UniversalCommunicatorClientLibrary.Models;

namespace Plugin.App.Interfaces
{
	/// <summary>
	/// Сервис фискализации заказов через UniversalCommunicator
	/// </summary>
	public interface IFiscalizationService
	{
		/// <summary>
		/// Метод возвращает данные фискализации заказа, null если их нет
		/// </summary>
		SaleResponseInfo? GetFiscalInfo(Guid orderId);

		/// <summary>
		/// Метод сохраняет данные фискализации для фоновой записи в заказ
		/// </summary>
		void AddFiscalInfo(SendExternalData info);

		/// <summary>
		/// Метод формирует фискальный блок чека
		/// </summary>
		Document GetFiscalData(SaleResponseInfo fiscalData, string cashNumber);

		/// <summary>
		/// Метод формирует блок чека с QR-кодом обратной связи
		/// </summary>
		Document GetFeedbackQR(string orderId, string organizationId);

		/// <summary>
		/// Метод выполняет возврат фискализированного заказа
		/// </summary>
		bool TryRefundOrder(ref IOrder order);

		/// <summary>
		/// Метод закрывает фискальную смену
		/// </summary>
		bool CloseFiscalSession();

		/// <summary>
		/// Метод открывает фискальную смену
		/// </summary>
		bool OpenFiscalSession();
	}
}
