using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Plugin.App.Enums;

namespace Plugin.App.Wpf.Converts
{
	/// <summary>
	/// Конвертер статуса доступа в цвет
	/// </summary>
	public class AccessStatusToColorBrushConverter : IValueConverter
	{
		/// <summary>
		/// Цвет не успешного доступа
		/// </summary>
		private readonly Color _red = Color.FromRgb(206, 57, 43);
		/// <summary>
		/// Цвет успешного доступа
		/// </summary>
		private readonly Color _green = Color.FromRgb(26, 128, 26);
		/// <summary>
		/// Цвет статуса по умолчанию
		/// </summary>
		private readonly Color _yellow = Color.FromRgb(223, 227, 132);

		/// <inheritdoc/>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value gets the same red as a failed access, so an unbound status never shows
			// as success.
			if (value == null)
				return new SolidColorBrush(_red);

			if (value is AccessStatus status)
			{
				// Only None maps to yellow. An enum value outside the three named ones falls to
				// red. Each call builds a new brush.
				return status switch
				{
					AccessStatus.Success => new SolidColorBrush(_green),
					AccessStatus.Fail => new SolidColorBrush(_red),
					AccessStatus.None => new SolidColorBrush(_yellow),
					_ => new SolidColorBrush(_red)
				};
			}

			// Any value that is not an AccessStatus also shows red.
			return new SolidColorBrush(_red);
		}

		/// <inheritdoc/>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter: UnsetValue tells the binding there is nothing to write back.
			return DependencyProperty.UnsetValue;
		}
	}
}
