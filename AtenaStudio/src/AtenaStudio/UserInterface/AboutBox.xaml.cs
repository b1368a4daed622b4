/*
 * Shows the about window owned by the given parent, taking the parent's icon when there is one and
 * the title from contentName.ProductTitle.
 */
using System.Windows;

namespace AtenaStudio.UserInterface
{
	public partial class AboutBox : Window
	{
		protected  AboutBox()
		{
			this.InitializeComponent();
		}

		public AboutBox(Window parent)
			: this()
		{			 
			this.Owner = parent;			
			if ( parent!= null)
				this.Icon = parent.Icon;
			Title = contentName.ProductTitle;
		}		
	}
}
