namespace UniversalCommunicatorClientLibrary.Models
{
	/// <summary>
	/// Запрос на возврат продажи
	/// </summary>
	public class RefundSaleRequest : SaleRequest
	{
		/// <summary>
		/// Данные исходного чека
		/// </summary>
		public RefundInformation Information { get; set; }
	}
}
