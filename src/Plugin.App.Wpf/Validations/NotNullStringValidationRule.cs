/*
 * WPF validation rule that accepts only strings with at least one non-whitespace character; empty
 * or whitespace strings and any non-string value fail with separate messages.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Plugin.App.Wpf.Validations
{
	/// <summary>
	/// Правило проверки правильности ввода строки
	/// </summary>
	internal sealed class NotNullStringValidationRule : ValidationRule
	{
		/// <inheritdoc/>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			switch (value)
			{
				case string stringValue when string.IsNullOrWhiteSpace(stringValue):
					return new ValidationResult(false,
						"Значение не может быть пустым");
				case string _:
					return new ValidationResult(true, null);
				// Null also lands here, because a type pattern never matches null.
				default:
					return new ValidationResult(false,
						"Значение должно быть строкой");
			}
		}
	}
}
