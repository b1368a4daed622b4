/*
 * Exposes the analysis collections and object count held by the DataCenter singleton to a bound
 * tree view, reading them from DataCenter on every get. The constructor subscribes to DataCenter's
 * AnalysesCollectionChanged, and the handler re-announces a subset of the properties so bindings
 * re-read them. Dispose removes the subscription.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class AnalysisTreeViewModel : Base.ObservableObject
	{
		public AnalysisTreeViewModel() : base()
		{
			DataCenter.Instance.AnalysesCollectionChanged += Analyses_CollectionChanged;
		}

		/// <summary>
		/// Only AmObjectsCount and six of the unprefixed properties are re-announced. The
		/// Am-prefixed properties and Functions are not, so bindings to them do not re-read
		/// DataCenter when this event fires.
		/// </summary>
		private void Analyses_CollectionChanged()
		{
			RaisePropertyChanged(() => AmObjectsCount);
			RaisePropertyChanged(() => AnalysisTasks);
			RaisePropertyChanged(() => Conditions);
			RaisePropertyChanged(() => LoadCases);
			RaisePropertyChanged(() => Monitors);
			RaisePropertyChanged(() => SolutionParameters);
			RaisePropertyChanged(() => ConstructionProcesses);
		}

		public int AmObjectsCount
		{
			get
			{
				return DataCenter.Instance.AmObjectsCount;
			}
		}

		public AmLoadCasesCollection AmLoadCases
		{
			get
			{
				return DataCenter.Instance.AmLoadCases;
			}
		}

		public Data.Collections.AmSelectionsCollection AmSelections
		{
			get
			{
				return DataCenter.Instance.AmSelections;
			}
		}

		public AmConditionsCollection AmConditions
		{
			get
			{
				return DataCenter.Instance.AmConditions;
			}
		}

		public AmMonitorsCollection AmMonitors
		{
			get
			{
				return DataCenter.Instance.AmMonitors;
			}
		}

		public AmParametersCollection AmParameters
		{
			get
			{
				return DataCenter.Instance.AmParameters;
			}
		}

		public AmTasksCollection AmTasks
		{
			get
			{
				return DataCenter.Instance.AmTasks;
			}
		}

		public AmFunctionsCollection AmFunctions
		{
			get
			{
				return DataCenter.Instance.AmFunctions;
			}
		}

		public AmConstructionProcessesCollection AmConstructionProcesses
		{
			get
			{
				return DataCenter.Instance.AmConstructionProcesses;
			}
		}

		/// <summary>
		/// Each unprefixed property returns the same DataCenter member as its Am-prefixed twin.
		/// These are the ones the change handler raises.
		/// </summary>
		public AmTasksCollection AnalysisTasks
		{
			get
			{
				return DataCenter.Instance.AmTasks;
			}
		}

		public AmConditionsCollection Conditions
		{
			get
			{
				return DataCenter.Instance.AmConditions;
			}
		}

		public AmLoadCasesCollection LoadCases
		{
			get
			{
				return DataCenter.Instance.AmLoadCases;
			}
		}

		public AmMonitorsCollection Monitors
		{
			get
			{
				return DataCenter.Instance.AmMonitors;
			}
		}

		public AmParametersCollection SolutionParameters
		{
			get
			{
				return DataCenter.Instance.AmParameters;
			}
		}

		public AmFunctionsCollection Functions
		{
			get
			{
				return DataCenter.Instance.AmFunctions;
			}
		}

		public AmConstructionProcessesCollection ConstructionProcesses
		{
			get
			{
				return DataCenter.Instance.AmConstructionProcesses;
			}
		}

		/// <summary>
		/// Visible only when the G-code import DLL exists on disk and 3D printing is available in
		/// the active settings; otherwise Collapsed. Both are checked on each get, and nothing in
		/// this class raises a change for this property.
		/// </summary>
		public Visibility ConstructionProcessesVisibility
		{
			get
			{
				return (
					System.IO.File.Exists(AppFoldersHelper.ImportGCodeDllPath) &&
					Settings.ActiveState.IsAvailable3dPrinting) ?  Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The DataCenter singleton holds a reference to the handler, so without this it would keep
		/// the view model alive and keep raising changes on it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			DataCenter.Instance.AnalysesCollectionChanged -= Analyses_CollectionChanged;

			base.Dispose(disposing);
		}
	}
}
