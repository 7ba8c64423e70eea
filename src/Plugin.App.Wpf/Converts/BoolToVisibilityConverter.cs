/*
 * Maps a bool to Visible or Collapsed and back, with the Not flag inverting the mapping in both
 * directions.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Plugin.App.Wpf.Converts
{
	/// <summary>
	/// Конвертер значения true/false в видимость элемента
	/// </summary>
	public class BoolToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Логическое отрицание
		/// </summary>
		public bool Not { get; set; } = false;

		/// <inheritdoc/>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is bool flag)
			{

				// XOR with Not flips the result: true gives Visible normally but Collapsed when
				// Not is set.
				return flag ^ Not ? Visibility.Visible : Visibility.Collapsed;
			}
			// Non-bool input returns UnsetValue, so the binding falls back to its fallback or
			// default value.
			return DependencyProperty.UnsetValue;
		}

		/// <inheritdoc/>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Visibility visibility)
			{
				// Hidden is treated like Collapsed and maps to false, or to true when Not is set.
				return visibility == Visibility.Visible ^ Not;
			}
			return DependencyProperty.UnsetValue;
		}
	}
}
