using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using System.Windows;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Command that resets the window settings to the default.
	/// </summary>
	public sealed class DefaultLayoutLoadCommand : BaseCommand
	{
		#region Singleton Initialization

		private static readonly DefaultLayoutLoadCommand _instance;

		/// <summary>
		/// Class constructor.
		/// </summary>
		static DefaultLayoutLoadCommand()
		{
			_instance = new DefaultLayoutLoadCommand();
		}

		/// <summary>
		/// Access point to singleton instance.
		/// </summary>
		public static DefaultLayoutLoadCommand Instance { get => _instance; }

		#endregion

		private DefaultLayoutLoadCommand()
		{
		}

        protected override void DoExecute(object parameter)
        {
            string msg = "Your current layout will be replaced by default.\nDo you really want it?";
            // Any answer other than OK, including closing the box, returns without changing the
            // layout.
            if (MessageBoxStd.Show(messageType: MessageType.Warning, caption: "Load default layout", message: msg,
                button: MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                return;

            // The window manager is reinitialized first so that the redraw below works on the
            // windows of the new layout.
            PreWindowManager.Instance.Initialize();
            // All viewports are redrawn, without the wait cursor.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
    }
}
