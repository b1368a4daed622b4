/*
 * Edits the 3D printer settings of a macro element solid through two view models: a page bound to
 * one Printer3dSettings object and a dialog that hosts it. Each page setter writes the value
 * straight into Model or its FEMeshProperties, records a script line unless the page edits user
 * preferences, and raises PropertyChanged, which the base class turns into validation of that
 * property. The dialog builds the page as a project-settings page, validates everything on
 * construction and collects errors and warnings from every page. Its ApplyChanges confirms in edit
 * mode, applies each page, rebuilds render objects of the geometry in DataCenter, marks the
 * project unsaved and redraws the viewports.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class Printer3dGeneralUSViewModel : SharedSettingsAbstractViewModel
	{
		/// <summary>
		/// The settings object given to the constructor; setupProperties makes it Model, so edits
		/// land in this object itself.
		/// </summary>
		private Printer3dSettings _settings;
		private bool _editMode;
		private Printer3dSettings _model;

		public Printer3dGeneralUSViewModel(bool isUserPreferences, Printer3dSettings settings, bool editMode) : base(isUserPreferences) {
			_settings = settings;
			_editMode = editMode;

			// Built from the passed settings' CommonProperties before setupProperties runs, so
			// Errors and Warnings already find it non-null when Model is first assigned.
			CommonPropertiesVM = new MacroElementCommonPropertiesViewModel(settings.CommonProperties, null, this);

			setupProperties();
			SetRules();
			SetLabels();
		}

		/// <summary>
		/// Packs (Model, parameter, value) into a tuple, turns it into script text with
		/// Printer3dEditCommand and appends it to the script history. For example, setting
		/// RDirectionDivisions to 4 records (Model, "RDirectionDivisions", 4). The parameter string
		/// is the property name each setter passes. User-preferences pages record nothing.
		/// </summary>
		public void WriteScript(string parameter, object value) {
			if (IsUserPreferences)
				return;

			var vl = new Tuple<Printer3dSettings, string, object>(Model, parameter, value);

			var str = Printer3dEditCommand.Instance.ToScript(vl);
			ScriptManager.Instance.ScriptHistory.AddScript(str, true, true);
		}

		/// <summary>
		/// Counts the merged Errors, so an error in the common properties alone makes this true.
		/// </summary>
		public override bool HasTrueErrors { get { return Errors.Count() > 0; } }
		public override bool HasWarnings { get { return Warnings.Count() > 0; } }

		/// <summary>
		/// Builds a new list on each read: the page's own errors followed by those of
		/// CommonPropertiesVM.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<string> Errors {
			get {
				var list = new System.Collections.Generic.List<string>();

				list.AddRange(base.Errors);

				if (CommonPropertiesVM != null)
					list.AddRange(CommonPropertiesVM.Errors);

				return list;
			}
		}

		public override System.Collections.Generic.IEnumerable<string> Warnings {
			get {
				var list = new System.Collections.Generic.List<string>();

				list.AddRange(base.Warnings);

				if (CommonPropertiesVM != null)
					list.AddRange(CommonPropertiesVM.Warnings);

				return list;
			}
		}

		public string Name {
			get { return Model.Name; }
			// The setter acts only on a real change and collects (Id, name) pairs from every macro
			// element solid in DataCenter. ValidateName gets those pairs and the current name; on
			// rejection the setter returns with no script entry and no change. The script line is
			// produced while Model still has the old name, whereas the mesh setters below assign
			// first.
			set {
				if (Model.Name != value) {
					var existingNames = from s in DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>()
										select new Tuple<int, string>(s.Id, s.Printer3dSettings.Name);
					if (!ValidateName(value, existingNames, Model.Name))
						return;

					WriteScript("Name", value);
					Model.Name = value;
					RaisePropertyChanged(() => Name);
				}
			}
		}

		public MacroElementCommonPropertiesViewModel CommonPropertiesVM { get; private set; }

		public MacroElementCommonProperties CommonProperties {
			get { return Model.CommonProperties; }
		}
		
		public MacroElementFEMeshProperties FEMeshProperties {
			get { return Model.FEMeshProperties; }
		}

		/// <summary>
		/// Each mesh setter below follows one pattern: skip if unchanged, write into
		/// FEMeshProperties, record a script line, then notify. This one also notifies
		/// RDirectionSizeUnit, so bindings on the unit refresh when the flag toggles.
		/// </summary>
		public bool UseRDirectionSize {
			get { return FEMeshProperties.UseRDirectionSize; }
			set {
				if (FEMeshProperties.UseRDirectionSize != value) {
					FEMeshProperties.UseRDirectionSize = value;
					WriteScript("UseRDirectionSize", value);

					RaisePropertyChanged(() => RDirectionSizeUnit);
					RaisePropertyChanged(() => UseRDirectionSize);
				}
			}
		}
		
		public double RDirectionSize {
			get { return FEMeshProperties.RDirectionSize; }
			set {
				// Exact double comparison: any different value, however small the difference,
				// counts as a change and is scripted.
				if (FEMeshProperties.RDirectionSize != value) {
					FEMeshProperties.RDirectionSize = value;
					WriteScript("RDirectionSize", value);

					RaisePropertyChanged(() => RDirectionSize);
				}
			}
		}

		public string RDirectionSizeUnit {
			get { return FEMeshProperties.RDirectionSizeUnit; }
			set {
				if (FEMeshProperties.RDirectionSizeUnit != value) {
					FEMeshProperties.RDirectionSizeUnit = value;
					WriteScript("RDirectionSizeUnit", value);

					RaisePropertyChanged(() => RDirectionSizeUnit);
				}
			}
		}
		
		public int RDirectionDivisions {
			get { return FEMeshProperties.RDirectionDivisions; }
			set {
				if (FEMeshProperties.RDirectionDivisions != value) {
					FEMeshProperties.RDirectionDivisions = value;
					WriteScript("RDirectionDivisions", value);

					RaisePropertyChanged(() => RDirectionDivisions);
				}
			}
		}

		public bool RDirectionStructureMapping {
			get { return FEMeshProperties.RDirectionStructureMapping; }
			set {
				if (FEMeshProperties.RDirectionStructureMapping != value) {
					FEMeshProperties.RDirectionStructureMapping = value;
					WriteScript("RDirectionStructureMapping", value);

					RaisePropertyChanged(() => RDirectionStructureMapping);
				}
			}
		}

		public bool RDirectionSmoothing {
			get { return FEMeshProperties.RDirectionSmoothing; }
			set {
				if (FEMeshProperties.RDirectionSmoothing != value) {
					FEMeshProperties.RDirectionSmoothing = value;
					WriteScript("RDirectionSmoothing", value);

					RaisePropertyChanged(() => RDirectionSmoothing);
				}
			}
		}

		/// <summary>
		/// Like UseRDirectionSize, it also notifies the matching unit property, SDirectionSizeUnit.
		/// </summary>
		public bool UseSDirectionSize {
			get { return FEMeshProperties.UseSDirectionSize; }
			set {
				if (FEMeshProperties.UseSDirectionSize != value) {
					FEMeshProperties.UseSDirectionSize = value;
					WriteScript("UseSDirectionSize", value);

					RaisePropertyChanged(() => SDirectionSizeUnit);
					RaisePropertyChanged(() => UseSDirectionSize);
				}
			}
		}

		public double SDirectionSize {
			get { return FEMeshProperties.SDirectionSize; }
			set {
				if (FEMeshProperties.SDirectionSize != value) {
					FEMeshProperties.SDirectionSize = value;
					WriteScript("SDirectionSize", value);

					RaisePropertyChanged(() => SDirectionSize);
				}
			}
		}

		public string SDirectionSizeUnit {
			get { return FEMeshProperties.SDirectionSizeUnit; }
			set {
				if (FEMeshProperties.SDirectionSizeUnit != value) {
					FEMeshProperties.SDirectionSizeUnit = value;
					WriteScript("SDirectionSizeUnit", value);

					RaisePropertyChanged(() => SDirectionSizeUnit);
				}
			}
		}

		public int SDirectionDivisions {
			get { return FEMeshProperties.SDirectionDivisions; }
			set {
				if (FEMeshProperties.SDirectionDivisions != value) {
					FEMeshProperties.SDirectionDivisions = value;
					WriteScript("SDirectionDivisions", value);

					RaisePropertyChanged(() => SDirectionDivisions);
				}
			}
		}

		public bool SDirectionStructureMapping {
			get { return FEMeshProperties.SDirectionStructureMapping; }
			set {
				if (FEMeshProperties.SDirectionStructureMapping != value) {
					FEMeshProperties.SDirectionStructureMapping = value;
					WriteScript("SDirectionStructureMapping", value);

					RaisePropertyChanged(() => SDirectionStructureMapping);
				}
			}
		}

		public bool SDirectionSmoothing {
			get { return FEMeshProperties.SDirectionSmoothing; }
			set {
				if (FEMeshProperties.SDirectionSmoothing != value) {
					FEMeshProperties.SDirectionSmoothing = value;
					WriteScript("SDirectionSmoothing", value);

					RaisePropertyChanged(() => SDirectionSmoothing);
				}
			}
		}

		public bool UseTDirectionSize {
			get { return FEMeshProperties.UseTDirectionSize; }
			set {
				if (FEMeshProperties.UseTDirectionSize != value) {
					FEMeshProperties.UseTDirectionSize = value;
					WriteScript("UseTDirectionSize", value);

					RaisePropertyChanged(() => UseTDirectionSize);
				}
			}
		}

		public double TDirectionSize {
			get { return FEMeshProperties.TDirectionSize; }
			set {
				if (FEMeshProperties.TDirectionSize != value) {
					FEMeshProperties.TDirectionSize = value;
					WriteScript("TDirectionSize", value);

					RaisePropertyChanged(() => TDirectionSize);
				}
			}
		}

		public string TDirectionSizeUnit {
			get { return FEMeshProperties.TDirectionSizeUnit; }
			set {
				if (FEMeshProperties.TDirectionSizeUnit != value) {
					FEMeshProperties.TDirectionSizeUnit = value;
					WriteScript("TDirectionSizeUnit", value);

					RaisePropertyChanged(() => TDirectionSizeUnit);
				}
			}
		}

		public int TDirectionDivisions {
			get { return FEMeshProperties.TDirectionDivisions; }
			set {
				if (FEMeshProperties.TDirectionDivisions != value) {
					FEMeshProperties.TDirectionDivisions = value;
					WriteScript("TDirectionDivisions", value);

					RaisePropertyChanged(() => TDirectionDivisions);
				}
			}
		}

		/// <summary>
		/// Assigning a different instance refreshes every bound property through
		/// UpdateAllProperties; assigning the same reference does nothing. All mesh properties read
		/// through Model, so swapping it swaps what the page shows and edits.
		/// </summary>
		public Printer3dSettings Model {
			get { return _model; }
			set {
				if (_model != value) {
					_model = value;

					UpdateAllProperties();
				}
			}
		}

		public RelayCommand BrowseGCodePathCommand { get; private set; }

		/// <summary>
		/// Called from the constructor.
		/// </summary>
		protected override void setupProperties() {
			Model = _settings;
		}

		/// <summary>
		/// The setters already applied every edit to Model; in user preferences Model is a copy,
		/// which is stored here, so Cancel leaves the preferences as they were.
		/// </summary>
		public override void ApplyChanges() {
			if (IsUserPreferences)
				_settingsObject.Printer3dSettings = Model;
		}

		/// <summary>
		/// Sets ActiveState.ValidatedObject to Model for the duration of the base validation, so
		/// the rules can read the model, then clears it again.
		/// </summary>
		public override bool Validate(string propertyName, object propertyValue = null) {
			ActiveState.ValidatedObject = Model;
			var retVal = base.Validate(propertyName, propertyValue);
			ActiveState.ValidatedObject = null;
			return retVal;
		}

		/// <summary>
		/// Base rules come first; the printer-specific rules are appended after them.
		/// </summary>
		protected override void SetRules() {
			base.SetRules();
			_rules.Append(Printer3dConstants.Rules);
		}
	}

	// ----------------------------------------------------------------
	public class Printer3dSettingsViewModel : PreDialogViewModel
	{
		/// <summary>
		/// Every page the dialog hosts; ApplyChanges, ValidateAll, Errors and Warnings iterate over
		/// it.
		/// </summary>
		SharedSettingsAbstractViewModel[] viewModels;
		bool _editMode;
		private Printer3dGeneralUSViewModel _printer3dGeneralUSViewModel;

		/// <summary>
		/// initializeViewModels must run before ValidateAll, which walks the viewModels array.
		/// </summary>
		public Printer3dSettingsViewModel(Printer3dSettings settings, bool editMode) {
			initializeViewModels(settings, editMode);
			SetRules();
			SetLabels();

			ValidateAll();
		}

		public string Title {
			get {
				return "Printer 3d properties";
			}
		}

		public Printer3dGeneralUSViewModel Printer3dGeneralUSViewModel {
			get { return _printer3dGeneralUSViewModel; }
			private set { SetProperty(ref _printer3dGeneralUSViewModel, value); }
		}

		private void initializeViewModels(Printer3dSettings settings, bool editMode) {
			_editMode = editMode;

			// Passing false makes the page edit project settings, so its setters record script
			// lines.
			Printer3dGeneralUSViewModel = new Printer3dGeneralUSViewModel(false, settings, editMode);

			viewModels = new SharedSettingsAbstractViewModel[] {
				Printer3dGeneralUSViewModel
			};
		}

		/// <summary>
		/// Returns false when the user cancels the edit-mode prompt. In that case no page's
		/// ApplyChanges runs and no later step happens; values the setters already wrote into the
		/// settings object stay as they are.
		/// </summary>
		public bool ApplyChanges() {
			if (_editMode) {
				var prompt = "Macro element solid will be rebuilt according to a changed printer 3d settings.\n" +
					"Do you agree?";
				if (MessageBoxStd.Warning(prompt, MessageBoxButton.OKCancel) != MessageBoxResult.OK)
					return false;
			}

			foreach (var vm in viewModels)
				vm.ApplyChanges();

			// Surface and solid RBOs are rebuilt only if some page asked for it, and the flags are
			// cleared afterwards so the next apply does not rebuild them again.
			if (viewModels.Any(vm => vm.NeedToUpdateRBOs == true)) {
				// Update RBOs of surfaces and solids
				foreach (Data.GeometricModel.GmSurface s in DataCenter.Instance.GmSurfaces)
					s.CreateRBO(true);

				foreach (Data.GeometricModel.GmSolid s in DataCenter.Instance.GmSolids)
					s.CreateRBO(true);

				for (int i = 0; i < viewModels.Length; ++i)
					viewModels[i].NeedToUpdateRBOs = false;
			}

			// update axiRBOs
			foreach (Data.GeometricModel.GmPoint p in DataCenter.Instance.GmPoints)
				p.CreateAxiRBO(true);

			// Axi RBOs of points, curves and surfaces are rebuilt on every confirmed apply,
			// whether or not any flag is set.
			foreach (Data.GeometricModel.GmCurve c in DataCenter.Instance.GmCurves)
				c.CreateAxiRBO(true);

			foreach (Data.GeometricModel.GmSurface s in DataCenter.Instance.GmSurfaces)
				s.CreateAxiRBO(true);

			// Marks the project unsaved before the toolbars, snap settings and all viewports are
			// updated for the new settings.
			PreProject.Instance.NeedToSave = true;

			PreWindowManager.Instance.UpdateModelViewToolbars();
			PreWindowManager.Instance.UpdateSnapSettings();
			PreWindowManager.Instance.RedrawAllViewports(false, true);

			return true;
		}

		/// <summary>
		/// Because of the &amp;&amp; operator, once the result is false the remaining pages'
		/// ValidateAll is not called.
		/// </summary>
		public override bool ValidateAll() {
			var retVal = base.ValidateAll();
			foreach (var vm in viewModels)
				retVal = retVal && vm.ValidateAll();

			return retVal;
		}

		/// <summary>
		/// Concatenates the dialog's own errors with each page's Errors, which already include
		/// common-property errors, so HasTrueErrors covers the whole dialog.
		/// </summary>
		public override System.Collections.Generic.IEnumerable<string> Errors {
			get {
				var list = new System.Collections.Generic.List<string>();

				list.AddRange(base.Errors);

				foreach (var viewModel in viewModels)
					list.AddRange(viewModel.Errors);

				return list;
			}
		}

		public override System.Collections.Generic.IEnumerable<string> Warnings {
			get {
				var list = new System.Collections.Generic.List<string>();

				list.AddRange(base.Warnings);

				foreach (var viewModel in viewModels)
					list.AddRange(viewModel.Warnings);

				return list;
			}
		}

		public override bool HasTrueErrors { get { return Errors.Count() > 0; } }
		public override bool HasWarnings { get { return Warnings.Count() > 0; } }

		/// <summary>
		/// Labels come from ProjectSettings, as the dialog always edits project settings.
		/// </summary>
		protected override void SetLabels() {
			_propertyLabels = ProjectSettings.Instance.PropertyLabels;
		}
	}
}
