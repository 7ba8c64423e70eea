/*
 * Shows a modal yes/no window on its own STA thread and blocks the caller until it closes; the yes
 * button or Enter gives true, while the no button, Escape or closing the window gives false.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.Sdk.Wpf.Services
{
	/// <inheritdoc cref="IDialogService"/>
	public class DialogService : IDialogService
	{
		/// <inheritdoc/>
		public bool ShowYesNo(string title, string message, string yes, string no)
		{
			var result = false;
			var thread = new Thread(() =>
			{
				var window = new Window
				{
					Title = title,
					SizeToContent = SizeToContent.WidthAndHeight,
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Topmost = true
				};
				var yesButton = new Button { Content = yes, IsDefault = true };
				// Setting DialogResult closes the modal window, so ShowDialog returns true.
				yesButton.Click += (_, _) => window.DialogResult = true;

				new ResourceService().SetTheme(window.Resources);
				window.Content = new StackPanel
				{
					Margin = new Thickness(16),
					Children =
					{
						new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 },
						new StackPanel
						{
							Orientation = Orientation.Horizontal,
							HorizontalAlignment = HorizontalAlignment.Right,
							Children = { yesButton, new Button { Content = no, IsCancel = true } }
						}
					}
				};
				result = window.ShowDialog() == true;
			});

			// WPF windows need an STA thread; Join blocks the caller until the dialog closes, so
			// result is read only after the thread has written it.
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			return result;
		}
	}
}
