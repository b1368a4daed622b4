/*
 * Backs the dialog that edits a function made of one horizontal series and one or more vertical
 * series, shown as grid rows and drawn on an attached graph view. Most edits (insert, delete,
 * move, value change, unit switch, import, equation, axes settings) go through singleton command
 * objects, and the grid and graph are then rebuilt or refreshed from the function. A separate set
 * of pending "New" series objects feeds the axes-settings editors, and every change there runs
 * applyAxesSettingsCommand at once. The constructor must create the commands before setting
 * properties, because property setters and setupImportableFunctions raise can-execute on them.
 * OKExecute validates the series and then rewrites the function's records from the grid rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Common.Validation;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model for the function editing dialog. 
    /// </summary>
    public class AmFunctionViewModel : AmViewModel, IDisposable
    {
        #region Private fields

        /// <summary>
        /// Static, so it is shared by every instance of this dialog: the last file picked for
        /// import, used to choose the open dialog's starting directory next time.
        /// </summary>
        private static string _lastImportFilePath;

        // Info text about input function
        private string infoText;

        // The graph on which the function is rendering
        private UserInterface.GraphView graph;

        // The title od function dialog
        private string title;

        // Determines whether the function has any parents
        // It basicly says that this function is a Temperature, Stress-strain diagram...
        private bool hasNoParents;

        // Selected function vertical series
        private AmFunctionVerticalSeries selectedVerticalSeries;

        // Items in the data grid view
        private ObservableCollection<AmFunctionRecord> functionRecords;

        // Selected item index in the grid view
        private int selectedRecordIndex;

        // Selected items indices in the grid view
        private ObservableCollection<int> selectedRecordNumbers;

        // Command for copying data from clipboard
        private RelayCommand pasteClipboardCommand;

        // Command for moving row up
        private RelayCommand moveUpRecordsCommand;

        // Command for moving row down
        private RelayCommand moveDownRecordsCommand;

        // Command for adding empty row
        private RelayCommand addRecordCommand;

        // Command for inserting rows
        private RelayCommand insertRecordsCommand;

        // Command for removing rows
        private RelayCommand removeRecordsCommand;

        // Command for import from file
        private RelayCommand importFromFileCommand;

        // If true function lines will be updated on event 
        private bool updateGraphLines;

        // Equation
        private string equation;

        // Equation parameters
        private string equationFromValue;
        /// <summary>
        /// The range bounds stay strings here and go unparsed to FunctionDefineByEquationCommand;
        /// the view model only checks that they are not blank.
        /// </summary>
        private string equationToValue;
        /// <summary>
        /// Kept between 1 and 10000 by the EquationSamplesCount setter; the field starts at 0 until
        /// setupProperties assigns it.
        /// </summary>
        private int equationSamplesCount;
        
        // Command for apply  the Function from equation
        private RelayCommand applyEquationCommand;

        // New function name
        private string newFunctionName;

        // New horizontal series
        private AmFunctionSeries newHorizontalSeries;

        // New selected vertical series
        private AmFunctionVerticalSeries newSelectedVerticalSeries;

        // Command for applying axes settings
        private RelayCommand applyAxesSettingsCommand;

        // Selected importable function
        private AmFunction selectedImportableFunction;

        // Command for import function
        private RelayCommand applyImportFunctionCommand;

        /// <summary>
        /// Sentinel offered as the first quantity choice; the New*Quantity getters return it for a
        /// blank quantity, and their setters compare against it to clear the unit list and unit.
        /// </summary>
        private readonly string noQuantity = "[No quantity]";

        #endregion

        #region Public fields, properties

        public string Title { get { return title; } }

        public bool HasNoParents { get { return hasNoParents; } }

        /// <summary>
        /// An "as" cast, so this is null when Model is not an AmFunction; nearly every member here
        /// dereferences it without a check.
        /// </summary>
        public AmFunction Function { get { return Model as AmFunction; } }

        public AmFunctionType FunctionType
        {
            get { return Function.FunctionType; }
            set
            {
                // Nothing happens, and no question is asked, when the chosen type equals the
                // current one.
                if (Function.FunctionType != value)
                {
                    // Yes changes the type and recalculates the coordinates; No changes only the
                    // type; Cancel leaves the function as it is.
                    var msgbRes = MessageBoxStd.Show(MessageType.Question, "Recalculate coordinates",
                        "Do you want to recalculate coordinates to keep the course of the function?", MessageBoxButton.YesNoCancel);
                    if (msgbRes == MessageBoxResult.Yes)
                    {
                        // The third tuple item true asks the command to recalculate coordinates,
                        // so the grid is rebuilt from the function afterwards to show the new
                        // values.
                        FunctionTypeChangeCommand.Instance.Execute(new Tuple<AmFunction, AmFunctionType, bool>(Function, value, true));
                        setupFunctionRecords();
                        graph.UpdateLines();
                        this.RaisePropertyChanged(() => FunctionType);
                    }
                    else if (msgbRes == MessageBoxResult.No)
                    {
                        // Coordinates are kept, so the grid rows are not rebuilt; only the graph
                        // lines are redrawn.
                        FunctionTypeChangeCommand.Instance.Execute(new Tuple<AmFunction, AmFunctionType, bool>(Function, value, false));
                        graph.UpdateLines();
                        this.RaisePropertyChanged(() => FunctionType);
                    }
                    else
                    {
                        // On Cancel the bound control already shows the rejected type. The
                        // notification is queued on the dispatcher so it fires after the current
                        // binding update has finished, and the control then re-reads the
                        // function's unchanged type.
                        System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => this.RaisePropertyChanged(() => FunctionType)));
                    }
                    
                }
            }
        }

        public double FunctionConstant
        {
            get
            {
                return Function.FunctionConstant;
            }
            set
            {
                // Written straight to the model, not through a command, and the graph is refreshed
                // to show the scaled curve.
                if (Function.FunctionConstant != value)
                {
                    Function.FunctionConstant = value;
                    graph.Refresh();
                    this.RaisePropertyChanged(() => Function.FunctionConstant);
                    // FunctionType is notified as well, so bindings that depend on it re-read the
                    // function.
                    this.RaisePropertyChanged(() => FunctionType);
                }
            }
        }

        public string FunctionConstantUnit
        {
            get
            {
                return Function.FunctionConstantUnit;
            }
            set
            {
                if (Function.FunctionConstantUnit != value)
                {
                    Function.FunctionConstantUnit = value;
                    graph.Refresh();
                    this.RaisePropertyChanged(() => Function.FunctionConstant);
                    this.RaisePropertyChanged(() => Function.FunctionConstantUnit);
                }
            }
        }

        public Visibility FunctionConstantVisibility
        {
           get
            {
                // The constant and its unit are only shown for functions that are multiplied by a
                // constant; the same flag makes OKExecute call setFunctionConstants.
                if (!Function.IsMultipliedByConstant)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public bool CanChangeFunctionType { get { return Function.CanChangeFunctionType; } }

        /// <summary>
        /// The kinds offered in the dialog: those the INP writer names (TOTAL, INCREMENT).
        /// </summary>
        public AmFunctionType[] AvailableFunctionTypes { get; } = ((AmFunctionType[])Enum.GetValues(typeof(AmFunctionType)))
            .Where(t => AtenaStudio.Preprocessor.Extensions.EnumExtensions.GetInpName(t) != null).ToArray();

        public bool IsDefinedByListOfCoords
        {
            get { return Function.IsDefinedByListOfCoords; }
            set
            {
                // The switch between a list of coordinates and an equation is made through
                // FunctionDefinitionChangeCommand, not by writing the model.
                if (Function.IsDefinedByListOfCoords != value)
                {
                    FunctionDefinitionChangeCommand.Instance.Execute(new Tuple<AmFunction, bool>(Function, value));
                    this.RaisePropertyChanged(() => IsDefinedByListOfCoords);
                }
            }
        }

        public string Equation
        {
            get { return equation; }
            set
            {
                // Each of the four equation inputs re-evaluates applyEquationCommand, which needs
                // a non-blank equation, non-blank bounds and a positive sample count.
                if(equation != value)
                {
                    equation = value;
                    applyEquationCommand.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged(() => Equation);
                }
            }
        }

        public string EquationFromValue
        {
            get { return equationFromValue; }
            set
            {
                if (equationFromValue != value)
                {
                    equationFromValue = value;
                    applyEquationCommand.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged(() => EquationFromValue);
                }
            }
        }

        public string EquationToValue
        {
            get { return equationToValue; }
            set
            {
                if (equationToValue != value)
                {
                    equationToValue = value;
                    applyEquationCommand.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged(() => EquationToValue);
                }
            }
        }

        public int EquationSamplesCount
        {
            get { return equationSamplesCount; }
            set
            {
                // Zero or negative counts are ignored and the old count stays; counts over 10000
                // are clamped, so entering 25000 stores 10000.
                if(equationSamplesCount != value && value > 0)
                {
                    equationSamplesCount = value > 10000 ? 10000 : value;
                    applyEquationCommand.RaiseCanExecuteChanged();
                    this.RaisePropertyChanged(() => EquationSamplesCount);
                }
            }
        }

        public ICommand ApplyEquationCommand { get { return applyEquationCommand; } }

        public bool HorizontalAxisEnabled
        {
            get
            {
                return Function.HorizontalAxisEnabled;
            }
            set
            {
                // Written straight to the model; no command, graph refresh or record rebuild
                // follows.
                if (Function.HorizontalAxisEnabled != value)
                {
                    Function.HorizontalAxisEnabled = value;
                    this.RaisePropertyChanged(() => HorizontalAxisEnabled);
                }
            }
        }

        public Visibility HorizontalUnitVisibility
        {
            get
            {
                // The unit box is hidden when the horizontal series has no unit.
                if (!String.IsNullOrEmpty(HorizontalUnit))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public string HorizontalUnit
        {
            get
            {
                return Function.HorizontalSeries.Unit;
            }
            set
            {
                if (Function.HorizontalSeries.Unit != value)
                {
                    // Index 0 selects the horizontal series for FunctionUnitSwitchCommand;
                    // vertical series use their position plus one.
                    FunctionUnitSwitchCommand.Instance.Execute(new Tuple<AmFunction, int, string>(Function, 0, value));
                    // The pending copy's unit is updated through the field, not through
                    // NewHorizontalUnit, so the axes settings follow the switch without running
                    // applyAxesSettingsCommand again.
                    newHorizontalSeries.Unit = value;
                    RaisePropertyChanged(nameof(NewHorizontalUnit), true);
                    // The grid is rebuilt from the function so the rows show the values the
                    // function holds after the unit switch.
                    setupFunctionRecords();
                    graph.Refresh();
                    this.RaisePropertyChanged(() => HorizontalUnit);
                }
            }
        }

        public string HorizontalName
        {
            get
            {
                return Function.HorizontalSeries.Name;
            }
            set
            {
                if (Function.HorizontalSeries.Name != value)
                {
                    // Only the name and the graph labels change; the grid rows are left as they
                    // are.
                    Function.HorizontalSeries.Name = value;
                    graph.UpdateLabels();
                    this.RaisePropertyChanged(() => HorizontalName);
                }
            }
        }
        public string[] AvailableHorizontalUnits { get; private set; }

        public string VerticalUnit
        {
            get
            {
                // Reads the selected vertical series, so this throws while no vertical series is
                // selected.
                return selectedVerticalSeries.Unit;
            }
            set
            {
                if (selectedVerticalSeries.Unit != value)
                {
                    // The index is the selected series' position in Function.VerticalSeries plus
                    // one: the second vertical series goes as 2, because 0 means the horizontal
                    // series.
                    FunctionUnitSwitchCommand.Instance.Execute(new Tuple<AmFunction, int, string>(Function, Function.VerticalSeries.IndexOf(selectedVerticalSeries) + 1, value));
                    // The pending copy is only kept in sync when it describes the same series,
                    // matched by name and quantity; as with the horizontal unit, the field is set
                    // directly so applyAxesSettingsCommand does not run.
                    if (selectedVerticalSeries.Name == newSelectedVerticalSeries.Name && selectedVerticalSeries.Quantity == newSelectedVerticalSeries.Quantity)
                    {
                        newSelectedVerticalSeries.Unit = value;
                        RaisePropertyChanged(nameof(NewVerticalUnit), true);
                    }
                    setupFunctionRecords();
                    graph.Refresh();
                    this.RaisePropertyChanged(() => VerticalUnit);
                }
            }
        }

        public Visibility VerticalUnitVisibility
        {
            get
            {
                // Hidden when the selected vertical series has no unit.
                if(!String.IsNullOrEmpty(VerticalUnit))
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public string[] AvailableVerticalUnits { get; private set; }

        public AmFunctionVerticalSeries SelectedVerticalSeries
        {
            get
            {
                return selectedVerticalSeries;
            }
            set
            {
                if (selectedVerticalSeries != value)
                {
                    selectedVerticalSeries = value;
                    // The unit list is rebuilt for the new series' quantity, and the grid rows are
                    // rebuilt from the function before the dependent properties are notified.
                    AvailableVerticalUnits = UnitsConverter.GetAvailableUnitsForQuantity(selectedVerticalSeries.Quantity, false);
                    setupFunctionRecords();
                    this.RaisePropertyChanged(() => VerticalUnit);
                    this.RaisePropertyChanged(() => AvailableVerticalUnits);
                    this.RaisePropertyChanged(() => VerticalUnitVisibility);
                    this.RaisePropertyChanged(() => SelectedVerticalSeries);
                }
            }
        }
        /// <summary>
        /// A snapshot of Function.VerticalSeries, refreshed after import and after applying axes
        /// settings; its length is the number of vertical values each new, added or pasted row
        /// gets.
        /// </summary>
        public AmFunctionVerticalSeries[] AvailableVerticalSeries { get; private set; }

        /// <summary>
        /// The vertical series picker is only enabled when there is more than one series to choose
        /// from.
        /// </summary>
        public bool CanChangeVerticalSeries { get { return AvailableVerticalSeries.Length > 1; } }

        /// <summary>
        /// One row per horizontal value; setupFunctionRecords builds each row from the horizontal
        /// value and the value at the same index of every vertical series.
        /// </summary>
        public ObservableCollection<AmFunctionRecord> FunctionRecords
        {
            get { return functionRecords; }
            set
            {
                if (functionRecords != value)
                {
                    functionRecords = value;
                    this.RaisePropertyChanged(() => FunctionRecords);
                }
            }
        }
        /// <summary>
        /// Zero-based row index; the can-execute checks treat a negative value as no selection. Row
        /// index 0 matches record number 1 in SelectedRecordNumbers.
        /// </summary>
        public int SelectedRecordIndex
        {
            get { return selectedRecordIndex; }
            set
            {
                if (selectedRecordIndex != value)
                {
                    selectedRecordIndex = value;
                    this.RaisePropertyChanged(() => SelectedRecordIndex);
                }
            }
        }
        /// <summary>
        /// One-based row numbers, the same numbering updateRecordNumbers writes into each record's
        /// RecordNumber.
        /// </summary>
        public ObservableCollection<int> SelectedRecordNumbers
        {
            get { return selectedRecordNumbers; }
            set
            {
                if (selectedRecordNumbers != value)
                {
                    selectedRecordNumbers = value;
                    this.RaisePropertyChanged(() => SelectedRecordNumbers);
                }
            }
        }
        public ICommand PasteClipboardCommand { get { return pasteClipboardCommand; } }

        public ICommand MoveUpRecordsCommand { get { return moveUpRecordsCommand; } }

        public ICommand MoveDownRecordsCommand { get { return moveDownRecordsCommand; } }

        public ICommand AddRecordCommand { get { return addRecordCommand; } }

        public ICommand RemoveRecordsCommand { get { return removeRecordsCommand; } }

        public ICommand ImportFromFileCommand { get { return importFromFileCommand; } }

        public ICommand InsertRecordsCommand { get { return insertRecordsCommand; } }
        
        /// <summary>
        /// Set by CheckSimplicity to the monotonicity message and by paste to its last parse error.
        /// </summary>
        public string InfoText
        {
            get { return infoText; }
            set
            {
                if (infoText != value)
                {
                    infoText = value;
                    this.RaisePropertyChanged(() => InfoText);
                }
            }
        }

        public string NewFunctionName
        {
            get { return newFunctionName; }
            set
            {
                // Every edit in the axes-settings panel, this name included, is pushed to the
                // function at once by running applyAxesSettingsCommand; setupNewProperties writes
                // the field instead, so building the panel does not push anything.
                if(newFunctionName != value)
                {
                    newFunctionName = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewFunctionName);
                }
            }
        }

        /// <summary>
        /// Picks which pending vertical series the "New" vertical editors act on; choosing one does
        /// not by itself run applyAxesSettingsCommand.
        /// </summary>
        public AmFunctionVerticalSeries NewSelectedVerticalSeries
        {
            get { return newSelectedVerticalSeries; }
            set
            {
                if(newSelectedVerticalSeries != value)
                {
                    newSelectedVerticalSeries = value;
                    NewAvailableVerticalUnits = UnitsConverter.GetAvailableUnitsForQuantity(newSelectedVerticalSeries.Quantity, false);
                    // If the series' own unit is in the list, the same unit comes back and
                    // NewVerticalUnit does nothing; if it is missing, the unit becomes null and
                    // the NewVerticalUnit setter runs applyAxesSettingsCommand.
                    NewVerticalUnit = NewAvailableVerticalUnits.FirstOrDefault(u => u == newSelectedVerticalSeries.Unit);
                    this.RaisePropertyChanged(() => NewAvailableVerticalUnits);
                    this.RaisePropertyChanged(() => NewVerticalUnit);
                    this.RaisePropertyChanged(() => IsNewVerticalUnitEnabled);
                    this.RaisePropertyChanged(() => NewVerticalName);
                    this.RaisePropertyChanged(() => NewVerticalQuantity);
                    this.RaisePropertyChanged(() => NewVerticalMustBeMonotone);
                    this.RaisePropertyChanged(() => NewVerticalStandardRangesRule);
                    this.RaisePropertyChanged(() => NewVerticalLimitRangesRule);
                    this.RaisePropertyChanged(() => NewSelectedVerticalSeries);
                }
            }
        }
        /// <summary>
        /// Pending vertical series in the same order as AvailableVerticalSeries, so entry i belongs
        /// to vertical series i; applyAxesSettingsExecute depends on that order when it sends index
        /// i + 2.
        /// </summary>
        public AmFunctionVerticalSeries[] NewAvailableVerticalSeries { get; private set; }

        public Visibility NewVerticalSeriesVisibility
        {
            get
            {
                // The pending vertical series picker is only shown for list-of-coordinates
                // functions that have more than one vertical series.
                if (IsDefinedByListOfCoords && AvailableVerticalSeries.Length > 1)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        public string NewHorizontalName
        {
            get { return newHorizontalSeries.Name;  }
            set
            {
                if (newHorizontalSeries.Name != value)
                {
                    // Changes only the pending horizontal series, then pushes all pending settings
                    // through applyAxesSettingsCommand.
                    newHorizontalSeries.Name = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewHorizontalName);
                }
            }
        }

        public string NewVerticalName
        {
            get { return newSelectedVerticalSeries.Name; }
            set
            {
                if (newSelectedVerticalSeries.Name != value)
                {
                    newSelectedVerticalSeries.Name = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewVerticalName);
                }
            }
        }

        public string NewHorizontalQuantity
        {
            get
            {
                // A blank quantity is shown as the sentinel entry, so the picker always has a
                // selectable item.
                return string.IsNullOrWhiteSpace(newHorizontalSeries.Quantity) ? noQuantity : newHorizontalSeries.Quantity;
            }
            set
            {
                if (newHorizontalSeries.Quantity != value)
                {
                    newHorizontalSeries.Quantity = value;
                    // Picking the sentinel clears the unit list and the unit; the sentinel string
                    // itself is stored as the pending quantity.
                    if (value == noQuantity)
                    {
                        NewAvailableHorizontalUnits = null;
                        NewHorizontalUnit = null;
                    }
                    else
                    {
                        NewAvailableHorizontalUnits = UnitsConverter.GetAvailableUnitsForQuantity(newHorizontalSeries.Quantity, false);
                        // When the quantity goes back to the live series' own quantity, the live
                        // unit is kept; otherwise the first unit of the new quantity is taken.
                        NewHorizontalUnit = newHorizontalSeries.Quantity == Function.HorizontalSeries.Quantity ? HorizontalUnit 
                            : NewAvailableHorizontalUnits.FirstOrDefault();
                    }
                    // Run even when the unit did not change, because applyAxesSettingsExecute is
                    // also where AvailableHorizontalUnits is rebuilt from the pending quantity;
                    // the quantity itself is not among the values it sends.
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewHorizontalQuantity);
                    this.RaisePropertyChanged(() => NewAvailableHorizontalUnits);
                    this.RaisePropertyChanged(() => NewHorizontalUnit);
                    this.RaisePropertyChanged(() => IsNewHorizontalUnitEnabled);
                }
            }
        }

        public string NewVerticalQuantity
        {
            // Same sentinel mapping as NewHorizontalQuantity, for the selected pending vertical
            // series.
            get { return string.IsNullOrWhiteSpace(newSelectedVerticalSeries.Quantity) ? noQuantity : newSelectedVerticalSeries.Quantity; }
            set
            {
                if (newSelectedVerticalSeries.Quantity != value)
                {
                    newSelectedVerticalSeries.Quantity = value;
                    if (value == noQuantity)
                    {
                        NewAvailableVerticalUnits = null;
                        NewVerticalUnit = null;
                    }
                    else
                    {
                        NewAvailableVerticalUnits = UnitsConverter.GetAvailableUnitsForQuantity(newSelectedVerticalSeries.Quantity, false);
                        // Compared with the live selected series' quantity: when they match, its
                        // live unit is kept; otherwise the first unit for the new quantity is
                        // taken.
                        NewVerticalUnit = newSelectedVerticalSeries.Quantity == SelectedVerticalSeries.Quantity ? VerticalUnit
                            : NewAvailableVerticalUnits.FirstOrDefault();
                    }
                    // Runs even with an unchanged unit so AvailableVerticalUnits is rebuilt from
                    // the pending quantity.
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewVerticalQuantity);
                    this.RaisePropertyChanged(() => NewAvailableVerticalUnits);
                    this.RaisePropertyChanged(() => NewVerticalUnit);
                    this.RaisePropertyChanged(() => IsNewVerticalUnitEnabled);
                }
            }
        }

        /// <summary>
        /// The sentinel first, then the quantities of the project's base unit system, as built in
        /// setupProperties.
        /// </summary>
        public string[] NewAvailableQuantities { get; private set; }

        public string[] NewAvailableHorizontalUnits { get; private set; }
        public string[] NewAvailableVerticalUnits { get; private set; }

        public string NewHorizontalUnit
        {
            get { return newHorizontalSeries.Unit; }
            set
            {
                if (newHorizontalSeries.Unit != value)
                {
                    newHorizontalSeries.Unit = value;
                    // Pushes the unit through FunctionSettingsEditCommand together with every
                    // other pending setting.
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewHorizontalUnit);
                }
            }
        }
        /// <summary>
        /// The unit box is disabled while the pending horizontal quantity is the sentinel.
        /// </summary>
        public bool IsNewHorizontalUnitEnabled { get { return NewHorizontalQuantity != noQuantity; } }

        public string NewVerticalUnit
        {
            get { return newSelectedVerticalSeries.Unit; }
            set
            {
                if (newSelectedVerticalSeries.Unit != value)
                {
                    newSelectedVerticalSeries.Unit = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewVerticalUnit);
                }
            }
        }
        /// <summary>
        /// Disabled while the pending vertical quantity is the sentinel.
        /// </summary>
        public bool IsNewVerticalUnitEnabled { get { return NewVerticalQuantity != noQuantity; } }

        public bool NewHorizontalMustBeMonotone
        {
            get { return newHorizontalSeries.MustBeMonotone; }
            set
            {
                if (newHorizontalSeries.MustBeMonotone != value)
                {
                    // The flag is checked by CheckSimplicity and OKExecute once
                    // applyAxesSettingsExecute has pushed it to the live series.
                    newHorizontalSeries.MustBeMonotone = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewHorizontalMustBeMonotone);
                }
            }
        }

        public bool NewVerticalMustBeMonotone
        {
            get { return newSelectedVerticalSeries.MustBeMonotone; }
            set
            {
                if (newSelectedVerticalSeries.MustBeMonotone != value)
                {
                    newSelectedVerticalSeries.MustBeMonotone = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewVerticalMustBeMonotone);
                }
            }
        }

        /// <summary>
        /// OKExecute treats standard-range violations as a warning the user may accept, while
        /// limit-range violations block it.
        /// </summary>
        public Rule NewHorizontalStandardRangesRule
        {
            get { return newHorizontalSeries.StandardRangesRule; }
            set
            {
                if (newHorizontalSeries.StandardRangesRule != value)
                {
                    newHorizontalSeries.StandardRangesRule = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewHorizontalStandardRangesRule);
                }
            }
        }

        public Rule NewVerticalStandardRangesRule
        {
            get { return newSelectedVerticalSeries.StandardRangesRule; }
            set
            {
                if (newSelectedVerticalSeries.StandardRangesRule != value)
                {
                    newSelectedVerticalSeries.StandardRangesRule = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewVerticalStandardRangesRule);
                }
            }
        }

        /// <summary>
        /// Limit-range violations are a hard error in OKExecute: the dialog stays open until they
        /// are fixed.
        /// </summary>
        public Rule NewHorizontalLimitRangesRule
        {
            get { return newHorizontalSeries.LimitRangesRule; }
            set
            {
                if (newHorizontalSeries.LimitRangesRule != value)
                {
                    newHorizontalSeries.LimitRangesRule = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewHorizontalLimitRangesRule);
                }
            }
        }

        public Rule NewVerticalLimitRangesRule
        {
            get { return newSelectedVerticalSeries.LimitRangesRule; }
            set
            {
                if (newSelectedVerticalSeries.LimitRangesRule != value)
                {
                    newSelectedVerticalSeries.LimitRangesRule = value;
                    applyAxesSettingsCommand.Execute(null);
                    this.RaisePropertyChanged(() => NewVerticalLimitRangesRule);
                }
            }
        }

        public ICommand ApplyAxesSettingsCommand { get { return applyAxesSettingsCommand; } }

        public ICommand ApplyImportFunctionCommand => applyImportFunctionCommand;
        public ObservableCollection<AmFunction> AvailableImportableFunctions { get; private set; }
        public AmFunction SelectedImportableFunction
        {
            get { return selectedImportableFunction; }
            set
            {
                if(selectedImportableFunction != value)
                {
                    selectedImportableFunction = value;
                    this.RaisePropertyChanged(() => SelectedImportableFunction);
                }
            }
        }
        /// <summary>
        /// Enables the import picker only when setupImportableFunctions found at least one
        /// candidate.
        /// </summary>
        public bool CanChangeImportableFunction
        {
            get { return AvailableImportableFunctions.Count > 0; }
        }

        #endregion

        #region Constructors

        public AmFunctionViewModel(AmFunction function, UserInterface.GraphView graphView, string title, bool editMode, bool hasNoParents, bool applyEquation = false)
            : base(editMode)
        {
            // The graph gets the same function object the dialog edits, so its redraws read the
            // live data.
            Model = function;
            graph = graphView;
            graph.Function = function;
            this.title = title;
            this.hasNoParents = hasNoParents;
            // True outside paste; while false, grid collection changes do not redraw the graph or
            // mark materials as modified.
            updateGraphLines = true;
            infoText = String.Empty;
            // Created before setupProperties, which attaches the collection handler and can
            // rebuild the rows through SelectedVerticalSeries.
            FunctionRecords = new ObservableCollection<AmFunctionRecord>();

            // Commands come first because the equation setters and setupImportableFunctions call
            // RaiseCanExecuteChanged on them; the live properties come before the pending ones
            // because setupNewProperties reads AvailableVerticalSeries and
            // AvailableHorizontalUnits.
            setupCommands();
            setupProperties();
            setupNewProperties();

            // Only for a function with Id 0 and only when asked; the boxed true is a non-null
            // parameter, so applyEquationExecute skips its confirmation box.
            if(applyEquation && Function.Id == 0)
            {
                applyEquationCommand.Execute(applyEquation);
            }
        }

        #endregion

        #region Methods

        #region Setup functions
        /// <summary>
        /// Setup all properties in constructor
        /// </summary>
        private void setupProperties()
        {
            // Sets a default first: a function whose stored sample count is zero or negative is
            // ignored by the setter, so the dialog then keeps 10.
            EquationSamplesCount = 10;
            Equation = Function.Equation;
            EquationFromValue = Function.EquationFrom;
            EquationToValue = Function.EquationTo;
            EquationSamplesCount = Function.EquationSamplesCount;
            AvailableHorizontalUnits = UnitsConverter.GetAvailableUnitsForQuantity(Function.HorizontalSeries.Quantity, false);
            AvailableVerticalSeries = Function.VerticalSeries.ToArray();
            // Selecting the first vertical series also rebuilds the grid rows; with no vertical
            // series it stays null and no rows are built here.
            SelectedVerticalSeries = AvailableVerticalSeries.FirstOrDefault();
            var availableQuantities = UnitsConverter.GetAvailableQuantitiesFor(PreProject.Instance.UnitsBaseSystem).ToList();
            // The sentinel goes first so "no quantity" is the top entry of the pickers.
            availableQuantities.Insert(0, noQuantity);
            NewAvailableQuantities = availableQuantities.ToArray();
            SelectedRecordNumbers = new ObservableCollection<int>();
            SelectedRecordNumbers.CollectionChanged += SelectedRecordNumbers_CollectionChanged;
            FunctionRecords.CollectionChanged += FunctionRecords_CollectionChanged;

            setupImportableFunctions();
        }

        private void setupImportableFunctions()
        {
            // A function with parents may only import functions with the same horizontal quantity
            // and the same vertical quantities in the same order; without parents any other
            // function is offered. The edited function is left out by Id.
            if (!HasNoParents)
                AvailableImportableFunctions = new ObservableCollection<AmFunction>(
                    DataCenter.Instance.AmFunctions.Where(f => f.Id != Function.Id && 
                    f.HorizontalSeries.Quantity == Function.HorizontalSeries.Quantity &&
                    f.VerticalSeries.Count == Function.VerticalSeries.Count && 
                    f.VerticalSeries.Select(s => s.Quantity).SequenceEqual(Function.VerticalSeries.Select(s => s.Quantity))));
            else
                AvailableImportableFunctions = new ObservableCollection<AmFunction>(
                    DataCenter.Instance.AmFunctions.Where(f => f.Id != Function.Id));

            // The first candidate is preselected, or null when there is none, which disables the
            // import command.
            SelectedImportableFunction = AvailableImportableFunctions.FirstOrDefault();
            applyImportFunctionCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => CanChangeImportableFunction);
            RaisePropertyChanged(()=>AvailableImportableFunctions);
        }

        /// <summary>
        /// Setup properties for new settings (which are not applied directly)
        /// </summary>
        private void setupNewProperties()
        {
            // The field is written, not the property, so no settings are pushed while the panel is
            // being built.
            newFunctionName = Function.Name;
            // New series objects, distinct from the live instances, for the pending editors to
            // work on until applyAxesSettingsCommand pushes them.
            newHorizontalSeries = new AmFunctionSeries(Function.HorizontalSeries);
            NewAvailableVerticalSeries = new AmFunctionVerticalSeries[AvailableVerticalSeries.Length];
            for(int i = 0; i < AvailableVerticalSeries.Length; i++)
            {
                NewAvailableVerticalSeries[i] = new AmFunctionVerticalSeries(AvailableVerticalSeries[i]);
            }
            // The pending selection is matched by name to the live selected series; its setter
            // fills the pending unit list.
            NewSelectedVerticalSeries = NewAvailableVerticalSeries.FirstOrDefault(s => s.Name == SelectedVerticalSeries.Name);
            // The pending unit list starts as its own array holding the live unit list's entries.
            NewAvailableHorizontalUnits = AvailableHorizontalUnits.ToArray();
        }

        /// <summary>
        /// Setup AmFunctionRecords (ObservableRecords)
        /// </summary>
        private void setupFunctionRecords()
        {
            // Detached while rebuilding so Clear and each Add do not redraw the graph and flag
            // materials every time: with 50 points that would be 51 redraws.
            FunctionRecords.CollectionChanged -= FunctionRecords_CollectionChanged;
            FunctionRecords.Clear();
            // Row i takes value i of every vertical series, so each vertical series needs at least
            // as many values as the horizontal one.
            for (int i = 0; i < Function.HorizontalSeries.Values.Count; i++)
            {
                var rec = new AmFunctionRecord(Function.HorizontalSeries.Values[i], Function.VerticalSeries.Select(
                    vs => vs.Values[i]).ToArray(), this);
                FunctionRecords.Add(rec);
            }
            // Numbers, value handlers and cell refresh are set on the new rows before the
            // collection handler is reattached and the grid is told the collection changed.
            updateRecordNumbers();
            registerAllFunctionRecordHandlers();
            allFunctionRecords_PropertyChanged();
            FunctionRecords.CollectionChanged += FunctionRecords_CollectionChanged;
            this.RaisePropertyChanged(() => FunctionRecords);
        }

        /// <summary>
        /// Setup commands in constructor
        /// </summary>
        private void setupCommands()
        {
            // Commands built with a second method enable or disable themselves through it; the
            // others can always run.
            addRecordCommand = new RelayCommand(addRecordExecute);
            importFromFileCommand = new RelayCommand(importFromFileExecute);
            removeRecordsCommand = new RelayCommand(removeRecordsExecute, removeRecordsCanExecute);
            insertRecordsCommand = new RelayCommand(insertRecordsExecute, insertRecordsCanExecute);
            moveDownRecordsCommand = new RelayCommand(moveDownRecordsExecute, moveDownRecordsCanExecute);
            moveUpRecordsCommand = new RelayCommand(moveUpRecordsExecute, moveUpRecordsCanExecute);
            pasteClipboardCommand = new RelayCommand(pasteClipboardExecute);
            applyImportFunctionCommand = new RelayCommand(applyImportFunctionExecute, applyImportFunctionCanExecute);
            applyAxesSettingsCommand = new RelayCommand(applyAxesSettingsExecute);
            applyEquationCommand = new RelayCommand(applyEquationExecute, applyEquationCanExecute);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Handler fired when collection of selected records chnages.
        /// Notify all commands about changement
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event subscriber</param>
        private void SelectedRecordNumbers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each selection change re-evaluates the row commands, whose can-execute methods read
            // SelectedRecordNumbers or SelectedRecordIndex.
            moveDownRecordsCommand.RaiseCanExecuteChanged();
            moveUpRecordsCommand.RaiseCanExecuteChanged();
            addRecordCommand.RaiseCanExecuteChanged();
            insertRecordsCommand.RaiseCanExecuteChanged();
            removeRecordsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handler fired when collection of function records changes.
        /// Updates the graph and marks the parent materials as modified
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Event subscriber</param>
        private void FunctionRecords_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Skipped while paste inserts rows, so it redraws only once at the end.
            if (updateGraphLines)
            {
                graph.UpdateLines();
                setParentMaterialsAsModified();
            }
        }

        /// <summary>
        /// Handler fired when the value of AmFunction record changes.
        /// </summary>
        /// <param name="value">New value</param>
        /// <param name="row">Row number of the record</param>
        /// <param name="col">Column number of the record</param>
        private void FunctionRecord_ValueChanged(double value, int row, int col)
        {
            // The function's simplicity check runs before the edit is sent through
            // FunctionRecordEditCommand.
            Function.CheckSimplicity();
            // Column 1 is tagged with the horizontal unit; any other column is tagged with the
            // unit of the selected vertical series.
            string unit = col == 1 ? HorizontalUnit : selectedVerticalSeries.Unit;
            var data = new Tuple<AmFunction, int, int, double, string>(Function, row, col, value, unit);
            FunctionRecordEditCommand.Instance.Execute(data);
            graph.UpdateLines();
            setParentMaterialsAsModified();
        }
        #endregion

        #region Helper functions
        /// <summary>
        /// Auxiliary function for registering all records's event handler
        /// </summary>
        private void registerAllFunctionRecordHandlers()
        {
            // Adds the handler to every row, including rows that already have it, so callers
            // unregister all rows first, as InsertRecord and paste do, to avoid duplicate
            // subscriptions.
            foreach (var rec in FunctionRecords)
            {
                rec.ValueChanged += FunctionRecord_ValueChanged;
            }
        }

        /// <summary>
        /// Auxiliary function for unregistering all records's event handler
        /// </summary>
        private void unregisterAllFunctionRecordHandlers()
        {
            foreach (var rec in FunctionRecords)
            {
                rec.ValueChanged -= FunctionRecord_ValueChanged;
            }
        }

        #endregion

        #region Commands execution

        /// <summary>
        /// Execution of add function record command
        /// </summary>
        /// <param name="param">parameter</param>
        private void addRecordExecute(object param)
        {
            AmFunctionRecord rec;
            // An empty grid gets a row of zeros with one vertical value per vertical series.
            if(FunctionRecords.Count == 0)
            {
                double[] verticalValues = new double[AvailableVerticalSeries.Length];
                for(int i = 0; i < verticalValues.Length; i++)
                {
                    verticalValues[i] = 0.0;
                }
                rec = new AmFunctionRecord(0.0, verticalValues, this);
            }
            else if (FunctionRecords.Count == 1)
            {
                // With a single row, the new row repeats its values.
                rec = new AmFunctionRecord(FunctionRecords[0].HorizontalValue, FunctionRecords[0].VerticalValues.ToArray(), this);
            }
            else
            {
                // The horizontal value steps past the last row by the absolute gap between the
                // last two rows: 2.0 then 5.0 gives 8.0, and 5.0 then 2.0 gives 5.0.
                double horizontalValue = FunctionRecords.Last().HorizontalValue + Math.Abs(FunctionRecords[FunctionRecords.Count - 2].HorizontalValue - FunctionRecords.Last().HorizontalValue);
                // The vertical values come from the selected row, or from the last row when
                // nothing is selected.
                double[] verticalValues = (SelectedRecordIndex >= 0) ? FunctionRecords[SelectedRecordIndex].VerticalValues.ToArray() : FunctionRecords.Last().VerticalValues.ToArray();
                rec = new AmFunctionRecord(horizontalValue, verticalValues, this);
            }

            // Row numbers are one-based, so Count + 1 appends after the last row.
            InsertRecord(FunctionRecords.Count + 1, rec);

            graph.UpdateLines();
        }

        /// <summary>
        /// Execution of insert function record command.
        /// Insert one record at each selected index in grid view
        /// </summary>
        /// <param name="param">parameter</param>
        private void insertRecordsExecute(object param)
        {
            // Sorted ascending, because each insertion shifts every later row down by one, and
            // `inserted` adds that shift to the rows still to be handled.
            int[] selectedRowNumbers = SelectedRecordNumbers.OrderBy(s => s).ToArray();
            int inserted = 0;
            foreach (int rn in selectedRowNumbers)
            {
                AmFunctionRecord rec;
                if (rn == 1)
                {
                    // Above the first row there is no previous row to average with, so the first
                    // row is duplicated.
                    rec = new AmFunctionRecord(FunctionRecords[rn - 1 + inserted]);
                }
                else
                {
                    // Midpoint of the selected row and the row above it, through the record type's
                    // + and / operators. With rows 3 and 5 selected, the first insert goes at row
                    // 3; original row 5 is then at row 6, so the second insert averages rows 6 and
                    // 5 and goes at row 6.
                    rec = (FunctionRecords[rn - 1 + inserted] + FunctionRecords[rn - 2 + inserted]) / 2.0;
                }
                InsertRecord(rn + inserted, rec);
                inserted++;
            }
            // Selects the last inserted row: with rows 3 and 5 selected, inserted is 2 and the
            // index is 5 - 2 + 2 = 5, which is row 6.
            SelectedRecordIndex = selectedRowNumbers.Last() - 2 + inserted;
            graph.UpdateLines();
        }

        /// <summary>
        /// Determines if insert recods command can be executed.
        /// </summary>
        private bool insertRecordsCanExecute(object param)
        {
            // Needs a selected row; insertRecordsExecute also reads the highest selected row
            // number.
            return SelectedRecordIndex >= 0;
        }

        /// <summary>
        /// Auxiliary function for inserting one function record into grid view
        /// </summary>
        /// <param name="rowNumber">Selected row number</param>
        /// <param name="record">Record to insert</param>
        public void InsertRecord(int rowNumber, AmFunctionRecord record)
        {
            // Handlers come off every row and go back on every row after the insert, so the new
            // row gets one and no row gets two.
            unregisterAllFunctionRecordHandlers();
            // The row number is one-based here and goes to FunctionRecordCreateCommand with the
            // current horizontal unit and the unit of each vertical series.
            var data = new Tuple<AmFunction, int, double, double[], string, string[]>(Function, rowNumber, record.HorizontalValue, record.VerticalValues, HorizontalUnit,
                AvailableVerticalSeries.Select(vs => vs.Unit).ToArray());
            FunctionRecordCreateCommand.Instance.Execute(data);

            // Inserting into the grid fires FunctionRecords_CollectionChanged, which redraws the
            // graph while updateGraphLines is true.
            FunctionRecords.Insert(rowNumber - 1, record);
            registerAllFunctionRecordHandlers();
            updateRecordNumbers();
            CheckSimplicity();
            setParentMaterialsAsModified();
        }

        /// <summary>
        /// Execution of remove records command
        /// </summary>
        /// <param name="param">parameter</param>
        private void removeRecordsExecute(object param)
        {
            // The selected numbers are copied into an array, because removeRecords clears and
            // refills the selection.
            removeRecords(SelectedRecordNumbers.ToArray());
            graph.UpdateLines();
        }

        /// <summary>
        /// Remove function records from grid view at rows with given indices
        /// </summary>
        /// <param name="recordNumbers">Row numbers of records to remove</param>
        private void removeRecords(IEnumerable<int> recordNumbers)
        {
            // The function's data is changed by FunctionRecordsDeleteCommand; the grid is then
            // made to match.
            var data = new Tuple<AmFunction, IEnumerable<int>>(Function, recordNumbers);
            FunctionRecordsDeleteCommand.Instance.Execute(data);

            // Removed from the highest row down so earlier removals do not shift the rows still to
            // go: rows 2 and 4 are removed as 4, then 2.
            foreach (int rn in recordNumbers.OrderBy(s => -s))
            {
                FunctionRecords.RemoveAt(rn - 1);
            }
            updateRecordNumbers();

            // If rows remain, the row above the first removed one is selected: removing rows 3 and
            // 4 selects row 2, and removing row 1 selects row 1.
            if (Function.HorizontalSeries.Values.Count > 0)
            {
                int first = recordNumbers.Min();
                SelectedRecordIndex = (first > 1) ? first - 2 : 0;

                SelectedRecordNumbers.Clear();
                SelectedRecordNumbers.Add(SelectedRecordIndex + 1);
            }

            CheckSimplicity();
            setParentMaterialsAsModified();
        }

        /// <summary>
        /// Determines if remove records command can be executed.
        /// </summary>
        private bool removeRecordsCanExecute(object param)
        {
            // The last rows cannot all be deleted unless the function may be empty: with 3 rows
            // and all 3 selected, delete stays disabled.
            return SelectedRecordIndex >= 0 && (Function.CanBeEmpty || SelectedRecordNumbers.Count < Function.HorizontalSeries.Values.Count);
        }

        /// <summary>
        /// Execution of move up records command
        /// </summary>
        /// <param name="param">parameter</param>
        private void moveUpRecordsExecute(object param)
        {
            moveRecords(SelectedRecordNumbers.ToArray(), true);
        }

        /// <summary>
        /// Determines if move up records command can be executed.
        /// </summary>
        private bool moveUpRecordsCanExecute(object param)
        {
            // Disabled when the selection is one unbroken block starting at row 1: {1,2,3} gives 3
            // - 1 == 2, which is count minus one, so it is disabled; {1,3} gives 2, not 1, so it
            // is enabled.
            return SelectedRecordNumbers.Count > 0 && 
                !(SelectedRecordNumbers.Min() == 1 && SelectedRecordNumbers.Max() - SelectedRecordNumbers.Min() == SelectedRecordNumbers.Count - 1);
        }

        /// <summary>
        /// Execution of move down records command
        /// </summary>
        /// <param name="param">parameter</param>
        private void moveDownRecordsExecute(object param)
        {
            moveRecords(SelectedRecordNumbers.ToArray(), false);
        }

        /// <summary>
        /// Determines if move down records command can be executed.
        /// </summary>
        private bool moveDownRecordsCanExecute(object param)
        {
            // Same test at the bottom: disabled when the selection is one unbroken block ending at
            // the last row.
            return SelectedRecordNumbers.Count > 0 &&
                !(SelectedRecordNumbers.Max() == FunctionRecords.Count && SelectedRecordNumbers.Max() - SelectedRecordNumbers.Min() == SelectedRecordNumbers.Count - 1);
        }

        /// <summary>
        /// Move up or down records at given row numbers 
        /// </summary>
        /// <param name="selectedRowNumbers">Indices of selected rows</param>
        private void moveRecords(int[] selectedRowNumbers, bool moveUp)
        {
            var data = new Tuple<AmFunction, IEnumerable<int>, bool>(Function, selectedRowNumbers, moveUp);
            // FunctionRecordsMoveCommand moves the rows in the function's data; the loop below
            // moves the grid rows to match.
            FunctionRecordsMoveCommand.Instance.Execute(data);

            // Moving up handles the topmost row first and moving down the bottom-most first, so
            // each row moves into a place that a row ahead of it has already left.
            int[] sortedSelectedRowNumbers = moveUp ? selectedRowNumbers.OrderBy(s => s).ToArray() : selectedRowNumbers.OrderBy(s => -s).ToArray();

            for (int i = 0; i < sortedSelectedRowNumbers.Length; i++)
            {
                // Function.CanMoveRow decides for each row, given the previously handled row
                // number or -1 for the first, so grid and function agree on which rows moved.
                if (Function.CanMoveRow(sortedSelectedRowNumbers[i], (i != 0) ? sortedSelectedRowNumbers[i - 1] : -1, moveUp))
                {
                    if (moveUp)
                    {
                        FunctionRecords.Move(sortedSelectedRowNumbers[i] - 1, sortedSelectedRowNumbers[i] - 2);
                        // The row's number is updated as it moves, so the refilled selection
                        // follows the moved rows.
                        sortedSelectedRowNumbers[i]--;
                    }
                    else
                    {
                        FunctionRecords.Move(sortedSelectedRowNumbers[i] - 1, sortedSelectedRowNumbers[i]);
                        sortedSelectedRowNumbers[i]++;
                    }
                }
            }

            // Refilling the selection fires its CollectionChanged, which re-evaluates the move
            // commands for the new positions.
            SelectedRecordNumbers.Clear();
            foreach (int rn in sortedSelectedRowNumbers)
            {
                SelectedRecordNumbers.Add(rn);
            }

            updateRecordNumbers();
            CheckSimplicity();
            setParentMaterialsAsModified();
            graph.UpdateLines();
        }

        /// <summary>
        /// Execution of import file command
        /// </summary>
        /// <param name="param">parameter</param>
        private void importFromFileExecute(object param)
        {
            Microsoft.Win32.OpenFileDialog dlgOpenFile = new Microsoft.Win32.OpenFileDialog();

            // Starts in the folder of the last imported file if that file still exists, otherwise
            // in the project directory if that exists.
            if (_lastImportFilePath != null && System.IO.File.Exists(_lastImportFilePath))
                dlgOpenFile.InitialDirectory = System.IO.Path.GetDirectoryName(_lastImportFilePath);
            else if (System.IO.Directory.Exists(PreProject.Instance.ProjectDirectoryPath))
                dlgOpenFile.InitialDirectory = PreProject.Instance.ProjectDirectoryPath;

            if (dlgOpenFile.ShowDialog() == true)
            {
                using (new WaitCursor())
                {
                    // The path is remembered only after FunctionFromFileImportCommand has run on
                    // it.
                    FunctionFromFileImportCommand.Instance.Execute(new Tuple<AmFunction, string>(Function, dlgOpenFile.FileName));
                    _lastImportFilePath = dlgOpenFile.FileName;
                    // The import can replace the function's series, so the grid, the pending axes
                    // settings and all bound properties are rebuilt.
                    setupFunctionRecords();
                    setupNewProperties();
                    UpdateAllProperties();
                    graph.UpdateLines();
                }
            }
        }

        /// <summary>
        /// Execution of paste clipboard command
        /// </summary>
        /// <param name="param">parameter</param>
        private void pasteClipboardExecute(object param)
        {
            DataObject dao = (DataObject)Clipboard.GetDataObject();
            if (dao.GetDataPresent(DataFormats.Text))
            {
                // With more than one row selected, the pasted rows replace the selection; with one
                // row they go after it.
                if (SelectedRecordNumbers.Count > 1)
                {
                    removeRecords(SelectedRecordNumbers.ToArray());
                }

                // Tabs, line breaks and semicolons all split, so rows and columns become one flat
                // list of tokens that is read in groups of one horizontal plus one value per
                // vertical series.
                string[] pastedValues = dao.GetData(DataFormats.Text).ToString().Split(new char[] { '\t', '\n', '\r', ';' }, StringSplitOptions.RemoveEmptyEntries).Where(s => !String.IsNullOrWhiteSpace(s)).ToArray();

                // After a multi-row removal the selection is the row above the removed block, so
                // pasting over rows 3 to 5 selects row 2 and inserts at row 3; with no selection
                // the rows go in at row 1.
                int insertedRowNumber = (SelectedRecordNumbers.Count == 0) ? 1 : SelectedRecordNumbers.Max() + 1;
                unregisterAllFunctionRecordHandlers();
                // Groups are read from the end and each is inserted at the same row, which keeps
                // the pasted order. With two vertical series and 7 tokens, i goes 4 then 1, and
                // token 0 is dropped.
                for (int i = pastedValues.Length - AvailableVerticalSeries.Length - 1; i >= 0; i -= (AvailableVerticalSeries.Length + 1))
                {
                    double horVal;
                    double[] verVals = new double[AvailableVerticalSeries.Length];
                    // The current culture is tried first and the invariant culture second; a
                    // horizontal value neither can parse skips its whole group.
                    if (!Double.TryParse(pastedValues[i], out horVal))
                    {
                        if(!Double.TryParse(pastedValues[i], System.Globalization.NumberStyles.Any, 
                            System.Globalization.CultureInfo.InvariantCulture, out horVal))
                        {
                            // Only the last error stays in InfoText when several tokens fail.
                            InfoText = "Pasted string " + pastedValues[i] + " couldn't be converted to a number.";
                            continue;
                        }
                    }
                    bool success = true;
                    // A vertical value that does not parse drops the whole row.
                    for (int j = i + 1; j < i + 1 + AvailableVerticalSeries.Length; j++)
                    {
                        double verVal;
                        if (!Double.TryParse(pastedValues[j], out verVal))
                        {
                            if (!Double.TryParse(pastedValues[j], System.Globalization.NumberStyles.Any,
                                        System.Globalization.CultureInfo.InvariantCulture, out verVal))
                            {
                                InfoText = "Pasted string " + pastedValues[j] + " couldn't be converted to a number.";
                                success = false;
                                break;
                            }
                        }
                        verVals[j - i - 1] = verVal;
                    }
                    if(success)
                    {
                        AmFunctionRecord rec = new AmFunctionRecord(horVal, verVals, this);
                        // Paste inserts into the function itself with a zero-based index and only
                        // adds the create command's script to the history, rather than executing
                        // FunctionRecordCreateCommand.
                        Function.InsertRecord(insertedRowNumber - 1, horVal, verVals, HorizontalUnit, 
                            AvailableVerticalSeries.Select(vs => vs.Unit).ToArray());
                        var data = new Tuple<AmFunction, int, double, double[], string, string[]>(Function, insertedRowNumber, rec.HorizontalValue, rec.VerticalValues, HorizontalUnit,
                            AvailableVerticalSeries.Select(vs => vs.Unit).ToArray());
                        var scriptCommand = FunctionRecordCreateCommand.Instance.ToScript(data);
                        ScriptManager.Instance.ScriptHistory.AddScript(scriptCommand, true, true);
                        // Suppresses the collection handler's graph redraw for each row; one
                        // redraw follows the loop.
                        updateGraphLines = false;
                        FunctionRecords.Insert(insertedRowNumber - 1, rec);
                        updateGraphLines = true;
                    }
                }
                // Handlers removed before the loop go back on every row, pasted rows included.
                registerAllFunctionRecordHandlers();
                updateRecordNumbers();
                CheckSimplicity();
                setParentMaterialsAsModified();
                graph.UpdateLines();
            }
        }

        private void applyImportFunctionExecute(object param)
        {
            // After FunctionImportCommand the function may have different series, units and
            // equation, so the live arrays, the selected series and the equation inputs are read
            // from it again.
            FunctionImportCommand.Instance.Execute(new Tuple<AmFunction, AmFunction>(Function, SelectedImportableFunction));
            AvailableVerticalSeries =  Function.VerticalSeries.ToArray();
            SelectedVerticalSeries = AvailableVerticalSeries.FirstOrDefault();
            AvailableHorizontalUnits = UnitsConverter.GetAvailableUnitsForQuantity(Function.HorizontalSeries.Quantity, false);
            IsDefinedByListOfCoords = Function.IsDefinedByListOfCoords;
            Equation = Function.Equation;
            EquationFromValue = Function.EquationFrom;
            EquationToValue = Function.EquationTo;
            EquationSamplesCount = Function.EquationSamplesCount;

            // The pending axes settings are rebuilt from the imported series before the bound
            // properties are refreshed.
            setupNewProperties();
            UpdateAllProperties();
            graph.UpdateLines();
        }

        private bool applyImportFunctionCanExecute(object param)
        {
            // Requires a selected candidate from a non-empty list.
            return SelectedImportableFunction != null && this.AvailableImportableFunctions.Count > 0;
        }

        /// <summary>
        /// Execution of apply axes settings command
        /// </summary>
        /// <param name="param">parameter</param>
        private void applyAxesSettingsExecute(object param)
        {
            // An empty name only shows an error: nothing is pushed, neither the name nor any
            // series setting.
            if(String.IsNullOrEmpty(NewFunctionName))
            {
                RegularMessages.ErrorNameCannotBeEmpty(Function.Name, MessageDisplayType.Box);
                return;
            }
            // HorizotalSeries changes are saved in one command
            var history = new Tuple<AmFunction, object[], bool>(Function, new object[] { NewFunctionName, 1, NewHorizontalName, NewHorizontalUnit, NewHorizontalMustBeMonotone, NewHorizontalStandardRangesRule, NewHorizontalLimitRangesRule }, true);
            // Horizontal settings go as series index 1, together with the new function name;
            // FunctionUnitSwitchCommand uses 0 for the same series, so the two commands count
            // differently.
            FunctionSettingsEditCommand.Instance.Execute(history);

            // Every vertical series changes are saved in one command
            int i = 2;
            // Vertical series follow as indexes 2, 3, and so on in NewAvailableVerticalSeries
            // order, with the name slot set to null: three vertical series go as 2, 3 and 4.
            foreach (var vs in NewAvailableVerticalSeries)
            {
                var vsHistory = new Tuple<AmFunction, object[], bool>(Function, new object[] { null, i, vs.Name, vs.Unit, vs.MustBeMonotone, vs.StandardRangesRule, vs.LimitRangesRule }, true);
                FunctionSettingsEditCommand.Instance.Execute(vsHistory);
                i++;
            }

            AvailableVerticalSeries = Function.VerticalSeries.ToArray();
            // Reselected by the pending name, because the push may have renamed the series; no
            // match leaves SelectedVerticalSeries null.
            SelectedVerticalSeries = AvailableVerticalSeries.FirstOrDefault(fs => fs.Name == NewSelectedVerticalSeries.Name);
            // Unit lists are rebuilt for the pending quantities, which the settings command does
            // not receive.
            AvailableHorizontalUnits = UnitsConverter.GetAvailableUnitsForQuantity(NewHorizontalQuantity, false);
            AvailableVerticalUnits = UnitsConverter.GetAvailableUnitsForQuantity(NewVerticalQuantity, false);
            // Optional fill of rule fields
            newHorizontalSeries.StandardRangesRule = Function.HorizontalSeries.StandardRangesRule;
            newHorizontalSeries.LimitRangesRule = Function.HorizontalSeries.LimitRangesRule;
            for (int i2 = 0; i2 < Function.VerticalSeries.Count; i2++)
            {
                NewAvailableVerticalSeries[i2].StandardRangesRule = Function.VerticalSeries[i2].StandardRangesRule;
                NewAvailableVerticalSeries[i2].LimitRangesRule = Function.VerticalSeries[i2].LimitRangesRule;
            }
            // The grid rows are rebuilt, and the import candidates are listed again because they
            // are chosen by the function's series.
            setupFunctionRecords();
            setupImportableFunctions();
            CheckSimplicity();
            allFunctionRecords_PropertyChanged();
            graph.UpdateLabels();
            
            RaisePropertyChanged(() => NewHorizontalLimitRangesRule);
            RaisePropertyChanged(() => NewHorizontalStandardRangesRule);
            RaisePropertyChanged(() => NewVerticalLimitRangesRule);
            RaisePropertyChanged(() => NewVerticalStandardRangesRule);
            RaisePropertyChanged(() => HorizontalUnit);
            RaisePropertyChanged(() => VerticalUnit);
            RaisePropertyChanged(() => HorizontalUnitVisibility);
            RaisePropertyChanged(() => VerticalUnitVisibility);
            RaisePropertyChanged(() => AvailableHorizontalUnits);
            RaisePropertyChanged(() => AvailableVerticalUnits);
        }

        /// <summary>
        /// Execution of new equation command
        /// </summary>
        /// <param name="param">parameter</param>
        private void applyEquationExecute(object param)
        {
            // A null parameter, from the dialog button, asks for confirmation first; the
            // constructor passes a non-null value and skips it.
            if (param == null && System.Windows.Forms.MessageBox.Show("List of coords will be replaced by generated equation coords.\n" +
              " Are you sure you want it?", "Function coords will be lost",
              System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.OK)
                return;
            var command = new Tuple<AmFunction, string, string, string, int>(Function, Equation, EquationFromValue, EquationToValue, EquationSamplesCount);
            // The equation and its string bounds go to FunctionDefineByEquationCommand, which
            // replaces the coordinates; the grid is then rebuilt from the function.
            FunctionDefineByEquationCommand.Instance.Execute(command);
            setupFunctionRecords();
            allFunctionRecords_PropertyChanged();
            graph.UpdateLines();
            UpdateAllProperties();
        }

        /// <summary>
        /// Determines if new equation command can be executed.
        /// </summary>
        private bool applyEquationCanExecute(object param)
        {
            // No parsing happens here: blank or missing inputs only disable the command.
            return !String.IsNullOrWhiteSpace(Equation) && EquationSamplesCount > 0 && !String.IsNullOrWhiteSpace(EquationToValue) && !String.IsNullOrWhiteSpace(EquationFromValue);
        }
        #endregion

        #region Miscellaneous functions
        /// <summary>
        /// Set the parent materials of the function as modified.
        /// </summary>
        private void setParentMaterialsAsModified()
        {
            // Each parent material parameter's owning object is marked as modified.
            foreach (Material mat in Function.ParentMaterialParameters.Select(p => p.ParentObject))
            {
                mat.IsModified = true;
            }
        }

        /// <summary>
        /// Set values of constants at parent materials, when function is constant times another function.
        /// </summary>
        private void setFunctionConstants()
        {
            // While a command runs with a material template parameter, only material parameters
            // whose RefFunction equals that parameter's name are updated, in each distinct parent
            // material.
            if(ActiveState.ExecutingCommandParameter is TemplateParameter<Material>)
            {                  
                var parents = Function.ParentMaterials.Distinct();
                foreach(var parent in parents)
                {
                    string templParamName = (ActiveState.ExecutingCommandParameter as TemplateParameter<Material>).Name;
                    var p = parent.Parameters.Values.OfType<RealTemplateParameter<Material>>().FirstOrDefault(p2 => p2.RefFunction != null && p2.RefFunction == templParamName);
                    if(p != null)
                    {
                        var newValue = Function.FunctionConstant;
                        // Each time the unit is set first, then the value, on the matching real
                        // template parameter.
                        p.Unit = Function.FunctionConstantUnit;
                        p.SetValue(newValue);
                    }
                }
            }
            else
            {
                // Otherwise each parent material parameter looks up, in its own material, the real
                // parameter whose RefFunction names that parameter.
                foreach (var parent in Function.ParentMaterialParameters)
                {
                    string templParamName = parent.Name;
                    var p = parent.ParentObject.Parameters.Values.OfType<RealTemplateParameter<Material>>().FirstOrDefault(p2 => p2.RefFunction != null && p2.RefFunction == templParamName);
                    if (p != null)
                    {
                        var newValue = Function.FunctionConstant;
                        p.Unit = Function.FunctionConstantUnit;
                        p.SetValue(newValue);
                    }
                }
                // Cables in parent types take the constant as their maximum bond strength, but
                // only when this function is their bond-strength function.
                foreach (var parent in Function.ParentRETypes)
                {
                    GeometryCable cable = parent.GeometryCable;
                    if(cable != null && Function == cable.FunctionForBondStrength)
                    {
                        cable.MaxBondStrength = Function.FunctionConstant;
                        cable.MaxBondStrengthUnit = Function.FunctionConstantUnit;
                    }
                }
            }
        }

        /// <summary>
        /// Update numbering of function records in grid view
        /// </summary>
        private void updateRecordNumbers()
        {
            // Numbers are one-based and follow grid order; they match the row numbers used by the
            // insert, remove and move commands.
            int recordNumber = 1;
            foreach (AmFunctionRecord rec in FunctionRecords)
            {
                rec.RecordNumber = recordNumber;
                recordNumber++;
            }
        }

        /// <summary>
        /// Update FunctionRecords properties which are presented in grid view
        /// </summary>
        private void allFunctionRecords_PropertyChanged()
        {
            // Raised on every row so grid cells re-read their values, for example after a rebuild
            // or a change of selected vertical series.
            foreach (var rec in FunctionRecords)
            {
                rec.RaisePropertyChanged(() => rec.HorizontalValue);
                rec.RaisePropertyChanged(()=> rec.VerticalValue);
            }
        }

        /// <summary>
        /// Check if function is simple 
        /// </summary>
        public void CheckSimplicity()
        {
            Function.CheckSimplicity();
            // Lists the series that must be monotone but are not, with the horizontal series
            // first; the names are joined by commas without spaces.
            List<string> notSimple = Function.VerticalSeries.Where(fs => !fs.IsMonotone && fs.MustBeMonotone).Select(fs => fs.Name).ToList();
            if(Function.HorizontalSeries.MustBeMonotone && !Function.HorizontalSeries.IsMonotone)
                notSimple.Insert(0, Function.HorizontalSeries.Name);
            string resNames = String.Join(",", notSimple.ToArray());
            if(notSimple.Count > 0)
            {
                InfoText = resNames + " must have an increasing or decreasing order. ";
            }
            else
            {
                InfoText = String.Empty;
            }

            // Cells are refreshed after the check, so they can re-read whatever
            // Function.CheckSimplicity changed.
            allFunctionRecords_PropertyChanged();
        }

        /// <summary>
        /// OK_Execute function validates the series and stores the records in the Function.
        /// </summary>
        protected override void OKExecute()
        {
            // Only the first failing check is reported: monotonicity, then limit ranges, then
            // standard ranges.
            CheckSimplicity();
            bool CanOkExecute = false;
            // A monotonicity error blocks closing: base.OKExecute is not called and the dialog
            // stays open.
            if (!Function.IsMonotoneValid)
            {
                List<string> notMonotone = new List<string>();
                if(!Function.HorizontalSeries.IsMonotone && Function.HorizontalSeries.MustBeMonotone)
                {
                    notMonotone.Add(Function.HorizontalSeries.Name);
                }
                notMonotone.AddRange(Function.VerticalSeries.Where(vs => !vs.IsMonotone && vs.MustBeMonotone).Select(vs => vs.Name));
                System.Windows.Forms.MessageBox.Show((notMonotone.Count > 1 ? "These" : "This") + " series: " + ConvertHelper.ToStringSeparatedByComma(notMonotone.ToArray()) + " must be monotone (decreasing or increasing).", "Some series are not mononotone", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else if (!Function.IsLimitValid)
            {
                List<string> out_of_limit = new List<string>();
                if (!Function.HorizontalSeries.IsLimitValid)
                {
                    out_of_limit.Add(Function.HorizontalSeries.Name);
                }
                out_of_limit.AddRange(Function.VerticalSeries.Where(vs => !vs.IsLimitValid).Select(vs => vs.Name));
                System.Windows.Forms.MessageBox.Show((out_of_limit.Count > 1 ? "These" : "This") + " series: " + ConvertHelper.ToStringSeparatedByComma(out_of_limit.ToArray()) + (out_of_limit.Count > 1 ? " have" : " has") + " some coords out of limit ranges.", "Some series have coords out of limit ranges", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
            else if (!Function.IsStandardValid)
            {
                List<string> out_of_standard = new List<string>();
                if (!Function.HorizontalSeries.IsStandardValid)
                {
                    out_of_standard.Add(Function.HorizontalSeries.Name);
                }
                out_of_standard.AddRange(Function.VerticalSeries.Where(vs => !vs.IsStandardValid).Select(vs => vs.Name));
                if (System.Windows.Forms.MessageBox.Show((out_of_standard.Count > 1 ? "These" : "This") + " series: " + 
                    ConvertHelper.ToStringSeparatedByComma(out_of_standard.ToArray()) + (out_of_standard.Count > 1 ? " have" : " has") + 
                    " some coords out of standard ranges.\nAre you sure that are correct?", 
                    "Some series have coords out of standard ranges", System.Windows.Forms.MessageBoxButtons.OKCancel, 
                    System.Windows.Forms.MessageBoxIcon.Warning) 
                    == System.Windows.Forms.DialogResult.OK)
                {
                    CanOkExecute = true;
                }
            }
            else
            {
                CanOkExecute = true;
            }

            if (CanOkExecute)
            {
                // Only for functions multiplied by a constant, and before the records are
                // rewritten.
                if (Function.IsMultipliedByConstant)
                    setFunctionConstants();
                // The grid becomes the final data: every record is removed and the rows are added
                // back in grid order.
                Function.RemoveAllRecords();
                foreach (AmFunctionRecord rec in FunctionRecords)
                {
                    Function.AddRecord(rec.HorizontalValue, rec.VerticalValues);
                }
                // The base OK runs only after validation passed and the records are stored.
                base.OKExecute();
            }
        }

        /// <summary>
        /// Dispose this viewmodel, because of unsubscribing all events
        /// </summary>
        /// <param name="disposing">Disposing</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The base dispose runs first, then each row's ValueChanged handler and the
            // selection's CollectionChanged handler are removed.
            unregisterAllFunctionRecordHandlers();
            SelectedRecordNumbers.CollectionChanged -= SelectedRecordNumbers_CollectionChanged;
        }
        #endregion
        #endregion
    }
}
