/*
 * WPF validation rule that passes any string UriBuilder can parse and turns its parse exceptions
 * into error messages.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Plugin.App.Wpf.Validations
{
	/// <summary>
	/// Правило проверки правильности ввода IP адреса
	/// </summary>
	internal sealed class ServerAddressValidationRule : ValidationRule
	{
		/// <inheritdoc/>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			if (value is not string text)
				return new ValidationResult(false, "Адрес сервера не корректен");

			try
			{
				// Only the constructor's exception matters, and the built object is discarded;
				// UriBuilder accepts text without a scheme, such as a bare host name.
				_ = new UriBuilder(text);

				return new ValidationResult(true, null);
			}
			catch (UriFormatException)
			{
				return new ValidationResult(false,
					"Введен не корректный сервер");
			}
			catch (ArgumentNullException)
			{
				return new ValidationResult(false,
					"Необходимо ввести адрес сервера");
			}
		}
	}
}
