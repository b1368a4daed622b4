/*
 * Code-behind for the grid view of spring element types, either general (None) or limited to one
 * spring main type. The constructor sets up the create, show-all, show-type, show-main-type and
 * assign buttons depending on the given type. It then subscribes to ElementType events and to
 * singleton temp-show and assign commands. The show handlers flip each toggle button's caption and
 * CommandParameter, so that successive clicks alternate between showing and restoring the view.
 * The assign handlers switch the assign button's mode and lock the grid, and selection changes are
 * mirrored into DataCenter.ElementTypes. Dispose detaches every subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class SpringTypesView : ElementTypesControl
    {
        /// <summary>
        /// Read once from localization when the view is built; it is reused as the main-type button
        /// caption and passed to the base restore helper.
        /// </summary>
        private readonly string _showAllSpringTypesContent = Localization.ElementTypes.ShowAllSpringTypes;

        public SpringTypesView(SpringMainType type) : base(EntityDataTypes.SpringType)
        {
            InitializeComponent();

            // Example: SpringCurveType gives the converter's text for that value, while None gives
            // "Spring".
            string elementMainTypeString = type != SpringMainType.None ? EnumToStringConverter.ConvertValue(type) : "Spring";

            if (type != SpringMainType.None)
            {
                createButton.CommandParameter = type;
            }
            else
            {
                // With no given type, creation defaults by project space: surface springs for
                // Atena3D and curve springs otherwise.
                createButton.CommandParameter = PreProject.Instance.SpaceType == SpaceType.Atena3D ? SpringMainType.SpringSurfaceType : SpringMainType.SpringCurveType;
            }

            createButton.IsEnabled     = true;
            createButtonText.Text      = elementMainTypeString;
            createButton.ToolTip       = createButtonText.Text;

            // These stay disabled until rows are selected; the selection handler updates them.
            editButton.IsEnabled       = false;
            deleteButton.IsEnabled     = false;
            copyButton.IsEnabled       = false;
            assignGeometryButton.IsEnabled = false;
            cancelAssignButton.Visibility = Visibility.Collapsed;

            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, null);

            // A general view gets the show-all toggle, and a typed view gets the per-type toggle
            // instead. For example, SpringPointType hides showAllButton and shows "Show point
            // spring t." with parameter (SpringPointType, true).
            if (type == SpringMainType.None)
            {
                showAllButton.IsEnabled     = true;
                showAllButton.Content       = ShowAllElementTypesContent;
                showAllButton.CommandParameter = true;
                showTypeButton.Visibility   = Visibility.Collapsed;
            }
            else
            {
                showAllButton.Visibility    = Visibility.Collapsed;
                showTypeButton.IsEnabled    = true;
                setupShowTypeButtonContent(type, true);
                showTypeButton.CommandParameter = new Tuple<SpringMainType, bool>(type, true);
            }

            showMainTypeButton.IsEnabled = true;
            showMainTypeButton.Content = _showAllSpringTypesContent;
            // The main-type button acts on all spring types at once, not on the single main type
            // given to the view.
            showMainTypeButton.CommandParameter = new Tuple<ElementMainType, bool>(ElementMainType.SpringType, true);

            ElementType.ColorChanged   += Item_ColorChanged;
            ElementType.IsVisibleChanged += Item_IsVisibleChanged;
            // These commands are singletons, so their events reach every open view that
            // subscribed. Each handler below only updates this view's buttons.
            ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised       += ElementTypesAll_ElementTypesShowRaised;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised   += ElementTypesMainTypeAll_ElementTypesShowRaised;
            SpringTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised    += SpringTypeMainTypeAll_ElementTypesShowRaised;
            
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged    += Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged   += Instance_FinishAssigningChanged;
        }

        /// <summary>
        /// After a show (shown true), the button reads RestoreViewContent and carries (mainType,
        /// false), so the next click restores the view. After a restore, it goes back to "Show …"
        /// with true. A None mainType throws when shown is false, because that path builds the show
        /// caption.
        /// </summary>
        private void SpringTypeMainTypeAll_ElementTypesShowRaised(SpringMainType mainType, bool shown)
        {
            if (shown)
            {
                setupShowTypeButtonContent(mainType, false);
                showTypeButton.CommandParameter = new Tuple<SpringMainType, bool>(mainType, false);
            }
            else
            {
                setupShowTypeButtonContent(mainType, true);
                showTypeButton.CommandParameter = new Tuple<SpringMainType, bool>(mainType, true);
            }
        }

        private void ElementTypesAll_ElementTypesShowRaised(bool shown)
        {
            // Delegates to the base-class helper, passing this view's show-all button.
            ElementTypesShowAll_Raised(shown, showAllButton);
        }

        private void ElementTypesMainTypeAll_ElementTypesShowRaised(ElementMainType mainType, bool shown)
        {
            // Delegates to the base-class helper, passing this view's main-type button and its
            // caption.
            ElementTypesShowMainType_Raised(mainType, shown, showMainTypeButton, _showAllSpringTypesContent);
        }

        private void Instance_StartAssigningChanged()
        {
            // Tag must still hold the Tuple<string, string> set in the constructor, because Item2
            // is read through an `as` cast.
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            // The grid is disabled while assigning so the selection cannot change mid-assignment;
            // the finish handler re-enables it.
            dataGrid.IsEnabled = false;
        }

        private void Instance_FinishAssigningChanged()
        {
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Collapsed;
            dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsDisposing)
                return;

            DataGrid dataGridName = sender as DataGrid;
            Button button = copyButton;
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGridName, editButton, button, deleteButton, assignGeometryButton);

            // RaiseSelectedRowsChanged fires only when the helper returns true for this event's
            // added and removed rows against DataCenter.ElementTypes.
            if(WpfHelper.SelectIfRowsSelectionWasChanged<ElementType>(DataCenter.Instance.ElementTypes, e))
                RaiseSelectedRowsChanged(e.AddedItems);
        }

        /// <summary>
        /// When show is true, the method builds "Show &lt;kind&gt; spring t."; for example,
        /// SpringSurfaceType gives "Show surface spring t.". None or any other value throws
        /// ArgumentOutOfRangeException. When show is false, the method uses RestoreViewContent, and
        /// the type is not checked.
        /// </summary>
        private void setupShowTypeButtonContent(SpringMainType mainType, bool show)
        {
            string content;

            if (show)
            {
                content = "Show ";

                switch (mainType)
                {
                    case SpringMainType.SpringPointType:
                        content += "point";
                        break;
                    case SpringMainType.SpringCurveType:
                        content += "curve";
                        break;
                    case SpringMainType.SpringSurfaceType:
                        content += "surface";
                        break;
                    case SpringMainType.None:
                    default:
                        throw new ArgumentOutOfRangeException(nameof(mainType));
                }

                content += " spring t.";
            }
            else
            {
                content = RestoreViewContent;
            }

            showTypeButton.Content = content;
        }

        public override void Dispose()
        {
            // Removes exactly the subscriptions added in the constructor before the base class
            // disposes.
            ElementType.ColorChanged     -= Item_ColorChanged;
            ElementType.IsVisibleChanged -= Item_IsVisibleChanged;
            ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised     -= ElementTypesAll_ElementTypesShowRaised;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesMainTypeAll_ElementTypesShowRaised;
            SpringTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised  -= SpringTypeMainTypeAll_ElementTypesShowRaised;

            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged  -= Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;

            base.Dispose();
        }
    }
}
