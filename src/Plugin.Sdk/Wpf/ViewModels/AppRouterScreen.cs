using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
	/// <summary>
	/// Экран плагина: окно и навигация его представлений
	/// </summary>
	public class AppRouterScreen : ReactiveObject, IScreen
	{
		/// <inheritdoc/>
		public RoutingState Router { get; } = new RoutingState();

		/// <summary>
		/// Окно экрана
		/// </summary>
		public Window View { get; } = new Window
		{
			Title = "Настройки плагина",
			Width = 600,
			Height = 720,
			WindowStartupLocation = WindowStartupLocation.CenterScreen
		};
	}
}
