using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using System.Linq.Expressions;
using System.ComponentModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class T3dOutViewModel : AnchorableViewModel
	{
		public T3dOutViewModel(string title) : 
			base(title, AnchorableWindows.T3dOut)
		{
			// Subscribes to the shared manager instance, which keeps this view model reachable
			// until Dispose removes the handler.
			T3dManager.Instance.PropertyChanged += this.T3dManager_PropertyChanged;
		}

		private void T3dManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{					
			if (e.PropertyName == nameof(T3dManager.OutLog))
			{
				// the only way we can get the source for AvalonEdit binding 
				// is to set the properties like this
				RaisePropertyChanged(nameof(Text), true);
			}						
		}

		/// <summary>
		/// Read live from the manager, so every read returns the current log without a copy here.
		/// </summary>
		public string Text => T3dManager.Instance.OutLog;

		protected override void Dispose(bool disposing)
		{
			// Unsubscribing here stops the manager holding on to a closed panel.
			T3dManager.Instance.PropertyChanged -= this.T3dManager_PropertyChanged;
			base.Dispose(disposing);
		}
	}
}
