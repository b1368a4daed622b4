/*
 * Builds the confirmation dialog for deleting the current selection, using
 * EntitiesDeleteHelper_New to work out every dependent entity that would go with it. It exposes
 * that group to bindings as ID-sorted lists, counts, texts and Collapsed/Visible flags, and lets
 * the user preview the viewports in three modes. The shared EntitiesDeleteCommand singleton holds
 * the group and the include-lower/higher flags. This class reads them through and never keeps its
 * own copies. On construction the group is computed first, then the visibility of DataCenter
 * entities is snapshotted, so any preview can later be undone from that snapshot. AskToDelete
 * turns the same group into a text prompt that also lists undeletable entities with their reasons.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Dialog view model whose OK, Apply and Cancel actions drive EntitiesDeleteCommand.Instance.
    /// Its preview commands temporarily change entity visibility in DataCenter, and that visibility
    /// is put back from savedEntitiesVisibility.
    /// </summary>
    public class EntitiesDeleteCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Passed as maxValuesLength to each ToStringSeparatedByComma call here, so every ID list
        /// in the bound texts and in the prompt uses the same cap.
        /// </summary>
        public const int maxIdsLength = 12;

        #region Fields

        /// <summary>
        /// Current preview mode. The three font-weight properties read it, and
        /// showGeometryAccordingToIncludeLowerHigherGeometry reads it to re-apply the same preview
        /// after the group changes.
        /// </summary>
        private EntitiesDeleteShowMethods _showMethod;
        /// <summary>
        /// Set to the singleton in the constructor. Group, CanDeleteLowerEntities and
        /// CanDeleteHigherEntities all read and write this object, so state set in an earlier
        /// dialog instance stays on it.
        /// </summary>
        private EntitiesDeleteCommand _command;

        /// <summary>
        /// Backing fields for the four preview buttons. Each is created once in the constructor and
        /// wraps one private execute method.
        /// </summary>
        private RelayCommand _showSelectedEntitiesCommand;
        private RelayCommand _showEntitiesToDeleteCommand;
        private RelayCommand _showEntitiesAfterDeletionCommand;
        private RelayCommand _restoreOriginalShowCommand;

        #endregion //Fields

        #region Methods

        /// <summary>
        /// Formats nested interval load cases as one string: each task becomes "(taskId: (...))"
        /// around its intervals, and each interval becomes "(intervalId: (load case ids))". For
        /// example, task 3 holding interval 5 with load cases 1 and 2 gives "(5: (1 and 2
        /// comma-joined))" wrapped inside "(3: (...))". Tasks and intervals come out in dictionary
        /// enumeration order, not sorted by Id. This differs from IntervalLoadCasesToDeleteText,
        /// which sorts tasks and emits one flat entry per task/interval pair.
        /// </summary>
        public static string GetIntervalsToDeleteText(EntitiesGroup _group)
        {
            // A null or empty dictionary yields null rather than an empty string, so callers must
            // handle null.
            if (_group.IntervalLoadCases == null || _group.IntervalLoadCases.Count == 0) return null;

            // values
            //  task id (interval id (load case ids))
            List<string> listTask = new List<string>();
            // Each key is a task, and its value maps each interval of that task to the interval
            // load cases to be deleted.
            foreach (KeyValuePair<AmTask, Dictionary<AmInterval, List<AmIntervalLoadCase>>> task in _group.IntervalLoadCases)
            {
                List<string> listInterval = new List<string>();
                foreach (var interval in task.Value)
                {
                    // Innermost level: the load case Ids of one interval, capped at maxIdsLength
                    // values.
                    string intervalString = $"({interval.Key.Id}: ({ConvertHelper.ToStringSeparatedByComma(interval.Value.Select(ilc => ilc.Id).ToArray(), maxValuesLength: maxIdsLength)}))";
                    listInterval.Add(intervalString);
                }
                // Middle level: the interval strings of one task are joined under the same cap, so
                // the cap applies separately at each of the three nesting levels.
                string taskString = $"({task.Key.Id}: ({ConvertHelper.ToStringSeparatedByComma(listInterval.ToArray(), maxValuesLength: maxIdsLength)}))";
                listTask.Add(taskString);
            }
            // Outer level: the task strings are joined, again capped at maxIdsLength.
            return ConvertHelper.ToStringSeparatedByComma(listTask.ToArray(), maxValuesLength: maxIdsLength);
        }

        /// <summary>
        /// Visibility snapshot keyed by entity object. saveEntitiesVisibility clears and refills
        /// it. restoreEntitiesVisibility reads it and writes each value back through the DataCenter
        /// collection looked up by the key's Id.
        /// </summary>
        private Dictionary<IProjectEntity, bool> savedEntitiesVisibility = new Dictionary<IProjectEntity, bool>();

        #endregion //Methods

        #region Constructors

        /// <summary>
        /// The order matters. RefreshEntitiesToDelete builds the group from the flags currently on
        /// the singleton command. SaveState, which is overridden below, then snapshots visibility
        /// before any preview button can change it.
        /// </summary>
        public EntitiesDeleteCSViewModel()
        {
            _command = EntitiesDeleteCommand.Instance;
            _showSelectedEntitiesCommand = new RelayCommand(showSelectedEntitiesExecute);
            _showEntitiesToDeleteCommand = new RelayCommand(showEntitiesToDeleteExecute);
            _showEntitiesAfterDeletionCommand = new RelayCommand(showEntitiesAfterDeletionExecute);
            _restoreOriginalShowCommand = new RelayCommand(restoreOriginalShowExecute);
            // Starting in OriginalView means a later change to the lower/higher flags does not
            // switch on any preview until the user picks one.
            _showMethod = EntitiesDeleteShowMethods.OriginalView;
            RefreshEntitiesToDelete();
            SaveState();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The setter acts only on a real change. It raises notifications for the three font-weight
        /// properties, which derive from the mode, but not for ShowMethod itself.
        /// </summary>
        public EntitiesDeleteShowMethods ShowMethod
        {
            get { return _showMethod; }
            set
            {
                if (_showMethod != value)
                {
                    _showMethod = value;
                    RaisePropertyChanged("EntitiesToDeleteFontWeight");
                    RaisePropertyChanged("SelectedEntitiesFontWeight");
                    RaisePropertyChanged("RemainingEntitiesFontWeight");
                }
            }
        }

        /// <summary>
        /// Read-through to the command's group, which RefreshEntitiesToDelete replaces. Every list,
        /// count, text and visibility getter below reads it fresh, so bindings see a new group only
        /// after the notifications raised there.
        /// </summary>
        public EntitiesGroup Group
        {
            get { return _command.Group; }
        }

        /// <summary>
        /// Changing the flag runs in this order. First the previous preview is undone without a
        /// redraw, so entities shown or hidden for the old group are reset. Then the group is
        /// recomputed from the new flag. Then the active preview mode is re-applied to the new
        /// group, which redraws, and finally the change is announced.
        /// </summary>
        public bool CanDeleteLowerEntities
        {
            get { return _command.CanDeleteLowerEntities; }
            set
            {
                if (_command.CanDeleteLowerEntities != value)
                {
                    _command.CanDeleteLowerEntities = value;
                    restoreEntitiesVisibility(false);
                    RefreshEntitiesToDelete();
                    showGeometryAccordingToIncludeLowerHigherGeometry();
                    RaisePropertyChanged("CanDeleteLowerEntities");
                }
            }
        }

        /// <summary>
        /// Same sequence as CanDeleteLowerEntities: restore the snapshot without a redraw, rebuild
        /// the group, re-apply the current preview, notify.
        /// </summary>
        public bool CanDeleteHigherEntities
        {
            get { return _command.CanDeleteHigherEntities; }
            set
            {
                if (_command.CanDeleteHigherEntities != value)
                {
                    _command.CanDeleteHigherEntities = value;
                    restoreEntitiesVisibility(false);
                    RefreshEntitiesToDelete();
                    showGeometryAccordingToIncludeLowerHigherGeometry();
                    RaisePropertyChanged("CanDeleteHigherEntities");
                }
            }
        }

        /// <summary>
        /// This font weight and the two below return SemiBold only for the property that matches
        /// the current ShowMethod. This highlights the active preview button, and none is
        /// highlighted in OriginalView.
        /// </summary>
        public FontWeight EntitiesToDeleteFontWeight { get { return _showMethod == EntitiesDeleteShowMethods.GeometryToDelete ? FontWeights.SemiBold : FontWeights.Normal; } }

        public FontWeight SelectedEntitiesFontWeight { get { return _showMethod == EntitiesDeleteShowMethods.OnlySelected ? FontWeights.SemiBold : FontWeights.Normal; } }

        public FontWeight RemainingEntitiesFontWeight { get { return _showMethod == EntitiesDeleteShowMethods.RemainingGeometry ? FontWeights.SemiBold : FontWeights.Normal; } }


        /// <summary>
        /// The four preview commands are exposed as ICommand for binding. Their RelayCommand
        /// instances are fixed for the lifetime of the view model.
        /// </summary>
        public ICommand ShowSelectedEntitiesCommand
        {
            get { return _showSelectedEntitiesCommand; }
        }

        public ICommand ShowEntitiesToDeleteCommand
        {
            get { return _showEntitiesToDeleteCommand; }
        }

        public ICommand ShowEntitiesAfterDeletionCommand
        {
            get { return _showEntitiesAfterDeletionCommand; }
        }

        public ICommand RestoreOriginalShowCommand
        {
            get { return _restoreOriginalShowCommand; }
        }


        /// <summary>
        /// Total taken from the group's own EntitiesCount. AskToDelete also uses that value to
        /// choose between a question and an information box.
        /// </summary>
        public int TotalCountToDelete
        {
            get { return Group.EntitiesCount; }
        }

        /// <summary>
        /// This getter and the list getters below share one rule: a null collection in the group
        /// stays null, otherwise the items are returned ordered by Id. OrderBy is deferred, so the
        /// sort runs each time a binding enumerates the result.
        /// </summary>
        public IEnumerable<GmPoint> PointsToDelete
        {
            get
            {   
                if (Group.Points == null) return null;
                return Group.Points.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<GmCurve> CurvesToDelete
        {
            get
            {
                if (Group.Curves == null) return null;
                return Group.Curves.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<GmSurface> SurfacesToDelete
        {
            get
            {
                if (Group.Surfaces == null) return null;
                return Group.Surfaces.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<GmSolid> SolidsToDelete
        {
            get
            {
                if (Group.Solids == null) return null;
                return Group.Solids.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<GmInterface2d> Interfaces2dToDelete
        {
            get
            {
                if (Group.Interfaces2d == null) return null;
                return Group.Interfaces2d.OrderBy(i => i.Id);
            }
        }

        public IEnumerable<GmInterface3d> Interfaces3dToDelete
        {
            get
            {
                if (Group.Interfaces3d == null) return null;
                return Group.Interfaces3d.OrderBy(i => i.Id);
            }
        }

        public IEnumerable<Profile> ProfilesToDelete
        {
            get
            {
                if (Group.Profiles == null) return null;
                return Group.Profiles.OrderBy(e => e.Id);
            }
        }

        /// <summary>
        /// The four element-type lists are all filtered by runtime type from the single
        /// ElementTypes collection. A null collection gives null for all four.
        /// </summary>
        public IEnumerable<BEType> BETypesToDelete
        {
            get
            {
                if (Group.ElementTypes == null) return null;
                return Group.ElementTypes.OfType<BEType>().OrderBy(e => e.Id);
            }
        }

        public IEnumerable<REType> RETypesToDelete
        {
            get
            {
                if (Group.ElementTypes == null) return null;
                return Group.ElementTypes.OfType<REType>().OrderBy(e => e.Id);
            }
        }

        public IEnumerable<SpringType> SpringTypesToDelete
        {
            get
            {
                if (Group.ElementTypes == null) return null;
                return Group.ElementTypes.OfType<SpringType>().OrderBy(e => e.Id);
            }
        }

        public IEnumerable<InterfaceType> InterfaceTypesToDelete
        {
            get
            {
                if (Group.ElementTypes == null) return null;
                return Group.ElementTypes.OfType<InterfaceType>().OrderBy(e => e.Id);
            }
        }

        public IEnumerable<Material> MaterialsToDelete
        {
            get
            {
                if (Group.Materials == null) return null;
                return Group.Materials.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<AmFunction> FunctionsToDelete
        {
            get
            {
                if (Group.Functions == null) return null;
                return Group.Functions.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<AmLoadCase> LoadCasesToDelete
        {
            get
            {
                if (Group.LoadCases == null) return null;
                return Group.LoadCases.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<AmCondition> ConditionsToDelete
        {
            get
            {
                if (Group.BoundaryConditions == null) return null;
                return Group.BoundaryConditions.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<AmMonitor> MonitorsToDelete
        {
            get
            {
                if (Group.Monitors == null) return null;
                return Group.Monitors.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<AmSelection> SelectionsToDelete
        {
            get
            {
                if (Group.Selections == null) return null;
                return Group.Selections.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<AmTask> TasksToDelete
        {
            get
            {
                if (Group.Tasks == null) return null;
                return Group.Tasks.OrderBy(e => e.Id);
            }
        }

        /// <summary>
        /// Backed by Group.SolutionParameters, not a collection named Parameters.
        /// </summary>
        public IEnumerable<AmParameters> ParametersToDelete
        {
            get
            {
                if (Group.SolutionParameters == null) return null;
                return Group.SolutionParameters.OrderBy(e => e.Id);
            }
        }

        public IEnumerable<FEMeshSizeParams> FEMeshSizeParamsToDelete
        {
            get
            {
                if (Group.FEMeshSizeParameters == null) return null;
                return Group.FEMeshSizeParameters.OrderBy(fp => fp.Id);
            }
        }

        public IEnumerable<FEMeshTypeParams> FEMeshTypeParamsToDelete
        {
            get
            {
                if (Group.FEMeshTypeParameters == null) return null;
                return Group.FEMeshTypeParameters.OrderBy(fp => fp.Id);
            }
        }

        public IEnumerable<FEMeshAdvancedParams> FEMeshAdvancedParamsToDelete
        {
            get
            {
                if (Group.FEMeshAdvancedParameters == null) return null;
                return Group.FEMeshAdvancedParameters.OrderBy(fp => fp.Id);
            }
        }

        public IEnumerable<FEMeshExtrusionParams> FEMeshExtrusionParamsToDelete
        {
            get
            {
                if (Group.FEMeshExtrusionParameters == null) return null;
                return Group.FEMeshExtrusionParameters.OrderBy(fp => fp.Id);
            }
        }

        public IEnumerable<AmConstructionProcess> ConstructionProcessesToDelete
        {
            get
            {
                if (Group.ConstructionProcesses == null) return null;
                return Group.ConstructionProcesses.OrderBy(fp => fp.Id);
            }
        }

        /// <summary>
        /// Both interval counts come from counters on the group rather than from counting the
        /// dictionaries here.
        /// </summary>
        public int IntervalsToDeleteCount { get { return Group.IntervalsCount; } }

        public int IntervalLoadCasesToDeleteCount { get { return Group.IntervalLoadCasesCount; } }

        /// <summary>
        /// Builds one "(taskId/intervalIds)" entry per task, with tasks ordered by Id and interval
        /// Ids in stored order, then joins the entries. For example, task 2 with intervals 4 and 7
        /// gives "(2/" followed by 4 and 7 comma-joined and then ")". It returns null when the
        /// dictionary is null or empty. It returns an empty string when every task's interval list
        /// is null.
        /// </summary>
        public String IntervalsToDeleteText
        {
            get
            {
                if (Group.Intervals == null || Group.Intervals.Count == 0) return null;

                // values
                //  task id/interval oids
                List<string> listTask = new List<string>();
                // Sorting the dictionary pairs by task Id keeps the entries in a stable order for
                // display.
                foreach (KeyValuePair<AmTask, List<AmInterval>> task in Group.Intervals.OrderBy(i => i.Key.Id))
                {
                    // Tasks with a null interval list are skipped instead of producing an empty
                    // entry.
                    if (task.Value != null)
                    {
                        string taskString = $"({task.Key.Id}/{ConvertHelper.ToStringSeparatedByComma(task.Value.Select(inter => inter.Id).ToArray(), maxValuesLength: maxIdsLength)})";
                        listTask.Add(taskString);
                    }
                }
                // Distinguishes "nothing to show" (empty string) from "no interval data at all"
                // (the null returned above).
                if (listTask.Count > 0)
                {
                    return ConvertHelper.ToStringSeparatedByComma(listTask.ToArray(), maxValuesLength: maxIdsLength);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Produces one flat "(taskId/intervalId/loadCaseIds)" entry per task/interval pair, with
        /// tasks ordered by Id. For example, task 1 with interval 3 holding load cases 5 and 6 and
        /// interval 4 holding load case 8 yields two entries, "(1/3/…)" and "(1/4/…)", with the
        /// load case Ids comma-joined. Null and empty results follow the same rules as
        /// IntervalsToDeleteText.
        /// </summary>
        public String IntervalLoadCasesToDeleteText
        {
            get
            {
                if (Group.IntervalLoadCases == null || Group.IntervalLoadCases.Count == 0) return null;

                // values
                //  task id/interval id/ load case ids
                List<string> listTask = new List<string>();
                // Only tasks are sorted. Intervals inside a task keep the dictionary's enumeration
                // order.
                foreach (KeyValuePair<AmTask, Dictionary<AmInterval, List<AmIntervalLoadCase>>> task in Group.IntervalLoadCases.OrderBy(s => s.Key.Id))
                {
                    if (task.Value != null)
                    {
                        foreach (var interval in task.Value)
                        {
                            // Intervals whose load-case list is null are skipped, so a task can
                            // end up contributing no entries.
                            if (interval.Value != null)
                            {
                                string taskString = $"({task.Key.Id}/{interval.Key.Id}/{ConvertHelper.ToStringSeparatedByComma(interval.Value.Select(lc => lc.Id).ToArray(), maxValuesLength: maxIdsLength)})";
                                listTask.Add(taskString);
                            }
                        }
                    }
                }
                if (listTask.Count > 0)
                {
                    return ConvertHelper.ToStringSeparatedByComma(listTask.ToArray(), maxValuesLength: maxIdsLength);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public IEnumerable<GlobalParameter> GlobalParametersToDelete
        {
            get
            {
                if (Group.GlobalParameters == null) return null;
                return Group.GlobalParameters.OrderBy(e => e.Id);
            }
        }

        /// <summary>
        /// Unlike the list getters, the count getters map a null collection to 0, so bindings
        /// always receive a number.
        /// </summary>
        public int GlobalParametersToDeleteCount
        {
            get
            {
                if (Group.GlobalParameters == null) return 0;
                return Group.GlobalParameters.Count;
            }
        }

        public int ConstructionProcessesToDeleteCount
        {
            get
            {
                if (Group.ConstructionProcesses == null) return 0;
                return Group.ConstructionProcesses.Count;
            }
        }

        /// <summary>
        /// This flag and the visibility flags below return Collapsed when the collection is null or
        /// empty, so empty sections take no layout space. Otherwise they return Visible.
        /// </summary>
        public Visibility PointsToDeleteVisibility
        {
            get
            {
                if (Group.Points == null || Group.Points.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility CurvesToDeleteVisibility
        {
            get
            {
                if (Group.Curves == null || Group.Curves.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility SurfacesToDeleteVisibility
        {
            get
            {
                if (Group.Surfaces == null || Group.Surfaces.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility SolidsToDeleteVisibility
        {
            get
            {
                if (Group.Solids == null || Group.Solids.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility Interfaces2dToDeleteVisibility
        {
            get
            {
                if (Group.Interfaces2d == null || Group.Interfaces2d.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility Interfaces3dToDeleteVisibility
        {
            get
            {
                if (Group.Interfaces3d == null || Group.Interfaces3d.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ProfilesToDeleteVisibility
        {
            get
            {
                if (Group.Profiles == null || Group.Profiles.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility MaterialsToDeleteVisibility
        {
            get
            {
                if (Group.Materials == null || Group.Materials.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility FunctionsToDeleteVisibility
        {
            get
            {
                if (Group.Functions == null || Group.Functions.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// OfType followed by Count enumerates the whole ElementTypes collection on each read, and
        /// the same happens for the other three element-type flags.
        /// </summary>
        public Visibility BETypesToDeleteVisibility
        {
            get
            {
                if (Group.ElementTypes == null || Group.ElementTypes.OfType<BEType>().Count() <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility RETypesToDeleteVisibility
        {
            get
            {
                if (Group.ElementTypes == null || Group.ElementTypes.OfType<REType>().Count() <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility SpringTypesToDeleteVisibility
        {
            get
            {
                if (Group.ElementTypes == null || Group.ElementTypes.OfType<SpringType>().Count() <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility InterfaceTypesToDeleteVisibility
        {
            get
            {
                if (Group.ElementTypes == null || Group.ElementTypes.OfType<InterfaceType>().Count() <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility LoadCasesToDeleteVisibility
        {
            get
            {
                if (Group.LoadCases == null || Group.LoadCases.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ConditionsToDeleteVisibility
        {
            get
            {
                if (Group.BoundaryConditions == null || Group.BoundaryConditions.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility MonitorsToDeleteVisibility
        {
            get
            {
                if (Group.Monitors == null || Group.Monitors.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility SelectionsToDeleteVisibility
        {
            get
            {
                if (Group.Selections == null || Group.Selections.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ParametersToDeleteVisibility
        {
            get
            {
                if (Group.SolutionParameters == null || Group.SolutionParameters.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility TasksToDeleteVisibility
        {
            get
            {
                if (Group.Tasks == null || Group.Tasks.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Interval visibility uses the group's counter, which is the same value
        /// IntervalsToDeleteCount reports, instead of a null check on the dictionary.
        /// </summary>
        public Visibility IntervalsToDeleteVisibility
        {
            get
            {
                if (Group.IntervalsCount <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility IntervalLoadCasesToDeleteVisibility
        {
            get
            {
                if (Group.IntervalLoadCasesCount <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility GlobalParametersToDeleteVisibility
        {
            get
            {
                if (Group.GlobalParameters == null || Group.GlobalParameters.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility FEMeshSizeParamsToDeleteVisibility
        {
            get
            {
                if (Group.FEMeshSizeParameters == null || Group.FEMeshSizeParameters.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility FEMeshTypeParamsToDeleteVisibility
        {
            get
            {
                if (Group.FEMeshTypeParameters == null || Group.FEMeshTypeParameters.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility FEMeshAdvancedParamsToDeleteVisibility
        {
            get
            {
                if (Group.FEMeshAdvancedParameters == null || Group.FEMeshAdvancedParameters.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility FEMeshExtrusionParamsToDeleteVisibility
        {
            get
            {
                if (Group.FEMeshExtrusionParameters == null || Group.FEMeshExtrusionParameters.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ConstructionProcessesToDeleteVisibility
        {
            get
            {
                if (Group.ConstructionProcesses == null || Group.ConstructionProcesses.Count <= 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        #endregion //Properties

        #region Events

        /// <summary>
        /// Deletion is applied first. Only when ExecuteSuccess is true is the command exited and
        /// the base OK handler run. On failure the dialog stays open and the command remains
        /// active.
        /// </summary>
        protected override void OKExecute()
        {
            _command.Apply();
            if (_command.ExecuteSuccess == true)
            {
                _command.Exit();
                base.OKExecute();
            }
        }

        /// <summary>
        /// Unlike OK, Apply does not call Exit, so the command stays active for further use of the
        /// dialog. The base Apply runs only after a successful execution.
        /// </summary>
        protected override void ApplyExecute()
        {
            _command.Apply();
            if (_command.ExecuteSuccess == true)
            {
                base.ApplyExecute();
            }
        }

        /// <summary>
        /// The visibility snapshot is taken before the base state is saved.
        /// </summary>
        public override void SaveState()
        {
            saveEntitiesVisibility();
            base.SaveState();
        }
        /// <summary>
        /// The snapshot is restored with a redraw. The mode is then reset to OriginalView, which
        /// also updates the font weights, before the base state is restored.
        /// </summary>
        public override void RestoreState()
        {
            restoreEntitiesVisibility();
            ShowMethod = EntitiesDeleteShowMethods.OriginalView;
            base.RestoreState();
        }

        /// <summary>
        /// Cancel exits the command without calling Apply, so nothing is deleted on this path.
        /// </summary>
        protected override void CancelExecute()
        {
            _command.Exit();
            base.CancelExecute();
        }

        /// <summary>
        /// Preview mode that shows only the selected entities, delegated to
        /// DataCenter.ShowOnlySelectedEntities.
        /// </summary>
        private void showSelectedEntitiesExecute(object param)
        {
            ShowMethod = EntitiesDeleteShowMethods.OnlySelected;

            // Redraws are suspended while visibility changes in bulk, then one RedrawAllViewports
            // runs at the end instead of one redraw per change.
            ActiveState.CanRedrawViewports = false;
            DataCenter.Instance.ShowOnlySelectedEntities();
            ActiveState.CanRedrawViewports = true;
            PreWindowManager.Instance.RedrawAllViewports();
        }

        /// <summary>
        /// Preview of what will be removed. Everything is hidden, then the members of the group are
        /// made visible again. Points and curves are limited to unlocked entities that are visible
        /// in their collection, and surfaces and solids to unlocked ones. These are the same
        /// filters saveEntitiesVisibility uses, so the entities touched here are among those in the
        /// snapshot.
        /// </summary>
        private void showEntitiesToDeleteExecute(object param)
        {
            ShowMethod = EntitiesDeleteShowMethods.GeometryToDelete;

            ActiveState.CanRedrawViewports = false;
            // Hiding everything first leaves only the group's members visible once the calls below
            // have run.
            DataCenter.Instance.HideAll();

            // Set visible property
            Group.Points?.Where(p => !p.IsLocked && p.IsVisibleInCollection).ToList().ForEach(p => p.SetVisible(true));
            // The ?. operator skips categories whose collection in the group is null. ToList is
            // needed because Where yields a sequence, and ForEach is called on the list.
            Group.Curves?.Where(p => !p.IsLocked && p.IsVisibleInCollection).ToList().ForEach(c => c.SetVisible(true));
            Group.Surfaces?.Where(p => !p.IsLocked).ToList().ForEach(s => s.SetVisible(true));
            Group.Solids?.Where(p => !p.IsLocked).ToList().ForEach(s => s.SetVisible(true));
            Group.Interfaces2d?.ForEach(i => i.SetVisible(true));
            Group.Interfaces3d?.ForEach(i => i.SetVisible(true));
            Group.ElementTypes?.ForEach(et => et.SetVisible(true));
            Group.Materials?.ForEach(m => m.SetVisible(true));
            Group.LoadCases?.ForEach(lc => lc.SetVisible(true));
            Group.BoundaryConditions?.ForEach(c => c.SetVisible(true));
            Group.Monitors?.ForEach(m => m.SetVisible(true));
            Group.Selections?.ForEach(m => m.SetVisible(true));
            Group.FEMeshSizeParameters?.ForEach(fp => fp.SetVisible(true));
            Group.FEMeshTypeParameters?.ForEach(fp => fp.SetVisible(true));
            Group.FEMeshAdvancedParameters?.ForEach(fp => fp.SetVisible(true));
            Group.FEMeshExtrusionParameters?.ForEach(fp => fp.SetVisible(true));
            ActiveState.CanRedrawViewports = true;

            PreWindowManager.Instance.RedrawAllViewports();
        }

        /// <summary>
        /// Inverse of showEntitiesToDeleteExecute. Everything is shown, then the group's members
        /// are hidden using the same filters, leaving what would remain after deletion.
        /// </summary>
        private void showEntitiesAfterDeletionExecute(object param)
        {
            ShowMethod = EntitiesDeleteShowMethods.RemainingGeometry;

            ActiveState.CanRedrawViewports = false;
            DataCenter.Instance.ShowAll();

            Group.Points?.Where(p => !p.IsLocked && p.IsVisibleInCollection).ToList().ForEach(p => p.SetVisible(false));
            Group.Curves?.Where(p => !p.IsLocked && p.IsVisibleInCollection).ToList().ForEach(c => c.SetVisible(false));
            Group.Surfaces?.Where(p => !p.IsLocked).ToList().ForEach(s => s.SetVisible(false));
            Group.Solids?.Where(p => !p.IsLocked).ToList().ForEach(s => s.SetVisible(false));
            Group.Interfaces2d?.ForEach(i => i.SetVisible(false));
            Group.Interfaces3d?.ForEach(i => i.SetVisible(false));
            Group.ElementTypes?.ForEach(et => et.SetVisible(false));
            Group.Materials?.ForEach(m => m.SetVisible(false));
            Group.LoadCases?.ForEach(lc => lc.SetVisible(false));
            Group.BoundaryConditions?.ForEach(c => c.SetVisible(false));
            Group.Monitors?.ForEach(m => m.SetVisible(false));
            Group.Selections?.ForEach(s => s.SetVisible(false));
            Group.FEMeshSizeParameters?.ForEach(fp => fp.SetVisible(false));
            Group.FEMeshTypeParameters?.ForEach(fp => fp.SetVisible(false));
            Group.FEMeshAdvancedParameters?.ForEach(fp => fp.SetVisible(false));
            Group.FEMeshExtrusionParameters?.ForEach(fp => fp.SetVisible(false));
            ActiveState.CanRedrawViewports = true;

            PreWindowManager.Instance.RedrawAllViewports();
        }

        /// <summary>
        /// Returns to the original view by replaying the snapshot with a redraw. Calling this when
        /// nothing has been changed still rewrites every saved value.
        /// </summary>
        private void restoreOriginalShowExecute(object param)
        {
            ShowMethod = EntitiesDeleteShowMethods.OriginalView;
            restoreEntitiesVisibility();
        }

        #endregion //Events

        #region Internal methods

        /// <summary>
        /// Clears the snapshot, then records IsVisible for the entities in each DataCenter
        /// collection. Points and curves are recorded only when unlocked and visible in their
        /// collection, and surfaces and solids only when unlocked. The other listed categories are
        /// recorded in full. Assigning through the indexer overwrites an existing key instead of
        /// throwing.
        /// </summary>
        private void saveEntitiesVisibility()
        {
            savedEntitiesVisibility.Clear();
            foreach (var point in DataCenter.Instance.GmPoints.Where(p => !p.IsLocked && p.IsVisibleInCollection))
            {
                savedEntitiesVisibility[point] = point.IsVisible;
            }
            foreach (var line in DataCenter.Instance.GmCurves.Where(p => !p.IsLocked && p.IsVisibleInCollection))
            {
                savedEntitiesVisibility[line] = line.IsVisible;
            }
            foreach (var surf in DataCenter.Instance.GmSurfaces.Where(p => !p.IsLocked))
            {
                savedEntitiesVisibility[surf] = surf.IsVisible;
            }
            foreach (var solid in DataCenter.Instance.GmSolids.Where(p => !p.IsLocked))
            {
                savedEntitiesVisibility[solid] = solid.IsVisible;
            }
            foreach (var inter2d in DataCenter.Instance.GmInterfaces2d)
            {
                savedEntitiesVisibility[inter2d] = inter2d.IsVisible;
            }
            foreach (var inter3d in DataCenter.Instance.GmInterfaces3d)
            {
                savedEntitiesVisibility[inter3d] = inter3d.IsVisible;
            }
            foreach (var e in DataCenter.Instance.ElementTypes)
            {
                savedEntitiesVisibility[e] = e.IsVisible;
            }
            foreach (var mat in DataCenter.Instance.Materials)
            {
                savedEntitiesVisibility[mat] = mat.IsVisible;
            }
            foreach (var lc in DataCenter.Instance.AmLoadCases)
            {
                savedEntitiesVisibility[lc] = lc.IsVisible;
            }
            foreach (var cond in DataCenter.Instance.AmConditions)
            {
                savedEntitiesVisibility[cond] = cond.IsVisible;
            }
            foreach (var mon in DataCenter.Instance.AmMonitors)
            {
                savedEntitiesVisibility[mon] = mon.IsVisible;
            }
            foreach (var selection in DataCenter.Instance.AmSelections)
            {
                savedEntitiesVisibility[selection] = selection.IsVisible;
            }
            foreach (var fp in DataCenter.Instance.FEMeshSizeParams)
            {
                savedEntitiesVisibility[fp] = fp.IsVisible;
            }
            foreach (var fp in DataCenter.Instance.FEMeshTypeParams)
            {
                savedEntitiesVisibility[fp] = fp.IsVisible;
            }
            foreach (var fp in DataCenter.Instance.FEMeshAdvancedParams)
            {
                savedEntitiesVisibility[fp] = fp.IsVisible;
            }
            foreach (var fp in DataCenter.Instance.FEMeshExtrusionParams)
            {
                savedEntitiesVisibility[fp] = fp.IsVisible;
            }
        }

        /// <summary>
        /// Replays the snapshot. The runtime type of each key selects the DataCenter collection,
        /// and the entity stored there under the key's Id gets the saved IsVisible. The first
        /// matching is-check wins, and ElementType catches every element-type subtype. Redraw is
        /// suspended for the loop. The property setters pass false because they re-apply a preview
        /// right afterwards.
        /// </summary>
        private void restoreEntitiesVisibility(bool redrawViewports=true)
        {
            ActiveState.CanRedrawViewports = false;
            foreach (var pair in savedEntitiesVisibility)
            {
                if (pair.Key is GmPoint)
                {
                    DataCenter.Instance.GmPoints[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is GmCurve)
                {
                    DataCenter.Instance.GmCurves[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is GmSurface)
                {
                    DataCenter.Instance.GmSurfaces[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is GmSolid)
                {
                    DataCenter.Instance.GmSolids[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is GmInterface2d)
                {
                    DataCenter.Instance.GmInterfaces2d[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is GmInterface3d)
                {
                    DataCenter.Instance.GmInterfaces3d[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is ElementType)
                {
                    DataCenter.Instance.ElementTypes[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is Material)
                {
                    DataCenter.Instance.Materials[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is AmLoadCase)
                {
                    DataCenter.Instance.AmLoadCases[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is AmCondition)
                {
                    DataCenter.Instance.AmConditions[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is AmMonitor)
                {
                    DataCenter.Instance.AmMonitors[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is AmSelection)
                {
                    DataCenter.Instance.AmSelections[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is FEMeshSizeParams)
                {
                    DataCenter.Instance.FEMeshSizeParams[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is FEMeshTypeParams)
                {
                    DataCenter.Instance.FEMeshTypeParams[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is FEMeshAdvancedParams)
                {
                    DataCenter.Instance.FEMeshAdvancedParams[pair.Key.Id].IsVisible = pair.Value;
                }
                else if (pair.Key is FEMeshExtrusionParams)
                {
                    DataCenter.Instance.FEMeshExtrusionParams[pair.Key.Id].IsVisible = pair.Value;
                }
            }
            ActiveState.CanRedrawViewports = true;
            if (redrawViewports) PreWindowManager.Instance.RedrawAllViewports();
        }

        /// <summary>
        /// Recomputes the group from the two flags through EntitiesDeleteHelper_New, stores it on
        /// the command, and raises change notifications for the group-dependent properties so
        /// bindings re-read them. The constructor and both flag setters call it before re-applying
        /// any preview.
        /// </summary>
        public void RefreshEntitiesToDelete()
        {
            // The property getters read the flags back from the command, so the new group always
            // matches the flags just set.
            _command.Group = EntitiesDeleteHelper_New.GetEntitiesToDelete(CanDeleteLowerEntities, CanDeleteHigherEntities);
            RaisePropertyChanged("PointsToDelete");
            RaisePropertyChanged("CurvesToDelete");
            RaisePropertyChanged("SurfacesToDelete");
            RaisePropertyChanged("SolidsToDelete");
            RaisePropertyChanged("Interfaces2dToDelete");
            RaisePropertyChanged("Interfaces3dToDelete");
            RaisePropertyChanged("ProfilesToDelete");
            RaisePropertyChanged("BETypesToDelete");
            RaisePropertyChanged("RETypesToDelete");
            RaisePropertyChanged("SpringTypesToDelete");
            RaisePropertyChanged("InterfaceTypesToDelete");
            RaisePropertyChanged("MaterialsToDelete");
            RaisePropertyChanged("FunctionsToDelete");
            RaisePropertyChanged("LoadCasesToDelete");
            RaisePropertyChanged("ConditionsToDelete");
            RaisePropertyChanged("MonitorsToDelete");
            RaisePropertyChanged("SelectionsToDelete");
            RaisePropertyChanged("ParametersToDelete");
            RaisePropertyChanged("TasksToDelete");
            RaisePropertyChanged("FEMeshSizeParamsToDelete");
            RaisePropertyChanged("FEMeshTypeParamsToDelete");
            RaisePropertyChanged("FEMeshAdvancedParamsToDelete");
            RaisePropertyChanged("FEMeshExtrusionParamsToDelete");
            RaisePropertyChanged("IntervalsToDeleteCount");
            RaisePropertyChanged("IntervalsToDeleteText");
            RaisePropertyChanged("IntervalLoadCasesToDeleteCount");
            RaisePropertyChanged("IntervalLoadCasesToDeleteText");
            RaisePropertyChanged("GlobalParametersToDeleteCount");
            RaisePropertyChanged("ConstructionProcessesToDeleteCount");

            // The total is raised separately from the per-category properties, but it reads the
            // same new group.
            RaisePropertyChanged("TotalCountToDelete");

            // The visibility flags are raised last so that sections collapse or expand to match
            // the refreshed lists.
            RaisePropertyChanged("PointsToDeleteVisibility");
            RaisePropertyChanged("CurvesToDeleteVisibility");
            RaisePropertyChanged("SurfacesToDeleteVisibility");
            RaisePropertyChanged("SolidsToDeleteVisibility");
            RaisePropertyChanged("Interfaces2dToDeleteVisibility");
            RaisePropertyChanged("Interfaces3dToDeleteVisibility");
            RaisePropertyChanged("ProfilesToDeleteVisibility");
            RaisePropertyChanged("BETypesToDeleteVisibility");
            RaisePropertyChanged("RETypesToDeleteVisibility");
            RaisePropertyChanged("SpringTypesToDeleteVisibility");
            RaisePropertyChanged("InterfaceTypesToDeleteVisibility");
            RaisePropertyChanged("MaterialsToDeleteVisibility");
            RaisePropertyChanged("FunctionsToDeleteVisibility");
            RaisePropertyChanged("LoadCasesToDeleteVisibility");
            RaisePropertyChanged("ConditionsToDeleteVisibility");
            RaisePropertyChanged("MonitorsToDeleteVisibility");
            RaisePropertyChanged("SelectionsToDeleteVisibility");
            RaisePropertyChanged("ParametersToDeleteVisibility");
            RaisePropertyChanged("TasksToDeleteVisibility");
            RaisePropertyChanged("IntervalsToDeleteVisibility");
            RaisePropertyChanged("IntervalLoadCasesToDeleteVisibility");
            RaisePropertyChanged("GlobalParametersToDeleteVisibility");
            RaisePropertyChanged("FEMeshSizeParamsToDeleteVisibility");
            RaisePropertyChanged("FEMeshTypeParamsToDeleteVisibility");
            RaisePropertyChanged("FEMeshAdvancedParamsToDeleteVisibility");
            RaisePropertyChanged("FEMeshExtrusionParamsToDeleteVisibility");
            RaisePropertyChanged("ConstructionProcessesToDeleteVisibility");
        }

        /// <summary>
        /// Re-applies the active preview against the freshly built group by calling the same
        /// execute method its button uses, with null as the unused parameter. OriginalView, and any
        /// unknown value, returns without touching visibility or redrawing.
        /// </summary>
        private void showGeometryAccordingToIncludeLowerHigherGeometry()
        {
            switch (_showMethod)
            {
                // OriginalView shares the default branch, so no preview is re-applied while the
                // user is in the original view.
                case EntitiesDeleteShowMethods.OriginalView:
                default:
                    return;
                case EntitiesDeleteShowMethods.OnlySelected:
                    showSelectedEntitiesExecute(null);
                    break;
                case EntitiesDeleteShowMethods.RemainingGeometry:
                    showEntitiesAfterDeletionExecute(null);
                    break;
                case EntitiesDeleteShowMethods.GeometryToDelete:
                    showEntitiesToDeleteExecute(null);
                    break;
            }
        }

        // Add error message rows grouped by entity
        private void addUndeletableErrorRow(Type type, StringBuilder undeletableMessage)
        {
            // Display name of the entity class, used as the prefix of each row.
            string displayString = AttributeHelper.GetClassDisplayString(type, true);
            // IsAssignableFrom matches entries whose key is the given type or any subtype of it.
            // Each matching entry becomes a line of the form "<display name> <Id>: <reasons>",
            // with the reasons joined by semicolons.
            foreach (var entityMsgs in EntitiesDeleteHelper_New.UndeletableSelectedEntities.Where(p => type.IsAssignableFrom(p.Key.GetType())))
            {
                undeletableMessage.FormatAppendLine("{0} {1}: {2}", displayString, entityMsgs.Key.Id, ConvertHelper.ToStringSeparatedBySemicolon(entityMsgs.Value.ToArray()));
            }
        }

        /// <summary>
        /// Returns OK only when the user confirms a non-empty deletion. If nothing is deletable and
        /// nothing is undeletable, an information box is shown and Cancel returned. If only
        /// undeletable entities exist, their reasons are shown in an information box and Cancel is
        /// returned too. Otherwise an OK/Cancel question is shown and its result returned.
        /// </summary>
        public MessageBoxResult AskToDelete()
        {
            // Early exit: the selection produced no deletable and no undeletable entities.
            if (Group.EntitiesCount == 0 && EntitiesDeleteHelper_New.UndeletableSelectedEntities.Count == 0)
            {
                MessageBoxStd.Show(MessageType.Information, "No entity to delete", "There is no selected entity going to be deleted.", MessageBoxButton.OK);
                return MessageBoxResult.Cancel;
            }
            string title = "Deleting entities";
            string message = string.Empty;
            // Singular and plural headers. When EntitiesCount is 0 no header is added and the
            // message starts with the undeletable section.
            if (Group.EntitiesCount == 1) message += "Following entity will be deleted (1): \n\n";
            if (Group.EntitiesCount > 1) message += $"Following entities will be deleted ({Group.EntitiesCount}): \n\n";

            // Each non-empty category adds "Name (count): ids", with the Ids sorted ascending and
            // capped at maxIdsLength. The count printed is the full count, not the capped one.
            if (Group.Points != null && Group.Points.Count > 0)
            {
                message += $"Points ({Group.Points.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Points.Select(p => p.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Curves != null && Group.Curves.Count > 0)
            {
                message += $"Curves ({Group.Curves.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Curves.Select(c => c.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Surfaces != null && Group.Surfaces.Count > 0)
            {
                message += $"Surfaces ({Group.Surfaces.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Surfaces.Select(s => s.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Solids != null && Group.Solids.Count > 0)
            {
                message += $"Solids ({Group.Solids.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Solids.Select(s => s.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Interfaces2d != null && Group.Interfaces2d.Count > 0)
            {
                message += $"Interfaces 2d ({Group.Interfaces2d.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Interfaces2d.Select(i => i.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Interfaces3d != null && Group.Interfaces3d.Count > 0)
            {
                message += $"Interfaces 3d ({Group.Interfaces3d.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Interfaces3d.Select(i => i.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Profiles != null && Group.Profiles.Count > 0)
            {
                message += $"Profiles ({Group.Profiles.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Profiles.Select(p => p.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            // Element types are reported per subtype. Each test re-enumerates ElementTypes with
            // OfType, once for the check and again for the count and the Ids.
            if (Group.ElementTypes != null && Group.ElementTypes.OfType<BEType>().Count() > 0)
            {
                message += $"Building element types ({Group.ElementTypes.OfType<BEType>().Count()}): {ConvertHelper.ToStringSeparatedByComma(Group.ElementTypes.OfType<BEType>().Select(et => et.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.ElementTypes != null && Group.ElementTypes.OfType<REType>().Count() > 0)
            {
                message += $"Reinforcing types ({Group.ElementTypes.OfType<REType>().Count()}): {ConvertHelper.ToStringSeparatedByComma(Group.ElementTypes.OfType<REType>().Select(et => et.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.ElementTypes != null && Group.ElementTypes.OfType<InterfaceType>().Count() > 0)
            {
                message += $"Interface types ({Group.ElementTypes.OfType<InterfaceType>().Count()}): {ConvertHelper.ToStringSeparatedByComma(Group.ElementTypes.OfType<InterfaceType>().Select(et => et.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.ElementTypes != null && Group.ElementTypes.OfType<SpringType>().Count() > 0)
            {
                message += $"Spring types ({Group.ElementTypes.OfType<SpringType>().Count()}): {ConvertHelper.ToStringSeparatedByComma(Group.ElementTypes.OfType<SpringType>().Select(et => et.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Materials != null && Group.Materials.Count > 0)
            {
                message += $"Materials ({Group.Materials.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Materials.Select(m => m.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Functions != null && Group.Functions.Count > 0)
            {
                message += $"Functions ({Group.Functions.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Functions.Select(f => f.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.LoadCases != null && Group.LoadCases.Count > 0)
            {
                message += $"Load cases ({Group.LoadCases.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.LoadCases.Select(lc => lc.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.BoundaryConditions != null && Group.BoundaryConditions.Count > 0)
            {
                message += $"Boundary conditions ({Group.BoundaryConditions.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.BoundaryConditions.Select(bc => bc.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Monitors != null && Group.Monitors.Count > 0)
            {
                message += $"Monitors ({Group.Monitors.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Monitors.Select(m => m.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Selections != null && Group.Selections.Count > 0)
            {
                message += $"Selections ({Group.Selections.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Selections.Select(s => s.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.SolutionParameters != null && Group.SolutionParameters.Count > 0)
            {
                message += $"Solution parameters ({Group.SolutionParameters.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.SolutionParameters.Select(sp => sp.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.Tasks != null && Group.Tasks.Count > 0)
            {
                message += $"Tasks ({Group.Tasks.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.Tasks.Select(t => t.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            // Intervals and interval load cases reuse the bound count and text properties instead
            // of formatting Ids here.
            if (Group.Intervals != null && IntervalsToDeleteCount > 0)
            {
                message += $"Intervals ({IntervalsToDeleteCount}): {IntervalsToDeleteText}\n";
            }
            if (Group.IntervalLoadCases != null && IntervalLoadCasesToDeleteCount > 0)
            {
                message += $"Interval load cases ({IntervalLoadCasesToDeleteCount}): {IntervalLoadCasesToDeleteText}\n";
            }
            if (Group.GlobalParameters != null && Group.GlobalParameters.Count > 0)
            {
                message += $"Global parameters ({Group.GlobalParameters.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.GlobalParameters.Select(gp => gp.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.FEMeshSizeParameters != null && Group.FEMeshSizeParameters.Count > 0)
            {
                message += $"FE mesh size parameters ({Group.FEMeshSizeParameters.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.FEMeshSizeParameters.Select(fp => fp.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.FEMeshTypeParameters != null && Group.FEMeshTypeParameters.Count > 0)
            {
                message += $"FE mesh type parameters ({Group.FEMeshTypeParameters.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.FEMeshTypeParameters.Select(fp => fp.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.FEMeshAdvancedParameters != null && Group.FEMeshAdvancedParameters.Count > 0)
            {
                message += $"FE mesh advanced parameters ({Group.FEMeshAdvancedParameters.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.FEMeshAdvancedParameters.Select(fp => fp.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.FEMeshExtrusionParameters != null && Group.FEMeshExtrusionParameters.Count > 0)
            {
                message += $"FE mesh extrusion parameters ({Group.FEMeshExtrusionParameters.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.FEMeshExtrusionParameters.Select(fp => fp.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            if (Group.ConstructionProcesses != null && Group.ConstructionProcesses.Count > 0)
            {
                message += $"Construction processes ({Group.ConstructionProcesses.Count}): {ConvertHelper.ToStringSeparatedByComma(Group.ConstructionProcesses.Select(fp => fp.Id).OrderBy(id => id).ToArray(), maxValuesLength: maxIdsLength)}\n";
            }
            // The closing question is added only when something will be deleted, and its wording
            // follows the count.
            if (Group.EntitiesCount > 0)
            {
                message += $"\nDo you really want to delete {(Group.EntitiesCount == 1? "this entity" : "these entities")}?";
            }

            // Entities the helper marked undeletable are listed after the deletable ones, together
            // with the reasons collected for each.
            if (EntitiesDeleteHelper_New.UndeletableSelectedEntities.Count > 0)
            {
                StringBuilder undeletableMessage = new StringBuilder();
                // The separator line appears only when a deletable section precedes it.
                if (Group.EntitiesCount > 0) undeletableMessage.Append("\n------------------------------------------------------\n");
                // The count here is the number of undeletable entities, not the number of reasons.
                if (EntitiesDeleteHelper_New.UndeletableSelectedEntities.Count == 1) undeletableMessage.Append(string.Format("This entity cannot be deleted (1): \n\n"));
                else undeletableMessage.Append(string.Format("These entities cannot be deleted ({0}): \n\n", EntitiesDeleteHelper_New.UndeletableSelectedEntities.Count));
                // Rows are emitted in this fixed type order, one group per entity type.
                addUndeletableErrorRow(typeof(GmPoint), undeletableMessage);
                addUndeletableErrorRow(typeof(GmCurve), undeletableMessage);
                addUndeletableErrorRow(typeof(GmSurface), undeletableMessage);
                addUndeletableErrorRow(typeof(GmSolid), undeletableMessage);
                addUndeletableErrorRow(typeof(GmInterface2d), undeletableMessage);
                addUndeletableErrorRow(typeof(GmInterface3d), undeletableMessage);
                addUndeletableErrorRow(typeof(Profile), undeletableMessage);
                addUndeletableErrorRow(typeof(BEType), undeletableMessage);
                addUndeletableErrorRow(typeof(REType), undeletableMessage);
                addUndeletableErrorRow(typeof(SpringType), undeletableMessage);
                addUndeletableErrorRow(typeof(InterfaceType), undeletableMessage);
                addUndeletableErrorRow(typeof(Material), undeletableMessage);
                addUndeletableErrorRow(typeof(AmFunction), undeletableMessage);
                addUndeletableErrorRow(typeof(AmLoadCase), undeletableMessage);
                addUndeletableErrorRow(typeof(AmCondition), undeletableMessage);
                addUndeletableErrorRow(typeof(AmMonitor), undeletableMessage);
                addUndeletableErrorRow(typeof(AmSelection), undeletableMessage);
                addUndeletableErrorRow(typeof(AmParameters), undeletableMessage);
                addUndeletableErrorRow(typeof(AmTask), undeletableMessage);
                addUndeletableErrorRow(typeof(GlobalParameter), undeletableMessage);
                addUndeletableErrorRow(typeof(FEMeshSizeParams), undeletableMessage);
                addUndeletableErrorRow(typeof(FEMeshTypeParams), undeletableMessage);
                addUndeletableErrorRow(typeof(FEMeshAdvancedParams), undeletableMessage);
                addUndeletableErrorRow(typeof(FEMeshExtrusionParams), undeletableMessage);
                addUndeletableErrorRow(typeof(AmConstructionProcess), undeletableMessage);
                // String concatenation uses the StringBuilder's ToString result.
                message += undeletableMessage;
            }

            // The dialog kind depends only on whether anything is deletable. A message that
            // contains only undeletable entities cannot be confirmed.
            if (Group.EntitiesCount > 0)
            {
                return MessageBoxStd.Show(MessageType.Question, title, message, MessageBoxButton.OKCancel);
            }
            else
            {
                MessageBoxStd.Show(MessageType.Information, title, message, MessageBoxButton.OK);
                return MessageBoxResult.Cancel;
            }
        }

        #endregion
    }
}
