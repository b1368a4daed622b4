/*
 * Deletes geometric and analytic model entities as an interactive, undoable command and records
 * each deletion as a script line. DoExecute picks a route from the type of its parameter. The
 * current selection or an entity type opens the settings panel through start. A parsed script
 * tuple deletes at once, and profile ids delete those profiles. An entity list from exchange is
 * selected and then applied through the settings view model. Apply confirms with the view model,
 * opens an undo stamp, writes the script, deletes Group and reports a count, while ToScript and
 * TryParseScript turn the group and the two delete flags into script arguments and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.Commands
{
  public sealed class EntitiesDeleteCommand : InteractiveCommand, AtenaStudio.Preprocessor.Interfaces.IScriptable
	{
		/// <summary>
		/// Built once by the static constructor and handed out through Instance; with the
		/// constructor private, Group, the flags and settingsViewModel carry over from one run of
		/// the command to the next.
		/// </summary>
		private static readonly EntitiesDeleteCommand _instance;
		static EntitiesDeleteCommand()
		{
			_instance = new EntitiesDeleteCommand();
		}
		public static AtenaStudio.Preprocessor.Commands.EntitiesDeleteCommand Instance
		{
			get
			{
				return EntitiesDeleteCommand._instance;
			}
		}

		/// <summary>
		/// Group of entities that should be deleted
		/// </summary>
		public AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup Group = new AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup();
		/// <summary>
		/// Both flags go into the script tuple that Apply records; for a script run,
		/// deleteEntitiesFromScript hands the tuple's copies to GetEntitiesToDelete instead.
		/// </summary>
		public bool CanDeleteLowerEntities = false, CanDeleteHigherEntities = false;
		/// <summary>
		/// View model of delete settings
		/// </summary>
		private AtenaStudio.Preprocessor.ViewModel.EntitiesDeleteCSViewModel settingsViewModel;

		private EntitiesDeleteCommand() : base("Entities deleted")
		{
		}

		/// <summary>
		/// The parameter's runtime type picks the route, tested in this order: null, entity type,
		/// bool, script tuple, int or int list, entity list; any other type falls through and does
		/// nothing.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter == null)
			{
				// Delete selected entities		
				this.start();
			}
			else if (parameter is AtenaStudio.Preprocessor.Collections.EntityDataTypes)
			{
				// Delete entities of the given type
				this.start((AtenaStudio.Preprocessor.Collections.EntityDataTypes)parameter);
				// After start has set the selection filter for this type, the collection view is
				// switched to the same type.
				AtenaStudio.Preprocessor.UserInterface.PreWindowManager.Instance.CollectionVM.ShowContent((AtenaStudio.Preprocessor.Collections.EntityDataTypes)parameter);
			}
			else if (parameter is bool)
			{
				// Any bool takes this route whatever its value: start opens the panel and, if
				// start found a view model, its ApplyCommand runs straight away instead of waiting
				// for the user.
				this.start();
				if (this.settingsViewModel != null)
				{
					// The delete runs through the view model's command rather than calling Apply
					// here, so it goes through the same path as the panel's own apply.
					this.settingsViewModel.ApplyCommand.Execute(null);
				}
			}
			else if (parameter is Tuple<EntitiesGroup, bool, bool>)
			{
				// From script
				deleteEntitiesFromScript(parameter as Tuple<EntitiesGroup, bool, bool>);
			}
			else if (parameter is int || parameter is List<int>) // From the profile views
			{
				// A single id is wrapped in a one-item list, so both forms reach deleteProfiles
				// alike; for example 7 gives [7], while a List<int> is passed as it is.
				deleteProfiles(parameter as List<int> ?? new List<int> { (int)parameter });
			}
			else if (parameter is List<AtenaStudio.Preprocessor.Interfaces.IProjectEntity>) // From exchange
			{
				// Group is replaced outright, so anything left from an earlier run is dropped
				// before the new entities are selected.
				this.Group = new EntitiesGroup(parameter as List<AtenaStudio.Preprocessor.Interfaces.IProjectEntity>);

                // unselect all gm objects
                AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.UnselectAll(new AtenaStudio.Preprocessor.Interfaces.IPreprocessorCollection[] { });

                // select entities to delete
                this.Group.SelectAllEntities();
				// A null value means the geometry is mixed. In that case start keeps the
				// current selection mode, or falls back to GmObjects when none is set. A delete
				// without geometry is given None, which start leaves without a case, so the
				// selection filter and mode stay as they were.
				AtenaStudio.Preprocessor.Collections.EntityDataTypes? dataType = null; // both
				// The emptiness test must come first, because All on an empty sequence is true and
				// an empty geometry set would otherwise be typed as GmPoint by the next branch.
				if (!this.Group.AllGeometry.Any())
				{
					dataType = AtenaStudio.Preprocessor.Collections.EntityDataTypes.None;
				}
				else if (this.Group.AllGeometry.All(g => g is Preprocessor.Data.GeometricModel.GmPoint))
				{
					dataType = AtenaStudio.Preprocessor.Collections.EntityDataTypes.GmPoint;
				}
				else if (this.Group.AllGeometry.All(g => g is Preprocessor.Data.GeometricModel.GmCurve))
				{
					dataType = AtenaStudio.Preprocessor.Collections.EntityDataTypes.GmCurve;
				}
				else if (this.Group.AllGeometry.All(g => g is Preprocessor.Data.GeometricModel.GmSurface))
				{
					dataType = AtenaStudio.Preprocessor.Collections.EntityDataTypes.GmSurface;
				}
				else if (this.Group.AllGeometry.All(g => g is Preprocessor.Data.GeometricModel.GmSolid))
				{
					dataType = AtenaStudio.Preprocessor.Collections.EntityDataTypes.GmSolid;
				}
				else if (this.Group.AllGeometry.All(g => g is Preprocessor.Data.GeometricModel.GmInterface2d))
				{
					dataType = AtenaStudio.Preprocessor.Collections.EntityDataTypes.GmInterface2d;
				}
				else if (this.Group.AllGeometry.All(g => g is Preprocessor.Data.GeometricModel.GmInterface3d))
				{
					dataType = AtenaStudio.Preprocessor.Collections.EntityDataTypes.GmInterface3d;
				}

				// Geometry of a single kind narrows the selection filter to that kind, e.g. a list
				// holding only curves yields GmCurve and so SelectOnly(Curves).
				this.start(dataType);

				// Redraw comes before the apply so the selection made above is shown while the
				// view model works on it.
				this.RaiseForceToRedraw();
				if (this.settingsViewModel != null)
				{
					this.settingsViewModel.ApplyCommand.Execute(null);
				}
			}
		}
		/// <summary>
		/// Deleting is refused while element types are being assigned to geometry; otherwise the
		/// base class decides.
		/// </summary>
		public override bool CanExecute(object parameter)
		{
			// The check compares the active command with the singleton of the assign command, so
			// it holds only while that exact instance is active.
			if (AtenaStudio.Preprocessor.Settings.ActiveState.ActiveInteractiveCommand == ElementTypeToGeometryAssignCommand.Instance)
			{
				// Element types are being assigned
				return false;
			}
			return base.CanExecute(parameter);
		}
		/// <summary>
		/// Undo and redo run against every collection in DataCenter, then force a redraw so
		/// restored or removed geometry shows at once.
		/// </summary>
		public override void Undo(CommandStamp stamp)
		{
			base.UndoAndLink(stamp, AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.Collections);
			base.RaiseForceToRedraw();
		}
		public override void Redo(CommandStamp stamp)
		{
			base.RedoAndLink(stamp, AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.Collections);
			base.RaiseForceToRedraw();
		}
		/// <summary>
		/// The view model rebuilds its list of entities to delete from the new selection before the
		/// base class reacts to the change.
		/// </summary>
		public override void ReactOnSelectionChange()
		{
			if (this.settingsViewModel != null)
			{
				this.settingsViewModel.RefreshEntitiesToDelete();
			}
			base.ReactOnSelectionChange();
		}
		/// <summary>
		/// Apply needs start to have run first when a panel is open, since settingsViewModel
		/// supplies the confirmation and the saved state. Order matters: confirm, open a stamp,
		/// record the script, count, delete, then refresh and report.
		/// </summary>
		public override void Apply()
		{
			if (this.settingsViewModel != null)
			{
				// Any answer but OK sets ExecuteSuccess to false and returns before NewStamp, so a
				// declined delete leaves no undo step and no script line.
				if (this.settingsViewModel.AskToDelete() != MessageBoxResult.OK)
				{
					this.ExecuteSuccess = false;
					return;
				}
				// The panel state is restored before deletion here and saved again after it, so
				// the panel returns to the same settings for the next delete.
				this.settingsViewModel.RestoreState();
			}
			// Each Apply is its own undo step, as Copy and Collapse take theirs.
			this.NewStamp();

			// Before
			AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup copy = new AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup(this.Group);

			// Add to history before delete
			string script = this.ToScript(new Tuple<AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup, bool, bool>(this.Group, this.CanDeleteLowerEntities, this.CanDeleteHigherEntities));
			// The script line is built and stored before DeleteEntities runs, so it describes the
			// group as confirmed; ToScript lists only entities whose IsSelected is true.
			AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script);

			// The count is read before deletion so the message reports how many entities the group
			// held when the delete began.
			int deletedEntitiesCount = this.Group.EntitiesCount;

			this.ExecuteSuccess = true;

			// Delete
			using (new AtenaStudio.Utils.WaitCursor())
			{
				// The group and its entities are deleted under the stamp opened just above, so one
				// undo reverses this whole Apply; the wait cursor is shown only while this call
				// runs.
				AtenaStudio.Preprocessor.Data.Tools.EntitiesDeleteHelper_New.DeleteEntities(this.Group, this.Stamp);
			}

			// After deletion the view model's list is rebuilt from what remains and the panel
			// state is saved for the next run.
			if (this.settingsViewModel != null)
			{
				this.settingsViewModel.RefreshEntitiesToDelete();
				this.settingsViewModel.SaveState();
			}

			// Control MacroElement and solver messages
			if (copy.Solids != null && copy.Solids.Any(s => s is Preprocessor.Data.GeometricModel.GmMacroElementSolid))
			{
				// Update printer preview input
				AtenaStudio.Preprocessor.INP.InpGenerator.Instance.CreatePrinterPreviewInp(AtenaStudio.Preprocessor.Settings.ProjectSettings.Instance.Printer3dSettings);

				// Update T3d
				AtenaStudio.Preprocessor.T3d.T3dManager.Instance.RunExecution(true);
			}

			// Show messages
			AtenaStudio.Preprocessor.Messaging.MessageType messageType = (deletedEntitiesCount == 0) ?
				AtenaStudio.Preprocessor.Messaging.MessageType.Information : AtenaStudio.Preprocessor.Messaging.MessageType.Success;
			// No entities gives an Information message and one or more a Success message, e.g. a
			// count of 3 posts "3 entities were deleted." as Success.
			AtenaStudio.Preprocessor.Messaging.MessageCenter.Instance.NewMessage(messageType, $"{deletedEntitiesCount} entities were deleted.", (string)null, false, (AtenaStudio.Preprocessor.Logging.Log)null);

			// call base method
			this.SendUndoRemoved(this);
			// Redraw runs before base.Apply so the removed geometry has already gone from the view
			// when the base class finishes the apply.
			this.RaiseForceToRedraw();
			base.Apply();
		}
		/// <summary>
		/// Escape works in two steps: while anything other than layers is selected it only clears
		/// the selection and leaves the command open, and once nothing is selected the next Escape
		/// exits.
		/// </summary>
		public override void Escape()
		{
			base.Escape();

			if (AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.SelectedObjectsExceptLayersCount > 0)
			{
				// The flag is raised only around the unselect; afterwards the view model is
				// refreshed and its state restored explicitly, once, below.
				this.DontReactOnSelectionChange = true;
				this.RaiseUnselectAll(null);
				this.DontReactOnSelectionChange = false;

				if (this.settingsViewModel != null)
				{
					this.settingsViewModel.RefreshEntitiesToDelete();
					this.settingsViewModel.RestoreState();
				}
				// Highlights are cleared and a geometry selection change is raised so views update
				// after the bulk unselect.
				this.RaiseUnhighlightAll();
				this.RaiseGeometrySelectionWasChanged();
			}
			else
			{
				this.Exit();
			}
		}
		/// <summary>
		/// The panel state is restored only outside a script run, that is when no script execute
		/// stamp is set; a script run leaves the panel as it is.
		/// </summary>
		public override void Exit()
		{
			if (this.settingsViewModel != null && AtenaStudio.Preprocessor.Settings.ActiveState.StampOfScriptExecuteCommand == null)
			{
				this.settingsViewModel.RestoreState();
			}
			base.Exit();
		}
		/// <summary>
		/// The script starts with the two flags under their keywords, then the geometry body from
		/// ScriptHelper, then one ", keyword" section for each non-empty selected analytic
		/// collection. Any parameter other than the three-part tuple throws ArgumentException.
		/// </summary>
		public string ToScript(object parameter)
		{
			if (parameter is Tuple<EntitiesGroup, bool, bool>)
			{
				Tuple<EntitiesGroup, bool, bool> param = parameter as Tuple<EntitiesGroup, bool, bool>;
				EntitiesGroup group = param.Item1;
				bool canDeleteLower = param.Item2;
				bool canDeleteHigher = param.Item3;

				// Command flags
				string str = ConvertHelper.ToStringSeparatedByComma(new bool[] { canDeleteLower, canDeleteHigher }, new string[] { "deleteLowerEntities", "deleteHigherEntities" });

				// Add group's script body
				str += AtenaStudio.Preprocessor.Data.Scripting.ScriptHelper.CreateScriptBodyFromSelectedGeometryGroup(group);

				// Add additional keywords and arguments

				// Profiles
				if (group.Profiles != null && group.Profiles.Where(i => i.IsSelected).Count() > 0)
				{
					// Only selected profiles are written, as ids in ascending order, e.g. selected
					// profiles 5 and 2 give a profiles section listing 2 then 5; with none
					// selected the whole section and its leading comma are left out.
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.Profiles.Where(i => i.IsSelected)
						.Select(p => p.Id).OrderBy(id => id).ToArray())
					}, new string[] { "profiles" }, new bool[] { true /* no comma*/ });
				}

				// Element types
				if (group.ElementTypes != null && group.ElementTypes.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.ElementTypes.Where(i => i.IsSelected)
						.Select(et => et.Id).OrderBy(id => id).ToArray())
					}, new string[] { "elementTypes" }, new bool[] { true /* no comma*/ });
				}

				// Materials
				if (group.Materials != null && group.Materials.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.Materials.Where(i => i.IsSelected)
						.Select(m => m.Id).OrderBy(id => id).ToArray())
					}, new string[] { "materials" }, new bool[] { true /* no comma*/ });
				}

				// Functions
				if (group.Functions != null && group.Functions.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.Functions.Where(i => i.IsSelected)
						.Select(f => f.Id).OrderBy(id => id).ToArray())
					}, new string[] { "functions" }, new bool[] { true /* no comma*/ });
				}

				// Load cases
				if (group.LoadCases != null && group.LoadCases.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.LoadCases.Where(i => i.IsSelected)
						.Select(lc => lc.Id).OrderBy(id => id).ToArray())
					}, new string[] { "loadCases" }, new bool[] { true /* no comma*/ });
				}

				// Boundary conditions
				if (group.BoundaryConditions != null && group.BoundaryConditions.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.BoundaryConditions.Where(i => i.IsSelected)
						.Select(bc => bc.Id).OrderBy(id => id).ToArray())
					}, new string[] { "boundaryConditions" }, new bool[] { true /* no comma*/ });
				}

				// Monitors
				if (group.Monitors != null && group.Monitors.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.Monitors.Where(i => i.IsSelected)
						.Select(m => m.Id).OrderBy(id => id).ToArray())
					}, new string[] { "monitors" }, new bool[] { true /* no comma*/ });
				}

				// Selections
				if (group.Selections != null && group.Selections.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.Selections.Where(i => i.IsSelected)
						.Select(s => s.Id).OrderBy(id => id).ToArray())
					}, new string[] { "selections" }, new bool[] { true /* no comma*/ });
				}

				// Solution parameters
				if (group.SolutionParameters != null && group.SolutionParameters.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.SolutionParameters.Where(i => i.IsSelected)
						.Select(sp => sp.Id).OrderBy(id => id).ToArray())
					}, new string[] { "solutionParameters" }, new bool[] { true /* no comma*/ });
				}

				// Tasks
				if (group.Tasks != null && group.Tasks.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.Tasks.Where(i => i.IsSelected)
						.Select(t => t.Id).OrderBy(id => id).ToArray())
					}, new string[] { "tasks" }, new bool[] { true /* no comma*/ });
				}

				// Global parameters
				if (group.GlobalParameters != null && group.GlobalParameters.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.GlobalParameters.Where(i => i.IsSelected)
						.Select(gp => gp.Id).OrderBy(id => id).ToArray())
					}, new string[] { "globalParameters" }, new bool[] { true /* no comma*/ });
				}

				// FEMeshSizeParameters
				if (group.FEMeshSizeParameters != null && group.FEMeshSizeParameters.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.FEMeshSizeParameters.Where(i => i.IsSelected)
						.Select(fp => fp.Id).OrderBy(id => id).ToArray())
					}, new string[] { "feMeshSizeParameters" }, new bool[] { true /* no comma*/ });
				}

				// FEMeshTypeParameters
				if (group.FEMeshTypeParameters != null && group.FEMeshTypeParameters.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.FEMeshTypeParameters.Where(i => i.IsSelected)
						.Select(fp => fp.Id).OrderBy(id => id).ToArray())
					}, new string[] { "feMeshTypeParameters" }, new bool[] { true /* no comma*/ });
				}

				// FEMeshAdvancedParameters
				if (group.FEMeshAdvancedParameters != null && group.FEMeshAdvancedParameters.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.FEMeshAdvancedParameters.Where(i => i.IsSelected)
						.Select(fp => fp.Id).OrderBy(id => id).ToArray())
					}, new string[] { "feMeshAdvancedParameters" }, new bool[] { true /* no comma*/ });
				}

				// FEMeshExtrusionParameters
				if (group.FEMeshExtrusionParameters != null && group.FEMeshExtrusionParameters.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.FEMeshExtrusionParameters.Where(i => i.IsSelected)
						.Select(fp => fp.Id).OrderBy(id => id).ToArray())
					}, new string[] { "feMeshExtrusionParameters" }, new bool[] { true /* no comma*/ });
				}

				// ConstructionProcesses
				if (group.ConstructionProcesses != null && group.ConstructionProcesses.Where(i => i.IsSelected).Count() > 0)
				{
					str += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] {
						ConvertHelper.ToStringSeparatedByComma(group.ConstructionProcesses.Where(i => i.IsSelected)
						.Select(cp => cp.Id).OrderBy(id => id).ToArray())
					}, new string[] { "constructionProcesses" }, new bool[] { true /* no comma*/ });
				}

				// Return
				return AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.CreateScript(this.GetType().Name, str);
			}

			// Reached for any parameter that is not the three-part tuple, including null.
			throw new ArgumentException("Unsupported parameter.", nameof(parameter));

		}
		/// <summary>
		/// Turns a script's argument array back into the tuple that DoExecute routes to
		/// deleteEntitiesFromScript. result stays null and false is returned unless there are
		/// exactly 24 arguments and both flags parse. arg walks the slots in the order listed
		/// below.
		/// </summary>
		public bool TryParseScript(object[] args, out object result)
		{
			result = null;

			// Any count other than 24 is rejected without reading a single argument.
			if (args.Length == 24)
			{
				// Arguments:
				// 0: deleteLowerEntities
				// 1: deleteHigherEntities
				// 2: globalParameters 
				// 3: points
				// 4: curves
				// 5: surfaces
				// 6: solids
				// 7: interfaces2d
				// 8: interfaces3d
				// 9: profiles 
				// 10: elementTypes 
				// 11: materials 
				// 12: functions
				// 13: loadCases 
				// 14: boundaryConditions
				// 15: monitors 
				// 16: selections 
				// 17: solutionParameters
				// 18: tasks 
				// 19: fEMeshSizeParameters
				// 20: fEMeshTypeParameters
				// 21: fEMeshAdvancedParameters
				// 22: fEMeshExtrusionParameters
				// 23: constructionProcesses

				AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup group = new AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup();

				int arg = 0;

				// Parse command flags
				bool parsed = false;

				// Delete lower entities
				if (args[arg] != null)
				{
					// A null flag counts as false, while a value that cannot be parsed as bool
					// fails the whole parse.
					if (!ParserHelper.TryParse<bool>(args[arg].ToString(), out parsed)) return false;
				}
				arg++;

				// Delete higher entities
				bool parsed1 = false;
				if (args[arg] != null)
				{
					if (!ParserHelper.TryParse<bool>(args[arg].ToString(), out parsed1)) return false;
				}
				arg++;

				// GlobalParameters
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.GlobalParameters = DataCenter.Instance.GlobalParameters.Values.ToList();
				}
				else
				{
					// If the slot cannot be converted to an int array, the group's field is left
					// unset and parsing goes on; the result of TryFindEntities is not checked
					// either, so ids that are not found do not stop the parse.
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] globalParameterArray))
					{
						FindHelper.TryFindEntities(globalParameterArray, DataCenter.Instance.GlobalParameters, out group.GlobalParameters);
					}
				}
				arg++;

				// Select general geometric entity's group in script
				ScriptHelper.FillGeometryGroupAccordingToScriptArguments(group, args, ref arg);
				// The helper leaves arg at the interfaces3d slot.
				arg++;

				// Profiles
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.Profiles = DataCenter.Instance.Profiles.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] profiles))
					{
						FindHelper.TryFindEntities(profiles, DataCenter.Instance.Profiles, out group.Profiles);
					}
				}
				arg++;

				// Element types
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.ElementTypes = DataCenter.Instance.ElementTypes.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] types))
					{
						FindHelper.TryFindEntities(types, DataCenter.Instance.ElementTypes, out group.ElementTypes);
					}
				}
				arg++;

				// Materials
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.Materials = DataCenter.Instance.Materials.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] materials))
					{
						FindHelper.TryFindEntities(materials, DataCenter.Instance.Materials, out group.Materials);
					}
				}
				arg++;

				// Functions
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.Functions = DataCenter.Instance.AmFunctions.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] functions))
					{
						FindHelper.TryFindEntities(functions, DataCenter.Instance.AmFunctions, out group.Functions);
					}
				}
				arg++;

				// Load cases
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.LoadCases = DataCenter.Instance.AmLoadCases.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] loadCases))
					{
						FindHelper.TryFindEntities(loadCases, DataCenter.Instance.AmLoadCases, out group.LoadCases);
					}
				}
				arg++;

				// Boundary conditions
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.BoundaryConditions = DataCenter.Instance.AmConditions.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] conditions))
					{
						FindHelper.TryFindEntities(conditions, DataCenter.Instance.AmConditions, out group.BoundaryConditions);
					}
				}
				arg++;

				// Monitors
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.Monitors = DataCenter.Instance.AmMonitors.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] monitors))
					{
						FindHelper.TryFindEntities(monitors, DataCenter.Instance.AmMonitors, out group.Monitors);
					}
				}
				arg++;

				// Selections
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.Selections = DataCenter.Instance.AmSelections.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] selections))
					{
						FindHelper.TryFindEntities(selections, DataCenter.Instance.AmSelections, out group.Selections);
					}
				}
				arg++;

				// Solution parameters
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.SolutionParameters = DataCenter.Instance.AmParameters.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] parameters))
					{
						FindHelper.TryFindEntities(parameters, DataCenter.Instance.AmParameters, out group.SolutionParameters);
					}
				}
				arg++;

				// Tasks
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.Tasks = DataCenter.Instance.AmTasks.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] tasks))
					{
						FindHelper.TryFindEntities(tasks, DataCenter.Instance.AmTasks, out group.Tasks);
					}
				}
				arg++;

				// FEMeshSizeParameters
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.FEMeshSizeParameters = DataCenter.Instance.FEMeshSizeParams.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] params1))
					{
						FindHelper.TryFindEntities(params1, DataCenter.Instance.FEMeshSizeParams, out group.FEMeshSizeParameters);
					}
				}
				arg++;

				// FEMeshTypeParameters
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.FEMeshTypeParameters = DataCenter.Instance.FEMeshTypeParams.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] params2))
					{
						FindHelper.TryFindEntities(params2, DataCenter.Instance.FEMeshTypeParams, out group.FEMeshTypeParameters);
					}
				}
				arg++;

				// FEMeshAdvancedParameters
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.FEMeshAdvancedParameters = DataCenter.Instance.FEMeshAdvancedParams.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] params3))
					{
						FindHelper.TryFindEntities(params3, DataCenter.Instance.FEMeshAdvancedParams, out group.FEMeshAdvancedParameters);
					}
				}
				arg++;

				// FEMeshExtrusionParameters
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.FEMeshExtrusionParameters = DataCenter.Instance.FEMeshExtrusionParams.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] params4))
					{
						FindHelper.TryFindEntities(params4, DataCenter.Instance.FEMeshExtrusionParams, out group.FEMeshExtrusionParameters);
					}
				}
				arg++;

				// ConstructionProcesses
				if (args[arg] != null && args[arg].ToString() == AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.AllItemsKeyword)
				{
					group.ConstructionProcesses = DataCenter.Instance.AmConstructionProcesses.Values.ToList();
				}
				else
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[arg], out int[] processes))
					{
						FindHelper.TryFindEntities(processes, DataCenter.Instance.AmConstructionProcesses, out group.ConstructionProcesses);
					}
				}
				arg++;

				// Return
				result = new Tuple<EntitiesGroup, bool, bool>(group, parsed, parsed1);
				return true;
			}

			result = null;
			return false;
		}

		#region Helper Methods
		/// <summary>
		/// Narrows the selection filter to a given geometry kind, opens the delete settings panel
		/// and picks up its view model. Kinds without a case, such as None, leave the filter as it
		/// was.
		/// </summary>
		private void start(EntityDataTypes? type = null)
		{
			// Set entity type
			if (type != null)
			{
				switch (type)
				{
					case Collections.EntityDataTypes.GmPoint:
						SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
						break;
					case Collections.EntityDataTypes.GmCurve:
						SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
						break;
					case Collections.EntityDataTypes.GmSurface:
						SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
						break;
					case Collections.EntityDataTypes.GmSolid:
						SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids);
						break;
					case Collections.EntityDataTypes.GmInterface2d:
						SelectionManager.Instance.SelectOnly(SelectionEntityType.Interfaces2d);
						break;
					case Collections.EntityDataTypes.GmInterface3d:
						SelectionManager.Instance.SelectOnly(SelectionEntityType.Interfaces3d);
						break;
				}
			}
			else if (SelectionManager.Instance.SelectionEntityType == SelectionEntityType.None)
			{
				SelectionManager.Instance.SelectOnly(SelectionEntityType.GmObjects);
			}

			// Show view content
			AtenaStudio.Preprocessor.UserInterface.PreWindowManager.Instance.CollectionVM.ShowCorrespondingContent(this.Group);
			// The settings window is shown and its content set before the view model is read,
			// since settingsViewModel is taken from that content's DataContext.
			AtenaStudio.Preprocessor.UserInterface.PreWindowManager.Instance.ShowAnchorableWindow(AtenaStudio.Preprocessor.UserInterface.AnchorableWindows.ActiveCommandSettings);
			AtenaStudio.Preprocessor.UserInterface.PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(AtenaStudio.Preprocessor.UserInterface.CommandSettingsTypes.EntitiesDelete);
			if (AtenaStudio.Preprocessor.UserInterface.PreWindowManager.Instance.ActiveCommandSettingsVM != null && AtenaStudio.Preprocessor.UserInterface.PreWindowManager.Instance.ActiveCommandSettingsVM.Content != null)
			{
				// When the panel has no content, settingsViewModel keeps the value from the
				// previous run; when the DataContext is of another type, the as cast stores null.
				this.settingsViewModel = AtenaStudio.Preprocessor.UserInterface.PreWindowManager.Instance.ActiveCommandSettingsVM.Content.DataContext as AtenaStudio.Preprocessor.ViewModel.EntitiesDeleteCSViewModel;
			}
		}
		private bool tryParseAndFindIntervals(string text, EntitiesGroup group)
		{
			// Intervals (tsk(0;3):intervals(0;1)
			int indexParenthesisStart = text.IndexOf("(");
			int indexColon = text.IndexOf(":");

			if (indexParenthesisStart < 0 || indexColon < 0 || indexParenthesisStart == text.Length- 1 ||
				indexColon == text.Length- 1 || indexParenthesisStart >= indexColon)
			{
				return false;
			}

			// Task id
			if (!ParserHelper.TryParse<int>(text.Substring(indexParenthesisStart + 1, indexColon - indexParenthesisStart - 1), out int taskId)) return false;

			// AmTask
			if (FindHelper.TryFindEntity(taskId, DataCenter.Instance.AmTasks, out AmTask task, errorDisplay: MessageDisplayType.None))
			{
				int indexParenthesisStart2 = text.LastIndexOf("(");
				int indexParenthesisEnd = text.IndexOf(")");

				if (indexParenthesisStart2 < 0 || indexParenthesisEnd < 0 || indexParenthesisStart2 == text.Length- 1 ||
					indexColon == text.Length- 1 || indexParenthesisStart2 >= indexParenthesisEnd)
				{
					return false;
				}

				// Interval ids
				if (ParserHelper.TryParseArraySeparatedByComma(text.Substring(indexParenthesisStart2 + 1, indexParenthesisEnd - indexParenthesisStart2 - 1), out int[] intervals))
				{
					if (FindHelper.TryFindEntities(intervals, task.Intervals, out List<AmInterval> ints))
					{
						if (group.Intervals == null)
						{
							group.Intervals = new Dictionary<AmTask, List<AmInterval>>();
						}
						if (!group.Intervals.ContainsKey(task))
						{
							group.Intervals[task] = ints;
						}
						else
						{
							group.Intervals[task].AddRange(ints);
						}
						return true;
					}
				}
			}

			return false;
		}
		private bool tryParseAndFindIntervalLoadCases(string text, EntitiesGroup group)
		{
			// Intervals (tsk(0;3):intervals(0;1)
			int indexParenthesisStart = text.IndexOf("(");
			int indexColon = text.IndexOf(":");

			if (indexParenthesisStart < 0 || indexColon < 0 || indexParenthesisStart == text.Length- 1 ||
				indexColon == text.Length- 1 || indexParenthesisStart >= indexColon)
			{
				return false;
			}

			// Task id
			if (!ParserHelper.TryParse<int>(text.Substring(indexParenthesisStart + 1, indexColon - indexParenthesisStart - 1), out int taskId)) return false;

			// AmTask
			if (FindHelper.TryFindEntity(taskId, DataCenter.Instance.AmTasks, out AmTask task, errorDisplay: MessageDisplayType.None))
			{
				string[] informationAboutInterval;
				if (ParserHelper.TryParseArraySeparatedBySemicolon(text.Substring(indexColon + 1).Replace("(", "").Replace(")", ""), out informationAboutInterval))
				{
					foreach (string il in informationAboutInterval)
					{
						int indexColon2 = il.IndexOf(":");
						if (indexColon2 <= 0 || indexColon2 > il.Length - 2)
						{
							return false;
						}

						if (!ParserHelper.TryParse<int>(il.Substring(0, indexColon2), out int ill)) continue;

						// AmInterval
						if (FindHelper.TryFindEntity(ill, task.Intervals, out AmInterval i, errorDisplay: MessageDisplayType.None))
						{
							if (ParserHelper.TryParseArraySeparatedByComma(il.Substring(indexColon2 + 1), out int[] loadCases))
							{
								// AmIntervalLoadCase 
								if (FindHelper.TryFindEntities(loadCases, i.IntervalLoadCases, out List<AmIntervalLoadCase> lcs))
								{
									if (group.IntervalLoadCases == null)
									{
										group.IntervalLoadCases = new Dictionary<AmTask, Dictionary<AmInterval, List<AmIntervalLoadCase>>>();
									}
									if (!group.IntervalLoadCases.ContainsKey(task))
									{
										group.IntervalLoadCases[task] = new Dictionary<AmInterval, List<AmIntervalLoadCase>>();

									}
									if (!group.IntervalLoadCases[task].ContainsKey(i))
									{
										group.IntervalLoadCases[task][i] = new List<AmIntervalLoadCase>();
									}
									group.IntervalLoadCases[task][i].AddRange(lcs);
								}
							}

						}
					}
				}
			}

			return false;
		}
		/// <summary>
		/// Deletes the profiles with the given ids as one undo step; the script names them as the
		/// selected profiles of the group.
		/// </summary>
		private void deleteProfiles(List<int> ids)
		{
			// If TryFindEntities reports failure for the ids, the command exits without deleting
			// or writing a script.
			if (!FindHelper.TryFindEntities(ids.ToArray(), DataCenter.Instance.Profiles, out List<AtenaStudio.Preprocessor.Data.Profiles.Profile> profiles))
			{
				Exit();
				return;
			}
			DataCenter.Instance.UnselectAll(new AtenaStudio.Preprocessor.Interfaces.IPreprocessorCollection[] { });
			// The profiles are selected before ToScript runs because ToScript writes only selected
			// profiles; without this the script line would leave them out.
			profiles.ForEach(p => p.Select());
			var group = new EntitiesGroup { Profiles = profiles };
			// Profile deletes are always recorded with both flags false.
			ScriptManager.Instance.ScriptHistory.AddScript(this.ToScript(new Tuple<EntitiesGroup, bool, bool>(group, false, false)));
			// Deletion goes under the command's current Stamp; no new stamp is opened here.
			AtenaStudio.Preprocessor.Data.Tools.EntitiesDeleteHelper_New.DeleteEntities(group, this.Stamp);
			this.SendUndoRemoved(this);
			Exit();
		}

		/// <summary>
		/// Runs a deletion read from a script: the script's group is selected, GetEntitiesToDelete
		/// works out the final set from the two flags, and that set is recorded and deleted under
		/// the running script's stamp.
		/// </summary>
		private void deleteEntitiesFromScript(Tuple<EntitiesGroup, bool, bool> group)
		{
            // unselect all gm objects
            AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.UnselectAll(new AtenaStudio.Preprocessor.Interfaces.IPreprocessorCollection[] { });

            // select entities to delete
            group.Item1.SelectAllEntities();
            // GetEntitiesToDelete receives no group, only the two flags; the group's entities are
            // selected just above, before this call.
            AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup entitiesToDelete = AtenaStudio.Preprocessor.Data.Tools.EntitiesDeleteHelper_New.GetEntitiesToDelete(group.Item2, group.Item3);

			// Add to history
			string script = this.ToScript(new Tuple<EntitiesGroup, bool, bool>(entitiesToDelete, group.Item2, group.Item3));
			// The recorded line is built from the final set rather than the parsed group, so it
			// names every entity actually deleted, using the same flags.
			AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script);

			// Delete
			AtenaStudio.Preprocessor.Data.Tools.EntitiesDeleteHelper_New.DeleteEntities(entitiesToDelete, AtenaStudio.Preprocessor.Settings.ActiveState.StampOfScriptExecuteCommand);

			// Unselect all
			AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.UnselectAll(new AtenaStudio.Preprocessor.Interfaces.IPreprocessorCollection[] { });
			// The selection is cleared again after deletion and the view redrawn, then the command
			// exits without opening the settings panel.
			this.RaiseForceToRedraw();

			// Exit
			Exit();
		}
		#endregion
	}
}
