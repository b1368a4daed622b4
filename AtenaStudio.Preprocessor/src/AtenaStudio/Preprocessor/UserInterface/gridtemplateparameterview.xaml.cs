using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// The viewmodel class of the each row of the grid.
    /// </summary>
    public class GridTemplateRow<T> : ObservableObject, IDataErrorInfo where T : IProjectEntity, ITemplated<T>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rowIndex">Index of the row.</param>
        /// <param name="parameters">All parameters.</param>
        /// <param name="parentViewModel">The parent viewmodel.</param>
        public GridTemplateRow(int rowIndex, List<TemplateParameter<T>> parameters, GridTemplateParameterViewModel<T> parentViewModel)
        {
            Parameters = parameters;
            RowIndex = rowIndex;
            ParentViewModel = parentViewModel;
            // Each row subscribes to every enum column, so a change in one column's options
            // reaches all rows; Dispose removes these handlers, otherwise the parameters keep the
            // row alive.
            foreach (var enumParameter in parameters.OfType<EnumTemplateParameter<T>>())
            {
                enumParameter.AvailableValuesChanged += EnumParameter_AvailableValuesChanged;
            }
        }

        /// <summary>
        /// Indexer to get the errors in the inividual cells.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                if (!columnName.StartsWith(@"Value"))
                    return result;

                // Column names have the form "Value" followed by the column index, so "Value3"
                // yields 3. A name like "ValueX" makes int.Parse throw.
                int columnIndex = int.Parse(columnName.Substring(5));
                // Bindings exist for up to eleven columns while the grid may have fewer; a column
                // past the end reports no error.
                if (columnIndex >= Parameters.Count)
                    return result;

                // A cell is in error if it fails either check; the message text is the same for
                // both.
                if (!Parameters[columnIndex].IsValidAt(RowIndex) || !Parameters[columnIndex].IsStandardValidAt(RowIndex))
                    result = AtenaStudio.Common.Validation.Validator.ErrorMessageExt;

                return result;
            }
        }
        /// <summary>
        /// Not supported.
        /// </summary>
        public string Error
        {
            // Throws on every read, so any binding that asks for a row-level error fails instead
            // of getting null.
            get { throw new NotSupportedException(); }
        }

        #region Properties

        public List<TemplateParameter<T>> Parameters { get; private set; }
        public int RowIndex { get; set; }
        public GridTemplateParameterViewModel<T> ParentViewModel { get; private set; }

        #region Cell properties

        /// <summary>The index is fixed at 0.</summary>
        public GridTemplateCell<T> Value0
        {
            // The fixed properties Value0 to Value10 let XAML bind to a column by name; the grid
            // supports at most eleven columns this way.
            get { return this.GetCell(0); }
            set { this.SetCell(0, value); }
        }
        /// <summary>The index is fixed at 1.</summary>
        public GridTemplateCell<T> Value1
        {
            get { return this.GetCell(1); }
            set { this.SetCell(1, value); }
        }
        /// <summary>The index is fixed at 2.</summary>
        public GridTemplateCell<T> Value2
        {
            get { return this.GetCell(2); }
            set { this.SetCell(2, value); }
        }
        /// <summary>The index is fixed at 3.</summary>
        public GridTemplateCell<T> Value3
        {
            get { return this.GetCell(3); }
            set { this.SetCell(3, value); }
        }
        /// <summary>The index is fixed at 4.</summary>
        public GridTemplateCell<T> Value4
        {
            get { return this.GetCell(4); }
            set { this.SetCell(4, value); }
        }
        /// <summary>The index is fixed at 5.</summary>
        public GridTemplateCell<T> Value5
        {
            get { return this.GetCell(5); }
            set { this.SetCell(5, value); }
        }
        /// <summary>The index is fixed at 6.</summary>
        public GridTemplateCell<T> Value6
        {
            get { return this.GetCell(6); }
            set { this.SetCell(6, value); }
        }
        /// <summary>The index is fixed at 7.</summary>
        public GridTemplateCell<T> Value7
        {
            get { return this.GetCell(7); }
            set { this.SetCell(7, value); }
        }
        /// <summary>The index is fixed at 8.</summary>
        public GridTemplateCell<T> Value8
        {
            get { return this.GetCell(8); }
            set { this.SetCell(8, value); }
        }
        /// <summary>The index is fixed at 9.</summary>
        public GridTemplateCell<T> Value9
        {
            get { return this.GetCell(9); }
            set { this.SetCell(9, value); }
        }
        /// <summary>The index is fixed at 10.</summary>
        public GridTemplateCell<T> Value10
        {
            get { return this.GetCell(10); }
            set { this.SetCell(10, value); }
        }

        #endregion Cell properties

        #region AvailableValues properties

        /// <summary>The index is fixed at 0.</summary>
        public object[] AvailableValues0
        {
            get { return getAvailableValues(0); }
        }
        /// <summary>The index is fixed at 1.</summary>
        public object[] AvailableValues1
        {
            get { return getAvailableValues(1); }
        }
        /// <summary>The index is fixed at 2.</summary>
        public object[] AvailableValues2
        {
            get { return getAvailableValues(2); }
        }
        /// <summary>The index is fixed at 3.</summary>
        public object[] AvailableValues3
        {
            get { return getAvailableValues(3); }
        }
        /// <summary>The index is fixed at 4.</summary>
        public object[] AvailableValues4
        {
            get { return getAvailableValues(4); }
        }
        /// <summary>The index is fixed at 5.</summary>
        public object[] AvailableValues5
        {
            get { return getAvailableValues(5); }
        }
        /// <summary>The index is fixed at 6.</summary>
        public object[] AvailableValues6
        {
            get { return getAvailableValues(6); }
        }
        /// <summary>The index is fixed at 7.</summary>
        public object[] AvailableValues7
        {
            get { return getAvailableValues(7); }
        }
        /// <summary>The index is fixed at 8.</summary>
        public object[] AvailableValues8
        {
            get { return getAvailableValues(8); }
        }
        /// <summary>The index is fixed at 9.</summary>
        public object[] AvailableValues9
        {
            get { return getAvailableValues(9); }
        }
        /// <summary>The index is fixed at 10.</summary>
        public object[] AvailableValues10
        {
            get { return getAvailableValues(10); }
        }

        #endregion AvailableValues properties

        #endregion Properties

        #region Functions

        /// <summary>
        /// Helper function to get the cell at the given column.
        /// </summary>
        /// <param name="parameterIndex">Index of the column (parameter).</param>
        /// <returns>The requested cell.</returns>
        public GridTemplateCell<T> GetCell(int parameterIndex)
        {
            // Returns null for a column past the end or a row that is no longer in the parameter's
            // values, so bindings and callers must accept a null cell.
            if (Parameters.Count <= parameterIndex)
                return null;

            if (Parameters[parameterIndex].GridValues.Count <= RowIndex)
                return null;

            return Parameters[parameterIndex].GridValues[RowIndex];
        }
        /// <summary>
        /// Sets the cell at the given column.
        /// </summary>
        /// <param name="parameterIndex">Index of the column (parameter).</param>
        /// <param name="value">New cell value.</param>
        public void SetCell(int parameterIndex, object value)
        {
            var cell = GetCell(parameterIndex);
            // Writing to a missing cell does nothing.
            cell?.SetValue(value);
        }
        /// <summary>
        /// Gets available values of individual cells.
        /// </summary>
        /// <param name="parameterIndex">Index of the column (parameter).</param>
        /// <returns>The requested values.</returns>
        private object[] getAvailableValues(int parameterIndex)
        {
            // Returns null for a column index past the end.
            if (Parameters.Count <= parameterIndex)
                return null;
            return Parameters[parameterIndex].GetAvailableValues();
        }
        /// <summary>
        /// Handler for when available values changed.
        /// </summary>
        /// <param name="enumParam">The column whose available values changed.</param>
        /// <param name="gridParam">The grid parameter holding the column.</param>
        private void EnumParameter_AvailableValuesChanged(EnumTemplateParameter<T> enumParam, GridTemplateParameter<T> gridParam)
        {
            // The column index in the grid parameter matches the index used by the ValueN and
            // AvailableValuesN properties. If the enum parameter is not one of the columns,
            // IndexOf gives -1, and GetCell then reads a non-existent index.
            int columnID = gridParam.Columns.IndexOf(enumParam);
            var avValues = getAvailableValues(columnID);

            // The cell is looked up before the options are used, so a closed window returns early
            // here without touching them.
            var cell = GetCell(columnID);
            if (cell == null) return; // Happens when edit window is closed.

            //Check whether the current value is valid.
            var curValue = cell.Value;
            // A value that is no longer among the options is replaced by the first one, or by the
            // default when the list is empty, so the combo box never shows a stale choice.
            if (!avValues.Contains(curValue))
            {
                //Since this event is raised by the EnumTemplateParameter, it can't tell us whether it is a switch or not.
                cell.SetValue(avValues.FirstOrDefault());
            }

            //Only raise the property changes for this column.
            RaisePropertyChanged(@"Value" + columnID, true);
            // The value is raised both before and after the options change. This makes the bound
            // selector drop the old selection and then pick up the new value against the refreshed
            // list.
            RaisePropertyChanged(@"AvailableValues" + columnID, true);
            RaisePropertyChanged(@"Value" + columnID, true);
        }
        /// <summary>
        /// Executes all of the OnChange code.
        /// </summary>
        public void ExecuteAllOnChangeFunctions()
        {
            // Each check guards against a column that does not exist, because ValueN is null past
            // the column count, and against a row missing from that column.
            if (this.Value0 != null) Parameters[0].ExecuteOnChangeFunction(RowIndex, 0);
            if (this.Value1 != null) Parameters[1].ExecuteOnChangeFunction(RowIndex, 1);
            if (this.Value2 != null) Parameters[2].ExecuteOnChangeFunction(RowIndex, 2);
            if (this.Value3 != null) Parameters[3].ExecuteOnChangeFunction(RowIndex, 3);
            if (this.Value4 != null) Parameters[4].ExecuteOnChangeFunction(RowIndex, 4);
            if (this.Value5 != null) Parameters[5].ExecuteOnChangeFunction(RowIndex, 5);
            if (this.Value6 != null) Parameters[6].ExecuteOnChangeFunction(RowIndex, 6);
            if (this.Value7 != null) Parameters[7].ExecuteOnChangeFunction(RowIndex, 7);
            if (this.Value8 != null) Parameters[8].ExecuteOnChangeFunction(RowIndex, 8);
            if (this.Value9 != null) Parameters[9].ExecuteOnChangeFunction(RowIndex, 9);
            if (this.Value10 != null) Parameters[10].ExecuteOnChangeFunction(RowIndex, 10);
        }

        #endregion Functions

        #region IDisposable implementation

        /// <summary>
        /// Disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Unsubscribes from the same enum columns the constructor subscribed to. It reads
            // Parameters, so it must run before anything clears that list.
            foreach (var enumParameter in Parameters.OfType<EnumTemplateParameter<T>>())
            {
                enumParameter.AvailableValuesChanged -= EnumParameter_AvailableValuesChanged;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable implementation
    }

    /// <summary>
    /// Interaction logic for GridTemplateParameterView.xaml
    /// </summary>
    public partial class GridTemplateParameterView : UserControl
    {
        /// <summary>
        /// Create an instance of the view.
        /// </summary>
        public GridTemplateParameterView()
        {
            // This view has no code-behind model. Its DataContext is expected to be a
            // GridTemplateParameterViewModel.
            InitializeComponent();
        }

        /// <summary>
        /// Header property (string).
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(GridTemplateParameterView), new PropertyMetadata(@"<noname>"));

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// HeaderWidth property (double).
        /// </summary>
        public static readonly DependencyProperty HeaderWidthProperty =
            DependencyProperty.Register(nameof(HeaderWidth), typeof(double), typeof(GridTemplateParameterView), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Gets or sets the header width. Useful for making lists of this control.
        /// </summary>
        public double HeaderWidth
        {
            get { return (double)GetValue(HeaderWidthProperty); }
            set { SetValue(HeaderWidthProperty, value); }
        }
    }

    /// <summary>
    /// Viewmodel for the grid part of the template. Holds all of the columns and rows.
    /// </summary>
    public class GridTemplateParameterViewModel<T> : ObservableObject where T : IProjectEntity, ITemplated<T>
    {
        /// <summary>
        /// Internal storage for the property.
        /// </summary>
        private GridTemplateRow<T> _selectedItem;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parameter">The generator template grid parameter the view is showing.</param>
        /// <param name="dataGrid">The actual grid that will be showing the parameter.</param>
        public GridTemplateParameterViewModel(GridTemplateParameter<T> parameter, DataGrid dataGrid)
        {
            // DataGrid and Parameter must be set before the subscriptions and setupCollection
            // below, because both rely on them.
            DataGrid = dataGrid;
            Parameter = parameter;
            // Only real-valued columns are watched, because a unit change alters their SI values;
            // see Column_PropertyChanged.
            foreach (var column in Parameter.Columns.OfType<RealTemplateParameter<T>>())
                column.PropertyChanged += Column_PropertyChanged;
            AddItemCommand = new RelayCommand(addItemExecute);
            RemoveItemCommand = new RelayCommand(removeItemExecute, removeItemCanExecute);
            // Collection is created before setupCollection runs, which clears it and fills it.
            Collection = new ObservableCollection<GridTemplateRow<T>>();
            DataGrid.SelectionChanged += DataGrid_SelectionChanged;
            Parameter.ValuesWereChanged += Parameter_ValuesWereChanged;

            //Then, create the buffer collection.
            setupCollection();
        }
        /// <summary>
        /// Handler for changes in the grid's selection.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int selIndex = -1;
            if (DataGrid.SelectedItem != null)
            {
                //Convert the item to its index.
                selIndex = DataGrid.Items.IndexOf(DataGrid.SelectedItem);
            }

            Parameter.ExecuteOnChangeFunction(Parameter.OnSelectionChangeFunction, selIndex);
        }

        #region Properties

        /// <summary>
        /// Gets the generator template grid parameter the view is showing.
        /// </summary>
        public GridTemplateParameter<T> Parameter { get; private set; }
        /// <summary>
        /// Gets the actual grid that will be showing the parameter.
        /// </summary>
        public DataGrid DataGrid { get; private set; }
        /// <summary>
        /// The grid buffer collection.
        /// </summary>
        public ObservableCollection<GridTemplateRow<T>> Collection { get; private set; }

        /// <summary>
        /// Selected item property (GridTemplateRow).
        /// </summary>
        public GridTemplateRow<T> SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    // Removal is enabled only while a row is selected, so the command is
                    // re-queried whenever the selection changes.
                    RemoveItemCommand.RaiseCanExecuteChanged();
                    RaisePropertyChanged(() => SelectedItem); //Raises for back-propagation to the client code.
                }
            }
        }

        /// <summary>
        /// Command for adding an item.
        /// </summary>
        public RelayCommand AddItemCommand { get; private set; }
        /// <summary>
        /// Command for removing an item.
        /// </summary>
        public RelayCommand RemoveItemCommand { get; private set; }
        /// <summary>
        /// Visibility of the buttons (add / delete).
        /// </summary>
        public Visibility ButtonsVisibility
        {
            get { return Parameter.ButtonsVisibility; }
            set
            {
                if (Parameter.ButtonsVisibility != value)
                {
                    Parameter.ButtonsVisibility = value;
                    RaisePropertyChanged(() => ButtonsVisibility);
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Handler for when the parameter was changed.
        /// </summary>
        private void Parameter_ValuesWereChanged()
        {
            setupCollection();
        }
        /// <summary>
        /// Sets up the collection.
        /// </summary>
        private void setupCollection()
        {
            // Rows are rebuilt from scratch, so old rows are dropped without being disposed here,
            // and their enum subscriptions stay in place.
            Collection.Clear();

            // With no columns the grid stays empty.
            if (Parameter.Columns == null || Parameter.Columns.Count == 0)
                return;
            //Checking the lengths and leaving if they're not equal.
            var minLen = Parameter.Columns.Min(c => c.GridValues != null ? c.GridValues.Count : 0);
            // A column whose value list is null counts as length 0.
            var maxLen = Parameter.Columns.Max(c => c.GridValues != null ? c.GridValues.Count : 0);

            // If the columns differ in length, the grid is left empty rather than showing partial
            // rows. For example, column lengths of 3, 3 and 2 give an empty grid.
            if (minLen != maxLen)
                return;

            //Then, create the rows.
            if (Parameter.Columns[0].GridValues != null)
            {
                int i = 0;
                foreach (var _ in Parameter.Columns[0].GridValues)
                {
                    // Every row shares the same Parameters list and differs only in RowIndex.
                    var gridRow = new GridTemplateRow<T>(i, Parameter.Columns, this);
                    Collection.Add(gridRow);
                    //This is executed after each setup as well. 
                    gridRow.ExecuteAllOnChangeFunctions();
                    i++;
                }
            }
        }
        /// <summary>
        /// Add item execution method.
        /// </summary>
        private void addItemExecute(object param)
        {
            /* These commands get the information from the Tuple and execute the code in the generator itself
             * This is nice because we can e.g. create a new rules and add it to the material at the same time. */
            switch (Parameter.Stage)
            {
                case TemplateStage.Generator:
                    // The row type is chosen from T. Material is tested before the other types,
                    // and a T with no matching branch does nothing for this stage.
                    if (typeof(T).IsAssignableFrom(typeof(Data.Materials.Material)))
                        MaterialGeneratorGridRowAddCommand.Instance.Execute(Parameter);
                    else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmTask)))
                        TaskGeneratorGridRowAddCommand.Instance.Execute(Parameter);
                    break;
                case TemplateStage.SubGenerator:
                    if (typeof(T).IsAssignableFrom(typeof(Data.Materials.Material)))
                        MaterialSubGeneratorGridRowAddCommand.Instance.Execute(new Tuple<TemplateGenerator<T>, GridTemplateParameter<T>>(Parameter.ParentSubGenerator, Parameter));
                    else if (typeof(T).IsAssignableFrom(typeof(Data.Plugin)))
                        PluginSubGeneratorGridRowAddCommand.Instance.Execute(new Tuple<TemplateGenerator<T>, GridTemplateParameter<T>>(Parameter.ParentSubGenerator, Parameter));
                    else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmTask)))
                        TaskSubGeneratorGridRowAddCommand.Instance.Execute(new Tuple<TemplateGenerator<T>, GridTemplateParameter<T>>(Parameter.ParentSubGenerator, Parameter));
                    break;
                case TemplateStage.Edit:
                    if (typeof(T).IsAssignableFrom(typeof(Data.Materials.Material)))
                        MaterialGridRowAddCommand.Instance.Execute(Parameter);
                    else if (typeof(T).IsAssignableFrom(typeof(Data.Plugin)))
                        PluginGridRowAddCommand.Instance.Execute(Parameter);
                    break;
            }

            //Update the prefixes.
            updateRowPrefixes();
        }
        /// <summary>
        /// Remove item execution method.
        /// </summary>
        private void removeItemExecute(object param)
        {
            // The index is the row's position in Collection, which matches the parameter's value
            // order because setupCollection builds rows in that order. It is -1 if SelectedItem is
            // not in Collection.
            var selIndex = Collection.IndexOf(SelectedItem);
            switch (Parameter.Stage)
            {
                case TemplateStage.Generator:
                    if (typeof(T).IsAssignableFrom(typeof(Data.Materials.Material)))
                        MaterialGeneratorGridRowDeleteCommand.Instance.Execute(new Tuple<GridTemplateParameter<T>, int>(Parameter, selIndex));
                    else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmTask)))
                        TaskGeneratorGridRowDeleteCommand.Instance.Execute(new Tuple<GridTemplateParameter<T>, int>(Parameter, selIndex));
                    break;
                case TemplateStage.SubGenerator:
                    if (typeof(T).IsAssignableFrom(typeof(Data.Materials.Material)))
                        MaterialSubGeneratorGridRowDeleteCommand.Instance.Execute(new Tuple<TemplateGenerator<T>, GridTemplateParameter<T>, int>(Parameter.ParentSubGenerator, Parameter, selIndex));
                    else if (typeof(T).IsAssignableFrom(typeof(Data.Plugin)))
                        PluginSubGeneratorGridRowDeleteCommand.Instance.Execute(new Tuple<TemplateGenerator<T>, GridTemplateParameter<T>, int>(Parameter.ParentSubGenerator, Parameter, selIndex));
                    else if (typeof(T).IsAssignableFrom(typeof(Data.AnalyticModel.AmTask)))
                        TaskSubGeneratorGridRowDeleteCommand.Instance.Execute(new Tuple<TemplateGenerator<T>, GridTemplateParameter<T>, int>(Parameter.ParentSubGenerator, Parameter, selIndex));
                    break;
                case TemplateStage.Edit:
                    if (typeof(T).IsAssignableFrom(typeof(Data.Materials.Material)))
                        MaterialGridRowDeleteCommand.Instance.Execute(new Tuple<GridTemplateParameter<T>, int>(Parameter, selIndex));
                    else if (typeof(T).IsAssignableFrom(typeof(Data.Plugin)))
                        PluginGridRowDeleteCommand.Instance.Execute(new Tuple<GridTemplateParameter<T>, int>(Parameter, selIndex));
                    break;
            }

            //Update the prefixes.
            updateRowPrefixes();
        }
        /// <summary>
        /// Remove item can execute method.
        /// </summary>
        private bool removeItemCanExecute(object param)
        {
            return SelectedItem != null;
        }

        /// <summary>
        /// Makes sure all references to row prefixes get updated.
        /// </summary>
        private void updateRowPrefixes()
        {
            foreach (var col in Parameter.Columns)
            {
                if (col is TextTemplateParameter<T> textParam)
                    textParam.UpdateRowPrefixes();
            }
        }

        /// <summary>
        /// Handler for when things in columns change.
        /// </summary>
        private void Column_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == @"Unit")
            {
                // A unit change alters the SI values, so all rows are rebuilt.
                setupCollection(); //Need to refresh, so it calculates new SI values.
            }
        }

        #endregion Methods

        #region IDisposable implementation

        /// <summary>
        /// Disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Handlers are removed from the same objects they were attached to in the constructor.
            // Parameter.Columns must still hold the same real-valued columns at this point.
            foreach (var column in Parameter.Columns.OfType<RealTemplateParameter<T>>())
                column.PropertyChanged -= Column_PropertyChanged;
            Parameter.ValuesWereChanged -= Parameter_ValuesWereChanged;
            DataGrid.SelectionChanged -= DataGrid_SelectionChanged;
            base.Dispose(disposing);
        }

        #endregion IDisposable implementation

    }
}
