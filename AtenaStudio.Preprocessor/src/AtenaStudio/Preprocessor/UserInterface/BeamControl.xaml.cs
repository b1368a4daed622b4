/*
 * Draws and edits a beam cross-section in a WPF control, either as a raster grid of rectangular
 * cells that each carry a material, or as a canvas of circular fibers and reinforcement bars
 * placed by coordinates. The view model raises NeedToRenderFiberRaster or NeedToRenderFiberCoords,
 * which are subscribed on Loaded, and the matching method rebuilds the grid or the canvas from the
 * view model's lists. Clicks, buttons, check boxes and size text boxes write straight into
 * SolidHeights, SolidWidths and SolidMaterialIds, then append a script command to the shared
 * script history. Aspect-ratio handling resizes the renderWidth column and renderHeight row so the
 * drawing keeps the ReferenceHeight to ReferenceWidth proportion.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BeamControl : UserControl
    {
        /// <summary>
        /// Height-over-width ratio of the reference section, cached by UpdateAspectRatio and read
        /// by RenderFiberCoords to size the canvas; it is only set once beamGrid has loaded.
        /// </summary>
        private Double aspectRatio;
        /// <summary>
        /// Row-height text boxes created by the last raster render, indexed like SolidHeights and
        /// replaced on every render.
        /// </summary>
        private TextBox[] RowsTextBoxes;
        /// <summary>
        /// Column-width text boxes created by the last raster render, indexed like SolidWidths and
        /// replaced on every render.
        /// </summary>
        private TextBox[] ColumnsTextBoxes;

        public BeamControl()
        {
            InitializeComponent();
            // The view model comes from DataContext, so subscribing to its render events is left
            // to the Loaded handler.
            Loaded += new RoutedEventHandler(UserControl_Loaded);
        }

        #region Properties

        /// <summary>
        /// Null whenever DataContext is not a BETypeViewModel; BeamViewModel dereferences it
        /// without a check, so handlers that use BeamViewModel depend on a view model being set.
        /// </summary>
        private BETypeViewModel ViewModel => DataContext as BETypeViewModel;

        /// <summary>
        /// Gets the beam view model.
        /// </summary>
        private TabBeamViewModel BeamViewModel => ViewModel.TabBeamViewModel;

        #endregion Properties

        #region Events

        /// <summary>
        /// Invoked when the UserControl is loaded
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null && BeamViewModel != null)
            {
                // Detaching before attaching keeps a single subscription when Loaded fires more
                // than once, for instance after the control leaves and re-enters the visual tree,
                // so each render request is handled once.
                BeamViewModel.NeedToRenderFiberRaster -= RenderFiberRaster;
                BeamViewModel.NeedToRenderFiberRaster += RenderFiberRaster;
                BeamViewModel.NeedToRenderFiberCoords -= RenderFiberCoords;
                BeamViewModel.NeedToRenderFiberCoords += RenderFiberCoords;
                // The raster radio is bound to IsFiberRaster; a type in coordinates mode checks the other one.
                if (!BeamViewModel.IsFiberRaster) fiberCoordsRadioButton.IsChecked = true;
                // Runs after the handlers are attached, so the render it requests reaches this
                // control.
                BeamViewModel.Render();
            }
        }

        /// <summary>
        /// Invoked when the corresponding checkBox gets unchecked.
        /// </summary>
        private void RowsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            // IsLoaded is false while RenderFiberRaster creates and binds the box, and the
            // Initializing flag excludes changes made while the view model is initializing, so
            // neither is recorded as a user edit.
            if (check.IsLoaded && !BeamViewModel.Initializing)
            {
                // Recovers the row index from the generated name: "rowCheckBox" is 11 characters
                // long, so "rowCheckBox3" yields 3.
                if (int.TryParse(check.Name.Substring(11), out Int32 rowIndex))
                {
                    // The tuple carries the geometry, true for a row rather than a column, the row
                    // index and the new checked state, which is false here.
                    var scriptCommand = ElementGeometryRasterRowColumnCheckCommand.Instance.ToScript(new Tuple<GeometryBeam, Boolean, Int32, Boolean>(BeamViewModel.Geometry, true, rowIndex, (Boolean)check.IsChecked));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
                    // No height changed, so the current total serves as the previous-total
                    // argument that RowTextBox_LostFocus takes from before its edit.
                    BeamViewModel.UpdateRows(BeamViewModel.SolidHeights.Sum());
                }
                // Reapplies the star heights even when the index failed to parse, so the grid
                // follows whatever SolidHeights now holds.
                UpdateRowsOfGrid();
            }
        }

        /// <summary>
        /// Invoked when the corresponding checkBox gets checked.
        /// </summary>
        private void RowsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            // Same guard as in the unchecked handler; checking only records the change, and
            // nothing is recalculated or redrawn.
            if (check.IsLoaded && !BeamViewModel.Initializing)
            {
                if (int.TryParse(check.Name.Substring(11), out Int32 rowIndex))
                {
                    var scriptCommand = ElementGeometryRasterRowColumnCheckCommand.Instance.ToScript(new Tuple<GeometryBeam, Boolean, Int32, Boolean>(BeamViewModel.Geometry, true, rowIndex, (Boolean)check.IsChecked));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
                }
            }
        }

        /// <summary>
        /// Invoked when the corresponding checkBox gets unchecked.
        /// </summary>
        private void ColumnsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            // Same guard as for rows: changes made during building and binding, or while
            // initializing, are not scripted.
            if (!BeamViewModel.Initializing && check.IsLoaded)
            {
                // "colCheckBox" is also 11 characters long, so "colCheckBox2" gives column 2.
                if (int.TryParse(check.Name.Substring(11), out Int32 columnIndex))
                {
                    // False in the second slot marks a column.
                    var scriptCommand = ElementGeometryRasterRowColumnCheckCommand.Instance.ToScript(new Tuple<GeometryBeam, Boolean, Int32, Boolean>(BeamViewModel.Geometry, false, columnIndex, (Boolean)check.IsChecked));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
                    // The current width total stands in for the previous total, since no width
                    // changed.
                    BeamViewModel.UpdateColumns(BeamViewModel.SolidWidths.Sum());
                }
                // Star widths are reapplied so the grid columns follow SolidWidths.
                UpdateColumnsOfGrid();
            }
        }

        /// <summary>
        /// Invoked when the corresponding checkBox gets checked.
        /// </summary>
        private void ColumnsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;
            if (!BeamViewModel.Initializing && check.IsLoaded)
            {
                if (int.TryParse(check.Name.Substring(11), out Int32 columnIndex))
                {
                    var scriptCommand = ElementGeometryRasterRowColumnCheckCommand.Instance.ToScript(new Tuple<GeometryBeam, Boolean, Int32, Boolean>(BeamViewModel.Geometry, false, columnIndex, (Boolean)check.IsChecked));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
                }
            }
        }

        /// <summary>
        /// Invoked when the Aspect ratio checkBox gets checked.
        /// </summary>
        private void AspectRatio_Checked(Object sender, RoutedEventArgs e)
        {
            // The null check skips calls made before the fiberRaster field is assigned, such as a
            // Checked event raised while the XAML is still loading.
            if (fiberRaster != null)
            {
                this.UpdateAspectRatio();
            }
        }

        /// <summary>
        /// Invoked when the Aspect ratio checkBox gets unchecked.
        /// </summary>
        private void AspectRatio_Unchecked(Object sender, RoutedEventArgs e)
        {
            // Returns to star sizing on whichever dimension UpdateAspectRatio fixed in pixels: the
            // width column when fitting vertically, otherwise the height row.
            if (fitVertically.IsChecked.GetValueOrDefault())
            {
                this.renderWidth.Width = new GridLength(1, GridUnitType.Star);
                // A zero size hides the coordinate canvas; RenderFiberCoords sizes it again and
                // also re-checks the aspect box.
                this.fiberCoords.Width = this.fiberCoords.Height = 0;
            }
            else
            {
                this.renderHeight.Height = new GridLength(1, GridUnitType.Star);
                this.fiberCoords.Height = this.fiberCoords.Width = 0;
            }
        }

        /// <summary>
        /// Invoked when the Vertical checkBox gets checked.
        /// </summary>
        private void FitVertically_Checked(Object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // When fitting vertically the height fills the view and the width can grow past
                // it, so only horizontal scrolling is offered.
                this.scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                this.scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                this.renderHeight.Height = new GridLength(1, GridUnitType.Star);
                if (aspectRatioCheckBox.IsChecked.GetValueOrDefault())
                {
                    // Forces a layout pass so that renderHeight.ActualHeight reflects the new star
                    // height before UpdateAspectRatio reads it.
                    this.UpdateLayout();
                    this.UpdateAspectRatio();
                }
            }
        }

        /// <summary>
        /// Invoked when the Vertical checkBox gets unchecked.
        /// </summary>
        private void FitVertically_Unchecked(Object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // The reverse case: the width fills the view, so only vertical scrolling is
                // offered.
                this.scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                this.scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
                this.renderWidth.Width = new GridLength(1, GridUnitType.Star);
                if (aspectRatioCheckBox.IsChecked.GetValueOrDefault())
                {
                    // Same layout pass, so that renderWidth.ActualWidth is current.
                    this.UpdateLayout();
                    this.UpdateAspectRatio();
                }
            }
        }

        private void BeamGrid_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            // Keeps the section proportion when the surrounding grid is resized.
            if (aspectRatioCheckBox.IsChecked.GetValueOrDefault())
            {
                this.UpdateAspectRatio();
            }
            if(fiberCoordsRadioButton.IsChecked.GetValueOrDefault())
            {
                // The solids table is only resized in coordinates mode; both tables are kept 10
                // pixels narrower than the beam grid.
                solidsDataGrid.Width = beamGrid.ActualWidth - 10;
            }
            barsDataGrid.Width = beamGrid.ActualWidth - 10;
        }

        private void UpdateAspectRatio()
        {
            // Leaves the cached ratio and the sizes alone until beamGrid has loaded and its actual
            // sizes exist.
            if (!beamGrid.IsLoaded)
                return;

            // Example: a section 0.6 high and 0.3 wide gives 2, so a 400-pixel-high render area
            // needs a 200-pixel width, and a 300-pixel-wide one needs 600 pixels of height.
            aspectRatio = BeamViewModel.ReferenceHeight / BeamViewModel.ReferenceWidth;
            // These locals share names with the renderWidth and renderHeight grid definitions,
            // which is why the definitions are reached through this.
            Double renderWidth = this.renderHeight.ActualHeight / aspectRatio;
            Double renderHeight = this.renderWidth.ActualWidth * aspectRatio;
            if (fitVertically.IsChecked.GetValueOrDefault())
            {
                // Fitting vertically keeps the star height and fixes the width in pixels;
                // otherwise the width stays star-sized and the height is fixed.
                this.renderWidth.Width = new GridLength(renderWidth, GridUnitType.Pixel);
            }
            else
            {
                // Differences of one pixel or less are ignored, so rounding does not reset the
                // height and start another layout pass.
                if (Math.Abs(this.renderHeight.ActualHeight - renderHeight) > 1)
                {
                    this.renderHeight.Height = new GridLength(renderHeight, GridUnitType.Pixel);
                }
            }
        }

        private void RowTextBox_LostFocus(Object sender, RoutedEventArgs e)
        {
            // "rowTextBox" is 10 characters long, so "rowTextBox2" gives row 2.
            if (Int32.TryParse((sender as TextBox).Name.Substring(10), out Int32 rowIndex))
            {
                // Converts the typed text from the beam's display unit to the base unit; any
                // result that is not above zero ends in the warning below and leaves SolidHeights
                // unchanged.
                Double solidHeight = ((sender as TextBox).Text).ToBaseUnit(BeamViewModel.BeamUnit, MessageDisplayType.Box);
                if (solidHeight > 0)
                {
                    // The total is read before the write, so UpdateRows receives the sum of the
                    // heights as it was before this edit.
                    var rowsPrevTotalSum = BeamViewModel.SolidHeights.Sum();
                    BeamViewModel.SolidHeights[rowIndex] = solidHeight;
                    BeamViewModel.UpdateRows(rowsPrevTotalSum);

                    //For scripting
                    var scriptCommand = ElementGeometryRasterRowColumnSetCommand.Instance.ToScript(new Tuple<GeometryBeam, Boolean, Int32, Double>(BeamViewModel.Geometry, true, rowIndex, solidHeight));
                    // The script records the converted base-unit value, not the typed text.
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);

                    // The grid rows take the new star heights, so the drawn rows keep their
                    // proportions.
                    UpdateRowsOfGrid();
                }
                else
                    MessageBoxExt.Warning("Invalid input.", "The value must be greater than zero.");
            }
        }

        private void ColumnTextBox_LostFocus(Object sender, RoutedEventArgs e)
        {
            // Same parsing as for rows: "colTextBox" is 10 characters long.
            if (Int32.TryParse((sender as TextBox).Name.Substring(10), out Int32 columnIndex))
            {
                Double solidWidth = ((sender as TextBox).Text).ToBaseUnit(BeamViewModel.BeamUnit, MessageDisplayType.Box);
                if (solidWidth > 0)
                {
                    // The total is read before the write, so UpdateColumns gets the sum of the
                    // widths as it was before this edit.
                    var columnsPrevTotalSum = BeamViewModel.SolidWidths.Sum();
                    BeamViewModel.SolidWidths[columnIndex] = solidWidth;
                    BeamViewModel.UpdateColumns(columnsPrevTotalSum);

                    //For scripting
                    var scriptCommand = ElementGeometryRasterRowColumnSetCommand.Instance.ToScript(new Tuple<GeometryBeam, Boolean, Int32, Double>(BeamViewModel.Geometry, false, columnIndex, solidWidth));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);

                    UpdateColumnsOfGrid();
                }
                else
                    MessageBoxExt.Warning("Invalid input.", "The value must be greater than zero.");
            }
        }

        private void BeamActiveCell_Down(Object sender, MouseButtonEventArgs e)
        {
            // Tag holds the cell's index into SolidMaterialIds as set by RenderFiberRaster; this
            // handler is attached to MouseLeftButtonUp.
            var cellId = Int32.Parse((sender as Border).Tag.ToString());
            var cellColor = ((sender as Border).Background as SolidColorBrush).Color;
            // The color comes from the AvailableMaterials entry at the combo box's selected index,
            // while the id written below comes from SelectedMaterial.
            var materialColor = this.ViewModel.AvailableMaterials[assignedMaterialOnBeam.SelectedIndex].Color;
            // A click toggles the cell: a cell already showing the selected color is cleared, and
            // any other is painted. Matching is by color, so a cell whose material shares the
            // selected color is cleared as well.
            if (cellColor == materialColor)
            {
                (sender as Border).Background = Brushes.White;
                // Id 0 means no material; RenderFiberRaster paints such cells white.
                BeamViewModel.SolidMaterialIds[cellId] = 0;

                //Script
                var scriptCommand = ElementGeometryMaterialToCellAssignCommand.Instance.ToScript(new Tuple<GeometryBeam, Int32, AtenaStudio.Preprocessor.Data.Materials.Material>(BeamViewModel.Geometry, cellId, null));
                // The null material in the tuple scripts the clearing of the cell.
                ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
            }
            else
            {
                (sender as Border).Background = new SolidColorBrush(materialColor);
                // The painted cell takes the id of SelectedMaterial.
                BeamViewModel.SolidMaterialIds[cellId] = BeamViewModel.SelectedMaterial.Id;

                //Script
                var scriptCommand = ElementGeometryMaterialToCellAssignCommand.Instance.ToScript(new Tuple<GeometryBeam, int, AtenaStudio.Preprocessor.Data.Materials.Material>(BeamViewModel.Geometry, cellId, BeamViewModel.SelectedMaterial));
                ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
            }
        }

        private void ToAll_Click(Object sender, RoutedEventArgs e)
        {
            // Running index into SolidMaterialIds, advanced once per row and column pair.
            int i = 0;
            var materialColor = this.ViewModel.AvailableMaterials[assignedMaterialOnBeam.SelectedIndex].Color;

            // Children also holds check boxes, text boxes and unit labels, so only Border cells
            // are painted.
            for (int j = 0; j < this.fiberRaster.Children.Count; j++)
            {
                Border cell = this.fiberRaster.Children[j] as Border;
                if (cell != null)
                {
                    cell.Background = new SolidColorBrush(materialColor);
                }
            }

            // Writes heights times widths ids, e.g. 3 rows by 4 columns fill indices 0 to 11, the
            // same cells RenderFiberRaster drew.
            for (int j = 0; j < BeamViewModel.SolidHeightsNumber; j++)
            {
                for (int k = 0; k < BeamViewModel.SolidWidthsNumber; k++)
                {
                    BeamViewModel.SolidMaterialIds[i] = BeamViewModel.SelectedMaterial.Id;
                    i += 1;
                }
            }

            //Script
            var scriptCommand = ElementGeometryMaterialToAllCellsAssignCommand.Instance.ToScript(new Tuple<GeometryBeam, AtenaStudio.Preprocessor.Data.Materials.Material>(BeamViewModel.Geometry, BeamViewModel.SelectedMaterial));
            // One script command covers every cell instead of one per cell.
            ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
        }

        private void ToAsigned_Click(Object sender, RoutedEventArgs e)
        {
            var materialColor = this.ViewModel.AvailableMaterials[assignedMaterialOnBeam.SelectedIndex].Color;

            // Relies on RenderFiberRaster adding all cell borders before any other child, so child
            // i is the cell whose Tag is i.
            for (int i = 0; i < BeamViewModel.SolidMaterialIds.Count; i++)
            {
                // Only cells that already hold a material, with an id above zero, are switched to
                // the selected one.
                if (this.fiberRaster.Children[i] is Border && BeamViewModel.SolidMaterialIds[i] > 0)
                {
                    (this.fiberRaster.Children[i] as Border).Background = new SolidColorBrush(materialColor);
                    BeamViewModel.SolidMaterialIds[i] = BeamViewModel.SelectedMaterial.Id;
                }
            }

            //Script
            var scriptCommand = ElementGeometryMaterialToAssignedCellsAssignCommand.Instance.ToScript(new Tuple<GeometryBeam, AtenaStudio.Preprocessor.Data.Materials.Material>(BeamViewModel.Geometry, BeamViewModel.SelectedMaterial));
            ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
        }

        private void ToEmpty_Click(Object sender, RoutedEventArgs e)
        {
            var materialColor = this.ViewModel.AvailableMaterials[assignedMaterialOnBeam.SelectedIndex].Color;

            for (int i = 0; i < BeamViewModel.SolidMaterialIds.Count; i++)
            {
                // Only cells with id 0, which are drawn white, get the selected material.
                if (this.fiberRaster.Children[i] is Border && BeamViewModel.SolidMaterialIds[i] == 0)
                {
                    (this.fiberRaster.Children[i] as Border).Background = new SolidColorBrush(materialColor);
                    BeamViewModel.SolidMaterialIds[i] = BeamViewModel.SelectedMaterial.Id;
                }
            }

            //Script
            var scriptCommand = ElementGeometryMaterialToEmptyCellsAssignCommand.Instance.ToScript(new Tuple<GeometryBeam, AtenaStudio.Preprocessor.Data.Materials.Material>(BeamViewModel.Geometry, BeamViewModel.SelectedMaterial));
            ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
        }

        #endregion Events

        #region Commun methods

        private void BeamPopup_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // IsChecked is a nullable bool, so negation swaps true and false but leaves null as
            // null.
            beamImage.IsChecked = !(beamImage.IsChecked);
        }

        #endregion Commun methods

        #region Raster view

        private void RenderFiberRaster()
        {
            Int32 heightsNumber = BeamViewModel.SolidHeightsNumber;
            Int32 widthsNumber = BeamViewModel.SolidWidthsNumber;

            // Runs first so the render area has its final proportion before the grid is rebuilt.
            if (this.aspectRatioCheckBox.IsChecked.GetValueOrDefault())
                this.UpdateAspectRatio();
            // Clearing drops the old cells along with their handlers and bindings; the column
            // definitions are cleared further down, just before new columns are added.
            this.fiberRaster.Children.Clear();
            this.fiberRaster.RowDefinitions.Clear();

            // Set the row definitions
            for (Int32 rowIndex = 0; rowIndex < heightsNumber; rowIndex++)
            {
                // Star heights give each row its share of the section: heights 0.1 and 0.3 give
                // the first row a quarter of the star space.
                this.fiberRaster.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(BeamViewModel.SolidHeights[rowIndex], GridUnitType.Star) });
            }

            // Set the column definitions
            this.fiberRaster.ColumnDefinitions.Clear();
            for (Int32 columnIndex = 0; columnIndex < widthsNumber; columnIndex++)
            {
                this.fiberRaster.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(BeamViewModel.SolidWidths[columnIndex], GridUnitType.Star) });
            }

            // Add the colored cells
            Int32 cellCount = 0;
            // Rows count from 1 so that heightsNumber - row puts the first cells in the bottom
            // grid row, e.g. with 3 rows, row 1 goes to grid row 2. SolidMaterialIds is thus
            // filled bottom row first, left to right, while SolidHeights[k] sizes grid row k
            // counted from the top.
            for (Int32 row = 1; row <= heightsNumber; row++)
            {
                for (Int32 column = 0; column < widthsNumber; column++)
                {
                    SolidColorBrush background;
                    // Id 0 is drawn white; any other id is looked up in DataCenter's materials for
                    // its color.
                    if (BeamViewModel.SolidMaterialIds[cellCount] == 0)
                        background = Brushes.White;
                    else
                        background = new SolidColorBrush(DataCenter.Instance.Materials[BeamViewModel.SolidMaterialIds[cellCount]].Color);
                    // Tag stores the running cell index as text, which BeamActiveCell_Down parses
                    // back.
                    var cell = new Border()
                    {
                        BorderThickness = new Thickness(1),
                        BorderBrush = Brushes.Gray,
                        Background = background,
                        Margin = new Thickness(1),
                        Tag = cellCount.ToString()
                    };
                    cellCount += 1;

                    cell.MouseLeftButtonUp += BeamActiveCell_Down;

                    Grid.SetRow(cell, heightsNumber - row);
                    Grid.SetColumn(cell, column);
                    this.fiberRaster.Children.Add(cell);
                }
            }

            this.RowsTextBoxes = new TextBox[heightsNumber];

            // Three fixed pixel columns after the star columns hold the row check box (20), text
            // box (36) and unit label (24), at indices widthsNumber to widthsNumber + 2.
            this.fiberRaster.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Pixel) });
            this.fiberRaster.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(36, GridUnitType.Pixel) });
            this.fiberRaster.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(24, GridUnitType.Pixel) });

            for (Int32 rowIndex = 0; rowIndex < heightsNumber; rowIndex++)
            {
                // IsChecked is first set from the view model and then taken over by the binding;
                // any Checked events this raises happen before the box is loaded, and the handlers
                // ignore them.
                var checkBox = new CheckBox
                {
                    Name = $"rowCheckBox{rowIndex}",
                    IsChecked = BeamViewModel.SolidHeightsUserEdited[rowIndex],
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                checkBox.Checked += RowsCheckBox_Checked;
                checkBox.Unchecked += RowsCheckBox_Unchecked;
                // CheckBox.IsChecked binds two-way by default, so toggling writes back to
                // SolidHeightsUserEdited[rowIndex]; the path resolves against the inherited
                // DataContext.
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding($"SolidHeightsUserEdited[{rowIndex}]"));

                Grid.SetRow(checkBox, rowIndex);
                Grid.SetColumn(checkBox, widthsNumber);
                this.fiberRaster.Children.Add(checkBox);

                // The initial G2 text is replaced once the multibinding below is applied.
                var textBox = new TextBox
                {
                    Name = $"rowTextBox{rowIndex}",
                    Text = BeamViewModel.SolidHeights[rowIndex].ToInvariantString("G2"),
                    Width = 36,
                    Height = 22,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                // Blocks typed characters other than digits, '.' and ','.
                textBox.PreviewTextInput += NumberValidationWithPointTextBox;
                textBox.LostFocus += RowTextBox_LostFocus;
                Grid.SetRow(textBox, rowIndex);
                Grid.SetColumn(textBox, widthsNumber + 1);
                // A row's height can be typed only while its check box is checked.
                textBox.SetBinding(TextBox.IsEnabledProperty, new Binding("IsChecked") { Source = checkBox });
                // Copies the background of the referenceHeight control.
                textBox.SetBinding(TextBox.BackgroundProperty, new Binding("Background") { Source = referenceHeight });
                // Combines the height, the unit and the string format; the ProvideValue result,
                // cast to MultiBinding, drives the displayed text through ValueWithUnitConverter
                // with BeamUnit as its parameter.
                var binding = new BindableBinding
                {
                    Path = new PropertyPath($"SolidHeights[{rowIndex}]"),
                    Converter = new ValueWithUnitConverter(),
                    ConverterParameterBinding = new Binding("BeamUnit"),
                    StringFormatBinding = new Binding("StringFormat") { Mode = BindingMode.OneWay }
                };
                textBox.SetBinding(TextBox.TextProperty, binding.ProvideValue(null) as MultiBinding);
                this.fiberRaster.Children.Add(textBox);
                this.RowsTextBoxes[rowIndex] = textBox;

                var labelUnit = new TextBlock
                {
                    Width = 20,
                    Height = 22,
                    VerticalAlignment = VerticalAlignment.Center
                };
                labelUnit.SetBinding(TextBlock.TextProperty, new Binding("BeamUnit"));
                Grid.SetRow(labelUnit, rowIndex);
                Grid.SetColumn(labelUnit, widthsNumber + 2);
                this.fiberRaster.Children.Add(labelUnit);
            }

            this.ColumnsTextBoxes = new TextBox[widthsNumber];

            // Three fixed pixel rows below the star rows hold the column check boxes (20), text
            // boxes (25) and unit labels (20), at indices heightsNumber to heightsNumber + 2.
            this.fiberRaster.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Pixel) });
            this.fiberRaster.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25, GridUnitType.Pixel) });
            this.fiberRaster.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20, GridUnitType.Pixel) });

            for (Int32 columnIndex = 0; columnIndex < widthsNumber; columnIndex++)
            {
                var checkBox = new CheckBox
                {
                    Name = $"colCheckBox{columnIndex}",
                    IsChecked = BeamViewModel.SolidWidthsUserEdited[columnIndex],
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };
                checkBox.Unchecked += ColumnsCheckBox_Unchecked;
                checkBox.Checked += ColumnsCheckBox_Checked;
                // Two-way by default, so toggling writes back to
                // SolidWidthsUserEdited[columnIndex].
                checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding($"SolidWidthsUserEdited[{columnIndex}]"));

                Grid.SetRow(checkBox, heightsNumber);
                Grid.SetColumn(checkBox, columnIndex);
                this.fiberRaster.Children.Add(checkBox);

                var textBox = new TextBox
                {
                    Name = $"colTextBox{columnIndex}",
                    Text = BeamViewModel.SolidWidths[columnIndex].ToInvariantString("G2"),
                    Width = 26,
                    Height = 22,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                textBox.PreviewTextInput += NumberValidationWithPointTextBox;
                textBox.LostFocus += ColumnTextBox_LostFocus;
                Grid.SetRow(textBox, heightsNumber + 1);
                Grid.SetColumn(textBox, columnIndex);
                // A column's width can be typed only while its check box is checked.
                textBox.SetBinding(TextBox.IsEnabledProperty, new Binding("IsChecked") { Source = checkBox });
                // Copies the background of the referenceWidth control.
                textBox.SetBinding(TextBox.BackgroundProperty, new Binding("Background") { Source = referenceWidth });
                var binding = new BindableBinding
                {
                    Path = new PropertyPath($"SolidWidths[{columnIndex}]"),
                    Converter = new ValueWithUnitConverter(),
                    ConverterParameterBinding = new Binding("BeamUnit"),
                    StringFormatBinding = new Binding("StringFormat") { Mode = BindingMode.OneWay }
                };
                textBox.SetBinding(TextBox.TextProperty, binding.ProvideValue(null) as MultiBinding);
                this.fiberRaster.Children.Add(textBox);
                this.ColumnsTextBoxes[columnIndex] = textBox;

                var labelUnit = new TextBlock
                {
                    Width = 20,
                    Height = 22,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
                labelUnit.SetBinding(TextBlock.TextProperty, new Binding("BeamUnit"));
                Grid.SetRow(labelUnit, heightsNumber + 2);
                Grid.SetColumn(labelUnit, columnIndex);
                this.fiberRaster.Children.Add(labelUnit);
            }
        }

        #endregion Raster view

        #region Fiber coordinates view

        private void RenderFiberCoords()
        {
            // Coordinates mode always keeps the section proportion, and the user can turn this off
            // only when ExpandReinforcement is false; checking the box raises AspectRatio_Checked
            // if it was unchecked.
            this.aspectRatioCheckBox.IsChecked = true;
            this.aspectRatioCheckBox.IsEnabled = !BeamViewModel.ExpandReinforcement;
            // Called directly as well, so aspectRatio is current even when the box was already
            // checked and no event fired.
            this.UpdateAspectRatio();
            Double coordWidth;
            Double coordHeight;
            // When fitting vertically the canvas takes the full render height and derives its
            // width from it; otherwise it takes the full width and derives the height.
            if (this.fitVertically.IsChecked.GetValueOrDefault())
            {
                coordHeight = this.renderHeight.ActualHeight;
                coordWidth = coordHeight / aspectRatio;
            }
            else
            {
                coordWidth = this.renderWidth.ActualWidth;
                coordHeight = coordWidth * aspectRatio;
            }

            // Pixels per model unit on each axis; a 300-pixel width over a 0.3 reference width
            // gives 1000.
            Double zoomWidth = coordWidth / BeamViewModel.ReferenceWidth;
            Double zoomHeight = coordHeight / BeamViewModel.ReferenceHeight;

            this.fiberCoords.Width = coordWidth;
            this.fiberCoords.Height = coordHeight;
            this.fiberCoords.Children.Clear();

            // Solid fibers are drawn only outside raster mode; disabled ones are skipped and their
            // table rows keep their color.
            if (BeamViewModel.SolidCell != null && !BeamViewModel.IsFiberRaster)
            {
                for (Int32 i = 0; i < BeamViewModel.SolidCell.Count; i++)
                {
                    if (BeamViewModel.SolidCell[i].Enabled)
                    {
                        Double x = BeamViewModel.SolidCell[i].CoordS * zoomWidth;
                        Double y = BeamViewModel.SolidCell[i].CoordT * zoomHeight;
                        // Radius of a circle with the fiber's area, in pixels, using the smaller
                        // zoom so circles stay round: an area of 0.000314 gives about 0.01, which
                        // at zoom 1000 rounds to 10 pixels.
                        Double radii = Math.Round(Math.Sqrt(BeamViewModel.SolidCell[i].AreaST / Math.PI) * Math.Min(zoomWidth, zoomHeight));
                        Brush color = new SolidColorBrush(BeamViewModel.SolidCell[i].Material.Color);

                        // Null when the table has no generated container for row i, for example a
                        // virtualized row; such rows are not tinted.
                        DataGridRow currentRow = this.solidsDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;

                        // Fibers whose centre lies outside the section box are not drawn, and
                        // their table row turns MistyRose; drawn ones reset their row to white.
                        if (Math.Abs(x) < coordWidth / 2 && Math.Abs(y) < coordHeight / 2)
                        {
                            Ellipse fiber = new Ellipse
                            {
                                Fill = color,
                                Width = 2 * radii,
                                Height = 2 * radii,
                            };

                            // The origin is the canvas centre, with T pointing upward through
                            // SetBottom: S 0.1, T -0.2 and radius 10 on a 300 by 600 canvas give
                            // left 150 + 100 - 10 = 240 and bottom 300 - 200 - 10 = 90.
                            Canvas.SetLeft(fiber, coordWidth / 2 + x - radii);
                            Canvas.SetBottom(fiber, coordHeight / 2 + y - radii);

                            this.fiberCoords.Children.Add(fiber);

                            if (currentRow != null)
                            {
                                currentRow.Background = Brushes.White;
                            }
                        }
                        else if (currentRow != null)
                        {
                            currentRow.Background = Brushes.MistyRose;
                        }
                    }
                }
            }

            // Bars are drawn only when ExpandReinforcement is set; they are placed, sized and
            // checked against the section box as the fibers are, and they tint rows of the bars
            // table.
            if (BeamViewModel.ReinforcementBars != null && BeamViewModel.ExpandReinforcement)
            {
                for (Int32 i = 0; i < BeamViewModel.ReinforcementBars.Count; i++)
                {
                    if (BeamViewModel.ReinforcementBars[i].Enabled)
                    {
                        Double x = BeamViewModel.ReinforcementBars[i].CoordS * zoomWidth;
                        Double y = BeamViewModel.ReinforcementBars[i].CoordT * zoomHeight;
                        Double radii = Math.Round(Math.Sqrt(BeamViewModel.ReinforcementBars[i].AreaST / Math.PI) * Math.Min(zoomWidth, zoomHeight));
                        Brush color = new SolidColorBrush(BeamViewModel.ReinforcementBars[i].Material.Color);

                        DataGridRow currentRow = this.barsDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;

                        if (Math.Abs(x) < coordWidth / 2 && Math.Abs(y) < coordHeight / 2)
                        {
                            Ellipse fiber = new Ellipse
                            {
                                Fill = color,
                                Width = 2 * radii,
                                Height = 2 * radii
                            };

                            Canvas.SetLeft(fiber, coordWidth / 2 + x - radii);
                            Canvas.SetBottom(fiber, coordHeight / 2 + y - radii);

                            this.fiberCoords.Children.Add(fiber);

                            if (currentRow != null)
                            {
                                currentRow.Background = Brushes.White;
                            }
                        }
                        else if (currentRow != null)
                        {
                            currentRow.Background = Brushes.MistyRose;
                        }
                    }
                }
            }
        }

        #endregion Fiber coordinates view

        #region Number textBox

        /// <summary>
        /// Delegate to validate TextBox
        /// </summary>
        void NumberValidationTextBox(Object sender, TextCompositionEventArgs e)
        {
            // Marks the input as handled, so it is rejected, whenever the typed text contains
            // anything but digits.
            var regularExpression = new Regex("[^0-9]+");
            e.Handled = regularExpression.IsMatch(e.Text);
        }

        void NumberValidationWithPointTextBox(Object sender, TextCompositionEventArgs e)
        {
            // Same filter, but it also lets '.' and ',' through so decimals can be typed with
            // either separator.
            var regularExpression = new Regex("[^0-9.,]+");
            e.Handled = regularExpression.IsMatch(e.Text);
        }

        #endregion Number textBox

        #region Grid Resizing Functions

        private void UpdateRowsOfGrid()
        {
            // The cap stops the loop from indexing past the grid when the view model has more rows
            // than the last render created; only the leading star rows change, and the pixel rows
            // are left alone.
            Int32 heightsNumber = Math.Min(BeamViewModel.SolidHeightsNumber, this.fiberRaster.RowDefinitions.Count);

            for (Int32 rowIndex = 0; rowIndex < heightsNumber; rowIndex++)
            {
                this.fiberRaster.RowDefinitions[rowIndex].Height = new GridLength(BeamViewModel.SolidHeights[rowIndex], GridUnitType.Star);
            }            
        }

        private void UpdateColumnsOfGrid()
        {
            // Same cap for columns, so the three pixel columns keep their fixed widths.
            Int32 widthsNumber = Math.Min(BeamViewModel.SolidWidthsNumber, this.fiberRaster.ColumnDefinitions.Count);

            for (Int32 columnIndex = 0; columnIndex < widthsNumber; columnIndex++)
            {
                this.fiberRaster.ColumnDefinitions[columnIndex].Width = new GridLength(BeamViewModel.SolidWidths[columnIndex], GridUnitType.Star);
            }
            
        }

        #endregion Grid Resizing Functions

    }
}
