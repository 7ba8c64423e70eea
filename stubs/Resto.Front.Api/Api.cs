// Stand-in for iikoFront's plugin API (Resto.Front.Api V8, not served): only the members this plugin calls.
// iikoFront checks a plugin's licence module (PluginLicenseModuleId) before it constructs the plugin;
// this stand-in has no licence check.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
	/// <summary>
	/// Плагин, который создает iikoFront
	/// </summary>
	public interface IFrontPlugin : IDisposable
	{
	}

	/// <summary>
	/// Службы iikoFront, доступные плагину
	/// </summary>
	public static class PluginContext
	{
		public static IOperationService Operations { get; set; }
	}

	public interface IOperationService
	{
		IOrder? GetOrderById(Guid orderId);
		string? TryGetOrderExternalDataByKey(IOrder order, string key);
		void AddNotificationMessage(string message, TimeSpan timeout);
		void AddNotificationMessage(string message, string source, TimeSpan timeout);
		void AddErrorMessage(string message, TimeSpan timeout);
		void AddErrorMessage(string message, string source, TimeSpan timeout);
		IEditSession CreateEditSession();
		ICredentials GetCredentials();
		string GetConfigsDirectoryPath();
		IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);
	}

	public interface IEditSession
	{
		void AddOrderExternalData(string key, string value, bool isPublic, IOrder order);
		void SubmitChanges(ICredentials credentials, object? options);
	}
}

namespace Resto.Front.Api.Attributes
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PluginLicenseModuleIdAttribute : Attribute
	{
		public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

		public int ModuleId { get; }
	}
}

namespace Resto.Front.Api.Data.Orders
{
	public enum OrderStatus
	{
		New,
		Bill,
		Closed,
		Deleted
	}

	/// <summary>
	/// This stub has only Cash and Card, while iikoFront's PaymentTypeKind defines further kinds.
	/// </summary>
	public enum PaymentTypeKind
	{
		Cash,
		Card
	}

	public interface IOrder
	{
		Guid Id { get; }
		int Number { get; }
		OrderStatus Status { get; }
		IUser? Waiter { get; }
		IReadOnlyList<IPaymentItem> Payments { get; }
	}

	public interface IUser
	{
		string Name { get; }
	}

	public interface IPaymentItem
	{
		decimal Sum { get; }
		PaymentTypeKind Kind { get; }
	}
}

namespace Resto.Front.Api.Data.Print
{
	public class Document
	{
		public XElement Markup { get; set; }
	}
}

namespace Resto.Front.Api.Data.Security
{
	public interface ICredentials
	{
	}
}

namespace Resto.Front.Api.UI
{
	public interface IViewManager
	{
	}
}
