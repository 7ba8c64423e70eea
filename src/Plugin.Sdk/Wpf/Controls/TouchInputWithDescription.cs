using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Plugin.Sdk.Wpf.Controls
{
	/// <summary>
	/// Поле ввода для сенсорного экрана
	/// </summary>
	public class TouchInputWithDescription : UserControl
	{
		/// <summary>
		/// Свойство зависимости текста, по-умолчанию с двусторонней привязкой
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			nameof(Text), typeof(string), typeof(TouchInputWithDescription),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Введенный текст
		/// </summary>
		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		/// <summary>
		/// Конструктор по-умолчанию
		/// </summary>
		public TouchInputWithDescription()
		{
			var textBox = new TextBox();
			textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Text))
			{
				Source = this,
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			});
			Content = textBox;
		}
	}
}
