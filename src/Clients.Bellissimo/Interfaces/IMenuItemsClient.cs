using System.Collections.Generic;
using Clients.Bellissimo.Models;

namespace Clients.Bellissimo.Interfaces
{
	/// <summary>
	/// Клиент микросервиса меню
	/// </summary>
	public interface IMenuItemsClient
	{
		/// <summary>
		/// Метод возвращает позиции меню, пустой список если сервис отказал
		/// </summary>
		IEnumerable<MenuItem> GetMenuItems();
	}
}
