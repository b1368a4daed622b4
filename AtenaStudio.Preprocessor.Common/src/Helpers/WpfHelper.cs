/*
 * WPF utilities for views that list project entities. Tree searches walk the visual tree
 * depth-first, or the logical tree upward, to locate controls by type. Grid-selection handlers
 * push a DataGrid's selection into a PreprocessorCollection and update edit, copy, delete and
 * assign buttons, encoding selection counts in each button's Tag. The file also holds small
 * builders for grid rows and columns, bindings and measured text size.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Helpers
{
    public static class WpfHelper
    {
        /// <summary>
        /// Finds the wpf children control of a certain type and returns them in an enumerable IEnumerable.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            // Lazy pre-order search: each matching child is yielded before its own descendants,
            // recursion continues below a match, and a null root yields nothing.
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the visual child collection.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            // Adds matches depth-first in the same pre-order as FindVisualChildren, but eagerly
            // into one shared list.
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// Gets the visual child collection.
        /// </summary>
        public static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        ///https://stackoverflow.com/questions/974598/find-all-controls-in-wpf-window-by-type
        /// <summary>
        /// Tries the find ancestor.
        /// </summary>
        public static bool TryFindAncestor<T>(DependencyObject @from, out T result) where T : class
        {
            // Walks the logical tree, not the visual tree, and tests the start element itself
            // first, so an element already of type T is returned as its own ancestor.
            DependencyObject current = @from;

            result = default(T);

            while (current != null)
            {
                if (current is T)
                {
                    result = current as T;
                    return true;
                }

                current = LogicalTreeHelper.GetParent(current);
            }

            return false;
        }

        ///https://stackoverflow.com/questions/892618/linq-to-visual-tree
        /// <summary>
        /// Gets the child of type.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null)
            { return null; }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                // Each child's whole subtree is searched before its next sibling. A grandchild
                // under the first child therefore wins over a matching second child, and the
                // result is the first match in pre-order, not the shallowest.
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null)
                { return result; }
            }

            return null;
        }

        /// <summary>
        /// Builds the button suffix: null or empty ids give an empty string, [7] gives " ID=7", and
        /// [3, 5] gives " (2)", or an empty string when enabledOnlyOne is set.
        /// </summary>
        private static string setupSuffixCollectionButton(List<int> ids, bool enabledOnlyOne = false)
        {
            if (ids == null || ids.Count == 0)
            {
                return string.Empty;
            }

            if (ids.Count == 1)
            {
                return " ID=" + ids.First().ToString();
            }

            if (!enabledOnlyOne)
            {
                return " (" + ids.Count.ToString() + ")";
            }

            return string.Empty;
        }

        /// <summary>
        /// Selects the if rows selection was changed.
        /// </summary>
        /// <returns></returns>
        public static bool SelectIfRowsSelectionWasChanged<T>(PreprocessorCollection<T> collection,
                                                                  SelectionChangedEventArgs e) where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            // Returns true when any Select or Unselect call reports a change. Added items are
            // processed before removed ones, and items that are not IProjectEntity or whose Id is
            // not in the collection are skipped.
            bool annyAdded = false;

            foreach (object item in e.AddedItems)
            {
                IProjectEntity addedEntity = item as IProjectEntity;
                if (addedEntity != null)
                {
                    if (collection.ContainsKey(addedEntity.Id))
                    {
                        annyAdded |= collection[addedEntity.Id].Select();
                    }
                }
            }
            foreach (object item in e.RemovedItems)
            {
                IProjectEntity removedEntity = item as IProjectEntity;
                if (removedEntity != null)
                {
                    if (collection.ContainsKey(removedEntity.Id))
                    {
                        annyAdded |= collection[removedEntity.Id].Unselect();
                    }
                }
            }

            return annyAdded;
        }

        private static void getSelectedIds(DataGrid table, out List<IProjectEntity> selectedEntities)
        {
            selectedEntities = new List<IProjectEntity>();

            // Every selected item must be an IProjectEntity, since the foreach casts it. Locked
            // entities are left out of the result.
            foreach (IProjectEntity entity in table.SelectedItems)
            {
                if (!entity.IsLocked)
                {
                    selectedEntities.Add(entity);
                }
            }
        }

        ///https://stackoverflow.com/questions/9138561/findname-returns-null
        ///https://docs.microsoft.com/pl-pl/dotnet/framework/wpf/advanced/element-tree-in-wpf
        /// <summary>
        /// Changes the buttons content if selected cells changed.
        /// </summary>
        public static void ChangeButtonsContentIfSelectedCellsChanged(DataGrid table,
                                                                          Button editButton = null,
                                                                          Button copyButton = null,
                                                                          Button deleteButton = null,
                                                                          Button assignGeometryButton = null)
        {
            // Edit and assign-geometry need exactly one unlocked selection and copy needs at least
            // one. Delete is enabled from the raw selection count, locked rows included, while its
            // parameter lists only the unlocked entities.
            getSelectedIds(table, out List<IProjectEntity> selectedEntities);

            List<int> selectedIds = selectedEntities.Select(e => e.Id).ToList();

            if (editButton != null)
            {
                editButton.IsEnabled = selectedEntities.Count == 1;
                editButton.Tag = setupSuffixCollectionButton(selectedIds, true);
                // FirstOrDefault gives 0 when nothing unlocked is selected.
                editButton.CommandParameter = selectedIds.FirstOrDefault();
            }
            if (copyButton != null)
            {
                copyButton.IsEnabled = selectedEntities.Count >= 1;
                copyButton.Tag = setupSuffixCollectionButton(selectedIds);
                copyButton.CommandParameter = selectedEntities;
            }
            if (deleteButton != null)
            {
                deleteButton.IsEnabled = table.SelectedItems.Count >= 1;
                deleteButton.Tag = setupSuffixCollectionButton(selectedIds);
                deleteButton.CommandParameter = selectedEntities;
            }
            if (assignGeometryButton != null)
            {
                assignGeometryButton.IsEnabled = selectedEntities.Count == 1;
                // The button's Tag must already hold a Tuple<string, string>. Item1 is kept and
                // Item2 is replaced by the suffix.
                assignGeometryButton.Tag = new Tuple<string, string>((assignGeometryButton.Tag as Tuple<string, string>).Item1, setupSuffixCollectionButton(selectedIds, true));
                assignGeometryButton.CommandParameter = selectedEntities.FirstOrDefault();
            }
        }

        /// <summary>
        /// Add row to grid.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="type"></param>
        public static void AddGridRow(Grid grid, GridUnitType type = GridUnitType.Auto)
        {
            RowDefinition row = new RowDefinition();
            // The value 1 matters only for Star, where it means one share of the remaining space.
            // Auto sizes to the content, and Pixel would mean one pixel.
            row.Height = new GridLength(1, type);

            grid.RowDefinitions.Add(row);
        }

        /// <summary>
        /// Add column to grid.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="type"></param>
        public static void AddGridColumn(Grid grid, GridUnitType type = GridUnitType.Auto)
        {
            ColumnDefinition column = new ColumnDefinition();
            column.Width = new GridLength(1, type);

            grid.ColumnDefinitions.Add(column);
        }

        /// <summary>
        /// Adds the rows to grid.
        /// </summary>
        public static void AddGridRows(Grid grid, int numOfRows)
        {
            // Rows and columns added this way are always Auto-sized, and a count of zero or less
            // adds nothing.
            for (int i = 0; i < numOfRows; i++)
            {
                AddGridRow(grid);
            }
        }

        /// <summary>
        /// Adds the columns to grid.
        /// </summary>
        public static void AddGridColumns(Grid grid, int numOfCols)
        {
            for (int i = 0; i < numOfCols; i++)
            {
                AddGridColumn(grid);
            }
        }

        /// <summary>
        /// Sets up the binding.
        /// </summary>
        public static System.Windows.Data.Binding SetupBinding(string propertyPath,
                                                                   object source,
                                                                   System.Windows.Data.UpdateSourceTrigger sourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged)
        {
            return new Binding()
            {
                Source = source,
                UpdateSourceTrigger = sourceTrigger,
                Path = new PropertyPath(propertyPath),
            };
        }

        ///https://stackoverflow.com/questions/15759507/how-to-get-width-and-height-of-a-textblock-in-wpf
        /// <summary>
        /// Measures the text size.
        /// </summary>
        public static Size MeasureString(string candidate, double? fontSize = null, FontStyle? fontStyle = null, FontWeight? fontWeight = null)
        {
            // An unattached TextBlock supplies the default font family, style, weight and size for
            // any parameter left null. Text is shaped with invariant culture and left-to-right
            // flow, and FormattedText.Width excludes trailing white space.
            var textBlock = new TextBlock();

            // Create the initial formatted text string.
            var formattedText = new FormattedText(candidate,
                                                  System.Globalization.CultureInfo.InvariantCulture,
                                                  FlowDirection.LeftToRight,
                                                  new Typeface(textBlock.FontFamily,
                                                               fontStyle ?? textBlock.FontStyle,
                                                               fontWeight ?? textBlock.FontWeight,
                                                               textBlock.FontStretch),
                                                  fontSize ?? textBlock.FontSize,
                                                  Brushes.Black,
                                                  new NumberSubstitution(),
                                                  VisualTreeHelper.GetDpi(textBlock).PixelsPerDip
                                                 );

            return new Size(formattedText.Width, formattedText.Height);
        }
    }
}
