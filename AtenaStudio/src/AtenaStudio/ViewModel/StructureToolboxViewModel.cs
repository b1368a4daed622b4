/*
 * Backs the structure toolbox: it exposes model display, deformation, crack and result options as
 * bindable properties over a PostProcess object and its PostProcessScene. Display options such as
 * model style, lights, cracks and deformed model are written to postProcess at once and followed
 * by a redraw. Scalar, evolution, vector and tensor result options are held in local fields. They
 * reach postProcess and the scene's Saved* tables only when the apply command runs, or when a kind
 * is switched off. For each kind, choosing a location refills the data type list, and choosing a
 * type refills the item list through updateDataItems. Analysis events refresh those lists when
 * results become available, and property changes are mirrored between instances through a static
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using RennoVex;

using Xceed.Wpf.Toolkit;
using Visibility = System.Windows.Visibility;

namespace AtenaStudio.ViewModel
{
	public partial class StructureToolboxViewModel : ViewModelBase
	{
		/// <summary>
		/// Reads the current options from postProcess and builds the choice lists, then restores
		/// the last applied selections from the scene. The initializing flag is true for the whole
		/// constructor, which makes the setters skip oedometer selection, data clearing and index
		/// recalculation. The flag is cleared only after every handler is attached.
		/// </summary>
		public StructureToolboxViewModel(StructureWindow structureWindow, PostProcess postProcess)
		{
			initializing = true;
			windowManager = WindowManager.CurrentInstance;
			this.structureWindow = structureWindow;
			scene = structureWindow.Scene;
			// Lets crack width values refresh on every redraw; Dispose removes this handler again.
			scene.RedrawNeeded += scene_RedrawNeeded;
			this.postProcess = postProcess;

			// Model view style.
			var availableModelViewStyles = new List<ModelViewStyle>();
			// Wireframe is left out, and every other ModelViewStyle value is offered in enum value
			// order.
			foreach (var viewMode in Enum.GetValues(typeof(ModelViewStyle))) {
				if ((ModelViewStyle)viewMode == ModelViewStyle.Wireframe) {
					continue;
				}
				availableModelViewStyles.Add((ModelViewStyle)viewMode);
			}
			AvailableModelViewStyles = availableModelViewStyles.ToArray();

			// Negligible angle.
			negligibleAngleDifferenceVisibility = Visibility.Collapsed;

			// Deformation scale.
			setupDeformationsPanel();

			// Undeformed model style.
			var availableUndeformedModelStyles = new List<ModelViewStyle>();
			// This list leaves out Filled but keeps Wireframe, the reverse of the model style list
			// above.
			foreach (var viewMode in Enum.GetValues(typeof(ModelViewStyle))) {
				if ((ModelViewStyle) viewMode == ModelViewStyle.Filled) {
					continue;
				}
				availableUndeformedModelStyles.Add((ModelViewStyle) viewMode);
			}
			AvailableUndeformedModelStyles = availableUndeformedModelStyles.ToArray();

			// Cracks.
			var availableCracksDrawingStyles = new List<CracksDrawingStyle>();
			// None is not offered as a drawing style, because CracksShown switches between None
			// and WithMultiplier itself.
			foreach (var drawingStyle in Enum.GetValues(typeof(CracksDrawingStyle))) {
				if ((CracksDrawingStyle)drawingStyle == CracksDrawingStyle.None) {
					continue;
				}
				availableCracksDrawingStyles.Add((CracksDrawingStyle) drawingStyle);
			}
			AvailableCracksDrawingStyles = availableCracksDrawingStyles.ToArray();
			// MaxCracksLevel can be chosen from the levels 0, 1, 2 and 3.
			var availableCracksLevels = new List<int>();
			availableCracksLevels.Add(0);
			availableCracksLevels.Add(1);
			availableCracksLevels.Add(2);
			availableCracksLevels.Add(3);
			AvailableCracksLevels = availableCracksLevels.ToArray();

			// Scalar results.
			AvailableScalarDataLocations = new DataLocation[] {
				DataLocation.Elements, DataLocation.Nodes,
				DataLocation.Gauss, DataLocation.Oedometers,
			};

			// Display options are first read from postProcess. They are held locally and written
			// back only when results are applied. The data type lists are built for these locations
			// here, since the restore below skips a location equal to them.
			showScalarData = postProcess.GetResultVisible(ResultType.Scalar);
			scalarDataLocation = postProcess.GetResultShowLocation(ResultType.Scalar);
			AvailableScalarDataTypes = PostProcess.GetDataTypesForLocation(scalarDataLocation, DataFormat.Scalar).ToArray();

			scalarDrawIsoAreas = postProcess.ScalarDrawIsoAreas;
			scalarColorScaleType = postProcess.ScalarColorScaleType;

			// Evolution1D results.
			AvailableEvolution1DDataLocations = new DataLocation[] {
				DataLocation.Nodes,
				DataLocation.Oedometers,
			};

			showEvolution1DData = postProcess.GetResultVisible(ResultType.Evolution);
			evolution1DDataLocation = postProcess.GetResultShowLocation(ResultType.Evolution);
			AvailableEvolution1DDataTypes = PostProcess.GetDataTypesForLocation(evolution1DDataLocation, DataFormat.Scalar).ToArray();

			evolution1DScale = postProcess.Evolution1DScale;
			evolution1DShowLabels = postProcess.Evolution1DShowLabels;

			// Vector results.
			AvailableVectorDataLocations = new DataLocation[] {
				DataLocation.Nodes,
				DataLocation.Gauss,
			};

			showVectorData = postProcess.GetResultVisible(ResultType.Vector);
			vectorDataLocation = postProcess.GetResultShowLocation(ResultType.Vector);
			AvailableVectorDataTypes = PostProcess.GetDataTypesForLocation(vectorDataLocation, DataFormat.Vector).ToArray();

			vectorUseOnlyOneColor = postProcess.VectorUseOnlyOneColor;
			vectorDrawIsoAreas = postProcess.VectorDrawIsoAreas;
			vectorColorScaleType = postProcess.VectorColorScaleType;
			// Builds a WPF color from the four channel values stored on postProcess; applyVectors
			// converts it back with ColorToArgb in the same alpha, red, green, blue order.
			vectorValueColor = HelperFunctions.ArgbToColor(postProcess.VectorMonoAlpha,
														   postProcess.VectorMonoRed,
														   postProcess.VectorMonoGreen,
														   postProcess.VectorMonoBlue);
			vectorShowLabels = postProcess.VectorShowLabels;

			// Tensor results.
			AvailableTensorDataLocations = new DataLocation[] {
				DataLocation.Nodes,
				DataLocation.Gauss,
			};

			showTensorData = postProcess.GetResultVisible(ResultType.Tensor);
			tensorDataLocation = postProcess.GetResultShowLocation(ResultType.Tensor);
			AvailableTensorDataTypes = PostProcess.GetDataTypesForLocation(tensorDataLocation, DataFormat.Tensor).ToArray();
			
			tensorUseOnlyTwoColors = postProcess.TensorUseOnlyTwoColors;
			tensorDrawIsoAreas = postProcess.TensorDrawIsoAreas;
			tensorColorScaleType = postProcess.TensorColorScaleType;
			tensorPositiveValueColor = HelperFunctions.ArgbToColor(postProcess.TensorPositiveAlpha,
																   postProcess.TensorPositiveRed,
																   postProcess.TensorPositiveGreen,
																   postProcess.TensorPositiveBlue);
			tensorNegativeValueColor = HelperFunctions.ArgbToColor(postProcess.TensorNegativeAlpha,
																   postProcess.TensorNegativeRed,
																   postProcess.TensorNegativeGreen,
																   postProcess.TensorNegativeBlue);
			tensorShowLabels = postProcess.TensorShowLabels;

			// Update data types and items.
			CreateUpdateDatabases();
			// initializing is still true, so updateDataItems leaves each item index as it is and
			// only rebuilds the item lists and the replacement text.
			updateDataItems(ResultType.Scalar);
			updateDataItems(ResultType.Evolution);
			updateDataItems(ResultType.Vector);
			updateDataItems(ResultType.Tensor);

			// Restore saved values.
			ShowScalarData = scene.SavedShowData[ResultType.Scalar];
			ScalarDataLocation = scene.SavedDataLocation[ResultType.Scalar];
			ScalarDataType = scene.SavedDataType[ResultType.Scalar];
			// The field is set directly and the notification is raised unconditionally, so
			// bindings refresh even when the saved index equals the current one, which the setter
			// would ignore.
			scalarDataItemIndex = scene.SavedDataItemIndex[ResultType.Scalar];
			OnPropertyChanged(nameof(ScalarDataItemIndex));

			ShowEvolution1DData = scene.SavedShowData[ResultType.Evolution];
			Evolution1DDataLocation = scene.SavedDataLocation[ResultType.Evolution];
			Evolution1DDataType = scene.SavedDataType[ResultType.Evolution];
			evolution1DDataItemIndex = scene.SavedDataItemIndex[ResultType.Evolution];
			OnPropertyChanged(nameof(Evolution1DDataItemIndex));
			
			// Vector and tensor kinds have no saved item index; they are always displayed with
			// item index -1.
			ShowVectorData = scene.SavedShowData[ResultType.Vector];
			VectorDataLocation = scene.SavedDataLocation[ResultType.Vector];
			VectorDataType = scene.SavedDataType[ResultType.Vector];

			ShowTensorData = scene.SavedShowData[ResultType.Tensor];
			TensorDataLocation = scene.SavedDataLocation[ResultType.Tensor];
			TensorDataType = scene.SavedDataType[ResultType.Tensor];

			// Any restored type that is missing from its type list is cleared and its kind is
			// switched off. A null type is never contained in these lists, so a kind with no type
			// chosen is also switched off here.
			checkAvailabilityOfCurrentDataTypes(
				new ResultType[] { ResultType.Scalar, ResultType.Evolution, ResultType.Vector, ResultType.Tensor });

			// Can execute while at least one result kind is shown; each Show* setter calls
			// RaiseLastCanExecuteChanged so buttons re-query this.
			applyResultsChangeCommand = new RelayCommand(applyResultsChangeExecute, applyResultsChangeCanExecute);

			structurePropertiesCommand = new RelayCommand(structurePropertiesExecute, structurePropertiesCanExecute);
			colorScalePropertiesCommand = new RelayCommand(colorScalePropertiesExecute);

			// Handlers are attached only if an analysis exists now; Dispose detaches them under
			// the same check.
			if (Analysis.Current != null) {
				Analysis.Current.TaskChanged += analysis_TaskChanged;
				Analysis.Current.BeginStep += analysis_BeginStep;
			}

			// A single-shot 250 ms timer. Each change of RelativeDeformationsScale restarts it, so
			// postProcess receives the relative scale only 250 ms after the last change.
			delayTimer = new Timer(250);
			delayTimer.AutoReset = false;
			delayTimer.Elapsed += delayTimer_Elapsed;
			// Takes postProcess.DeformationsScale as the relative value whichever scale type is
			// active; the scale text below is computed from this field.
			currentRelativeDeformationsScaleValue = postProcess.DeformationsScale;

			deformationsScaleText = string.Empty;
			updateDeformationsScaleText();
			updateDeformationsScalePanelsVisibility();

			// Starts from an empty selection and list, so setupDeformationDataPanel detects
			// differences against this baseline and raises its notifications.
			selectedDeformationsDataType = string.Empty;
			AvailableDeformationsDataTypes = new string[0]; 
			deformationsDataTypePanelVisibility = Visibility.Collapsed;
			setupDeformationDataPanel();

			// This instance listens on the shared static event for other instances' changes and
			// republishes its own PropertyChanged there. Both are attached after initialization,
			// so notifications raised during construction are not relayed.
			propertyChanged += structureToolboxViewModel_propertyChanged;
			PropertyChanged += forwardPropertyChanged;

			initializing = false;
		}

		/// <summary>
		/// Each analysis step may produce new nodal deformation data types, so the deformation type
		/// list is rebuilt.
		/// </summary>
		void analysis_BeginStep()
		{
			setupDeformationDataPanel();
		}

		/// <summary>
		/// Re-raises another instance's property change on this instance. The check on
		/// updatingOtherViewModels ends the echo. When instance B re-raises a change that came from
		/// A, B forwards it back, but A is still inside its own forward with the flag set, so A
		/// does not raise it again.
		/// </summary>
		void structureToolboxViewModel_propertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (sender != this && !updatingOtherViewModels) {
				OnPropertyChanged(e.PropertyName);
			}
		}

		/// <summary>
		/// Publishes every change of this instance on the static event. The flag stays set only for
		/// the duration of the call, and that is what structureToolboxViewModel_propertyChanged
		/// checks.
		/// </summary>
		void forwardPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (propertyChanged != null) {
				updatingOtherViewModels = true;
				propertyChanged(sender, e);
				updatingOtherViewModels = false;
			}
		}

		/// <summary>
		/// Handles analysis task events in three stages. After the solution strategy passes, the
		/// type lists of shown kinds are refreshed. On the first stop of the Results task,
		/// databases and item lists are built for every kind. Afterwards, any shown kind whose last
		/// item lookup found no database is rebuilt.
		/// </summary>
		void analysis_TaskChanged(TaskID task, TaskStatus taskStatus, string note)
		{
			// Nothing is refreshed while StructureToolboxView reports an open combo box.
			if (task == TaskID.SolutionStrategy && taskStatus == TaskStatus.Passed && !StructureToolboxView.IsOpenedComboBox) {
				if (ShowScalarData) {
					AvailableScalarDataTypes = PostProcess.GetDataTypesForLocation(scalarDataLocation, DataFormat.Scalar).ToArray();
				}
				if (ShowEvolution1DData) {
					AvailableEvolution1DDataTypes = PostProcess.GetDataTypesForLocation(evolution1DDataLocation, DataFormat.Scalar).ToArray();
				}
				if (ShowVectorData) {
					AvailableVectorDataTypes = PostProcess.GetDataTypesForLocation(vectorDataLocation, DataFormat.Vector).ToArray();
				}
				if (ShowTensorData) {
					AvailableTensorDataTypes = PostProcess.GetDataTypesForLocation(tensorDataLocation, DataFormat.Tensor).ToArray();
				}
			}

			// Runs once per instance. After initialUpdateDone becomes true, updateDataItems stops
			// keeping a stale index and falls back to index 0 when the previous item is gone.
			if (!initialUpdateDone && task == TaskID.Results && taskStatus == TaskStatus.Stopped) {
				// updateDataItems sets this flag again from its own database check, so it becomes
				// true again if the database is still missing.
				needToUpdateScalarItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Scalar);
				updateDataItems(ResultType.Scalar);
				if (ShowScalarData) {
					setScalarLegendValueString(ScalarDataType, ScalarDataItemIndex);
				}

				needToUpdateEvolution1DItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Evolution);
				updateDataItems(ResultType.Evolution);
				if (ShowEvolution1DData) {
					setEvolution1DLegendValueString(Evolution1DDataType, Evolution1DDataItemIndex);
				}

				needToUpdateVectorItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Vector);
				updateDataItems(ResultType.Vector);
				if (ShowVectorData) {
					setVectorLegendValueString(VectorDataType);
				}

				needToUpdateVectorItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Tensor);
				updateDataItems(ResultType.Tensor);
				if (ShowTensorData) {
					setTensorLegendValueString(TensorDataType);
				}

				initialUpdateDone = true;
			}

			// Rebuilds only a kind that is shown, has a type chosen and whose last updateDataItems
			// call found the database not yet created.
			if (ShowScalarData && ScalarDataType != null && needToUpdateScalarItems) {
				needToUpdateScalarItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Scalar);
				updateDataItems(ResultType.Scalar);
			}

			if (ShowEvolution1DData && Evolution1DDataType != null && needToUpdateEvolution1DItems) {
				needToUpdateEvolution1DItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Evolution);
				updateDataItems(ResultType.Evolution);
			}

			if (ShowVectorData && VectorDataType != null && needToUpdateVectorItems) {
				needToUpdateVectorItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Vector);
				updateDataItems(ResultType.Vector);
			}

			if (ShowTensorData && TensorDataType != null && needToUpdateTensorItems) {
				needToUpdateTensorItems = false;
				postProcess.CreateDatabaseForResultData(ResultType.Tensor);
				updateDataItems(ResultType.Tensor);
			}
		}

		/// <summary>
		/// While postProcess has a process object, re-notifies the crack width values read from
		/// postProcess on each redraw request. The multiplier is notified only when the automatic
		/// multiplier is on.
		/// </summary>
		void scene_RedrawNeeded(object sender, EventArgs e)
		{
			if (postProcess.IsSetProcessObject) {
				if (UseAutoCrackWidthMultiplier) {
					OnPropertyChanged(() => CracksWidthMultiplier);
				}
				OnPropertyChanged(() => ActualMaxCrackWidth);
				OnPropertyChanged(() => ActualMinCrackWidth);
				OnPropertyChanged(() => ActualCrackWidthLimitsText);
			}
		}

		/// <summary>
		/// Loads the scale type and value from postProcess and gives the inactive mode its default,
		/// 0.0 for absolute or 0.1 for relative. For example, relative mode with scale 0.25 leaves
		/// the absolute value at 0.0, and the text shows "25%".
		/// </summary>
		private void setupDeformationsPanel()
		{
			if (postProcess.UseRelativeDeformationsScale) {
				deformationsScaleType = DeformationsScaleTypes.Relative;
				this.currentRelativeDeformationsScaleValue = postProcess.DeformationsScale;
				this.currentAbsoluteDeformationsScaleValue = DEFAULT_VALUE_FOR_ABSOLUTE_DEFORMATIONS_SCALE;
			} else {
				deformationsScaleType = DeformationsScaleTypes.Absolute;
				this.currentAbsoluteDeformationsScaleValue = postProcess.DeformationsScale;
				this.currentRelativeDeformationsScaleValue = DEFAULT_VALUE_FOR_RELATIVE_DEFORMATIONS_SCALE;
			}

			updateDeformationsScaleText();
			updateDeformationsScalePanelsVisibility();
			setupDeformationDataPanel();
		}

		/// <summary>
		/// Builds the deformation type list. "DISPLACEMENTS" is moved to the front, or "[Default]"
		/// is added when it is absent. The final order comes from the StringWithNumberComparer
		/// sort, so the front insertion does not by itself fix the position. The selection falls
		/// back to "[Default]" when postProcess reports no current type.
		/// </summary>
		private void setupDeformationDataPanel()
		{
			List<string> dataTypes = PostProcess.GetNodalDeformationsDataTypes();

			int displIndex = dataTypes.IndexOf("DISPLACEMENTS");
			if (displIndex >= 0) {
				dataTypes.RemoveAt(displIndex);
				dataTypes.Insert(0, "DISPLACEMENTS");
			}
			else {
				dataTypes.Insert(0, "[Default]");
			}
			string[] availableDeformationsDataTypes = dataTypes.OrderBy(x => x, new Utils.StringWithNumberComparer()).ToArray();
			string selectedDeformationsDataType = postProcess.GetCurrentDeformationsDataType() ?? "[Default]";

			// Both changes are detected before the fields are overwritten. Notifications are
			// raised only when something differs, so a per-step call that changes nothing leaves
			// the bindings alone.
			bool availableDataChanged = !arraysEqual(AvailableDeformationsDataTypes, availableDeformationsDataTypes);
			bool selectedDataChanged = selectedDeformationsDataType != this.selectedDeformationsDataType;

			AvailableDeformationsDataTypes = availableDeformationsDataTypes;
			this.selectedDeformationsDataType = selectedDeformationsDataType;
			// The panel is shown only when the list has more than one entry, counting the inserted
			// or moved first entry; a list holding only "DISPLACEMENTS" stays collapsed.
			DeformationsDataTypePanelVisibility = dataTypes.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

			// After the list is replaced the selection is notified too, so the binding reads the
			// selection again against the new list.
			if (availableDataChanged) {
				OnPropertyChanged(nameof(AvailableDeformationsDataTypes));
				OnPropertyChanged(nameof(SelectedDeformationsDataType));
			}

			if (selectedDataChanged) {
				OnPropertyChanged(nameof(SelectedDeformationsDataType));
			}
		}

		/// <summary>
		/// Compares the arrays by string value position by position. Two nulls are equal and a
		/// single null is unequal. The same strings in a different order count as different.
		/// </summary>
		private bool arraysEqual(string[] firstArray, string[] secondArray)
		{
			if(firstArray == null && secondArray == null) {
				return true;
			}

			if(firstArray != null && secondArray == null) {
				return false;
            }

			if(firstArray == null && secondArray != null) {
				return false;
            }

			if(firstArray.Length != secondArray.Length) {
				return false;
            }

			for(int i = 0; i < firstArray.Length; i++) {
				if(firstArray[i] != secondArray[i]) {
					return false;
                }
            }

			return true;
        }

		public bool HasModel => true;

		/// <summary>
		/// Shared palette from ColorScale offered to the color pickers.
		/// </summary>
		public static System.Collections.ObjectModel.ObservableCollection<ColorItem> StandardColors { get { return Graphics.ColorScale.ColorScale.StandardColors; } }
		
		/// <summary>
		/// Static, so it is shared by every instance; it carries the mirrored property changes, and
		/// each instance must remove its handler in Dispose.
		/// </summary>
		private static event System.ComponentModel.PropertyChangedEventHandler propertyChanged;

		public ModelViewStyle[] AvailableModelViewStyles { get; private set; }

		/// <summary>
		/// Values given to the inactive scale mode by setupDeformationsPanel.
		/// </summary>
		public static readonly double DEFAULT_VALUE_FOR_ABSOLUTE_DEFORMATIONS_SCALE = 0.0;
		public static readonly double DEFAULT_VALUE_FOR_RELATIVE_DEFORMATIONS_SCALE = 0.1;

		/// <summary>
		/// Reading the style also sets NegligibleAngleDifferenceVisibility, which becomes visible
		/// only for Outline and FilledWithOutline, so the angle control follows every read of this
		/// property.
		/// </summary>
		public ModelViewStyle ModelViewStyle {
			get {
				switch (postProcess.GetModelViewStyle()) {
					case ModelViewStyle.Outline:
					case ModelViewStyle.FilledWithOutline:
						NegligibleAngleDifferenceVisibility = Visibility.Visible;
						break;
					default:
						NegligibleAngleDifferenceVisibility = Visibility.Collapsed;
						break;
				}

				return postProcess.GetModelViewStyle();
			}
			set {
				if (postProcess.GetModelViewStyle() != value) {
					postProcess.SetModelViewStyle(value);
					// Switching to Outline while scalars are shown re-applies them, which also
					// pushes any pending scalar options held locally.
					if (value == ModelViewStyle.Outline && ShowScalarData) {
						applyScalars();
					}
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(ModelViewStyle));
				}
			}
		}

		public bool LightsOn {
			get { return postProcess.LightsOn; }
			set {
				if (postProcess.LightsOn != value) {
					postProcess.LightsOn = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(LightsOn));
				}
			}
		}
		
		/// <summary>
		/// Read-only pass-through of the scene's flag; no notification is raised for it here.
		/// </summary>
		public bool IsEnabledForceRedraw { get { return scene.IsEnabledForceRedraw; } }

		public double NegligibleAngleDifference {
			get { return postProcess.NegligibleAngleDifference; }
			set {
				if (postProcess.NegligibleAngleDifference != value) {
					postProcess.NegligibleAngleDifference = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(NegligibleAngleDifference));
				}
			}
		}

		public string NegligibleAngleDifferenceTooltip
		{
			get
			{
				return String.Format("Outline tolerance angle range \n" + $"Minimum: {0}\n" + "Maximum: 90");
			}
		}

		public string NegligibleAngleDifferenceHeader
		{
			get
			{
				return String.Format("Outline tolerance angle");
			}
		}

		/// <summary>
		/// Turning the deformed model off first sets the undeformed style to Invisible, which
		/// redraws. updateDeformationScale then pushes the active scale and redraws again.
		/// </summary>
		public bool DrawDeformedModel {
			get { return postProcess.DrawDeformedModel; }
			set {
				if (postProcess.DrawDeformedModel != value) {
					if (!value) {
						UndeformedModelStyle = ModelViewStyle.Invisible;
					}
					postProcess.DrawDeformedModel = value;
					updateDeformationScale();
					OnPropertyChanged(nameof(DrawDeformedModel));
				}
			}
		}

		/// <summary>
		/// The percentage text updates at once, while postProcess gets the value only when the
		/// delay timer fires.
		/// </summary>
		public double RelativeDeformationsScale {
			get { return currentRelativeDeformationsScaleValue; }
			set {
				if (currentRelativeDeformationsScaleValue != value) {
					this.currentRelativeDeformationsScaleValue = value;
					updateDeformationsScaleText();
					// Stopping before starting restarts the 250 ms countdown instead of letting an
					// earlier one run out.
					delayTimer.Stop();
					delayTimer.Start();
					OnPropertyChanged(nameof(RelativeDeformationsScale));
				}
			}
		}

		/// <summary>
		/// Unlike the relative scale, the absolute value goes to postProcess immediately, without
		/// the timer.
		/// </summary>
		public double AbsoluteDeformationsScale {
			get { return this.currentAbsoluteDeformationsScaleValue; }
			set {
				if (this.currentAbsoluteDeformationsScaleValue != value) {
					this.currentAbsoluteDeformationsScaleValue = value;
					updateDeformationScale();
					OnPropertyChanged(nameof(AbsoluteDeformationsScale));
				}
			}
		}

		public string DeformationsScaleText {
			get { return deformationsScaleText; }
			set {
				if (deformationsScaleText != value) {
					deformationsScaleText = value;
					OnPropertyChanged(nameof(DeformationsScaleText));
				}
			}
		}

		public ModelViewStyle[] AvailableUndeformedModelStyles { get; private set; }

		public ModelViewStyle UndeformedModelStyle {
			get { return postProcess.GetUndeformedModelStyle(); }
			set {
				if (postProcess.GetUndeformedModelStyle() != value) {
					postProcess.SetUndeformedModelStyle(value);
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(UndeformedModelStyle));
				}
			}
		}

		/// <summary>
		/// Writes the mode to postProcess first, because the panel visibility is read from there.
		/// It then loads postProcess.DeformationsScale into the newly active field through its
		/// setter. For example, switching to relative with a scale of 2.0 shows "200%" and applies
		/// after the timer.
		/// </summary>
		public DeformationsScaleTypes DeformationsScaleType {
			get { return deformationsScaleType; }
			set {
				if (deformationsScaleType != value) {
					deformationsScaleType = value;
					postProcess.UseRelativeDeformationsScale = deformationsScaleType == DeformationsScaleTypes.Relative;
					updateDeformationsScalePanelsVisibility();

					if (postProcess.UseRelativeDeformationsScale) {
						RelativeDeformationsScale = postProcess.DeformationsScale;
					}
					else {
						AbsoluteDeformationsScale = postProcess.DeformationsScale;
					}
					OnPropertyChanged(nameof(DeformationsScaleType));
				}
			}
		}

		public Visibility NegligibleAngleDifferenceVisibility
		{
			get {
				return negligibleAngleDifferenceVisibility;
			}
			set{
				if (negligibleAngleDifferenceVisibility != value) {
					negligibleAngleDifferenceVisibility = value;
					OnPropertyChanged(nameof(NegligibleAngleDifferenceVisibility));
				}
			}
		}

		public Visibility AbsoluteDeformationsPanelVisibility {
			get { return absoluteDeformationsPanelVisibility; }
			set {
				if (absoluteDeformationsPanelVisibility != value) {
					absoluteDeformationsPanelVisibility = value;
					OnPropertyChanged(nameof(AbsoluteDeformationsPanelVisibility));
				}
			}
		}

		public Visibility RelativeDeformationsPanelVisibility {
			get { return relativeDeformationsPanelVisibility; }
			set {
				if (relativeDeformationsPanelVisibility != value) {
					relativeDeformationsPanelVisibility = value;
					OnPropertyChanged(nameof(RelativeDeformationsPanelVisibility));
				}
			}
		}

		public string[] AvailableDeformationsDataTypes { get; private set; }

		/// <summary>
		/// SetDeformationsDataType reports whether it accepted the type. A redraw happens only
		/// then, but the local value and the notification are kept either way.
		/// </summary>
		public string SelectedDeformationsDataType {
			get { return selectedDeformationsDataType; }
			set {
				if (selectedDeformationsDataType != value) {
					selectedDeformationsDataType = value;
					if (postProcess.SetDeformationsDataType(selectedDeformationsDataType)) {
						scene.InvokeRedraw(true, false);
					}
					OnPropertyChanged(nameof(SelectedDeformationsDataType));
				}
			}
		}

		public Visibility DeformationsDataTypePanelVisibility {
			get { return deformationsDataTypePanelVisibility; }
			set {
				if (deformationsDataTypePanelVisibility != value) {
					deformationsDataTypePanelVisibility = value;
					OnPropertyChanged(nameof(DeformationsDataTypePanelVisibility));
				}
			}
		}

		/// <summary>
		/// Derived from the drawing style. Turning cracks on always selects WithMultiplier,
		/// whatever style was used before.
		/// </summary>
		public bool CracksShown {
			get { return postProcess.CracksStyle != CracksDrawingStyle.None; } 
			set {
				if (CracksShown != value) {
					if (value) {
						CracksDrawingStyle = CracksDrawingStyle.WithMultiplier;
					}
					else {
						CracksDrawingStyle = CracksDrawingStyle.None;
					}
					OnPropertyChanged(nameof(CracksShown));
				}
			}
		}

		public CracksDrawingStyle[] AvailableCracksDrawingStyles { get; private set; }

		public CracksDrawingStyle CracksDrawingStyle {
			get { return postProcess.CracksStyle; }
			set {
				if (postProcess.CracksStyle != value) {
					postProcess.CracksStyle = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(CracksDrawingStyle));
				}
			}
		}

		public double CracksWidthMultiplier {
			get { return postProcess.CracksWidthMultiplier; }
			set {
				if (postProcess.CracksWidthMultiplier != value) {
					postProcess.CracksWidthMultiplier = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(CracksWidthMultiplier));
				}
			}
		}

		/// <summary>
		/// CracksWidthMultiplier is also notified so its binding reads postProcess again after the
		/// mode switch.
		/// </summary>
		public bool UseAutoCrackWidthMultiplier {
			get { return postProcess.UseAutoCrackWidthMultiplier; }
			set {
				if (postProcess.UseAutoCrackWidthMultiplier != value) {
					postProcess.UseAutoCrackWidthMultiplier = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(UseAutoCrackWidthMultiplier));
					OnPropertyChanged(() => CracksWidthMultiplier);
				}
			}
		}

		public double MinCracksWidth {
			get { return postProcess.MinCracksWidth; }
			set {
				if (postProcess.MinCracksWidth != value) {
					postProcess.MinCracksWidth = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(MinCracksWidth));
				}
			}
		}

		public int[] AvailableCracksLevels { get; private set; }

		public int MaxCracksLevel {
			get { return postProcess.MaxCracksLevel; }
			set {
				if (postProcess.MaxCracksLevel != value) {
					postProcess.MaxCracksLevel = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged(nameof(MaxCracksLevel));
				}
			}
		}

		/// <summary>
		/// No setter; scene_RedrawNeeded raises the notifications for this value and the next two.
		/// </summary>
		public double ActualMaxCrackWidth {
			get { return postProcess.ActualMaxCrackWidth; }
		}

		public double ActualMinCrackWidth {
			get { return postProcess.ActualMinCrackWidth; }
		}

		/// <summary>
		/// G4 keeps four significant digits; for example, 0.000123456 is shown as 0.0001235.
		/// </summary>
		public string ActualCrackWidthLimitsText {
			get { return $"Crack width range\n" + $"Minimum: {ActualMinCrackWidth:G4}\n" + $"Maximum: {ActualMaxCrackWidth:G4}"; }
		}

		public System.Windows.Input.ICommand ApplyResultsChangeCommand {
			get { return applyResultsChangeCommand; }
		}

		public System.Windows.Input.ICommand StructurePropertiesCommand {
			get { return structurePropertiesCommand; }
		}

		public System.Windows.Input.ICommand ColorScalePropertiesCommand {
			get { return colorScalePropertiesCommand; }
		}

		/// <summary>
		/// Switching a kind off takes effect at once: applyScalars clears it and the scene redraws.
		/// Switching it on only selects all oedometers when the location is Oedometers, and the
		/// display waits for the apply command.
		/// </summary>
		public bool ShowScalarData {
			get { return showScalarData; }
			set {
				if (showScalarData != value) {
					showScalarData = value;
					if (!initializing) {
						if (!showScalarData) {
							// The oedometer selection is cleared before the hidden scalar data is
							// cleared.
							if (scalarDataLocation == DataLocation.Oedometers) {
								postProcess.ClearSelection(SelectionMode.Oedometers);
							}
							applyScalars();
							scene.InvokeRedraw(true, false);
						}
						else if (scalarDataLocation == DataLocation.Oedometers) {
							postProcess.SelectAll(SelectionMode.Oedometers);
						}
					}
					applyResultsChangeCommand.RaiseLastCanExecuteChanged();
					OnPropertyChanged(nameof(ShowScalarData));
				}
			}
		}

		public DataLocation[] AvailableScalarDataLocations { get; private set; }

		/// <summary>
		/// Refreshes the type list for the new location. Outside construction, oedometers are
		/// selected for the Oedometers location and cleared otherwise. A type not offered at the
		/// new location is reset to null, which rebuilds the item list through the ScalarDataType
		/// setter.
		/// </summary>
		public DataLocation ScalarDataLocation {
			get { return scalarDataLocation; }
			set {
				if (scalarDataLocation != value) {
					scalarDataLocation = value;
					AvailableScalarDataTypes = PostProcess.GetDataTypesForLocation(scalarDataLocation, DataFormat.Scalar).ToArray();
					
					if (!initializing) {
						if (scalarDataLocation == DataLocation.Oedometers) {
							postProcess.SelectAll(SelectionMode.Oedometers);
						}
						else {
							postProcess.ClearSelection(SelectionMode.Oedometers);
						}

						if (AvailableScalarDataTypes == null || !AvailableScalarDataTypes.Contains(ScalarDataType)) {
							ScalarDataType = null;
						}
					}
					OnPropertyChanged(nameof(ScalarDataLocation));
				}
			}
		}

		/// <summary>
		/// Notifies on every assignment, even with the same array.
		/// </summary>
		public string[] AvailableScalarDataTypes {
			get { return availableScalarDataTypes; }
			set {
				availableScalarDataTypes = value;
				OnPropertyChanged(nameof(AvailableScalarDataTypes));
			}
		}

		/// <summary>
		/// Each change of type rebuilds the item list and picks the item index through
		/// updateDataItems.
		/// </summary>
		public string ScalarDataType {
			get { return scalarDataType; }
			set {
				if (scalarDataType != value) {
					scalarDataType = value;
					updateDataItems(ResultType.Scalar);
					OnPropertyChanged(nameof(ScalarDataType));
				}
			}
		}

		public string[] AvailableScalarDataItems {
			get { return availableScalarDataItems; }
			set {
				availableScalarDataItems = value;
				OnPropertyChanged(nameof(AvailableScalarDataItems));
				OnPropertyChanged(nameof(ScalarDataItemsVisibility));
			}
		}

		public int ScalarDataItemIndex {
			get { return scalarDataItemIndex; }
			set {
				if (scalarDataItemIndex != value) {
					scalarDataItemIndex = value;
					OnPropertyChanged(nameof(ScalarDataItemIndex));
				}
			}
		}

		/// <summary>
		/// Derived value; the AvailableScalarDataItems setter raises its notification.
		/// </summary>
		public Visibility ScalarDataItemsVisibility {
			get { return (AvailableScalarDataItems == null || AvailableScalarDataItems.Length == 0) ? Visibility.Collapsed : Visibility.Visible; }
		}

		public string ScalarItemsReplacementText {
			get { return scalarItemsReplacementText; }
			set {
				if (scalarItemsReplacementText != value) {
					scalarItemsReplacementText = value;
					OnPropertyChanged(nameof(ScalarItemsReplacementText));
				}
			}
		}

		public Visibility ScalarItemsReplacementTextVisibility {
			get { return scalarItemsReplacementTextVisibility; }
			set {
				if (scalarItemsReplacementTextVisibility != value) {
					scalarItemsReplacementTextVisibility = value;
					OnPropertyChanged(nameof(ScalarItemsReplacementTextVisibility));
				}
			}
		}

		public bool ScalarDrawIsoAreas {
			get { return scalarDrawIsoAreas; }
			set {
				if (scalarDrawIsoAreas != value) {
					scalarDrawIsoAreas = value;
					OnPropertyChanged(nameof(ScalarDrawIsoAreas));
				}
			}
		}

		public ColorScaleTypes ScalarColorScaleType {
			get { return scalarColorScaleType; }
			set {
				if (scalarColorScaleType != value) {
					scalarColorScaleType = value;
					OnPropertyChanged(nameof(ScalarColorScaleType));
				}
			}
		}

		public ColorScaleTypes[] AvailableColorScaleTypes { get; private set; }

		/// <summary>
		/// Same rules as ShowScalarData, without any oedometer selection.
		/// </summary>
		public bool ShowEvolution1DData {
			get { return showEvolution1DData; }
			set {
				if (showEvolution1DData != value) {
					showEvolution1DData = value;
					if (!initializing && !showEvolution1DData) {
						applyEvolution1D();
						scene.InvokeRedraw(true, false);
					}
					applyResultsChangeCommand.RaiseLastCanExecuteChanged();
					OnPropertyChanged(nameof(ShowEvolution1DData));
				}
			}
		}

		public DataLocation[] AvailableEvolution1DDataLocations { get; private set; }

		/// <summary>
		/// Outside construction the scale panel is also hidden until applyEvolution1D shows it
		/// again.
		/// </summary>
		public DataLocation Evolution1DDataLocation {
			get { return evolution1DDataLocation; }
			set {
				if (evolution1DDataLocation != value) {
					evolution1DDataLocation = value;
					AvailableEvolution1DDataTypes = PostProcess.GetDataTypesForLocation(evolution1DDataLocation, DataFormat.Scalar).ToArray();

					if (!initializing) {
						if (AvailableEvolution1DDataTypes == null || !AvailableEvolution1DDataTypes.Contains(Evolution1DDataType)) {
							Evolution1DDataType = null;
						}
						Evolution1DScalePanelVisibility = Visibility.Collapsed;
					}
					OnPropertyChanged(nameof(Evolution1DDataLocation));
				}
			}
		}

		public string[] AvailableEvolution1DDataTypes {
			get { return availableEvolution1DDataTypes; }
			set {
				availableEvolution1DDataTypes = value;
				OnPropertyChanged(nameof(AvailableEvolution1DDataTypes));
			}
		}

		public string Evolution1DDataType {
			get { return evolution1DDataType; }
			set {
				if (evolution1DDataType != value) {
					evolution1DDataType = value;
					updateDataItems(ResultType.Evolution);
					// The scale panel is hidden on any type change after construction, and during
					// construction only when the type becomes null or empty.
					if (!initializing || string.IsNullOrEmpty(evolution1DDataType)) {
						Evolution1DScalePanelVisibility = Visibility.Collapsed;
					}
					OnPropertyChanged(nameof(Evolution1DDataType));
				}
			}
		}

		public string[] AvailableEvolution1DDataItems {
			get { return availableEvolution1DDataItems; }
			set {
				availableEvolution1DDataItems = value;
				OnPropertyChanged(nameof(AvailableEvolution1DDataItems));
				OnPropertyChanged(nameof(Evolution1DDataItemsVisibility));
			}
		}

		public int Evolution1DDataItemIndex {
			get { return evolution1DDataItemIndex; }
			set {
				if (evolution1DDataItemIndex != value) {
					evolution1DDataItemIndex = value;
					OnPropertyChanged(nameof(Evolution1DDataItemIndex));
				}
			}
		}

		public Visibility Evolution1DDataItemsVisibility {
			get { return (AvailableEvolution1DDataItems == null || AvailableEvolution1DDataItems.Length == 0) ? Visibility.Collapsed : Visibility.Visible; }
		}

		public string Evolution1DItemsReplacementText {
			get { return evolution1DItemsReplacementText; }
			set {
				if (evolution1DItemsReplacementText != value) {
					evolution1DItemsReplacementText = value;
					OnPropertyChanged(nameof(Evolution1DItemsReplacementText));
				}
			}
		}

		public Visibility Evolution1DItemsReplacementTextVisibility {
			get { return evolution1DItemsReplacementTextVisibility; }
			set {
				if (evolution1DItemsReplacementTextVisibility != value) {
					evolution1DItemsReplacementTextVisibility = value;
					OnPropertyChanged(nameof(Evolution1DItemsReplacementTextVisibility));
				}
			}
		}

		public Visibility Evolution1DScalePanelVisibility {
			get { return evolution1DScalePanelVisibility; }
			set {
				if (evolution1DScalePanelVisibility != value) {
					evolution1DScalePanelVisibility = value;
					OnPropertyChanged(nameof(Evolution1DScalePanelVisibility));
				}
			}
		}

		public double Evolution1DScale {
			get { return evolution1DScale; }
			set {
				if (evolution1DScale != value) {
					evolution1DScale = value;
					OnPropertyChanged(nameof(Evolution1DScale));
				}
			}
		}

		public bool Evolution1DShowLabels {
			get { return evolution1DShowLabels; }
			set {
				if (evolution1DShowLabels != value) {
					evolution1DShowLabels = value;
					OnPropertyChanged(nameof(Evolution1DShowLabels));
				}
			}
		}

		public bool ShowVectorData {
			get { return showVectorData; }
			set {
				if (showVectorData != value) {
					showVectorData = value;
					if (!initializing && !showVectorData) {
						applyVectors();
						scene.InvokeRedraw(true, false);
					}
					applyResultsChangeCommand.RaiseLastCanExecuteChanged();
					OnPropertyChanged(nameof(ShowVectorData));
				}
			}
		}

		public DataLocation[] AvailableVectorDataLocations { get; private set; }

		/// <summary>
		/// Outside construction, any vector location change clears the oedometer selection.
		/// </summary>
		public DataLocation VectorDataLocation {
			get { return vectorDataLocation; }
			set {
				if (vectorDataLocation != value) {
					vectorDataLocation = value;
					AvailableVectorDataTypes = PostProcess.GetDataTypesForLocation(vectorDataLocation, DataFormat.Vector).ToArray();

					if (!initializing) {
						postProcess.ClearSelection(SelectionMode.Oedometers);

						if (AvailableVectorDataTypes == null || !AvailableVectorDataTypes.Contains(VectorDataType)) {
							VectorDataType = null;
						}
					}
					OnPropertyChanged(nameof(VectorDataLocation));
				}
			}
		}

		public string[] AvailableVectorDataTypes {
			get { return availableVectorDataTypes; }
			set {
				availableVectorDataTypes = value;
				OnPropertyChanged(nameof(AvailableVectorDataTypes));
			}
		}

		public string VectorDataType {
			get { return vectorDataType; }
			set {
				if (vectorDataType != value) {
					vectorDataType = value;
					updateDataItems(ResultType.Vector);
					OnPropertyChanged(nameof(VectorDataType));
				}
			}
		}

		public string[] AvailableVectorDataItems {
			get { return availableVectorDataItems; }
			set {
				availableVectorDataItems = value;
				OnPropertyChanged(nameof(AvailableVectorDataItems));
			}
		}

		public bool VectorUseOnlyOneColor {
			get { return vectorUseOnlyOneColor; }
			set {
				if (vectorUseOnlyOneColor != value) {
					vectorUseOnlyOneColor = value;
					OnPropertyChanged(nameof(VectorUseOnlyOneColor));
				}
			}
		}

		public ColorScaleTypes VectorColorScaleType {
			get { return vectorColorScaleType; }
			set {
				if (vectorColorScaleType != value) {
					vectorColorScaleType = value;
					OnPropertyChanged(nameof(VectorColorScaleType));
				}
			}
		}

		public System.Windows.Media.Color VectorValueColor {
			get { return vectorValueColor; }
			set {
				if (vectorValueColor != value) {
					vectorValueColor = value;
					OnPropertyChanged(nameof(VectorValueColor));
				}
			}
		}

		public bool VectorShowLabels {
			get { return vectorShowLabels; }
			set {
				if (vectorShowLabels != value) {
					vectorShowLabels = value;
					OnPropertyChanged(nameof(VectorShowLabels));
				}
			}
		}

		public bool VectorDrawIsoAreas {
			get { return vectorDrawIsoAreas; }
			set {
				if (vectorDrawIsoAreas != value) {
					vectorDrawIsoAreas = value;
					OnPropertyChanged(nameof(VectorDrawIsoAreas));
				}
			}
		}

		public bool ShowTensorData {
			get { return showTensorData; }
			set {
				if (showTensorData != value) {
					showTensorData = value;
					if (!initializing && !showTensorData) {
						applyTensors();
						scene.InvokeRedraw(true, false);
					}
					applyResultsChangeCommand.RaiseLastCanExecuteChanged();
					OnPropertyChanged(nameof(ShowTensorData));
				}
			}
		}

		public DataLocation[] AvailableTensorDataLocations { get; private set; }

		/// <summary>
		/// Outside construction, any tensor location change clears the oedometer selection, and the
		/// tensor type is either reset or its items are rebuilt.
		/// </summary>
		public DataLocation TensorDataLocation {
			get { return tensorDataLocation; }
			set {
				if (tensorDataLocation != value) {
					tensorDataLocation = value;
					AvailableTensorDataTypes = PostProcess.GetDataTypesForLocation(tensorDataLocation, DataFormat.Tensor).ToArray();

					if (!initializing) {
						postProcess.ClearSelection(SelectionMode.Oedometers);

						if (AvailableTensorDataTypes == null || !AvailableTensorDataTypes.Contains(TensorDataType)) {
							TensorDataType = null;
						} else {
							// When the type stays available, the TensorDataType setter would see
							// no change, so the items are rebuilt here for the new location.
							updateDataItems(ResultType.Tensor);
						}
					}
					OnPropertyChanged(nameof(TensorDataLocation));
				}
			}
		}

		public string[] AvailableTensorDataTypes {
			get { return availableTensorDataTypes; }
			set {
				availableTensorDataTypes = value;
				OnPropertyChanged(nameof(AvailableTensorDataTypes));
			}
		}

		public string TensorDataType {
			get { return tensorDataType; }
			set {
				if (tensorDataType != value) {
					tensorDataType = value;
					updateDataItems(ResultType.Tensor);
					OnPropertyChanged(nameof(TensorDataType));
				}
			}
		}

		/// <summary>
		/// Unlike the other item list setters, this one notifies only when a different array
		/// reference is assigned.
		/// </summary>
		public string[] AvailableTensorDataItems {
			get { return availableTensorDataItems; }
			set {
				if (availableTensorDataItems != value) {
					availableTensorDataItems = value;
					OnPropertyChanged(nameof(AvailableTensorDataItems));
				}
			}
		}

		public bool TensorShowLabels {
			get { return tensorShowLabels; }
			set {
				if (tensorShowLabels != value) {
					tensorShowLabels = value;
					OnPropertyChanged(nameof(TensorShowLabels));
				}
			}
		}

		public bool TensorUseOnlyTwoColors {
			get { return tensorUseOnlyTwoColors; }
			set {
				if (tensorUseOnlyTwoColors != value) {
					tensorUseOnlyTwoColors = value;
					OnPropertyChanged(nameof(TensorUseOnlyTwoColors));
				}
			}
		}

		public ColorScaleTypes TensorColorScaleType {
			get { return tensorColorScaleType; }
			set {
				if (tensorColorScaleType != value) {
					tensorColorScaleType = value;
					OnPropertyChanged(nameof(TensorColorScaleType));
				}
			}
		}

		public bool TensorDrawIsoAreas {
			get { return tensorDrawIsoAreas; }
			set {
				if (tensorDrawIsoAreas != value) {
					tensorDrawIsoAreas = value;
					OnPropertyChanged(nameof(TensorDrawIsoAreas));
				}
			}
		}

		public System.Windows.Media.Color TensorPositiveValueColor {
			get { return tensorPositiveValueColor; }
			set {
				if (tensorPositiveValueColor != value) {
					tensorPositiveValueColor = value;
					OnPropertyChanged(nameof(TensorPositiveValueColor));
				}
			}
		}

		public System.Windows.Media.Color TensorNegativeValueColor {
			get { return tensorNegativeValueColor; }
			set {
				if (tensorNegativeValueColor != value) {
					tensorNegativeValueColor = value;
					OnPropertyChanged(nameof(TensorNegativeValueColor));
				}
			}
		}

		/// <summary>
		/// This rebuilds the item list, the selected index and the "Loading"/"No items" text for
		/// one result type. It reads the current state through the properties and then writes
		/// everything back through the setters, so each change raises its own notification.
		/// </summary>
		/// <summary>
		/// Builds the kernel's item database of every result type once the results are at rest
		/// (no analysis running); while one runs, the lists show "Loading items..." until the
		/// results task stops (analysis_TaskChanged).
		/// </summary>
		private void CreateUpdateDatabases()
		{
			// Returns before building any database while an execution runs; analysis_TaskChanged
			// builds them once the results task stops.
			if (Execution.Current != null && Execution.Current.State == ExecutionState.Running)
				return;
			postProcess.CreateDatabaseForResultData(ResultType.Scalar);
			postProcess.CreateDatabaseForResultData(ResultType.Evolution);
			postProcess.CreateDatabaseForResultData(ResultType.Vector);
			postProcess.CreateDatabaseForResultData(ResultType.Tensor);
		}

		/// <summary>
		/// Reads the current state of one result kind through its properties and fetches the items
		/// for its type and location. It then chooses the replacement text and the item index and
		/// writes everything back. Vector and tensor kinds have no index or replacement text of
		/// their own, so placeholders stand in for those.
		/// </summary>
		private void updateDataItems(ResultType resultType)
		{
			string[] dataItems;
			int dataItemIndex;
			Visibility itemsReplacementTextVisibility;
			string dataType;
			DataLocation dataLocation;
			bool needToUpdate = false;

			switch (resultType) {
				case ResultType.Scalar:
					dataItems = AvailableScalarDataItems;
					dataItemIndex = ScalarDataItemIndex;
					dataType = ScalarDataType;
					dataLocation = ScalarDataLocation;
					itemsReplacementTextVisibility = ScalarItemsReplacementTextVisibility;
					break;
				case ResultType.Evolution:
					dataItems = AvailableEvolution1DDataItems;
					dataItemIndex = Evolution1DDataItemIndex;
					dataType = Evolution1DDataType;
					dataLocation = Evolution1DDataLocation;
					itemsReplacementTextVisibility = Evolution1DItemsReplacementTextVisibility;
					break;
				case ResultType.Vector:
					dataItems = AvailableVectorDataItems;
					dataItemIndex = 0;
					itemsReplacementTextVisibility = Visibility.Collapsed;
					dataType = VectorDataType;
					dataLocation = VectorDataLocation;
					break;
				case ResultType.Tensor:
					dataItems = AvailableTensorDataItems;
					dataItemIndex = 0;
					itemsReplacementTextVisibility = Visibility.Collapsed;
					dataType = TensorDataType;
					dataLocation = TensorDataLocation;
					break;
				default:
					throw new NotImplementedException();
			}

			string itemsReplacementText = string.Empty;

			string previousDataItem = null;
			// Keeps the selected item's name so the selection can follow it into the rebuilt list.
			// For example, with ["A","B","C"] and index 1 the name is "B"; in a new list ["B","C"]
			// it becomes index 0.
			if (dataItems != null && dataItemIndex >= 0 && dataItemIndex < dataItems.Length) {
				previousDataItem = dataItems[dataItemIndex];
			}
			using (new WaitCursor()) {
				// databaseCreated false leads to "Loading items..." and a true need-to-update
				// flag, which analysis_TaskChanged uses to rebuild the list later.
				dataItems = PostProcess.GetItemsForDataType(dataType, dataLocation, out bool databaseCreated).ToArray();

				// The replacement text is visible only when a type is chosen and no items came
				// back, which covers both "Loading items..." and "No items".
				itemsReplacementTextVisibility = (dataType == null || dataItems.Length != 0)
					? Visibility.Collapsed : Visibility.Visible;

				if (!databaseCreated) {
					itemsReplacementText = "Loading items...";
					needToUpdate = true;
				}
				else if (dataItems.Length == 0) {
					itemsReplacementText = "No items";
				}
				else {
					itemsReplacementText = string.Empty;
				}
			}

			// During construction the index is left as read; the constructor restores it from the
			// scene afterwards.
			if (!initializing) {
				int newDataItemIndex = (dataItems != null) ? Array.IndexOf(dataItems, previousDataItem) : -1;
				// Before the first results update, the index moves only when the previous item is
				// found and otherwise keeps its old value. After it, the index becomes the found
				// position, else 0 for a non-empty list, else -1. For example, previous "X" with a
				// new list ["A","B"] gives 0.
				if (!initialUpdateDone) {
					if (dataItems != null && newDataItemIndex >= 0) {
						dataItemIndex = newDataItemIndex;
					}
				}
				else {
					dataItemIndex = -1;
					if (dataItems != null && newDataItemIndex >= 0) {
						dataItemIndex = newDataItemIndex;
					}
					if (dataItemIndex == -1 ) {
						if (dataItems != null && dataItems.Length != 0) {
							dataItemIndex = 0;
						}
						else {
							dataItemIndex = -1;
						}
					}
				}
			}

			// Writes back through the setters so each value raises its own notification. The
			// vector and tensor index and visibility computed above are not stored anywhere.
			switch (resultType) {
				case ResultType.Scalar:
					AvailableScalarDataItems = dataItems;
					ScalarDataItemIndex = dataItemIndex;
					ScalarItemsReplacementTextVisibility = itemsReplacementTextVisibility;
					ScalarItemsReplacementText = itemsReplacementText;
					needToUpdateScalarItems = needToUpdate;
					break;
				case ResultType.Evolution:
					AvailableEvolution1DDataItems = dataItems;
					Evolution1DDataItemIndex = dataItemIndex;
					Evolution1DItemsReplacementTextVisibility = itemsReplacementTextVisibility;
					Evolution1DItemsReplacementText = itemsReplacementText;
					needToUpdateEvolution1DItems = needToUpdate;
					break;
				case ResultType.Vector:
					AvailableVectorDataItems = dataItems;
					needToUpdateVectorItems = needToUpdate;
					break;
				case ResultType.Tensor:
					AvailableTensorDataItems = dataItems;
					needToUpdateTensorItems = needToUpdate;
					break;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Pushes each kind's local options to postProcess, saves the selections in the scene and
		/// displays or clears each kind. All kinds run before the single redraw.
		/// </summary>
		private void applyResultsChangeExecute(object param)
		{
			applyScalars();
			applyEvolution1D();
			applyVectors();
			applyTensors();
			scene.InvokeRedraw(true, false);
		}

		private bool applyResultsChangeCanExecute(object param)
		{
			return ShowScalarData || 
				   ShowEvolution1DData || 
				   ShowVectorData || 
				   ShowTensorData;
		}

		/// <summary>
		/// The parameter selects the properties page as an integer, 0 when absent. This structure
		/// window is activated first, so the dialog opens on it.
		/// </summary>
		private void structurePropertiesExecute(object param)
		{
			int propertiesVar = 0;
			if (param != null) {
				propertiesVar = Convert.ToInt32(param);
			}

			if (!ReferenceEquals(windowManager.ActiveDocument, structureWindow)) {
				windowManager.ActivateStructureWindow(structureWindow);
			}

			windowManager.OpenPropertiesDialog(propertiesVar, null);
		}

		/// <summary>
		/// Depends on the type of the active document, whichever window that is, not on this
		/// toolbox's window.
		/// </summary>
		private bool structurePropertiesCanExecute(object param)
		{
			return
				windowManager.ActiveDocument != null &&
				PropertiesDialog.SupportsDocumentType(windowManager.ActiveDocument.GetType());
		}

		/// <summary>
		/// Activates this window, then opens properties page 5 for the result type parsed from the
		/// parameter's text. If parsing fails the dialog is not opened, though the window has
		/// already been activated.
		/// </summary>
		private void colorScalePropertiesExecute(object param)
		{
			if(!ReferenceEquals(windowManager.ActiveDocument, structureWindow)) {
				windowManager.ActivateStructureWindow(structureWindow);
			}
			
			int propertiesVar = 5;

			ResultType resulType;
			if (!Enum.TryParse<ResultType>(param.ToString(), out resulType)) {
				return;
			}
			windowManager.OpenPropertiesDialog(propertiesVar, resulType);
		}

		/// <summary>
		/// Looks up the items for the type and location, then formats them with the array overload;
		/// databaseCreated is ignored.
		/// </summary>
		public static string GetLegendValueString(string dataType, string dataLocation, int itemIndex)
		{
			bool databaseCreated;
			string[] dataItems = PostProcess.GetItemsForDataType(dataType, dataLocation, out databaseCreated).ToArray();
			return GetLegendValueString(dataType, dataItems, itemIndex);
		}

		/// <summary>
		/// The legend is the converted type name, followed by a newline and the converted item name
		/// when the index is in range. For example, items ["X","Y"] with index 1 add the converted
		/// "Y"; index -1 gives the type name only.
		/// </summary>
		public static string GetLegendValueString(string dataType, string[] dataItems, int itemIndex)
		{
			string legendString = StringToNicerStringConverter.Instance.Convert(dataType);
			if (dataType != null && dataItems != null && itemIndex >= 0 && itemIndex < dataItems.Length) {
				legendString += '\n' + StringToNicerStringConverter.Instance.Convert(dataItems[itemIndex]);
			}
			return legendString;
		}

		/// <summary>
		/// For each listed kind whose current type is not offered, clears the type (and index where
		/// there is one) and hides the kind. The deallocation flag is false while this happens and
		/// true afterwards, so any clear triggered here passes false to ClearResultData.
		/// </summary>
		private void checkAvailabilityOfCurrentDataTypes(ResultType[] types)
		{
			foreach (var type in types) {
				switch (type) {
					case ResultType.Scalar:
						if (!AvailableScalarDataTypes.Contains(ScalarDataType)) {
							canDeallocateScalarData = false;
							ScalarDataType = null;
							ScalarDataItemIndex = -1;
							ShowScalarData = false;
							canDeallocateScalarData = true;
						}
						break;
					case ResultType.Evolution:
						if (!AvailableEvolution1DDataTypes.Contains(Evolution1DDataType)) {
							canDeallocateEvolution1DData = false;
							Evolution1DDataType = null;
							Evolution1DDataItemIndex = -1;
							ShowEvolution1DData = false;
							canDeallocateEvolution1DData = true;
						}
						break;
					case ResultType.Vector:
						if (!AvailableVectorDataTypes.Contains(VectorDataType)) {
							canDeallocateVectorData = false;
							VectorDataType = null;
							ShowVectorData = false;
							canDeallocateVectorData = true;
						}
						break;
					case ResultType.Tensor:
						if (!AvailableTensorDataTypes.Contains(TensorDataType)) {
							canDeallocateTensorData = false;
							TensorDataType = null;
							ShowTensorData = false;
							canDeallocateTensorData = true;
						}
						break;
					default:
						throw new NotImplementedException();
				}
			}
		}

		/// <summary>
		/// When the iso area setting changes under a user-defined color scale, postProcess is told
		/// to rebuild that scale. The step order matters: this check compares the old postProcess
		/// value with the local one, so it must run before the options are written. Afterwards the
		/// selections are saved to the scene, and the kind is displayed or cleared.
		/// </summary>
		private void applyScalars()
		{
			if (postProcess.ScalarDrawIsoAreas != scalarDrawIsoAreas && scalarColorScaleType == ColorScaleTypes.User_defined) {
				postProcess.NeedToUpdateScalarColorScale_UserDefined = true;
			}

			postProcess.ScalarDrawIsoAreas = scalarDrawIsoAreas;
			postProcess.ScalarColorScaleType = scalarColorScaleType;

			scene.SavedShowData[ResultType.Scalar] = showScalarData;
			scene.SavedDataLocation[ResultType.Scalar] = scalarDataLocation;
			scene.SavedDataType[ResultType.Scalar] = scalarDataType;
			scene.SavedDataItemIndex[ResultType.Scalar] = scalarDataItemIndex;

			if (!initializing) {
				// Any apply after construction resets the scene's unavailable record for this kind
				// to a null type, the UserDefined location and index -1.
				scene.UnavailableDataType[ResultType.Scalar] = null;
				scene.UnavailableDataLocation[ResultType.Scalar] = DataLocation.UserDefined;
				scene.UnavailableDataItemIndex[ResultType.Scalar] = -1;
			}

			if (showScalarData) {
				displayScalarData(scalarDataType, scalarDataItemIndex, scalarDataLocation);
			} else {
				clearScalarData();
			}
		}

		private void displayScalarData(string dataType, int itemIndex, DataLocation location)
		{
			setScalarLegendValueString(dataType, itemIndex);
			postProcess.DisplayResultData(ResultType.Scalar, dataType, itemIndex, location);
		}

		/// <summary>
		/// Leaves the legend unchanged when the index is at or past the end of a non-null item
		/// list; otherwise it builds the legend from the current scalar items.
		/// </summary>
		private void setScalarLegendValueString(string dataType, int itemIndex)
		{
			if (AvailableScalarDataItems != null && itemIndex >= 0 && itemIndex >= AvailableScalarDataItems.Length) {
				return;
			}
			var legendString = GetLegendValueString(dataType, AvailableScalarDataItems, itemIndex);
			postProcess.SetResultLegendValueString(ResultType.Scalar, legendString);
		}

		private void clearScalarData()
		{
			postProcess.ClearResultData(ResultType.Scalar, canDeallocateScalarData);
		}

		/// <summary>
		/// Same sequence as applyScalars. There is no color scale check here, and the scale panel
		/// visibility is decided during the apply.
		/// </summary>
		private void applyEvolution1D()
		{
			postProcess.Evolution1DScale = evolution1DScale;
			postProcess.Evolution1DShowLabels = evolution1DShowLabels;

			scene.SavedShowData[ResultType.Evolution] = showEvolution1DData;
			scene.SavedDataLocation[ResultType.Evolution] = evolution1DDataLocation;
			scene.SavedDataType[ResultType.Evolution] = evolution1DDataType;
			scene.SavedDataItemIndex[ResultType.Evolution] = evolution1DDataItemIndex;

			if (!initializing) {
				scene.UnavailableDataType[ResultType.Evolution] = null;
				scene.UnavailableDataLocation[ResultType.Evolution] = DataLocation.UserDefined;
				scene.UnavailableDataItemIndex[ResultType.Evolution] = -1;
			}

			if (showEvolution1DData) {
				// The panel is shown only for a non-empty type at a location other than
				// UserDefined.
				Evolution1DScalePanelVisibility = (!string.IsNullOrEmpty(evolution1DDataType) && evolution1DDataLocation != DataLocation.UserDefined) 
											? Visibility.Visible : Visibility.Collapsed;
				displayEvolution1DData(evolution1DDataType, evolution1DDataItemIndex, evolution1DDataLocation);
			} else {
				clearEvolution1DData();
			}
		}

		private void displayEvolution1DData(string dataType, int itemIndex, DataLocation location)
		{
			setEvolution1DLegendValueString(dataType, itemIndex);
			postProcess.DisplayResultData(ResultType.Evolution, dataType, itemIndex, location);
		}

		private void setEvolution1DLegendValueString(string dataType, int itemIndex)
		{
			string legendString = GetLegendValueString(dataType, AvailableEvolution1DDataItems, itemIndex);
			postProcess.SetResultLegendValueString(ResultType.Evolution, legendString);
		}

		private void clearEvolution1DData()
		{
			postProcess.ClearResultData(ResultType.Evolution, canDeallocateEvolution1DData);
		}

		private void applyVectors()
		{
			// A rebuild of the user-defined scale is requested only in multi-color mode and only
			// when the iso area setting actually changes.
			if (!vectorUseOnlyOneColor && postProcess.VectorDrawIsoAreas != vectorDrawIsoAreas && vectorColorScaleType == ColorScaleTypes.User_defined) {
				postProcess.NeedToUpdateVectorColorScale_UserDefined = true;
			}

			postProcess.VectorUseOnlyOneColor = vectorUseOnlyOneColor;
			postProcess.VectorDrawIsoAreas = vectorDrawIsoAreas;
			postProcess.VectorColorScaleType = vectorColorScaleType;
			postProcess.VectorShowLabels = vectorShowLabels;
			// The color is split into four doubles in alpha, red, green, blue order and stored on
			// postProcess as floats.
			double[] argb = HelperFunctions.ColorToArgb(vectorValueColor);
			postProcess.VectorMonoAlpha = (float)argb[0];
			postProcess.VectorMonoRed = (float)argb[1];
			postProcess.VectorMonoGreen = (float)argb[2];
			postProcess.VectorMonoBlue = (float)argb[3];

			scene.SavedShowData[ResultType.Vector] = showVectorData;
			scene.SavedDataLocation[ResultType.Vector] = vectorDataLocation;
			scene.SavedDataType[ResultType.Vector] = vectorDataType;

			if (!initializing) {
				scene.UnavailableDataType[ResultType.Vector] = null;
				scene.UnavailableDataLocation[ResultType.Vector] = DataLocation.UserDefined;
				scene.UnavailableDataItemIndex[ResultType.Vector] = -1;
			}

			if (showVectorData) {
				displayVectorData(vectorDataType, vectorDataLocation);
			} else {
				clearVectorData();
			}
		}

		/// <summary>
		/// Vectors are always displayed with item index -1, and their legend holds only the type
		/// name.
		/// </summary>
		private void displayVectorData(string dataType, DataLocation location)
		{
			setVectorLegendValueString(dataType);
			postProcess.DisplayResultData(ResultType.Vector, dataType, -1, location);
		}

		private void setVectorLegendValueString(string dataType)
		{
			string legendString = GetLegendValueString(dataType, new string[] { }, -1);
			postProcess.SetResultLegendValueString(ResultType.Vector, legendString);
		}

		private void clearVectorData()
		{
			postProcess.ClearResultData(ResultType.Vector, canDeallocateVectorData);
		}

		private void applyTensors()
		{
			// Same rule as for vectors, with two-color mode taking the place of single-color mode.
			if (!tensorUseOnlyTwoColors && postProcess.TensorDrawIsoAreas != tensorDrawIsoAreas && tensorColorScaleType == ColorScaleTypes.User_defined) {
				postProcess.NeedToUpdateTensorColorScale_UserDefined = true;
			}

			postProcess.TensorUseOnlyTwoColors = tensorUseOnlyTwoColors;
			postProcess.TensorDrawIsoAreas = tensorDrawIsoAreas;
			postProcess.TensorColorScaleType = tensorColorScaleType;
			postProcess.TensorShowLabels = tensorShowLabels;
			// Both tensor colors are stored on postProcess as four floats each, in alpha, red,
			// green, blue order.
			double[] positiveColorArgb = HelperFunctions.ColorToArgb(tensorPositiveValueColor);
			postProcess.TensorPositiveAlpha = (float)positiveColorArgb[0];
			postProcess.TensorPositiveRed = (float)positiveColorArgb[1];
			postProcess.TensorPositiveGreen = (float)positiveColorArgb[2];
			postProcess.TensorPositiveBlue = (float)positiveColorArgb[3];
			double[] negativeColorArgb = HelperFunctions.ColorToArgb(tensorNegativeValueColor);
			postProcess.TensorNegativeAlpha = (float)negativeColorArgb[0];
			postProcess.TensorNegativeRed = (float)negativeColorArgb[1];
			postProcess.TensorNegativeGreen = (float)negativeColorArgb[2];
			postProcess.TensorNegativeBlue = (float)negativeColorArgb[3];

			scene.SavedShowData[ResultType.Tensor] = showTensorData;
			scene.SavedDataLocation[ResultType.Tensor] = tensorDataLocation;
			scene.SavedDataType[ResultType.Tensor] = tensorDataType;

			if (!initializing) {
				scene.UnavailableDataType[ResultType.Tensor] = null;
				scene.UnavailableDataLocation[ResultType.Tensor] = DataLocation.UserDefined;
				scene.UnavailableDataItemIndex[ResultType.Tensor] = -1;
			}

			if (showTensorData) {
				displayTensorData(tensorDataType, tensorDataLocation);
			} else {
				clearTensorData();
			}
		}

		private void displayTensorData(string dataType, DataLocation location)
		{
			setTensorLegendValueString(dataType);
			postProcess.DisplayResultData(ResultType.Tensor, dataType, -1, location);
		}

		private void setTensorLegendValueString(string dataType)
		{
			string legendString = GetLegendValueString(dataType, new string[] { }, -1);
			postProcess.SetResultLegendValueString(ResultType.Tensor, legendString);
		}

		private void clearTensorData()
		{
			postProcess.ClearResultData(ResultType.Tensor, canDeallocateTensorData);
		}

		/// <summary>
		/// System.Timers.Timer raises Elapsed on a thread-pool thread, so the scale update is run
		/// synchronously on the WPF dispatcher thread.
		/// </summary>
		void delayTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			System.Action action = delegate {
				updateDeformationScale();
			};
			System.Windows.Application.Current.Dispatcher.Invoke(action);
		}

		private void updateDeformationsScaleText()
		{
			// The relative value times 100, rounded to a whole number; for example, 0.1 gives
			// "10%" and 0.256 gives "26%".
			DeformationsScaleText = Math.Round(currentRelativeDeformationsScaleValue * 100.0, 0).ToString() + "%";
		}

		/// <summary>
		/// Pushes the value of the active mode to postProcess. Plane annotations are flagged for
		/// update and the scene redraws in every case, even for a scale type matched by neither
		/// branch.
		/// </summary>
		private void updateDeformationScale()
		{
			switch (this.deformationsScaleType) {
				case DeformationsScaleTypes.Absolute:
					postProcess.DeformationsScale = currentAbsoluteDeformationsScaleValue;
					break;
				case DeformationsScaleTypes.Relative:
					postProcess.DeformationsScale = currentRelativeDeformationsScaleValue;
					break;
			}
			postProcess.NeedToUpdatePlaneAnnotations = true;
			scene.InvokeRedraw(true, false);
		}

		/// <summary>
		/// Reads the mode from postProcess, not from the local field, so DeformationsScaleType
		/// writes the mode to postProcess before calling this.
		/// </summary>
		private void updateDeformationsScalePanelsVisibility()
		{
			if (postProcess.UseRelativeDeformationsScale) {
				this.AbsoluteDeformationsPanelVisibility = Visibility.Collapsed;
				this.RelativeDeformationsPanelVisibility = Visibility.Visible;
			} else {
				this.AbsoluteDeformationsPanelVisibility = Visibility.Visible;
				this.RelativeDeformationsPanelVisibility = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Detaches the scene, analysis and static handlers. Removing the static handler matters
		/// because the static event would otherwise keep this instance reachable and keep mirroring
		/// changes into it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			scene.RedrawNeeded -= scene_RedrawNeeded;
			if (Analysis.Current != null) {
				Analysis.Current.TaskChanged -= analysis_TaskChanged;
				Analysis.Current.BeginStep -= analysis_BeginStep;
			}
			propertyChanged -= structureToolboxViewModel_propertyChanged;
		}

		private StructureWindow structureWindow;
		private Graphics.PostProcessScene scene;
		private PostProcess postProcess;
		/// <summary>
		/// True only while the constructor runs; the setters, updateDataItems and the apply methods
		/// check it.
		/// </summary>
		private readonly bool initializing;
		WindowManager windowManager;
		
		private bool showScalarData;
		private bool scalarDrawIsoAreas;
		private ColorScaleTypes scalarColorScaleType;
		private DataLocation scalarDataLocation;
		private string[] availableScalarDataTypes;
		private string scalarDataType;
		private string[] availableScalarDataItems;
		private int scalarDataItemIndex;
		private string scalarItemsReplacementText;
		private Visibility scalarItemsReplacementTextVisibility;
		/// <summary>
		/// Set by updateDataItems when the item database did not exist yet; analysis_TaskChanged
		/// rebuilds the scalar items while it is true.
		/// </summary>
		private bool needToUpdateScalarItems;

		private bool showEvolution1DData;
		private DataLocation evolution1DDataLocation;
		private string[] availableEvolution1DDataTypes;
		private string evolution1DDataType;
		private string[] availableEvolution1DDataItems;
		private int evolution1DDataItemIndex;
		private string evolution1DItemsReplacementText;
		private Visibility evolution1DItemsReplacementTextVisibility;
		private bool needToUpdateEvolution1DItems;
		private Visibility evolution1DScalePanelVisibility;
		private double evolution1DScale;
		private bool evolution1DShowLabels;

		private bool showVectorData;
		private DataLocation vectorDataLocation;
		private string[] availableVectorDataTypes;
		private string vectorDataType;
		private string[] availableVectorDataItems;
		private bool needToUpdateVectorItems;
		private ColorScaleTypes vectorColorScaleType;
		private System.Windows.Media.Color vectorValueColor;
		private bool vectorUseOnlyOneColor;
		private bool vectorDrawIsoAreas;
		private bool vectorShowLabels;

		private bool showTensorData;
		private DataLocation tensorDataLocation;
		private string[] availableTensorDataTypes;
		private string tensorDataType;
		private string[] availableTensorDataItems;
		private bool needToUpdateTensorItems;
		private bool tensorUseOnlyTwoColors;
		private bool tensorDrawIsoAreas;
		private ColorScaleTypes tensorColorScaleType;
		private System.Windows.Media.Color tensorPositiveValueColor;
		private System.Windows.Media.Color tensorNegativeValueColor;
		private bool tensorShowLabels;

		/// <summary>
		/// Single-shot debounce timer for the relative deformation scale.
		/// </summary>
		private Timer delayTimer;
		private double currentRelativeDeformationsScaleValue;
		private double currentAbsoluteDeformationsScaleValue;
		private string deformationsScaleText;

		private DeformationsScaleTypes deformationsScaleType;

		private Visibility absoluteDeformationsPanelVisibility;
		private Visibility relativeDeformationsPanelVisibility;
		private Visibility negligibleAngleDifferenceVisibility;
		/// <summary>
		/// Current deformation data type; "[Default]" stands for no specific type reported by
		/// postProcess.
		/// </summary>
		private string selectedDeformationsDataType;

		private RelayCommand applyResultsChangeCommand;

		private RelayCommand structurePropertiesCommand;
		private RelayCommand colorScalePropertiesCommand;
		/// <summary>
		/// Becomes true after the first stop of the Results task and changes how updateDataItems
		/// picks an index.
		/// </summary>
		private bool initialUpdateDone;
		private Visibility deformationsDataTypePanelVisibility;

		/// <summary>
		/// These flags start false and become true only after checkAvailabilityOfCurrentDataTypes
		/// resets the matching kind; each is the second argument of ClearResultData.
		/// </summary>
		private bool canDeallocateScalarData;
		private bool canDeallocateEvolution1DData;
		private bool canDeallocateVectorData;
		private bool canDeallocateTensorData;

		/// <summary>
		/// True only while this instance is forwarding a change on the static event.
		/// </summary>
		private bool updatingOtherViewModels;
	}
}
