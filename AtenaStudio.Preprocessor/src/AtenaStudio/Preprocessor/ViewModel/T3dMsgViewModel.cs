/*
 * Exposes the T3d manager singleton's message log as a bindable Text property, forwarding each
 * MsgLog change as a Text change.
 */
using System.ComponentModel;

using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class T3dMsgViewModel : AnchorableViewModel
	{
		public T3dMsgViewModel(string title) : base(title, AnchorableWindows.T3dMsg)
		{
			T3dManager.Instance.PropertyChanged += new PropertyChangedEventHandler(T3dManager_PropertyChanged);
		}
		void T3dManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "MsgLog")
			{
				RaisePropertyChanged("Text", true);
			}
		}
		public string Text
		{
			get { return T3dManager.Instance.MsgLog; }
		}

		/// <summary>
		/// Unsubscribing stops the singleton from holding this object. A new delegate removes the
		/// old one because delegates compare by target and method.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Dispose managed resources
			T3dManager.Instance.PropertyChanged -= new PropertyChangedEventHandler(T3dManager_PropertyChanged);
			base.Dispose(disposing);
		}
	}

}
