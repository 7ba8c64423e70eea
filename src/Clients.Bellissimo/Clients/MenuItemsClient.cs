using System.Collections.Generic;
using Clients.Bellissimo.Interfaces;
using Clients.Bellissimo.Models;
using LazyCache;
using Serilog;

namespace Clients.Bellissimo.Clients
{
	/// <inheritdoc cref="IMenuItemsClient"/>
	public class MenuItemsClient : BellissimoClient, IMenuItemsClient
	{
		/// <inheritdoc/>
		public MenuItemsClient(BellissimoConfig config, ILogger logger, IAppCache appCache) : base(config, logger, appCache)
		{
		}

		/// <inheritdoc/>
		public IEnumerable<MenuItem> GetMenuItems() =>
			Get<List<MenuItem>>(Config.MenuUrl, "menu/items", Config.MenuToken) ?? new List<MenuItem>();
	}
}
