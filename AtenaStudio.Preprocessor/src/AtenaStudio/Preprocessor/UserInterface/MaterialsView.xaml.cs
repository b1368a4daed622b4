/*
 * Configures a materials grid and its toolbar for one material type. The create button, the
 * show-type button and the help topic depend on that type, as does the header of the seventh
 * column in some cases. The show-all and show-type buttons act as toggles. When the matching
 * command raises its event, the handlers swap each button's label and command parameter between
 * "show" and "restore view". Grid selection changes update the edit, copy and delete buttons, set
 * ActiveState.TemplatedObject and notify listeners of the selected rows. Dispose undoes the
 * subscriptions made in the constructor.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.ViewModel;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Button = System.Windows.Controls.Button;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using System.Windows;
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for MaterialsView.xaml
    /// </summary>
    public partial class MaterialsView : CollectionUserControl
    {
        private readonly string _showAllMaterialsContent = Localization.Materials.ShowAllMaterials;

        /// <summary>
        /// Grid and buttons for materials of one type. MaterialType.None hides both the create
        /// button and the show-type button, which gives the view of all materials.
        /// </summary>
        public MaterialsView(MaterialType materialType)
            : base(EntityDataTypes.Material )
        {
            InitializeComponent();

            // With MaterialType.None, the create button is hidden. Otherwise the material type
            // becomes the command parameter, which lets the command know what to create.
            if (materialType == MaterialType.None)
            {
                createButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                createButton.IsEnabled = true;
                createButton.CommandParameter = materialType;
                createButtonText.Text = EnumToStringConverter.ConvertValue(materialType);
                createButton.ToolTip = $"Create {materialType.ToString().ToLower()} material";
            }

            // Edit, copy and delete start disabled until the grid selection changes.
            editButton.IsEnabled = false;
            copyButton.IsEnabled = false;
            deleteButton.IsEnabled = false;

            showAllButton.IsEnabled = true;
            showAllButton.Content = _showAllMaterialsContent;
            showAllButton.ToolTip = _showAllMaterialsContent;
            // A command parameter of true asks the command to show all materials.
            // MaterialsAll_MaterialsShowRaised flips it to false after they are shown, so the next
            // click restores the view.
            showAllButton.CommandParameter = true;

            if (materialType == MaterialType.None)
            {
                showTypeButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                showTypeButton.IsEnabled = true;
                setupShowMaterialTypeButtonContent(materialType, true);
                // The tuple pairs the material type with the show flag and works the same way as
                // the show-all parameter.
                showTypeButton.CommandParameter = new Tuple<MaterialType, bool>(materialType, true);
            }


            MaterialsAllTempShowCommand.Instance.MaterialsShowRaised += MaterialsAll_MaterialsShowRaised;
            MaterialTypeTempShowCommand.Instance.MaterialsShowRaised += MaterialType_MaterialsShowRaised;
            // Picks the help topic. The seventh column (index 6) is renamed only for some types.
            // For example, Steel gets "idSteel" and keeps the header from the XAML, while Spring
            // gets "idSpring" and the header "Spring types". The grid must have at least seven
            // columns for this to work.
            switch (materialType)
            {
                case MaterialType.Concrete:
                    HelpProvider.SetName(this, "idConcrete");
                    break;
                case MaterialType.SoilRock:
                    HelpProvider.SetName(this, "idSoil-Rock");
                    break;
                case MaterialType.Steel:
                    HelpProvider.SetName(this, "idSteel");
                    break;
                case MaterialType.Elastic:
                    HelpProvider.SetName(this, "idElastic");
                    break;
                case MaterialType.SectionMaterials:
                    HelpProvider.SetName(this, "idMaterial");
                    myCollectionDataGrid.Columns[6].Header = "BE types";
                    break;
                case MaterialType.Reinforcement:
                    HelpProvider.SetName(this, "idReinforcement");
                    myCollectionDataGrid.Columns[6].Header = "RE types";
                    break;
                case MaterialType.Spring:
                    HelpProvider.SetName(this, "idSpring");
                    myCollectionDataGrid.Columns[6].Header = "Spring types";
                    break;
                case MaterialType.Interface:
                    HelpProvider.SetName(this, "idInterface");
                    myCollectionDataGrid.Columns[6].Header = "Interface types";
                    break;
                case MaterialType.Transport:
                    HelpProvider.SetName(this, "idMaterial");
                    myCollectionDataGrid.Columns[6].Header = "BE types";
                    break;

                default:
                    HelpProvider.SetName(this, "idMaterial");
                    myCollectionDataGrid.Columns[6].Header = "Assigned types";
                    break;
            }
            Material.ColorChanged += Item_ColorChanged;
            Material.IsVisibleChanged += Item_IsVisibleChanged;
        }

        private void MaterialsAll_MaterialsShowRaised(bool shown)
        {
            if (shown)
            {
                showAllButton.Content = RestoreViewContent;
                showAllButton.CommandParameter = false;
            }
            else
            {
                showAllButton.Content = _showAllMaterialsContent;
                showAllButton.CommandParameter = true;
            }
        }

        /// <summary>
        /// Uses the type carried by the event rather than the type given to the constructor. When
        /// shown is true, the label becomes RestoreViewContent and the flag false, so the next
        /// click restores. When shown is false, the original "show" state returns.
        /// </summary>
        private void MaterialType_MaterialsShowRaised(MaterialType type, bool shown)
        {
            if (shown)
            {
                setupShowMaterialTypeButtonContent(type, false);
                showTypeButton.CommandParameter = new Tuple<MaterialType, bool>(type, false);
            }
            else
            {
                setupShowMaterialTypeButtonContent(type, true);
                showTypeButton.CommandParameter = new Tuple<MaterialType, bool>(type, true);
            }
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events that arrive while the view is disposing are ignored.
            if (IsDisposing) return;
            var grid = sender as System.Windows.Controls.DataGrid;
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(grid, editButton, copyButton, deleteButton);

            // A template material is set only when exactly one row is selected. Selecting no rows
            // or several rows clears it.
            if (grid.SelectedItems.Count == 1)
            {
                ActiveState.TemplatedObject = grid.SelectedItems[0] as Material;
            }
            else ActiveState.TemplatedObject = null;


            // Listeners are notified only when the helper reports that the row selection in
            // DataCenter.Instance.Materials actually changed.
            if (WpfHelper.SelectIfRowsSelectionWasChanged
                (DataCenter.Instance.Materials, e))
            {
                RaiseSelectedRowsChanged(e.AddedItems);
            }

        }

        private void setupShowMaterialTypeButtonContent(MaterialType materialType, bool show)
        {
            string content;
            // When show is true, the label is the localized "Show" word followed by the lowercased
            // display name of the type. When show is false, it is the restore-view text. The
            // tooltip always matches the label.
            if (show)
            {
                var typeString = EnumToStringConverter.ConvertValue(materialType).ToLower();
                content = Localization.General.Show + " " + typeString;
            }
            else content = RestoreViewContent;

            showTypeButton.Content = content;
            showTypeButton.ToolTip = content;
        }

        public override void Dispose()
        {
            // Runs the base disposal first, then detaches the command singletons and the Material
            // class events. Those would otherwise keep this view referenced after it is closed.
            base.Dispose();

            MaterialsAllTempShowCommand.Instance.MaterialsShowRaised -= MaterialsAll_MaterialsShowRaised;
            MaterialTypeTempShowCommand.Instance.MaterialsShowRaised -= MaterialType_MaterialsShowRaised;
            Material.IsVisibleChanged -= Item_IsVisibleChanged;
            Material.ColorChanged -= Item_ColorChanged;
        }
    }
}
