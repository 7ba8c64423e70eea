namespace Clients.Bellissimo.Models
{
	/// <summary>
	/// Позиция меню
	/// </summary>
	public class MenuItem
	{
		/// <summary>
		/// Идентификатор
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// Наименование
		/// </summary>
		public string Name { get; set; }
	}
}
