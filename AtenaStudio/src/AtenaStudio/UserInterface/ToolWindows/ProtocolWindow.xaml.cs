/*
 * A dockable tool window that shows a text log. LoadFile replaces the text with a file's contents,
 * AppendText adds text and scrolls to the end, and Ctrl+Delete or a click handler clears it. When
 * text is appended, a flag makes the editor scroll to the end again the next time the window gets
 * keyboard focus.
 */
using AvalonDock;
using AtenaStudio.UserInterface;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using AtenaStudio.Utils;
using System.IO;
using System.Windows.Threading;
using AtenaStudio.ObjectModel;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for ProtocolWindow.xaml
	/// </summary>
	public partial class ProtocolWindow : DockableContent, IToolWindow
	{
		/// <summary>
		/// Set by AppendText and cleared in OnGotKeyboardFocus after the repeated scroll.
		/// </summary>
		private bool scrollToEndFlag;
		private string filename;

		/// <summary>
		/// Holds the last path passed to LoadFile, even if that file did not exist, and is null
		/// before any load.
		/// </summary>
		public string LoadedFile
		{
			get
			{
				return filename;
			}		
		}

		public ProtocolWindow()
		{	
			InitializeComponent();

		}

		public void LoadFile(string filename)
		{
			this.filename = filename;

			if (File.Exists(filename))
			{
				var response = System.Windows.Forms.DialogResult.Cancel;

				do
				{
					try
					{
						// FileShare.ReadWrite lets the file be read while another process still
						// has it open for writing.
						using (StreamReader sr = new StreamReader(new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
						{
							this.textEditor.Text = sr.ReadToEnd();
						}

						// Leaves the retry loop once the read succeeds.
						break;
					}
					catch (OutOfMemoryException)
					{
						// Only an OK button is offered, so there is no retry for a file too large
						// to load.
						response = WindowManager.ReportMessage("Can not load file '" + filename + "' because it's too big.",
							"Can't load file", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					}
					catch (IOException)
					{
						// Retry repeats the read. Cancel keeps the editor's previous text, even
						// though filename already points to the new path.
						response = WindowManager.ReportMessage("Can not load file '" + filename + "'",
							"Can't load file", System.Windows.Forms.MessageBoxButtons.RetryCancel, System.Windows.Forms.MessageBoxIcon.Error);
					}
				}
				while (response == System.Windows.Forms.DialogResult.Retry);
			}
			else
			{
				// A missing file gives an empty editor and shows no error message.
				this.textEditor.Clear();
			}
		}

		public void AppendText(string text)
		{
			textEditor.AppendText(text);
			textEditor.ScrollToEnd();

			scrollToEndFlag = true;
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			if (scrollToEndFlag)
			{
				textEditor.ScrollToEnd();
				scrollToEndFlag = false;
			}

			base.OnGotKeyboardFocus(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			// Ctrl+Delete clears the log. The base handler has already run at this point.
			if (e.Key == Key.Delete)
			{
				if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
				{
					ClearContent();
				}
			}
		}

		private void DeleteContent_Click(object sender, RoutedEventArgs e)
		{
			ClearContent();
		}

		public void ClearContent()
		{
			this.textEditor.Clear();
		}
	}
}
