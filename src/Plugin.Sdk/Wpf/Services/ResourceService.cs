using System.Windows;
using System.Windows.Controls;

namespace Plugin.Sdk.Wpf.Services
{
	/// <summary>
	/// Сервис оформления окон плагина
	/// </summary>
	public class ResourceService
	{
		/// <summary>
		/// Метод добавляет в ресурсы стили элементов для сенсорного экрана
		/// </summary>
		public void SetTheme(ResourceDictionary resources)
		{
			foreach (var type in new[] { typeof(Button), typeof(CheckBox), typeof(TextBox) })
			{
				var style = new Style(type);
				style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(4)));
				style.Setters.Add(new Setter(FrameworkElement.MinHeightProperty, 40.0));
				style.Setters.Add(new Setter(FrameworkElement.MinWidthProperty, 90.0));
				resources[type] = style;
			}
		}
	}
}
