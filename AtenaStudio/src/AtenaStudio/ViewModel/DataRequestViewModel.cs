/*
 * Turns the choices made in a data-request dialog into one text OUTPUT command, runs it through
 * Analysis.Current, and shows a progress window until the analysis reports that the command has
 * finished. The dialog choices are the data location, the data types narrowed by a text filter, an
 * aggregate operation, CSV output, an item range and an output domain (a selection or a layer).
 * The view model handles its own PropertyChanged, so any notified change rebuilds OutputCommand.
 * Changing the location reloads the data types and the selections and layers that fit it.
 * Serialize and DeserializeFrom save and restore the choices as XML attributes, and restoring
 * depends on the order in which properties are applied.
 */
using System;
using Microsoft.Win32;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using AtenaStudio.UserInterface;
using System.Windows;
using AtenaStudio.ObjectModel;
using RennoVex;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Dialog view model whose state feeds BuildOutputCommand; it subscribes to
    /// Analysis.Current.CommandExecutionFinished for its whole lifetime and unsubscribes only in
    /// Dispose.
    /// </summary>
    public class DataRequestViewModel : DialogViewModel
    {

        #region Fields

        private bool isEnabledCSVFormat;
        private bool isCheckedAllItems;
        private bool isCheckedItemRange;
        /// <summary>
        /// The four operation flags are kept mutually exclusive by their setters, so at most one is
        /// true once they have been set through the properties.
        /// </summary>
        private bool isCheckedFindMinimum;
        private bool isCheckedFindMaximum;
        private bool isCheckedFindSum;
        private bool isCheckedFindAverage;
        private bool isCheckedCSVFormat;

        private string dataFilter;
        private string outputCommand;
        private string selectedDataLocation;

        private string[] availableDataTypes;
        private string[] availableDataItems;
        private bool isSelectedDataType;

        private ObservableCollection<AtenaStudio.ObjectModel.Selection> availableSelections;
        private ObservableCollection<AtenaStudio.ObjectModel.Selection> availableLayers;

        private AtenaStudio.ObjectModel.Selection selectedSelection;
        private AtenaStudio.ObjectModel.Selection selectedLayer;

        /// <summary>
        /// Zero-based indices into availableDataItems; both are -1 when no data type or several
        /// data types are selected.
        /// </summary>
        private int selectedFromItemIndex;
        private int selectedToItemIndex;

        private bool isItemsBoxEnabled;

        /// <summary>
        /// True from the moment a command is launched until CommandExecutionFinished arrives; Apply
        /// is disabled while it is set.
        /// </summary>
        private bool executingCommand;
        private OutputDomainType selectedOutputDomain;

        private RelayCommand removeFilterCommand;

        #endregion

        #region Constructor

        public DataRequestViewModel()
            : base()
        {
            // The command's can-execute check reads DataFilter, so the remove action is only
            // available while a filter is typed.
            this.removeFilterCommand = new RelayCommand(this.removeFilterExecute, this.removeFilterCanExecute);
            Analysis.Current.CommandExecutionFinished += analysis_CommandExecutionFinished;

            this.HasOKButton = false;
            // Every notification rebuilds the command text. Setting OutputCommand notifies again,
            // but the second build yields the same string, and the setter ignores equal values, so
            // the recursion stops after one extra pass.
            this.PropertyChanged += (s, e) =>
            {
                this.BuildOutputCommand();
            };
            this.availableSelections = new ObservableCollection<AtenaStudio.ObjectModel.Selection>();
            this.availableLayers = new ObservableCollection<AtenaStudio.ObjectModel.Selection>();

            // Set through the field so that no notification or rebuild fires before the
            // collections and locations exist.
            this.isCheckedAllItems = true;

            this.ShowConfirmationDialog = true;

            this.AvailableDataLocations = PostProcess.GetAllDataLocations().ToArray();

            // Must be created before SelectedDataLocation is assigned below, because the location
            // change handler reads and refills this collection.
            this.FilteredDataTypes = new ObservableCollection<DataTypeView>();

            // With fewer than three locations no default is chosen and SelectedDataLocation stays
            // null, so no data types or selections are loaded.
            if (this.AvailableDataLocations.Length >= 3)
                this.SelectedDataLocation = this.AvailableDataLocations[2];
            this.SelectedOutputDomain = OutputDomainType.WholeStructure;
            this.IsEnabledCSVFormat = true;
            // Changing from null to an empty string counts as a change, so the filtered data type
            // list is rebuilt one final time here.
            this.DataFilter = string.Empty;
        }

        #endregion

        #region Command

        /// <summary>
        /// Sentinel inserted as the first available data type; when it is selected, or nothing is
        /// selected, the command requests DATA ALL instead of a list.
        /// </summary>
        public static readonly string ALL_DATA_TYPE_STRING = "ALL";

        public System.Windows.Input.ICommand RemoveFilterCommand { get { return this.removeFilterCommand; } }

        #endregion

        #region Properties

        public bool ShowConfirmationDialog { get; set; }

        /// <summary>
        /// Also raises a notification named ApplyCanExecute, so listeners of the Apply availability
        /// see the change when a run starts or ends.
        /// </summary>
        public bool ExecutingCommand
        {
            get
            {
                return this.executingCommand;
            }
            set
            {
                if (this.executingCommand != value)
                {
                    this.executingCommand = value;
                    this.OnPropertyChanged("ApplyCanExecute");
                    this.OnPropertyChanged("ExecutingCommand");
                }
            }
        }

        #region Item range group box

        /// <summary>
        /// This flag and IsCheckedItemRange are stored independently; only IsCheckedItemRange is
        /// read when the command is built.
        /// </summary>
        public bool IsCheckedAllItems
        {
            get
            {
                return this.isCheckedAllItems;
            }
            set
            {
                if (this.isCheckedAllItems != value)
                {
                    this.isCheckedAllItems = value;
                    this.OnPropertyChanged("IsCheckedAllItems");
                }
            }
        }

        public bool IsCheckedItemRange
        {
            get
            {
                return this.isCheckedItemRange;
            }
            set
            {
                if (this.isCheckedItemRange != value)
                {
                    this.isCheckedItemRange = value;
                    this.OnPropertyChanged("IsCheckedItemRange");
                }
            }
        }

        #endregion

        #region Operation group box

        /// <summary>
        /// Setting true clears the other three through their setters; those calls pass false, so
        /// they do not cascade further. Setting false leaves the others alone, so zero or one
        /// operation ends up active.
        /// </summary>
        public bool IsCheckedFindMinimum
        {
            get
            {
                return this.isCheckedFindMinimum;
            }
            set
            {
                if (this.isCheckedFindMinimum != value)
                {
                    this.isCheckedFindMinimum = value;
                    if (this.isCheckedFindMinimum)
                        this.IsCheckedFindMaximum = this.IsCheckedFindSum = this.IsCheckedFindAverage = false;

                    this.OnPropertyChanged("IsCheckedFindMinimum");
                }
            }
        }

        public bool IsCheckedFindMaximum
        {
            get
            {
                return this.isCheckedFindMaximum;
            }
            set
            {
                if (this.isCheckedFindMaximum != value)
                {
                    this.isCheckedFindMaximum = value;
                    if (this.isCheckedFindMaximum)
                        this.IsCheckedFindMinimum = this.IsCheckedFindSum = this.IsCheckedFindAverage = false;

                    this.OnPropertyChanged("IsCheckedFindMaximum");
                }
            }
        }

        public bool IsCheckedFindSum
        {
            get
            {
                return this.isCheckedFindSum;
            }
            set
            {
                if (this.isCheckedFindSum != value)
                {
                    this.isCheckedFindSum = value;
                    if (this.isCheckedFindSum)
                        this.IsCheckedFindMinimum = this.IsCheckedFindMaximum = this.IsCheckedFindAverage = false;

                    this.OnPropertyChanged("IsCheckedFindSum");
                }
            }
        }

        public bool IsCheckedFindAverage
        {
            get
            {
                return this.isCheckedFindAverage;
            }
            set
            {
                if (this.isCheckedFindAverage != value)
                {
                    this.isCheckedFindAverage = value;
                    if (this.isCheckedFindAverage)
                        this.IsCheckedFindMinimum = this.IsCheckedFindMaximum = this.IsCheckedFindSum = false;

                    this.OnPropertyChanged("IsCheckedFindAverage");
                }
            }
        }

        /// <summary>
        /// When true, GetDataRequestString adds FORMAT_CSV_ON to the command.
        /// </summary>
        public bool IsCheckedCSVFormat
        {
            get
            {
                return this.isCheckedCSVFormat;
            }
            set
            {
                if (this.isCheckedCSVFormat != value)
                {
                    this.isCheckedCSVFormat = value;
                    this.OnPropertyChanged("IsCheckedCSVFormat");
                }
            }
        }

        #endregion

        /// <summary>
        /// Only stored and notified; command building does not read it.
        /// </summary>
        public bool IsEnabledCSVFormat
        {
            get
            {
                return this.isEnabledCSVFormat;
            }
            set
            {
                if (this.isEnabledCSVFormat != value)
                {
                    this.isEnabledCSVFormat = value;
                    this.OnPropertyChanged("IsEnabledCSVFormat");
                }
            }
        }

        public string OutputCommand
        {
            get
            {
                return this.outputCommand;
            }
            set
            {
                if (this.outputCommand != value)
                {
                    this.outputCommand = value;
                    this.OnPropertyChanged("OutputCommand");
                }
            }
        }

        /// <summary>
        /// The filtered list is rebuilt before the notification, so listeners that react to
        /// DataFilter already see the narrowed data types.
        /// </summary>
        public string DataFilter
        {
            get
            {
                return this.dataFilter;
            }
            set
            {
                if (this.dataFilter != value)
                {
                    this.dataFilter = value;
                    this.updateFilteredDataTypes();
                    this.OnPropertyChanged("DataFilter");
                }
            }
        }

        public string[] AvailableDataLocations { get; private set; }

        /// <summary>
        /// The change handler reloads data types, selections and layers before the notification, so
        /// the rebuilt command sees the new location's contents.
        /// </summary>
        public string SelectedDataLocation
        {
            get
            {
                return this.selectedDataLocation;
            }
            set
            {
                if (this.selectedDataLocation != value)
                {
                    this.selectedDataLocation = value;
                    this.onSelectedDataLocationChanged();
                    this.OnPropertyChanged("SelectedDataLocation");
                }
            }
        }

        /// <summary>
        /// Compared by reference, so assigning a new array refilters even when its contents are
        /// identical.
        /// </summary>
        public string[] AvailableDataTypes
        {
            get
            {
                return this.availableDataTypes;
            }
            set
            {
                if (this.availableDataTypes != value)
                {
                    this.availableDataTypes = value;
                    this.updateFilteredDataTypes();
                    this.OnPropertyChanged("AvailableDataTypes");
                }
            }
        }

        /// <summary>
        /// The same collection instance is kept for the view model's lifetime; its contents are
        /// replaced with Clear and Add so bindings stay attached.
        /// </summary>
        public ObservableCollection<DataTypeView> FilteredDataTypes { get; private set; }

        public bool IsSelectedDataType
        {
            get
            {
                return this.isSelectedDataType;
            }
            set
            {
                if (this.isSelectedDataType != value)
                {
                    this.isSelectedDataType = value;
                    this.OnPropertyChanged("IsSelectedDataType");
                }
            }
        }

        public bool IsItemsBoxEnabled
        {
            get
            {
                return this.isItemsBoxEnabled;
            }
            set
            {
                if (this.isItemsBoxEnabled != value)
                {
                    this.isItemsBoxEnabled = value;
                    this.OnPropertyChanged("IsItemsBoxEnabled");
                }
            }
        }

        #region Output domain group box

        public OutputDomainType SelectedOutputDomain
        {
            get
            {
                return this.selectedOutputDomain;
            }
            set
            {
                if (this.selectedOutputDomain != value)
                {
                    this.selectedOutputDomain = value;
                    this.OnPropertyChanged("SelectedOutputDomain");
                }
            }
        }

        public ObservableCollection<AtenaStudio.ObjectModel.Selection> AvailableSelections
        {
            get
            {
                return this.availableSelections;
            }
            set
            {
                if (this.availableSelections != value)
                {
                    this.availableSelections = value;
                    this.OnPropertyChanged("AvailableSelections");
                }
            }
        }

        public AtenaStudio.ObjectModel.Selection SelectedSelection
        {
            get
            {
                return this.selectedSelection;
            }
            set
            {
                if (this.selectedSelection != value)
                {
                    this.selectedSelection = value;
                    this.OnPropertyChanged("SelectedSelection");
                }
            }
        }

        public ObservableCollection<AtenaStudio.ObjectModel.Selection> AvailableLayers
        {
            get
            {
                return this.availableLayers;
            }
            set
            {
                if (this.availableLayers != value)
                {
                    this.availableLayers = value;
                    this.OnPropertyChanged("AvailableLayers");
                }
            }
        }

        public AtenaStudio.ObjectModel.Selection SelectedLayer
        {
            get
            {
                return this.selectedLayer;
            }
            set
            {
                if (this.selectedLayer != value)
                {
                    this.selectedLayer = value;
                    this.OnPropertyChanged("SelectedLayer");
                }
            }
        }

        #endregion

        #region Data item range group box

        public string[] AvailableDataItems
        {
            get
            {
                return this.availableDataItems;
            }
            set
            {
                if (this.availableDataItems != value)
                {
                    this.availableDataItems = value;
                    this.OnPropertyChanged("AvailableDataItems");
                }
            }
        }

        /// <summary>
        /// Raising the end index whenever the start passes it keeps start no greater than end; for
        /// example, start 5 with end 3 moves the end to 5. Lowering the end below the start is not
        /// corrected here.
        /// </summary>
        public int SelectedFromItemIndex
        {
            get
            {
                return this.selectedFromItemIndex;
            }
            set
            {
                if (this.selectedFromItemIndex != value)
                {
                    this.selectedFromItemIndex = value;
                    if (this.selectedFromItemIndex > this.selectedToItemIndex)
                        this.SelectedToItemIndex = this.selectedFromItemIndex;

                    this.OnPropertyChanged("SelectedFromItemIndex");
                }
            }
        }

        public int SelectedToItemIndex
        {
            get
            {
                return this.selectedToItemIndex;
            }
            set
            {
                if (this.selectedToItemIndex != value)
                {
                    this.selectedToItemIndex = value;
                    this.OnPropertyChanged("SelectedToItemIndex");
                }
            }
        }

        #endregion

        #endregion

        #region Serialization

        /// <summary>
        /// Writes attributes only, onto whatever element the caller has open. Operation flags are
        /// written only when true, and the range indices only when the range is checked. Selections
        /// and layers are stored by ID, and only the first selected data type's name is kept.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteAttributeString("IsCheckedItemRange", this.isCheckedItemRange.ToString());
            if (this.isCheckedItemRange)
            {
                writer.WriteAttributeString("SelectedFromItemIndex", this.SelectedFromItemIndex.ToString());
                writer.WriteAttributeString("SelectedToItemIndex", this.SelectedToItemIndex.ToString());
            }
            if (this.isCheckedFindMinimum)
                writer.WriteAttributeString("FindMinimum", this.IsCheckedFindMinimum.ToString());
            if (this.isCheckedFindMaximum)
                writer.WriteAttributeString("FindMaximum", this.IsCheckedFindMaximum.ToString());
            if (this.isCheckedFindSum)
                writer.WriteAttributeString("FindSum", this.IsCheckedFindSum.ToString());
            if (this.isCheckedFindAverage)
                writer.WriteAttributeString("FindAverage", this.IsCheckedFindAverage.ToString());
            writer.WriteAttributeString("CSVFormat", this.IsCheckedCSVFormat.ToString());
            if (!string.IsNullOrEmpty(this.dataFilter))
                writer.WriteAttributeString("DataFilter", this.dataFilter);

            DataTypeView selectedDataType = this.FilteredDataTypes.FirstOrDefault((d) => d.IsSelected);
            if (selectedDataType != null)
                writer.WriteAttributeString("SelectedDataType", selectedDataType.Name);
            if (!string.IsNullOrEmpty(this.selectedDataLocation))
                writer.WriteAttributeString("SelectedDataLocation", this.selectedDataLocation);
            writer.WriteAttributeString("SelectedOutputDomain", this.selectedOutputDomain.ToString());
            if (this.selectedOutputDomain == OutputDomainType.Selection && this.selectedSelection != null)
                writer.WriteAttributeString("SelectedSelection", this.selectedSelection.ID.ToString());
            else if (this.selectedOutputDomain == OutputDomainType.PreLayer && this.selectedLayer != null)
                writer.WriteAttributeString("SelectedLayer", this.selectedLayer.ID.ToString());
        }


        /// <summary>
        /// Attributes that are missing leave the current value unchanged. The bool and int casts go
        /// through XmlConvert, so a malformed value throws FormatException. The order of the steps
        /// matters: location, then filter, then data type, then indices.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            XAttribute xAttr = null;
            xAttr = element.Attribute("IsCheckedItemRange");
            if (xAttr != null)
                this.IsCheckedItemRange = (bool)xAttr;
            xAttr = element.Attribute("FindMinimum");
            if (xAttr != null)
                this.IsCheckedFindMinimum = (bool)xAttr;
            xAttr = element.Attribute("FindMaximum");
            if (xAttr != null)
                this.IsCheckedFindMaximum = (bool)xAttr;
            xAttr = element.Attribute("FindSum");
            if (xAttr != null)
                this.IsCheckedFindSum = (bool)xAttr;
            xAttr = element.Attribute("FindAverage");
            if (xAttr != null)
                this.IsCheckedFindAverage = (bool)xAttr;
            xAttr = element.Attribute("CSVFormat");
            if (xAttr != null)
                this.IsCheckedCSVFormat = (bool)xAttr;
            // Applied before the filter and the data type because changing the location replaces
            // the available data types and the selections and layers that the later lookups
            // search.
            xAttr = element.Attribute("SelectedDataLocation");
            if (xAttr != null)
                this.SelectedDataLocation = xAttr.Value;
            xAttr = element.Attribute("DataFilter");
            // Applied before the saved data type is looked up, so the lookup searches the list
            // narrowed by the saved filter.
            if (xAttr != null)
                this.DataFilter = xAttr.Value;
            // Marks the matching entry as selected without clearing the others. A name that is
            // absent from the filtered list restores nothing.
            xAttr = element.Attribute("SelectedDataType");
            if (xAttr != null)
            {
                string dataTypeName = xAttr.Value;
                DataTypeView dataTypeView = this.FilteredDataTypes.FirstOrDefault((d) => d.Name == dataTypeName);
                if (dataTypeView != null)
                    dataTypeView.IsSelected = true;
            }
            // Restored after the data type, because selecting a type resets both indices to 0 or
            // -1. The start goes first because its setter may raise the end; for example, a saved
            // 4 and 7 becomes 4 and 4, then 4 and 7.
            xAttr = element.Attribute("SelectedFromItemIndex");
            if (xAttr != null)
                this.SelectedFromItemIndex = (int)xAttr;
            xAttr = element.Attribute("SelectedToItemIndex");
            if (xAttr != null)
                this.SelectedToItemIndex = (int)xAttr;
            xAttr = element.Attribute("SelectedOutputDomain");
            if (xAttr != null)
            {
                OutputDomainType outputDomain;
                if (Enum.TryParse<OutputDomainType>(xAttr.Value, out outputDomain))
                    this.SelectedOutputDomain = outputDomain;
            }
            // Looked up among the selections loaded for the location restored above; an unknown ID
            // sets the selection to null.
            xAttr = element.Attribute("SelectedSelection");
            if (xAttr != null)
            {
                int selectionID = (int)xAttr;
                this.SelectedSelection = this.AvailableSelections.FirstOrDefault((s) => s.ID == selectionID);
            }
            xAttr = element.Attribute("SelectedLayer");
            if (xAttr != null)
            {
                int selectionID = (int)xAttr;
                this.SelectedLayer = this.AvailableLayers.FirstOrDefault((l) => l.ID == selectionID);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Captures the selected type names first, because reloading the types replaces every
        /// DataTypeView. The names are then reapplied, which makes the selection survive a location
        /// change wherever the new location offers the same names.
        /// </summary>
        private void onSelectedDataLocationChanged()
        {
            string[] dataTypesToSelect = this.FilteredDataTypes.Where((dt) => dt.IsSelected).Select((dt) => dt.Name).ToArray();

            this.updateAvailableDataTypes();
            this.selectDataTypes(dataTypesToSelect);
            this.filterSelectionsAndLayersForSelectedLocation();
        }

        /// <summary>
        /// Selects exactly one type by name and deselects all the rest; each flag that changes
        /// triggers that view's IsSelected handler.
        /// </summary>
        private void selectDataType(string dataTypeToSelect)
        {
            foreach (DataTypeView dataType in this.FilteredDataTypes)
                dataType.IsSelected = (dataType.Name == dataTypeToSelect);
        }

        /// <summary>
        /// An empty set of names leaves the current flags untouched instead of deselecting
        /// everything.
        /// </summary>
        private void selectDataTypes(IEnumerable<string> dataTypesToSelect)
        {
            if (dataTypesToSelect.Count() > 0)
            {
                foreach (DataTypeView dataType in this.FilteredDataTypes)
                    dataType.IsSelected = dataTypesToSelect.Contains(dataType.Name);
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test against the converted display text, while
        /// each view keeps the raw name. For example, a filter of " str " becomes "STR". The list
        /// is cleared before the null check, so having no available types yields an empty list.
        /// </summary>
        private void updateFilteredDataTypes()
        {
            string[] dataTypesToSelect = this.FilteredDataTypes.Where((dt) => dt.IsSelected).Select((dt) => dt.Name).ToArray();

            string filterToUpper = (this.dataFilter != null) ? this.dataFilter.Trim().ToUpper() : string.Empty;
            this.FilteredDataTypes.Clear();
            if (this.availableDataTypes == null || this.availableDataTypes.Length == 0)
                return;

            foreach (string dataTypeString in this.availableDataTypes)
            {
                string dataTypeNiceStringToUpper = StringToNicerStringConverter.Instance.Convert(dataTypeString).ToUpper();
                if (string.IsNullOrEmpty(filterToUpper) || dataTypeNiceStringToUpper.Contains(filterToUpper))
                    this.FilteredDataTypes.Add(this.createNewDataTypeView(dataTypeString));
            }

            // Reapplies the selection captured before the clear, so types that still pass the
            // filter stay selected.
            this.selectDataTypes(dataTypesToSelect);
        }

        /// <summary>
        /// Each new view recomputes the item list whenever its selection flag changes; the handler
        /// captures this view model.
        /// </summary>
        private DataTypeView createNewDataTypeView(string dataTypeName)
        {
            DataTypeView viewModel = new DataTypeView(dataTypeName);
            viewModel.PropertyChanged += (s, e) => 
            { 
                if (e.PropertyName == "IsSelected")
                    this.updateDataItemsForSelectedDataType(); 
            };
            return viewModel;
        }

        /// <summary>
        /// Adds the ALL sentinel at index 0 of the list that PostProcess returns for the selected
        /// location, then stores it as an array.
        /// </summary>
        private void updateAvailableDataTypes()
        {
            List<string> dataTypes = PostProcess.GetDataTypesForLocation(this.selectedDataLocation, RennoVex.DataFormat.Native);
            dataTypes.Insert(0, ALL_DATA_TYPE_STRING);
            this.AvailableDataTypes = dataTypes.ToArray();
        }

        /// <summary>
        /// Item choices exist only when exactly one type is selected. In that case the items are
        /// loaded and both indices reset to 0 when the list is not empty. Otherwise the list is
        /// emptied and both indices become -1. The chained assignment sets the end index first,
        /// then the start.
        /// </summary>
        private void updateDataItemsForSelectedDataType()
        {
            string[] selectedDataTypes = this.FilteredDataTypes.Where((dt) => dt.IsSelected).Select((dt) => dt.Name).ToArray();
            if (selectedDataTypes.Length == 1)
            {
                bool isNodalData;
                this.AvailableDataItems = PostProcess.GetItemsForDataType(selectedDataTypes[0], this.selectedDataLocation, out isNodalData).ToArray();
                if (this.AvailableDataItems.Length > 0)
                    this.SelectedFromItemIndex = this.SelectedToItemIndex = 0;
            }
            else
            {
                this.AvailableDataItems = new string[0];
                this.SelectedFromItemIndex = this.SelectedToItemIndex = -1;
            }

            this.IsSelectedDataType = (selectedDataTypes.Length > 0);
            this.IsItemsBoxEnabled = (selectedDataTypes.Length == 1) && (this.AvailableDataItems.Length > 0);
            // Every change of data type falls back to requesting all items.
            this.IsCheckedAllItems = true;
        }

        /// <summary>
        /// The location name is compared in lower case: "nodes" counts as a node snapshot, the
        /// three element locations count as an element snapshot, and any other name passes false
        /// for both to the project queries.
        /// </summary>
        private void filterSelectionsAndLayersForSelectedLocation()
        {
            string selectedLocationToLower = this.SelectedDataLocation.ToLower();
            bool isNodeSnapshot = (selectedLocationToLower == "nodes");
            bool isElementSnapshot = (selectedLocationToLower == "elements") || (selectedLocationToLower == "element_ips") || (selectedLocationToLower == "element_nodes");

            this.AvailableSelections = Analysis.Current.ParentProject.GetSelectionsDividedIntoGroups(isNodeSnapshot, isElementSnapshot);
            this.SelectedSelection = Analysis.Current.ParentProject.GetFirstValidSelection(isNodeSnapshot, isElementSnapshot);
            this.AvailableLayers = Analysis.Current.ParentProject.GetNonEmptyLayers(isNodeSnapshot, isElementSnapshot);
            this.SelectedLayer = Analysis.Current.ParentProject.GetFirstValidLayer(isNodeSnapshot, isElementSnapshot);
        }

        /// <summary>
        /// Clearing the filter goes through the property, so the full data type list is rebuilt and
        /// the selection is reapplied.
        /// </summary>
        private void removeFilterExecute(object param)
        {
            this.DataFilter = string.Empty;
        }

        private bool removeFilterCanExecute(object param)
        {
            return !string.IsNullOrEmpty(this.DataFilter);
        }

        #region Post-process execution

        /// <summary>
        /// Set only while a command runs; OnCommandExecutionFinished closes it and resets it to
        /// null.
        /// </summary>
        protected ProgressReportWindow progressReportWindow;

        private void analysis_CommandExecutionFinished(bool success)
        {
            this.OnCommandExecutionFinished(success);
        }

        /// <summary>
        /// Closes the progress window that ApplyOutputCommand left showing and clears
        /// ExecutingCommand. If confirmation is on, it reports the result and brings up the Output
        /// window on success or the Error window on failure.
        /// </summary>
        protected virtual void OnCommandExecutionFinished(bool success)
        {
            if (this.progressReportWindow != null)
            {
                this.progressReportWindow.Close();
                this.progressReportWindow = null;
            }
            this.ExecutingCommand = false;
            if (this.ShowConfirmationDialog)
            {
                string resultString = (success == true) ? "Requested data has been written to the output window." : "There was some error in command execution.";
                WindowManager.ReportMessage(resultString, "Execution has finished", MessageBoxButton.OK, (success == true) ? MessageBoxImage.Information : MessageBoxImage.Error, MessageBoxResult.OK);
                if (WindowManager.CurrentInstance != null)
                    WindowManager.CurrentInstance.ShowWindow((success == true) ? "Output" : "Error");
            }
        }

        /// <summary>
        /// Rebuilds the command so it matches the current state, starts it, and then shows the
        /// progress window, which the finish handler closes. Any exception during these steps is
        /// shown in a message box and ends the attempt.
        /// </summary>
        protected virtual void ApplyOutputCommand(bool canCancel)
        {
            this.BuildOutputCommand();
            try
            {
                const bool clearResultsBeforeExecution = true;
                Analysis.Current.ExecuteOutputCommand(this.OutputCommand, MainWindow.Parameters.HasFlag(CommandLineParameters.CatchFPInstructs), clearResultsBeforeExecution, (FEModelCache)null);
                this.ExecutingCommand = true;
                this.progressReportWindow = new ProgressReportWindow(canCancel, false, "Command execution");
                this.executionCancelled = false;
                this.progressReportWindow.CancelPressed += OnProgressReportWindowCancelled;
                this.progressReportWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                WindowManager.ReportMessage(ex.Message, "Output command execution error", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
                return;
            }
        }

        /// <summary>
        /// Reset to false at the start of each run and set only when cancel is pressed while an
        /// execution exists.
        /// </summary>
        protected bool executionCancelled;

        /// <summary>
        /// Force-stops the current execution; if there is none, the cancel press is ignored.
        /// </summary>
        protected virtual void OnProgressReportWindowCancelled(object sender, EventArgs e)
        {
            if (Execution.Current != null)
            {
                Execution.Current.Stop(StopExecutionMethod.Force);
                this.executionCancelled = true;
            }
        }

        /// <summary>
        /// Assembles the complete command. For example, a maximum in CSV on nodes 1 to 3 of the
        /// whole structure gives "OUTPUT STANDARD RECORD LENGTH 800 MAXIMUM FORMAT_CSV_ON", a line
        /// break, "LOCATION nodes", and then "DATA ALL ;" on the next line. Node intervals are
        /// added only for a selection or a layer.
        /// </summary>
        protected virtual void BuildOutputCommand()
        {
            int recordLength = PostProcess.GetMaxOutputRecordLength();
            // A record length of zero or less from PostProcess is replaced by the fixed default.
            if (recordLength <= 0)
                recordLength = 800;

            StringBuilder outputCommand = new StringBuilder();
            outputCommand.Append("OUTPUT");
            // A named domain is used only when its selection or layer is set; otherwise the
            // command falls back to STANDARD.
            if (this.SelectedOutputDomain == OutputDomainType.Selection && this.selectedSelection != null)
                outputCommand.AppendFormat(" NAME \"{0}\"", this.selectedSelection.Name);
            else if (this.SelectedOutputDomain == OutputDomainType.PreLayer && this.selectedLayer != null)
                outputCommand.AppendFormat(" NAME \"{0}\"", this.selectedLayer.Name);
            else
                outputCommand.Append(" STANDARD");
            outputCommand.AppendFormat(" RECORD LENGTH {0}", recordLength);
            outputCommand.Append(this.GetDataRequestString());
            outputCommand.Append(" ;");
            this.OutputCommand = outputCommand.ToString();
        }

        /// <summary>
        /// The operation checks follow a fixed priority, but because the setters keep the flags
        /// exclusive, normally only one of them applies. The output then has the location block,
        /// the DATA clause, and optionally an item range on its own line.
        /// </summary>
        protected string GetDataRequestString()
        {
            StringBuilder dataRequest = new StringBuilder();

            if (this.isCheckedFindMinimum == true)
                dataRequest.Append(" MINIMUM");
            else if (this.isCheckedFindMaximum == true)
                dataRequest.Append(" MAXIMUM");
            else if (this.isCheckedFindSum == true)
                dataRequest.Append(" SUMMATION");
            else if (this.isCheckedFindAverage == true)
                dataRequest.Append(" AVERAGE");
            if (this.isCheckedCSVFormat)
                dataRequest.Append(" FORMAT_CSV_ON");
            dataRequest.AppendLine(" ");
            dataRequest.Append(this.buildOutputLocation());

            string[] selectedDataTypes = this.FilteredDataTypes.Where((dt) => dt.IsSelected).Select((dt) => dt.Name).ToArray();
            if (selectedDataTypes.Length == 0 || selectedDataTypes.Contains(DataRequestViewModel.ALL_DATA_TYPE_STRING))
            {
                dataRequest.Append("DATA ALL");
            }
            else
            {
                dataRequest.Append("DATA LIST " + this.concatStringsWithQuotation(selectedDataTypes) + " END");
            }

            if (this.IsCheckedItemRange)
            {
                // Converts the zero-based list indices to one-based item IDs, and Min and Max
                // order them; for example, indices 2 and 0 give "ITEM FROM 1 TO 3".
                int startID = this.SelectedFromItemIndex + 1;
                int endID = this.SelectedToItemIndex + 1;
                dataRequest.AppendLine(" ");
                dataRequest.AppendFormat("ITEM FROM {0} TO {1}", Math.Min(startID, endID), Math.Max(startID, endID));
            }

            return dataRequest.ToString();
        }

        /// <summary>
        /// Quotes each name and separates them with spaces, for example A and B become "A" "B"; the
        /// trailing space is trimmed off.
        /// </summary>
        private string concatStringsWithQuotation(string[] strings)
        {
            StringBuilder concatenated = new StringBuilder();

            foreach (string item in strings)
            {
                concatenated.Append('"');
                concatenated.Append(item);
                concatenated.Append("\" ");
            }

            return concatenated.ToString().TrimEnd();
        }

        /// <summary>
        /// Always writes the LOCATION line. Interval lines follow only for a selection or layer
        /// domain with a recognised location name; the whole structure, or an unrecognised
        /// location, produces the location line alone.
        /// </summary>
        private string buildOutputLocation()
        {           
            StringBuilder outputLocation = new StringBuilder();

            outputLocation.Append("LOCATION ");
            outputLocation.Append(this.SelectedDataLocation);
            outputLocation.AppendLine(" ");

            if (this.SelectedOutputDomain == OutputDomainType.Selection && this.SelectedSelection != null)
            {
                switch (this.SelectedDataLocation.ToLower())
                {
                    case "nodes":
                        appendNodesSelectionText(this.SelectedSelection, outputLocation);
                        break;

                    case "elements":
                    case "element_nodes":
                        appendElementSelectionText(this.SelectedSelection, outputLocation);
                        break;

                    case "element_ips":
                        appendElementIpSelectionText(this.SelectedSelection, outputLocation);
                        break;

                    default:
                        break;
                }
            }
            else if (this.SelectedOutputDomain == OutputDomainType.PreLayer && this.SelectedLayer != null)
            {
                switch (this.SelectedDataLocation.ToLower())
                {
                    case "nodes":
                        appendNodesSelectionText(this.SelectedLayer, outputLocation);
                        break;

                    case "elements":
                    case "element_nodes":
                        appendElementSelectionText(this.SelectedLayer, outputLocation);
                        break;

                    case "element_ips":
                        appendElementIpSelectionText(this.SelectedLayer, outputLocation);
                        break;

                    default:
                        break;
                }
            }

            return outputLocation.ToString();
        }

        /// <summary>
        /// Sorts the node IDs and collapses consecutive runs into intervals; -1 marks "no run open
        /// yet". For example, nodes 7, 1, 2, 3 and 5 give intervals 1 to 3, 5 to 5 and 7 to 7.
        /// </summary>
        private void appendNodesSelectionText(AtenaStudio.ObjectModel.Selection currentSelectionOrLayer, StringBuilder text)
        {
            if (!currentSelectionOrLayer.HasNodes)
                return;

            int intervalStartID = -1;
            int intervalEndID = -1;

            foreach (int nodeID in currentSelectionOrLayer.SelectedNodes.OrderBy((n) => n))
            {
                if (intervalStartID == -1)
                {
                    intervalStartID = intervalEndID = nodeID;
                    continue;
                }

                if (nodeID == intervalEndID + 1)
                {
                    intervalEndID = nodeID;
                }
                else
                {
                    writeNodeInterval(text, intervalStartID, intervalEndID);
                    intervalStartID = intervalEndID = nodeID;
                }
            }

            // Flushes the last open run, which the loop never writes itself.
            writeNodeInterval(text, intervalStartID, intervalEndID);
        }

        private void appendElementSelectionText(AtenaStudio.ObjectModel.Selection selection, StringBuilder text)
        {
            if (!selection.HasElements)
                return;

            this.appendSelectedElements(selection.SelectedElements, text);
        }

        /// <summary>
        /// Handles each group key separately, in the dictionary's enumeration order. For example,
        /// group 2 with elements 4, 5 and 9 gives LOC_2 intervals 4 to 5 and 9 to 9, each pinned to
        /// LOC_1 2.
        /// </summary>
        private void appendSelectedElements(Dictionary<int, List<int>> selectedElements, StringBuilder text)
        {
            foreach (int group in selectedElements.Keys)
            {
                int intervalStartID = -1;
                int intervalEndID = -1;

                foreach (int elementID in selectedElements[group].OrderBy((n) => n))
                {
                    if (intervalStartID == -1)
                    {
                        intervalStartID = intervalEndID = elementID;
                        continue;
                    }

                    if (elementID == intervalEndID + 1)
                    {
                        intervalEndID = elementID;
                    }
                    else
                    {
                        writeElementInterval(text, group, intervalStartID, intervalEndID);
                        intervalStartID = intervalEndID = elementID;
                    }
                }

                writeElementInterval(text, group, intervalStartID, intervalEndID);
            }
        }

        /// <summary>
        /// Writes any whole-element selection first, then the integration point runs of each
        /// element, taking elements in ascending ID order within each group.
        /// </summary>
        private void appendElementIpSelectionText(AtenaStudio.ObjectModel.Selection selection, StringBuilder text)
        {
            if (!selection.HasElements && !selection.HasElementIps)
                return;

            if (selection.HasElements)
                this.appendSelectedElements(selection.SelectedElements, text);

            foreach (int group in selection.SelectedElementIps.Keys)
            {
                int intervalStartID = -1;
                int intervalEndID = -1;

                foreach (var element in selection.SelectedElementIps[group].OrderBy((n) => n.Key))
                {
                    // The run markers are reset for each element, so integration point runs never
                    // join across two elements.
                    intervalStartID = -1;
                    intervalEndID = -1;
                    foreach (int IpID in element.Value.OrderBy((n) => n))
                    {
                        if (intervalStartID == -1)
                        {
                            intervalStartID = intervalEndID = IpID;
                            continue;
                        }

                        if (IpID == intervalEndID + 1)
                        {
                            intervalEndID = IpID;
                        }
                        else
                        {
                            writeElementIpInterval(text, group, element.Key, intervalStartID, intervalEndID);
                            intervalStartID = intervalEndID = IpID;
                        }
                    }

                    // For example, group 1, element 8 and points 1, 2 and 4 give LOC_3 intervals 1
                    // to 2 and 4 to 4; in this form LOC_2 carries no BY step.
                    writeElementIpInterval(text, group, element.Key, intervalStartID, intervalEndID);
                }
            }
        }

        /// <summary>
        /// Each writer ends its interval with a line break, so every interval becomes its own line
        /// of the command.
        /// </summary>
        private static void writeNodeInterval(StringBuilder text, int fromID, int toID)
        {
            text.Append("Node FROM ");
            text.Append(fromID);
            text.Append(" TO ");
            text.Append(toID);
            text.AppendLine(" BY 1 ");
        }
        private static void writeElementInterval(StringBuilder text, int group, int fromID, int toID)
        {
            // The {0} placeholder is used twice so that LOC_1 covers exactly one group.
            text.AppendFormat("LOC_1 FROM {0} TO {0} BY 1 LOC_2 FROM ", group);
            text.Append(fromID);
            text.Append(" TO ");
            text.Append(toID);
            text.AppendLine(" BY 1 ");
        }

        private static void writeElementIpInterval(StringBuilder text, int group, int element, int fromID, int toID)
        {
            text.AppendFormat("LOC_1 FROM {0} TO {0} BY 1 LOC_2 FROM {1} TO {1} LOC_3 FROM ", group, element);
            text.Append(fromID);
            text.Append(" TO ");
            text.Append(toID);
            text.AppendLine(" BY 1 ");
        }

        #endregion

        #endregion

        #region DialogViewModel members

        /// <summary>
        /// Runs the command with a progress window that has cancellation turned off.
        /// </summary>
        protected override void ApplyExecute()
        {
            this.ApplyOutputCommand(false);
        }

        /// <summary>
        /// Apply stays disabled until the running command reports that it has finished.
        /// </summary>
        protected override bool ApplyCanExecute
        {
            get
            {
                return !this.ExecutingCommand;
            }
        }

        /// <summary>
        /// Force-stops a running execution before the base class handles cancellation.
        /// </summary>
        protected override void CancelExecute()
        {
            if (this.ExecutingCommand && Execution.Current != null)
                Execution.Current.Stop(StopExecutionMethod.Force);
            base.CancelExecute();
        }

        /// <summary>
        /// Unsubscribes from the analysis event, which otherwise keeps a reference to this view
        /// model and would still call it after the dialog is gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (Analysis.Current != null)
                Analysis.Current.CommandExecutionFinished -= this.analysis_CommandExecutionFinished;
            base.Dispose(disposing);
        }

        #endregion
    }

}
