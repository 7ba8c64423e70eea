using UniversalCommunicatorClientLibrary.Models;

namespace UniversalCommunicatorClientLibrary
{
	/// <summary>
	/// Клиент UniversalCommunicator, управляющего фискальным регистратором
	/// </summary>
	public interface IUniversalCommunicatorClient
	{
		/// <summary>
		/// Метод выполняет возврат чека, true при успехе
		/// </summary>
		bool Refund(RefundSaleRequest request);

		/// <summary>
		/// Метод открывает фискальную смену, true при успехе
		/// </summary>
		bool OpenZReport();

		/// <summary>
		/// Метод закрывает фискальную смену, true при успехе
		/// </summary>
		bool CloseZReport();
	}
}
