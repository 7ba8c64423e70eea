using System;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Converters
{
	/// <summary>
	/// Конвертер привязки: true в Visible, false в Hidden
	/// </summary>
	public class TrueToVisibleConverter : IBindingTypeConverter
	{
		/// <inheritdoc/>
		public int GetAffinityForObjects(Type fromType, Type toType) =>
			fromType == typeof(bool) && toType == typeof(Visibility) ? 10 : 0;

		/// <inheritdoc/>
		public bool TryConvert(object? from, Type toType, object? conversionHint, out object? result)
		{
			result = from is true ? Visibility.Visible : Visibility.Hidden;
			return true;
		}
	}
}
