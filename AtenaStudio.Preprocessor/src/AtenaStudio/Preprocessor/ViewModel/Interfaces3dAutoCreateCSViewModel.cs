/*
 * Backs the dialog that creates 3D interfaces automatically from pairs of surfaces held by the
 * singleton Interfaces3dAutoCreateCommand. Pairs is a local list rebuilt wholesale from the
 * command's tuple pairs after a selection change, an apply, a filter change or a restore, and each
 * rebuild refreshes the count label. Deleting a pair unselects its two surfaces and passes the
 * command the surfaces that remain selected. OK applies then exits, Apply only applies, and Cancel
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
    public class Interfaces3dAutoCreateCSViewModel : PreDialogViewModel
    {
        private Interfaces3dAutoCreateCommand _cadCommand;
        /// <summary>
        /// Row chosen in the list; the delete command runs only while it is non-null, so
        /// pairDeleteExecute can use it directly.
        /// </summary>
        private SurfacePairItem _selectedPair;

        public Interfaces3dAutoCreateCSViewModel()
        {
		_cadCommand = Interfaces3dAutoCreateCommand.Instance;
            // Filled once from the filter enum's values and never re-raised, so it is set before
            // the view binds.
            AvailableFilters = HelperFunctions.GetValuesOfEnum<InterfacesAutoCreateGeometryFilter>();

            Pairs = new ObservableCollection<SurfacePairItem>();
            setupSurfacePairs();

            PairDeleteCommand = new RelayCommand(pairDeleteExecute, param => SelectedPair != null);
            RestorePairsCommand = new RelayCommand(restorePairsExecute);

            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
        }

        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            setupSurfacePairs();
        }

        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            setupSurfacePairs();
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

                    // The command's surface pairs are recomputed for the new filter first, and
                    // only then mirrored into the local list.
                    _cadCommand.SetupSurfacePairs();

                    setupSurfacePairs();

                    RaisePropertyChanged(() => Filter);
                }
            }
        }

        public string SurfacePairsLabel
        {
            // The count comes from the local list, so two pairs give "Surface pairs (2)"; it is
            // refreshed after each rebuild and delete.
            get { return string.Format("Surface pairs ({0})", Pairs.Count); }
        }

        public InterfacesAutoCreateGeometryFilter[] AvailableFilters
        {
            get;
            private set;
        }

        public ObservableCollection<SurfacePairItem> Pairs
        {
            get;
            private set;
        }

        public SurfacePairItem SelectedPair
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
        /// Read-only wrapper around one command tuple: Item1 becomes FirstSurface and Item2 becomes
        /// SecondSurface.
        /// </summary>
        public class SurfacePairItem
        {
            public SurfacePairItem(GmSurface surface1, GmSurface surface2)
            {
                FirstSurface = surface1;
                SecondSurface = surface2;
            }

            public GmSurface FirstSurface { get; private set; }

            public GmSurface SecondSurface { get; private set; }
        }

        private void setupSurfacePairs()
        {
            // Cleared before refilling so repeated events never duplicate rows; with no command
            // pairs, the label reads "Surface pairs (0)".
            Pairs.Clear();

            foreach (var surfacePair in _cadCommand.Pairs)
            {
                Pairs.Add(new SurfacePairItem(surfacePair.Item1, surfacePair.Item2));
            }

            RaisePropertyChanged(() => SurfacePairsLabel);
        }

        private void pairDeleteExecute(object param)
        {
            // DontReactOnSelectionChange stays true only while the two surfaces are unselected and
            // is reset before ProcessSurfaces reads the surfaces still selected in DataCenter.
            _cadCommand.DontReactOnSelectionChange = true;
            SelectedPair.FirstSurface.Unselect();
            SelectedPair.SecondSurface.Unselect();
            _cadCommand.DontReactOnSelectionChange = false;

            // Only the local row is removed; the command is given only the current surface
            // selection below.
            Pairs.Remove(SelectedPair);

            _cadCommand.ProcessSurfaces(DataCenter.Instance.SelectedGmSurfaces);

            RaisePropertyChanged(() => SurfacePairsLabel);
        }

        private void restorePairsExecute(object param)
        {
            // Same order as the Filter setter: the command recomputes its pairs, then the list
            // mirrors them.
            _cadCommand.SetupSurfacePairs();
            setupSurfacePairs();
        }

        protected override void Dispose(bool dispose)
        {
            // Removes the two handlers the constructor added, so a disposed instance no longer
            // rebuilds its list.
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;

            base.Dispose(dispose);
        }
    }
}
