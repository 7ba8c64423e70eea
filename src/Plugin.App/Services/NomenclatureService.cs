/*
 * At start, fetches the menu items through the menu items client and only logs how many there are;
 * the items themselves are not kept.
 */
using System.Linq;
using Clients.Bellissimo.Interfaces;
using Plugin.App.Interfaces;
using Serilog;

namespace Plugin.App.Services
{
	/// <inheritdoc cref="INomenclatureService"/>
	public class NomenclatureService : INomenclatureService
	{
		private readonly IMenuItemsClient _menuItemsClient;
		private readonly ILogger _logger;

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		public NomenclatureService(IMenuItemsClient menuItemsClient, ILogger logger)
		{
			_menuItemsClient = menuItemsClient;
			_logger = logger;
		}

		/// <inheritdoc/>
		public void Start()
		{
			var menuItems = _menuItemsClient.GetMenuItems();
			// When _logger is null, the null-conditional call skips evaluating its arguments, so
			// Count() never runs and the fetched sequence is never enumerated.
			_logger?.Information("Загружено позиций меню: {Count}", menuItems.Count());
		}
	}
}
