using Clients.Bellissimo.Models;

namespace Clients.Bellissimo.Interfaces
{
	/// <summary>
	/// Клиент микросервиса организаций
	/// </summary>
	public interface IOrganizationClient
	{
		/// <summary>
		/// Метод возвращает организацию терминала, null если она не найдена или сервис отказал
		/// </summary>
		Organization? GetOrganization();
	}
}
