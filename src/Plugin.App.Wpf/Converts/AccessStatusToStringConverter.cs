using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Plugin.App.Enums;

namespace Plugin.App.Wpf.Converts
{
	/// <summary>
	/// Конвертер значения статуса доступа в строку статуса
	/// </summary>
	public class AccessStatusToStringConverter : IValueConverter
	{
		/// <summary>
		/// Значение успешного доступа
		/// </summary>
		private const string SuccessResultValue = "Успешно";
		/// <summary>
		/// Значение статуса по умолчанию
		/// </summary>
		private const string NoneResultValue = "Не проверено";
		/// <summary>
		/// Значение не успешного доступа
		/// </summary>
		private const string FailResultValue = "Ошибка";

		/// <inheritdoc/>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
				return NoneResultValue;

			if (value is AccessStatus status)
			{
				return status switch
				{
					AccessStatus.Success => SuccessResultValue,
					AccessStatus.Fail => FailResultValue,
					AccessStatus.None => NoneResultValue,
					_ => NoneResultValue
				};
			}

			return NoneResultValue;
		}

		/// <inheritdoc/>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return DependencyProperty.UnsetValue;
		}
	}
}
