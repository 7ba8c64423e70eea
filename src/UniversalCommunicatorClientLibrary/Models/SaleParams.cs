namespace UniversalCommunicatorClientLibrary.Models
{
	/// <summary>
	/// Параметры оплаты чека
	/// </summary>
	public class SaleParams
	{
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
