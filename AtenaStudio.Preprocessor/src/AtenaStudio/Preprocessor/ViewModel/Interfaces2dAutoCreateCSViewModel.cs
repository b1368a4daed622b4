/*
 * Backs the dialog that creates 2D interfaces automatically from pairs of curves held by the
 * singleton Interfaces2dAutoCreateCommand. Pairs is a local list rebuilt wholesale from the
 * command's tuple pairs after a selection change, an apply, a filter change or a restore, and each
 * rebuild refreshes the count label. Deleting a pair unselects its two curves and hands the
 * command the curves that remain selected. OK applies then exits, Apply only applies, and Cancel
 * only exits.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class Interfaces2dAutoCreateCSViewModel : PreDialogViewModel
    {
        private Interfaces2dAutoCreateCommand _cadCommand;
        /// <summary>
        /// Row chosen in the list; the delete command's CanExecute requires it to be non-null,
        /// which lets pairDeleteExecute dereference it.
        /// </summary>
        private CurvePairItem _selectedPair;

        public Interfaces2dAutoCreateCSViewModel()
        {
		_cadCommand = Interfaces2dAutoCreateCommand.Instance;
            // Filled once from the filter enum's values; no change notification follows, so it
            // must be set before binding.
            AvailableFilters = HelperFunctions.GetValuesOfEnum<InterfacesAutoCreateGeometryFilter>();

            Pairs = new ObservableCollection<CurvePairItem>();
            setupCurvePairs();

            PairDeleteCommand = new RelayCommand(pairDeleteExecute, param => SelectedPair != null);
            RestorePairsCommand = new RelayCommand(restorePairsExecute);

            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
        }

        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            setupCurvePairs();
        }

        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            setupCurvePairs();
        }

        protected override void OKExecute()
        {
            _cadCommand.Apply();
		_cadCommand.Exit();

            base.OKExecute();
        }

        protected override void ApplyExecute()
        {
            _cadCommand.Apply();

            base.ApplyExecute();
        }

        protected override void CancelExecute()
        {
		_cadCommand.Exit();

            base.CancelExecute();
        }

        public InterfacesAutoCreateGeometryFilter Filter
        {
            get { return _cadCommand.Filter; }
            set
            {
                if (_cadCommand.Filter != value)
                {
                    _cadCommand.Filter = value;

                    // The command recomputes its pairs for the new filter before the local list is
                    // rebuilt from them; reversing the two calls would show pairs from the old
                    // filter.
                    _cadCommand.SetupCurvePairs();

                    setupCurvePairs();

                    RaisePropertyChanged(() => Filter);
                }
            }
        }

        public string CurvePairsLabel
        {
            // The count comes from the local list, so three pairs give "Curve pairs (3)"; it is
            // re-raised after every rebuild and delete.
            get { return string.Format("Curve pairs ({0})", Pairs.Count); }
        }

        public InterfacesAutoCreateGeometryFilter[] AvailableFilters
        {
            get;
            private set;
        }

        public ObservableCollection<CurvePairItem> Pairs
        {
            get;
            private set;
        }

        public CurvePairItem SelectedPair
        {
            get { return _selectedPair; }
            set
            {
                if (_selectedPair != value)
                {
                    _selectedPair = value;
                    RaisePropertyChanged(() => SelectedPair);
                }
            }
        }

        public RelayCommand PairDeleteCommand
        {
            get;
            private set;
        }

        public RelayCommand RestorePairsCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Read-only wrapper around one command tuple: Item1 becomes FirstCurve and Item2 becomes
        /// SecondCurve.
        /// </summary>
        public class CurvePairItem
        {
            public CurvePairItem(GmCurve curve1, GmCurve curve2)
            {
                FirstCurve = curve1;
                SecondCurve = curve2;
            }

            public GmCurve FirstCurve { get; private set; }

            public GmCurve SecondCurve { get; private set; }
        }

        private void setupCurvePairs()
        {
            // Clearing first keeps repeated events from duplicating rows; an empty command list
            // leaves "Curve pairs (0)".
            Pairs.Clear();

            foreach (var curvePair in _cadCommand.Pairs)
            {
                Pairs.Add(new CurvePairItem(curvePair.Item1, curvePair.Item2));
            }

            RaisePropertyChanged(() => CurvePairsLabel);
        }

        private void pairDeleteExecute(object param)
        {
            // The flag is true only around the two Unselect calls and is false again before
            // ProcessCurves runs on the curves still selected in DataCenter.
            _cadCommand.DontReactOnSelectionChange = true;
            SelectedPair.FirstCurve.Unselect();
            SelectedPair.SecondCurve.Unselect();
            _cadCommand.DontReactOnSelectionChange = false;

            // Only the local row is removed here; the command itself is given just the current
            // curve selection below.
            Pairs.Remove(SelectedPair);

            _cadCommand.ProcessCurves(DataCenter.Instance.SelectedGmCurves);

            RaisePropertyChanged(() => CurvePairsLabel);
        }

        private void restorePairsExecute(object param)
        {
            // The command recomputes its pairs before the local list mirrors them, the same order
            // as in the Filter setter.
            _cadCommand.SetupCurvePairs();
            setupCurvePairs();
        }

        protected override void Dispose(bool dispose)
        {
            // Detaches the two handlers added in the constructor, so later selection changes and
            // applies no longer rebuild this list.
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;

            base.Dispose(dispose);
        }
    }
}
