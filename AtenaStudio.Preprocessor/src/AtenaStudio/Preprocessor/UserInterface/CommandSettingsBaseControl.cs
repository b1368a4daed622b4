/*
 * Base class for settings panels tied to interactive commands. It subscribes to the static
 * InteractiveCommand events when constructed and removes those handlers in Dispose. It also routes
 * Tab and Shift+Tab to the subclass focus methods after validating the focused parametric text
 * box.
 */
using AtenaStudio.Preprocessor.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
	public abstract class CommandSettingsBaseControl : UserControl, IDisposable
	{
		public CommandSettingsBaseControl()
		{
			// These events are static, so each instance stays referenced and subscribed until
			// Dispose is called.
			InteractiveCommand.WasApplied += Command_WasApplied;
			InteractiveCommand.WasEscaped += Command_WasEscaped;
			InteractiveCommand.WasUpdated += Command_WasUpdated;

			this.Loaded += UserControl_Loaded;
		}

		protected virtual void UserControl_Loaded( object sender, RoutedEventArgs e ) { }
		protected virtual void Command_WasUpdated( object sender, EventArgs e ) { }

		protected abstract void Command_WasEscaped( object sender, EventArgs e );
		protected abstract void Command_WasApplied( object sender, EventArgs e );

		public abstract void FocusNextElement();
		public abstract void FocusPrevElement();

		/// <summary>
		/// On Tab or Shift+Tab, focus moves only if the focused parametric text box, when there is
		/// one, passes CheckExpressionOfTextBox. The key is marked handled either way, so WPF's
		/// default Tab navigation never runs.
		/// </summary>
		protected void Control_KeyDown( object sender, KeyEventArgs e )
		{
			if ( e.IsDown )
			{
				if ( e.Key == Key.Tab && ( Keyboard.Modifiers & ModifierKeys.Shift ) == ModifierKeys.Shift )
				{
					bool isOk = true;
					var txtBox = GetFocusedParametricTextBox();
					if ( txtBox != null )
						isOk = ParametricInputControl.CheckExpressionOfTextBox( txtBox );
					if ( isOk )
						FocusPrevElement();
					e.Handled = true;
				}
				else if ( e.Key == Key.Tab )
				{
					bool isOk = true;
					var txtBox = GetFocusedParametricTextBox();
					if ( txtBox != null )
						isOk = ParametricInputControl.CheckExpressionOfTextBox( txtBox );
					if ( isOk )
						FocusNextElement();
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Returning null means no parametric text box has focus, and Control_KeyDown then skips
		/// validation.
		/// </summary>
		protected abstract TextBox GetFocusedParametricTextBox();

		public virtual void Dispose()
		{
			InteractiveCommand.WasApplied -= Command_WasApplied;
			InteractiveCommand.WasEscaped -= Command_WasEscaped;
			InteractiveCommand.WasUpdated -= Command_WasUpdated;

			this.Loaded -= UserControl_Loaded;
		}
	}
}
