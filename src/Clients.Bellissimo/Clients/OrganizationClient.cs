using System;
using Clients.Bellissimo.Interfaces;
using Clients.Bellissimo.Models;
using LazyCache;
using Serilog;

namespace Clients.Bellissimo.Clients
{
	/// <inheritdoc cref="IOrganizationClient"/>
	public class OrganizationClient : BellissimoClient, IOrganizationClient
	{
		/// <inheritdoc/>
		public OrganizationClient(BellissimoConfig config, ILogger logger, IAppCache appCache) : base(config, logger, appCache)
		{
		}

		/// <inheritdoc/>
		public Organization? GetOrganization() =>
			Get<Organization>(Config.OrganizationUrl, $"organizations/{Uri.EscapeDataString(Config.TerminalId ?? string.Empty)}", Config.OrganizationToken);
	}
}
