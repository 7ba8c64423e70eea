namespace Clients.Bellissimo.Models
{
	/// <summary>
	/// Организация, к которой относится терминал
	/// </summary>
	public class Organization
	{
		/// <summary>
		/// Наименование
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Адрес
		/// </summary>
		public string Address { get; set; }

		/// <summary>
		/// ИНН
		/// </summary>
		public string Inn { get; set; }
	}
}
