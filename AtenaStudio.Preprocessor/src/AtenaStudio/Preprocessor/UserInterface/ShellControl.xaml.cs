/*
 * Draws and edits the layered cross-section of a shell element type: a grid of coloured layer
 * cells with per-layer check boxes, thickness boxes and unit labels, and a canvas of reinforcement
 * bars. All state lives in the TabShellViewModel reached through a BETypeViewModel DataContext.
 * RenderShell rebuilds the visuals from that state each time the view model raises
 * NeedToRenderShell. Each user edit writes the view model's per-layer lists, patches the affected
 * visuals in place, and adds the matching command's script text to the script history. Layer index
 * i ties the per-layer lists to grid row i and to grid child i.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.ViewModel;
using System;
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
    /// <summary>
    /// Interaction logic for ShellControl.xaml
    /// </summary>
    public partial class ShellControl : UserControl
    {
        /// <summary>
        /// Filled with one text box per layer by RenderShell, indexed by layer; it is replaced on
        /// every rebuild.
        /// </summary>
        TextBox[] RowsTextBoxes;
        public ShellControl()
        {
            InitializeComponent();
            Loaded += UserControl_Loaded;
        }

        /// <summary>
        /// Null when the DataContext is not a BETypeViewModel, so ShellViewModel and every handler
        /// that uses it need such a DataContext.
        /// </summary>
        private BETypeViewModel ViewModel { get { return DataContext as BETypeViewModel; } }
        private TabShellViewModel ShellViewModel { get { return ViewModel.TabShellViewModel; } }


        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription when Loaded fires
        /// more than once. Render is then called so the view model can trigger the first
        /// RenderShell.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (ShellViewModel != null)
            {
                ShellViewModel.NeedToRenderShell -= RenderShell;
                ShellViewModel.NeedToRenderShell += RenderShell;
                ShellViewModel.Render();
            }
        }
        /// <summary>
        /// Only records the new state as a script. Nothing is recorded while the view model is
        /// initializing, or before the box is loaded. RenderShell sets IsChecked on each box before
        /// the box is in the visual tree, so that first set is not recorded.
        /// </summary>
        private void RowsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            int index;
            // The name is "rowCheckBox" plus the layer index, and that prefix is 11 characters
            // long. For example, "rowCheckBox3" gives index 3.
            if (checkBox.IsLoaded && !ShellViewModel.Initializing && int.TryParse(checkBox.Name.Substring(11), out index))
            {
                var scriptText = ElementGeometryRasterRowCheckCommand.Instance.ToScript(new Tuple<GeometryShell, int, bool>(ShellViewModel.Geometry, index, checkBox.IsChecked.Value));
                ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
            }
        }
        /// <summary>
        /// Unlike the Checked handler, this also recomputes the layers and resizes the grid rows,
        /// because a layer is released from user control at this point.
        /// </summary>
        private void RowsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            if (checkBox.IsLoaded && !ShellViewModel.Initializing)
            {
                int index;
                if (int.TryParse(checkBox.Name.Substring(11), out index))
                {

                    var scriptText = ElementGeometryRasterRowCheckCommand.Instance.ToScript(new Tuple<GeometryShell, int, bool>(ShellViewModel.Geometry, index, checkBox.IsChecked.Value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);

                    ShellViewModel.UpdateLayers();
                }
                // Runs even when the index can't be parsed, since it only copies the current
                // thicknesses into the row heights.
                UpdateRowsOfGrid();
            }
        }
        /// <summary>
        /// Rejects any typed text that contains a character other than a digit, by marking the
        /// input as handled.
        /// </summary>
        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Paints every layer cell in the selected material's colour. It assigns the material to
        /// the first SolidThicknessNumber entries of SolidMaterialIds, then records the all-cells
        /// command.
        /// </summary>
        private void ToAll_Click(object sender, RoutedEventArgs e)
        {
            int counter = 0;
            // The colour is taken from the combo box's selected position in AvailableMaterials,
            // while the stored id comes from SelectedMaterial, so the two are expected to point at
            // the same material.
            var selectedColor = ShellViewModel.AvailableMaterials[assignedMaterialOnShell.SelectedIndex].Color;
            // Only Border children are layer cells. The check boxes, text boxes and unit labels in
            // the same grid are skipped.
            for (int i = 0; i < shellRenderGrid.Children.Count; i++)
            {
                if (shellRenderGrid.Children[i] is Border)
                {
                    (shellRenderGrid.Children[i] as Border).Background = new SolidColorBrush(selectedColor);
                }
            }
            for (int j = 0; j < ShellViewModel.SolidThicknessNumber; j++)
            {
                ShellViewModel.SolidMaterialIds[counter] = ShellViewModel.SelectedMaterial.Id;
                counter++;
            }
            var scriptText = ElementGeometryMaterialToAllCellsAssignCommand.Instance.ToScript(new Tuple<GeometryShell, Material>(ShellViewModel.Geometry, ShellViewModel.SelectedMaterial));
            ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
        }
        /// <summary>
        /// Re-assigns only layers that already carry a material, meaning an id greater than zero;
        /// layers with id 0 stay empty.
        /// </summary>
        private void ToAsigned_Click(object sender, RoutedEventArgs e)
        {
            var selectedColor = ShellViewModel.AvailableMaterials[assignedMaterialOnShell.SelectedIndex].Color;
            // Children[i] addresses layer i's cell because RenderShell adds all layer Borders
            // first, at positions 0 to n-1.
            for (int i = 0; i < ShellViewModel.SolidMaterialIds.Count; i++)
            {
                if (shellRenderGrid.Children[i] is Border)
                {
                    if (ShellViewModel.SolidMaterialIds[i] > 0)
                    {
                        (shellRenderGrid.Children[i] as Border).Background = new SolidColorBrush(selectedColor);
                        ShellViewModel.SolidMaterialIds[i] = ShellViewModel.SelectedMaterial.Id;
                    }
                }
            }
            var scriptText = ElementGeometryMaterialToAssignedCellsAssignCommand.Instance.ToScript(new Tuple<GeometryShell, Material>(ShellViewModel.Geometry, ShellViewModel.SelectedMaterial));
            ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
        }
        /// <summary>
        /// The reverse of the handler above: it fills only layers whose id is 0, which RenderShell
        /// draws as white empty cells.
        /// </summary>
        private void ToEmpty_Click(object sender, RoutedEventArgs e)
        {
            var selectedColor = ShellViewModel.AvailableMaterials[assignedMaterialOnShell.SelectedIndex].Color;
            for (int i = 0; i < ShellViewModel.SolidMaterialIds.Count; i++)
            {
                if (shellRenderGrid.Children[i] is Border)
                {
                    if (ShellViewModel.SolidMaterialIds[i] == 0)
                    {
                        (shellRenderGrid.Children[i] as Border).Background = new SolidColorBrush(selectedColor);
                        ShellViewModel.SolidMaterialIds[i] = ShellViewModel.SelectedMaterial.Id;
                    }
                }
            }
            var scriptText = ElementGeometryMaterialToEmptyCellsAssignCommand.Instance.ToScript(new Tuple<GeometryShell, Material>(ShellViewModel.Geometry, ShellViewModel.SelectedMaterial));
            ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
        }
        /// <summary>
        /// Commits a layer thickness when its box loses focus. The text is converted from ShellUnit
        /// to the base unit, and only a positive value is accepted. An accepted value is stored,
        /// the layers are recomputed, a script is recorded and the row heights are refreshed; any
        /// other value brings a warning instead.
        /// </summary>
        private void RowTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int index;
            // The name is "rowTextBox" plus the layer index, and that prefix is 10 characters
            // long. For example, "rowTextBox2" gives index 2.
            if (int.TryParse((sender as TextBox).Name.Substring(10), out index))
            {
                var value = (sender as TextBox).Text.ToBaseUnit(ShellViewModel.ShellUnit, MessageDisplayType.Box);
                if (value > 0)
                {
                    ShellViewModel.SolidThickness[index] = value;
                    ShellViewModel.UpdateLayers();

                    var scriptText = ElementGeometryRasterRowSetCommand.Instance.ToScript(new Tuple<GeometryShell, int, double>(ShellViewModel.Geometry, index, value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);

                    UpdateRowsOfGrid();
                }
                else
                    MessageBoxExt.Warning("Invalid input.", "The value must be greater than zero.");
            }
        }
        /// <summary>
        /// Like NumberValidationTextBox, but it also lets '.' and ',' through so that decimal
        /// thicknesses can be typed.
        /// </summary>
        private void NumberValidationWithPointTextBox(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9.,]+");
            e.Handled = regex.IsMatch(e.Text);
        }
        /// <summary>
        /// Keeps the data grid 10 pixels narrower than its container as the container resizes.
        /// </summary>
        private void shellGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            shellDataGrid.Width = shellGrid.ActualWidth - 10;
        }
        /// <summary>
        /// Assigns the selected material to a clicked layer cell. The colour, id and script change
        /// only when the cell's colour differs from the selected material's colour; the label
        /// contrast is reapplied either way. It is attached to MouseLeftButtonUp in RenderShell.
        /// </summary>
        private void ShellActiveCell_Down(object sender, MouseButtonEventArgs e)
        {
            if (sender is Border border)
            {
                // Every cell Background is a SolidColorBrush because RenderShell sets only
                // SolidColorBrush values, so the cast yields the brush.
                var backgroundColor = (border.Background as SolidColorBrush).Color;
                var selectedColor = ShellViewModel.AvailableMaterials[assignedMaterialOnShell.SelectedIndex].Color;
                if (backgroundColor != selectedColor)
                {
                    border.Background = new SolidColorBrush(selectedColor);
                    // The cell's child position equals its layer index, because the layer Borders
                    // are the first children added.
                    var currentRow = shellRenderGrid.Children.IndexOf(border);
                    ShellViewModel.SolidMaterialIds[currentRow] = ShellViewModel.SelectedMaterial.Id;
                    var scriptText = ElementGeometryMaterialToCellAssignCommand.Instance.ToScript(new Tuple<GeometryShell, int, Material>(ShellViewModel.Geometry, currentRow, ShellViewModel.SelectedMaterial));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
                }
                (border.Child as TextBlock).Foreground = IsColorDark(selectedColor) ? Brushes.White : Brushes.Black;
            }
        }
        /// <summary>
        /// Uses weighted luminance scaled to 0..1. Pure red (255,0,0) gives 0.299, which counts as
        /// dark and gets white text; white gives 1.0 and gets black text.
        /// </summary>
        private bool IsColorDark(Color color)
        {
            double brightness = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255.0;
            return brightness < 0.5;
        }
        private void ShellPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            shellImage.IsChecked = !shellImage.IsChecked;
        }
        /// <summary>
        /// Rebuilds the whole control from the view model. First it draws one star-sized row per
        /// layer, with a coloured cell in column 0 and a check box, thickness box and unit label in
        /// columns 1 to 3. Then it draws one or two bars on the canvas per enabled reinforcement
        /// layer.
        /// </summary>
        private void RenderShell()
        {
            var numberOfLayers = ShellViewModel.SolidThicknessNumber;
            // Clearing all children first keeps the invariant that layer Borders occupy child
            // positions 0 to n-1.
            shellRenderGrid.Children.Clear();

            #region Shell Geometry
            // Star heights make each row proportional to its thickness. For example, thicknesses
            // 0.1 and 0.3 give rows in a 1:3 ratio whatever the grid's actual height.
            shellRenderGrid.RowDefinitions.Clear();
            for (int i = 0; i < numberOfLayers; i++)
                shellRenderGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(ShellViewModel.SolidThickness[i], GridUnitType.Star) });

            shellRenderGrid.ColumnDefinitions.Clear();
            shellRenderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            for (int i = 0; i < numberOfLayers; i++)
            {
                SolidColorBrush brush;
                // Material id 0 means an empty layer and is drawn white. Any other id is looked up
                // in DataCenter's materials for its colour.
                if (ShellViewModel.SolidMaterialIds[i] == 0)
                    brush = Brushes.White;
                else
                    brush = new SolidColorBrush(DataCenter.Instance.Materials[ShellViewModel.SolidMaterialIds[i]].Color);

                Brush textColor = IsColorDark(brush.Color) ? Brushes.White : Brushes.Black;
                var textBlock = new TextBlock()
                {
                    Text = "Layer " + (i + 1),
                    VerticalAlignment = VerticalAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0),
                    Foreground = textColor
                };
                var rect = new Border()
                {
                    Background = brush,
                    BorderBrush = Brushes.Gray,
                    Margin = new Thickness(1),
                    Child = textBlock
                };

                rect.MouseLeftButtonUp += ShellActiveCell_Down;
                rect.SetValue(Grid.RowProperty, i);
                shellRenderGrid.Children.Add(rect);
            }
            // Fixed pixel widths for the check box, thickness box and unit label columns; column 0
            // takes the remaining width.
            RowsTextBoxes = new TextBox[numberOfLayers];
            shellRenderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(20, GridUnitType.Pixel) });
            shellRenderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(36, GridUnitType.Pixel) });
            shellRenderGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(24, GridUnitType.Pixel) });
            for (int i = 0; i < numberOfLayers; i++)
            {
                #region CheckBoxRow
                CheckBox cb = new CheckBox
                {
                    Name = string.Format("rowCheckBox{0}", i),
                    VerticalAlignment = VerticalAlignment.Center,
                };
                cb.Checked += RowsCheckBox_Checked;
                cb.Unchecked += RowsCheckBox_Unchecked;
                // The two-way link to SolidThicknessUserEdited[i] keeps the box and the view model
                // in step after rebuilds.
                cb.SetBinding(CheckBox.IsCheckedProperty, new Binding(string.Format("SolidThicknessUserEdited[{0}]", i)));

                cb.IsChecked = ShellViewModel.SolidThicknessUserEdited[i];

                cb.SetValue(Grid.RowProperty, i);
                cb.SetValue(Grid.ColumnProperty, 1);
                shellRenderGrid.Children.Add(cb);
                #endregion


                #region TextBoxRow
                TextBox rowTextBox = new TextBox
                {
                    Name = string.Format("rowTextBox{0}", i),
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 36,
                    Height = 22,
                    Text = ShellViewModel.SolidThickness[i].ToInvariantString("G2")
                };

                rowTextBox.PreviewTextInput += NumberValidationWithPointTextBox;
                rowTextBox.LostFocus += RowTextBox_LostFocus;
                rowTextBox.SetValue(Grid.RowProperty, i);
                rowTextBox.SetValue(Grid.ColumnProperty, 2);
                // The thickness box is editable only while its row's check box is checked.
                rowTextBox.SetBinding(TextBox.IsEnabledProperty, new Binding("IsChecked") { Source = cb });
                // The Text binding replaces the G2 text set above. It shows SolidThickness[i]
                // through ValueWithUnitConverter, with ShellUnit as the converter parameter and
                // the view model's StringFormat, so the value follows unit changes.
                BindableBinding binding = new BindableBinding
                {
                    Path = new PropertyPath(string.Format("SolidThickness[{0}]", i)),
                    Converter = new ValueWithUnitConverter(),
                    ConverterParameterBinding = new Binding("ShellUnit"),
                    StringFormatBinding = new Binding("StringFormat")
                    {
                        Mode = BindingMode.OneWay
                    }
                };
                rowTextBox.SetBinding(TextBox.TextProperty, binding.ProvideValue(null) as MultiBinding);
                shellRenderGrid.Children.Add(rowTextBox);
                RowsTextBoxes[i] = rowTextBox;
                #endregion
                TextBlock textBlock = new TextBlock
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Width = 20,
                    Height = 22
                };
                textBlock.SetBinding(TextBlock.TextProperty, new Binding("ShellUnit"));
                textBlock.SetValue(Grid.RowProperty, i);
                textBlock.SetValue(Grid.ColumnProperty, 3);
                shellRenderGrid.Children.Add(textBlock);
            }
            #endregion

            #region Reinforcement Cross Section PLAN/ELEVATION
            shellCanvas.Children.Clear();
            for (int i = 0; i < ShellViewModel.ReinforcementLayers.Count; i++)
            {
                if (ShellViewModel.ReinforcementLayers[i].Enabled)
                {
                    // Bar height in pixels is the cross-section area times 1000, rounded, with a
                    // minimum of 3. For example, 0.005 gives 5, and 0.0005 rounds to 0 and is
                    // raised to 3.
                    var area = Math.Round(ShellViewModel.ReinforcementLayers[i].CrossSectionArea * 1000);
                    if (area < 3) area = 3;
                    Brush strokeBrush = new SolidColorBrush(ShellViewModel.ReinforcementLayers[i].Layer.Material.Color);
                    // The converter receives the layer's distance divided by ReferenceThickness,
                    // plus the bar height, to place the bar relative to the canvas height.
                    var additionalParams = new double[] { ShellViewModel.ReinforcementLayers[i].Distance / ShellViewModel.ReferenceThickness, area };
                    ReinforcementLocation location = ShellViewModel.ReinforcementLayers[i].Location;
                    // Location Both falls into both branches and draws two bars, one from each
                    // face.
                    if (location == ReinforcementLocation.Top || location == ReinforcementLocation.Both)
                    {
                        Rectangle rectangle = new Rectangle
                        {
                            Fill = strokeBrush,
                            Height = area
                        };
                        // Bound to the canvas's ActualWidth and ActualHeight, so the bars span the
                        // full width and are repositioned whenever the canvas resizes.
                        rectangle.SetBinding(Rectangle.WidthProperty, new Binding("ActualWidth") { Source = shellCanvas });
                        var bindingTop = new Binding("ActualHeight") { Source = shellCanvas, Converter = new ShellReinfToCanvasConverter(), ConverterParameter = additionalParams };
                        // A top bar is positioned through its Canvas.Bottom offset, while a bottom
                        // bar below uses Canvas.Top.
                        rectangle.SetBinding(Canvas.BottomProperty, bindingTop);
                        shellCanvas.Children.Add(rectangle);
                    }

                    if (location == ReinforcementLocation.Bottom || location == ReinforcementLocation.Both)
                    {

                        Rectangle rectangle = new Rectangle
                        {
                            Fill = strokeBrush,
                            Height = area,
                            VerticalAlignment = VerticalAlignment.Center
                        };
                        rectangle.SetBinding(Rectangle.WidthProperty, new Binding("ActualWidth") { Source = shellCanvas });
                        var bindingBottom = new Binding("ActualHeight") { Source = shellCanvas, Converter = new ShellReinfToCanvasConverter(), ConverterParameter = additionalParams };
                        rectangle.SetBinding(Canvas.TopProperty, bindingBottom);
                        shellCanvas.Children.Add(rectangle);
                    }
                }
            }
            #endregion
        }
        /// <summary>
        /// Updates row heights in place without a rebuild. It does nothing when the row count no
        /// longer matches the number of thicknesses, which waits for the next RenderShell.
        /// </summary>
        private void UpdateRowsOfGrid()
        {
            if (shellRenderGrid.RowDefinitions.Count == ShellViewModel.SolidThickness.Count)
            {
                for (int i = 0; i < ShellViewModel.SolidThicknessNumber; i++)
                    shellRenderGrid.RowDefinitions[i].Height = new GridLength(ShellViewModel.SolidThickness[i], GridUnitType.Star);
            }
        }
    }
}
