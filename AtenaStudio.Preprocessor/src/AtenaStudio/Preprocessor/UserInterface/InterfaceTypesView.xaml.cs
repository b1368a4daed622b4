/*
 * Data-grid view of interface element types, with buttons for create, edit, copy, delete, geometry
 * assignment and temporary show/hide. The constructor sets up the buttons from the
 * InterfaceMainType argument. None gives a general view with a show-all button, and any other
 * value gives a single-type view with a show-type button. Handlers for the command singletons and
 * the static ElementType events swap button labels and command parameters so each show button
 * toggles between show and restore. While geometry assignment runs, the grid is disabled.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for InterfaceTypesView.xaml
	/// </summary>
	public partial class InterfaceTypesView : ElementTypesControl
	{
		/// <summary>
		/// Normal label of showMainTypeButton, passed with that button to
		/// ElementTypesShowMainType_Raised.
		/// </summary>
		private readonly string _showAllInterfaceTypesContent = ElementTypes.ShowAllInterfaceTypes;

		public InterfaceTypesView( InterfaceMainType type ) : base( Collections.EntityDataTypes.InterfaceType )
		{
			InitializeComponent();

			// With None there is no concrete type name, so the label falls back to a fixed text.
			string buttonToolTip = type != InterfaceMainType.None ? EnumToStringConverter.ConvertValue(type) : "Interface type";

			// For None, create still needs a concrete type: an Atena2D project gives Interface2D,
			// and any other space type gives Interface3D.
			if ( type != InterfaceMainType.None )
				createButton.CommandParameter = type;
			else
				createButton.CommandParameter = PreProject.Instance.SpaceType == SpaceType.Atena2D ? InterfaceMainType.Interface2D : InterfaceMainType.Interface3D;
			createButton.IsEnabled = true;

			createButtonText.Text = buttonToolTip;
			createButton.ToolTip = createButtonText.Text;

			editButton.IsEnabled = false;
			copyButton.IsEnabled = false;
			deleteButton.IsEnabled = false;

			// Tag holds a pair. Item1 is the label text and Item2, starting as null, is carried
			// over unchanged by the assignment handlers.
			assignGeometryButton.Tag = new Tuple<string, string>( General.AssignGeometry, null );
			assignGeometryButton.IsEnabled = false;
			cancelAssignButton.Visibility = Visibility.Collapsed;

			// Only one of showAllButton and showTypeButton is visible: None shows the first, and
			// any other type shows the second.
			if ( type == InterfaceMainType.None )
			{
				showAllButton.IsEnabled = true;
				showAllButton.Content = ShowAllElementTypesContent;
				showAllButton.CommandParameter = true;

				showTypeButton.Visibility = Visibility.Collapsed;
			}
			else
			{
				showTypeButton.IsEnabled = true;
				setupShowTypeButtonContent( type, true );
				// The true flag goes with the "show" label;
				// InterfaceTypeMainTypeAll_ElementTypesShowRaised flips the label and flag
				// together.
				showTypeButton.CommandParameter = new Tuple<InterfaceMainType, bool>( type, true );

				showAllButton.Visibility = Visibility.Collapsed;
			}

			showMainTypeButton.IsEnabled = true;
			showMainTypeButton.Content = _showAllInterfaceTypesContent;
			showMainTypeButton.CommandParameter = new Tuple<ElementMainType, bool>( ElementMainType.InterfaceType, true );

			// These events are static, so this view stays subscribed and referenced until Dispose
			// removes the handlers.
			ElementType.ColorChanged += Item_ColorChanged;
			ElementType.IsVisibleChanged += Item_IsVisibleChanged;

			ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised += ElementTypesAll_ElementTypesShowRaised;
			ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += ElementTypesMainTypeAll_ElementTypesShowRaised;
			InterfaceTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += InterfaceTypeMainTypeAll_ElementTypesShowRaised;

			ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
			ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
		}

		private void ElementTypesAll_ElementTypesShowRaised( bool shown )
		{
			ElementTypesShowAll_Raised( shown, showAllButton );
		}

		private void ElementTypesMainTypeAll_ElementTypesShowRaised( ElementMainType mainType, bool shown )
		{
			ElementTypesShowMainType_Raised( mainType, shown, showMainTypeButton, _showAllInterfaceTypesContent );
		}

		/// <summary>
		/// When shown is true, the button gets the restore label and a false flag, so the next
		/// click reverts. Otherwise it goes back to the show label and a true flag.
		/// </summary>
		private void InterfaceTypeMainTypeAll_ElementTypesShowRaised( InterfaceMainType mainType, bool shown )
		{
			if ( shown )
			{
				setupShowTypeButtonContent( mainType, false );
				showTypeButton.CommandParameter = new Tuple<InterfaceMainType, bool>( mainType, false );
			}
			else
			{
				setupShowTypeButtonContent( mainType, true );
				showTypeButton.CommandParameter = new Tuple<InterfaceMainType, bool>( mainType, true );
			}
		}

		private void Instance_StartAssigningChanged()
		{
			// Keeps Item2 of the current Tag and only swaps the label to the finish text.
			assignGeometryButton.Tag = new Tuple<string, string>( General.FinishAssigning, ( assignGeometryButton.Tag as Tuple<string, string> ).Item2 );
			assignGeometryButton.IsEnabled = true;
			assignGeometryButton.CommandParameter = true;

			cancelAssignButton.Visibility = Visibility.Visible;
			// The grid is disabled while assigning, so the user cannot change the selection;
			// Instance_FinishAssigningChanged re-enables it.
			dataGrid.IsEnabled = false;
		}

		private void Instance_FinishAssigningChanged()
		{
			assignGeometryButton.Tag = new Tuple<string, string>( General.AssignGeometry, ( assignGeometryButton.Tag as Tuple<string, string> ).Item2 );
			assignGeometryButton.IsEnabled = false;
			assignGeometryButton.CommandParameter = null;

			cancelAssignButton.Visibility = Visibility.Collapsed;
			dataGrid.IsEnabled = true;
		}

		public override void DataGrid_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			// Selection events that arrive while the control is disposing are ignored.
			if ( IsDisposing )
				return;

			// Unlike GlobalParametersView, this passes edit, copy and assign buttons too, and
			// mirrors row selection into DataCenter.Instance.ElementTypes.
			WpfHelper.ChangeButtonsContentIfSelectedCellsChanged( sender as DataGrid, editButton, copyButton, deleteButton, assignGeometryButton );

			if ( WpfHelper.SelectIfRowsSelectionWasChanged( DataCenter.Instance.ElementTypes, e ) )
				RaiseSelectedRowsChanged( e.AddedItems );
		}

		/// <summary>
		/// Builds the show button text. When show is true, the text is General.Show followed by the
		/// 2D or 3D suffix, and None adds no suffix. When show is false, the text is
		/// RestoreViewContent.
		/// </summary>
		private void setupShowTypeButtonContent( InterfaceMainType mainType, bool show )
		{
			string content;

			if ( show )
			{
				content = General.Show;
				switch ( mainType )
				{
					case InterfaceMainType.Interface2D:
						content += General.Interface2DE;
						break;
					case InterfaceMainType.Interface3D:
						content += General.Interface3DE;
						break;
					case InterfaceMainType.None:
					default:
						break;
				}
			}
			else
				content = RestoreViewContent;
			showTypeButton.Content = content;
		}

		/// <summary>
		/// Removes every handler the constructor added before base cleanup. Otherwise the static
		/// events and command singletons would keep referencing this view.
		/// </summary>
		public override void Dispose()
		{
			ElementType.ColorChanged -= Item_ColorChanged;
			ElementType.IsVisibleChanged -= Item_IsVisibleChanged;

			ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesAll_ElementTypesShowRaised;
			ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesMainTypeAll_ElementTypesShowRaised;
			InterfaceTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= InterfaceTypeMainTypeAll_ElementTypesShowRaised;

			ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
			ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;

			base.Dispose();
		}
	}
}
