namespace UniversalCommunicatorClientLibrary.Models
{
	/// <summary>
	/// Данные исходного чека для возврата
	/// </summary>
	public class RefundInformation
	{
		/// <summary>
		/// Дата и время чека (yyyyMMddHHmmss)
		/// </summary>
		public string DateTime { get; set; }

		/// <summary>
		/// Фискальный признак
		/// </summary>
		public string FiscalSign { get; set; }

		/// <summary>
		/// Номер чека
		/// </summary>
		public string ReceiptSeq { get; set; }

		/// <summary>
		/// Серийный номер ФМ
		/// </summary>
		public string TerminalId { get; set; }
	}
}
