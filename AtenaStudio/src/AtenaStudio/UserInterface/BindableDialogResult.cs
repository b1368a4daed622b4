/*
 * An attached DialogResult property lets a binding close a dialog. Its change callback copies the
 * new value into Window.DialogResult, and setting that on a window shown with ShowDialog closes
 * it.
 */
using System.Windows;

namespace AtenaStudio.UserInterface
{
	public static class BindableDialogResult
	{
		public static readonly DependencyProperty DialogResultProperty =
			DependencyProperty.RegisterAttached
			(
				"DialogResult",
				typeof(bool?),
				typeof(BindableDialogResult),
				new PropertyMetadata(OnSetDialogResultCallback)
			);

		public static void SetDialogResult(Window window, bool? dialogResult)
		{
			window.SetValue(DialogResultProperty, dialogResult);
		}

		public static bool? GetDialogResult(Window window)
		{
			return window.GetValue(DialogResultProperty) as bool?;
		}

		/// <summary>
		/// The callback runs only when the value changes, so setting the same value twice acts
		/// once. Attaching the property to anything other than a Window has no effect.
		/// </summary>
		private static void OnSetDialogResultCallback(DependencyObject dependencyObject,
			DependencyPropertyChangedEventArgs e)
		{
			var window = dependencyObject as Window;
			if (window != null)
			{
				window.DialogResult = e.NewValue as bool?;
			}
		}
	}
}
