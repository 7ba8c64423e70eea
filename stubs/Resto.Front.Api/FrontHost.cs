// Stand-in for iikoFront itself, behind the plugin API stand-in: orders with their external data in memory,
// edit sessions applied on SubmitChanges, messages shown on the console and kept, plugins-menu buttons
// kept until disposed, the configs folder given to it.
using System;
using System.Collections.Generic;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Stubs
{
	public sealed class FrontHost : IOperationService, IViewManager
	{
		private readonly string _configsDirectory;
		private readonly Dictionary<Guid, Order> _orders = new Dictionary<Guid, Order>();

		public List<string> Messages { get; } = new List<string>();

		public Dictionary<string, Action<IViewManager>> Buttons { get; } = new Dictionary<string, Action<IViewManager>>();

		public FrontHost(string configsDirectory)
		{
			_configsDirectory = configsDirectory;
			PluginContext.Operations = this;
		}

		public Order AddOrder(params IPaymentItem[] payments)
		{
			var order = new Order { Number = _orders.Count + 1, Waiter = new User { Name = "Иванов И." }, Payments = payments };
			_orders.Add(order.Id, order);
			return order;
		}

		public IOrder? GetOrderById(Guid orderId) => _orders.TryGetValue(orderId, out var order) ? order : null;

		public string? TryGetOrderExternalDataByKey(IOrder order, string key)
		{
			lock (_orders)
				return ((Order)order).ExternalData.TryGetValue(key, out var value) ? value : null;
		}

		/// <summary>
		/// The timeout argument is ignored here: the message is printed once and kept in Messages,
		/// whereas iikoFront shows the notification on screen for that time.
		/// </summary>
		public void AddNotificationMessage(string message, TimeSpan timeout) => Show("notification", message);

		public void AddNotificationMessage(string message, string source, TimeSpan timeout) => Show($"notification from {source}", message);

		public void AddErrorMessage(string message, TimeSpan timeout) => Show("error", message);

		public void AddErrorMessage(string message, string source, TimeSpan timeout) => Show($"error from {source}", message);

		public IEditSession CreateEditSession() => new EditSession(this);

		public ICredentials GetCredentials() => new Credentials();

		public string GetConfigsDirectoryPath() => _configsDirectory;

		public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback)
		{
			Buttons.Add(caption, callback);
			Console.WriteLine($"[plugins menu] + {caption}");
			return new Removal(() =>
			{
				Buttons.Remove(caption);
				Console.WriteLine($"[plugins menu] - {caption}");
			});
		}

		private void Show(string kind, string message)
		{
			Console.WriteLine($"[{kind}] {message}");
			lock (Messages)
				Messages.Add($"{kind}: {message}");
		}

		private sealed class Credentials : ICredentials
		{
		}

		private sealed class Removal : IDisposable
		{
			private Action? _remove;

			public Removal(Action remove) => _remove = remove;

			public void Dispose()
			{
				_remove?.Invoke();
				_remove = null;
			}
		}

		private sealed class EditSession : IEditSession
		{
			private readonly FrontHost _host;
			private readonly List<Action> _changes = new List<Action>();

			public EditSession(FrontHost host) => _host = host;

			public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order) =>
				_changes.Add(() => ((Order)order).ExternalData[key] = value);

			/// <summary>
			/// The credentials and options arguments are ignored here; queued changes are applied
			/// in the order they were added, under the lock on the orders.
			/// </summary>
			public void SubmitChanges(ICredentials credentials, object? options)
			{
				lock (_host._orders)
					_changes.ForEach(change => change());
				_changes.Clear();
			}
		}
	}

	public sealed class Order : IOrder
	{
		public Guid Id { get; } = Guid.NewGuid();
		public int Number { get; set; }
		public OrderStatus Status { get; set; }
		public IUser? Waiter { get; set; }
		public IReadOnlyList<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();
		public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
	}

	public sealed class User : IUser
	{
		public string Name { get; set; }
	}

	public sealed class PaymentItem : IPaymentItem
	{
		public decimal Sum { get; set; }
		public PaymentTypeKind Kind { get; set; }
	}
}
