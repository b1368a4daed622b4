/*
 * Data-grid view of the global parameters collection. Its only button logic is enabling or
 * disabling the delete button as the cell selection changes, and it forwards row selection changes
 * to listeners.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for GlobalParametersView.xaml
	/// </summary>
	public partial class GlobalParametersView : CollectionUserControl
	{
		public GlobalParametersView() : base( Collections.EntityDataTypes.GlobalParameter )
		{
			InitializeComponent();
			deleteButton.IsEnabled = false;
		}

		public override void DataGrid_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			if ( IsDisposing )
				return;

			WpfHelper.ChangeButtonsContentIfSelectedCellsChanged( sender as DataGrid, null, null, deleteButton, null );

			// SelectedRowsChanged is raised only when the helper returns true for DataCenter's
			// global parameters and this event.
			if ( WpfHelper.SelectIfRowsSelectionWasChanged( DataCenter.Instance.GlobalParameters, e ) )
				RaiseSelectedRowsChanged( e.AddedItems );
		}

		public override void Dispose()
		{
			base.Dispose();
		}
	}
}
