namespace UniversalCommunicatorClientLibrary.Models
{
	/// <summary>
	/// Данные фискализации чека
	/// </summary>
	public class SaleResponseInfo : RefundInformation
	{
		/// <summary>
		/// Ссылка QR-кода чека
		/// </summary>
		public string QrCodeURL { get; set; }

		/// <summary>
		/// Оплачено картой
		/// </summary>
		public decimal ReceivedCard { get; set; }

		/// <summary>
		/// Оплачено наличными
		/// </summary>
		public decimal ReceivedCash { get; set; }
	}
}
