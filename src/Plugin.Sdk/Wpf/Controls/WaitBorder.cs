/*
 * Builds a translucent black overlay with a centred white "Подождите..." caption at font size 24.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Controls
{
	/// <summary>
	/// Затеняющая рамка ожидания
	/// </summary>
	public class WaitBorder : Border
	{
		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		public WaitBorder()
		{
			// Alpha 160 of 255 gives black at roughly 63% opacity, so the content underneath stays
			// faintly visible.
			Background = new SolidColorBrush(Color.FromArgb(160, 0, 0, 0));
			Child = new TextBlock
			{
				Text = "Подождите...",
				Foreground = Brushes.White,
				FontSize = 24,
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center
			};
		}
	}
}
