/*
 * A user control with no DataContext that records, in a static flag, whether its combo box
 * drop-down is open.
 */
using System;
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for StructureToolboxView.xaml
	/// </summary>
	public partial class StructureToolboxView : UserControl
	{
		public StructureToolboxView()
		{
			InitializeComponent();

			this.DataContext = null;

			IsOpenedComboBox = false;
		}

		private void ComboBox_DropDownOpened(object sender, EventArgs e)
		{
			IsOpenedComboBox = true;
		}

		private void ComboBox_DropDownClosed(object sender, EventArgs e)
		{
			IsOpenedComboBox = false;
		}

		/// <summary>
		/// Static, so it is shared by every instance: the most recent open or close event of any
		/// instance sets it.
		/// </summary>
		public static bool IsOpenedComboBox { get; private set; }
	}
}
