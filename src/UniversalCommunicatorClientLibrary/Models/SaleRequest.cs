namespace UniversalCommunicatorClientLibrary.Models
{
	/// <summary>
	/// Запрос на формирование чека продажи
	/// </summary>
	public class SaleRequest
	{
		/// <summary>
		/// Наименование организации
		/// </summary>
		public string CompanyName { get; set; }

		/// <summary>
		/// Адрес организации
		/// </summary>
		public string CompanyAddress { get; set; }

		/// <summary>
		/// ИНН организации
		/// </summary>
		public string CompanyInn { get; set; }

		/// <summary>
		/// Имя кассира
		/// </summary>
		public string StaffName { get; set; }

		/// <summary>
		/// Дополнительная информация чека
		/// </summary>
		public string ExtraInfo { get; set; }

		/// <inheritdoc cref="Models.SaleParams"/>
		public SaleParams SaleParams { get; set; }

		/// <summary>
		/// Признак оплаты через пин-пад
		/// </summary>
		public bool UsePinPad { get; set; }

		/// <summary>
		/// Тип пин-пада
		/// </summary>
		public string PinPadType { get; set; }

		/// <summary>
		/// Ширина ленты принтера
		/// </summary>
		public int PrinterSize { get; set; }
	}
}
