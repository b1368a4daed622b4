/*
 * Runs the dialogs that create a new material from a template generator or edit a stored one,
 * keeping the material and function collections, the script history and undo in step. DoExecute
 * picks the path from its parameter: a MaterialType leads through a generator window, generator
 * run and edit window, while an int opens the edit window for the stored material with that id.
 * GenerateMaterial re-runs a generator from inside an open edit window. Each path opens a script
 * batch that is ended when the dialog is confirmed and cancelled when it is not. Cancelling also
 * calls UndoAfterCancel on Stamp, so stamped changes are rolled back. ActiveState.TemplatedObject
 * and EditedEntity carry the material between these steps and are cleared when the outer dialog
 * closes.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Has a single shared instance, built in the static constructor and reached through Instance;
	/// the constructor is private.
	/// </summary>
	public sealed class MaterialDialogCommand : UndoableCommand
	{
		private static readonly MaterialDialogCommand _instance;

		static MaterialDialogCommand()
		{
			_instance = new MaterialDialogCommand();
		}

		public static MaterialDialogCommand Instance
		{
			get { return _instance; }
		}

		private MaterialDialogCommand()
			: base(string.Empty)
		{
		}

		/// <summary>
		/// Parameters of any other type are ignored.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter is MaterialType)
			{
				generateNewMaterial((MaterialType)parameter);
			}
			else if (parameter is int)
			{
				editSavedMaterial((int)parameter);
			}
		}

		public override void Undo(CommandStamp stamp)
		{
			// Reverses the stamp's changes across element types, materials and functions together.
			UndoAndLink(stamp, DataCenter.Instance.ElementTypes, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
		}

		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.ElementTypes, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
		}

		public void GenerateMaterial(TemplateEditWindow<Material> editWindow)
		{
			// A positive Id marks a material already stored in the collection; otherwise the
			// material is the unsaved one held in ActiveState.TemplatedObject.
			if ((editWindow.DataContext as TemplateEditViewModel<Material>).ParentObject.Id > 0) //saved material
			{
				generateSavedMaterial(editWindow);
			}
			else //new material
			{
				generateNonSavedMaterial(editWindow);
			}
		}

		private void generateNewMaterial(MaterialType materialType)
		{
			TemplatesManager.LoadMaterialTemplates();
			
			// The first choice is a generator of this type and analysis type whose name equals
			// ActiveState.LastCode. Ordering by negative DisplayPriority puts the highest priority
			// first; for priorities 1, 5 and 3, the one with 5 is taken.
			TemplateGenerator<Material> defaultGenerator =
				TemplatesManager.MaterialGenerators.Where(g => g.ParentObject.Type == materialType && 
					g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && 
					g.Name == ActiveState.LastCode).OrderBy(g => -g.DisplayPriority).FirstOrDefault();
			
			// Falls back to any generator of the type and analysis type, regardless of name.
			if (defaultGenerator == null)
			{
				defaultGenerator = TemplatesManager.MaterialGenerators.Where(g => g.ParentObject.Type == materialType && 
					g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType)).OrderBy(g => -g.DisplayPriority).FirstOrDefault();
			}
			
			if (defaultGenerator == null)
			{
				MessageBoxStd.Error(string.Format("Not found material type: {0}", materialType.ToString()));
				return;
			}
			
			// The name starts from the type name and is made unique against the names of existing
			// materials.
			Material newParentObject = TemplatesManager.CreateFromTemplate<Material>(NamesHelper.GetSuitableName(materialType.ToString(), 
					DataCenter.Instance.Materials.Select(m => m.Name)), defaultGenerator.Prototype, defaultGenerator.Name);
			
			newParentObject.SetDefaultColor();
			ActiveState.TemplatedObject = newParentObject;
			
			// Outer batch: editGeneratedMaterial ends or cancels it when the dialog is confirmed;
			// the else branch below cancels it when the generator is not confirmed.
			ScriptManager.Instance.ScriptHistory.BeginBatchScript();
			
			//add to script
			string script = MaterialNewCommand.Instance.ToScript(newParentObject);
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
			
			var generatorVM = new TemplateGenerateViewModel<Material>(newParentObject.Generator);
			bool? dialogResult = false;
		
			// The generator window is skipped when there is nothing to choose: no parameters, one
			// prototype and one generator.
			if (generatorVM.ParentObject.Generator.Parameters.Count == 0
				&& generatorVM.AvailablePrototypes.Count() == 1
				&& generatorVM.AvailableGenerators.Count() == 1)
			{
				dialogResult = true;
			}
			else
			{
				using (TemplateGenerateWindow<Material> generateWindow = new TemplateGenerateWindow<Material>(generatorVM))
				{
					generatorVM.ParentObjectWithGenerator.Generator.ExecuteOnChangeFunctions();
					dialogResult = generateWindow.ShowDialog();
				}
			}
			
			if (dialogResult == true)
			{
				//generate (without undo to be able to cancel all changes)
				MaterialGeneratorRunCommand.Instance.Execute(generatorVM.ParentObject);

				// The material is not yet in the collection, so the function names use NextId.
				renameFunctionsAfterGenerating(generatorVM.ParentObject);
				
				TemplateEditViewModel<Material> editTemplateAfterGen = new TemplateEditViewModel<Material>(generatorVM.ParentObject);
				editGeneratedMaterial(editTemplateAfterGen);
				
				//editGeneratedMaterial called ScriptHistory.EndBatchScript()
			}
			else //operation was cancelled
			{
				ScriptManager.Instance.ScriptHistory.CancelBatchScript();
			}
		}
		
		private void generateSavedMaterial(TemplateEditWindow<Material> editWindow)
		{
			TemplateEditViewModel<Material> editVM = editWindow.DataContext as TemplateEditViewModel<Material>;
			
			// Stores the material under Stamp so that UndoAfterCancel can restore the collection
			// if the generator window is cancelled.
			DataCenter.Instance.Materials.Save(editVM.ParentObject, Stamp, true);
			
			TemplateGenerateViewModel<Material> generatorVM = new TemplateGenerateViewModel<Material>(editVM.ParentObject.Generator);
									
			ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript(); //inner batch script, because generator windows can be cancelled...
			bool? dialogResult = false;
			
			using (TemplateGenerateWindow<Material> generateWindow = new TemplateGenerateWindow<Material>(generatorVM))
			{
				generatorVM.ParentObject.Generator.ExecuteOnChangeFunctions();
				dialogResult = generateWindow.ShowDialog();
			}
		
			if (dialogResult == true)
			{
				//generate (without undo to be able to cancel all changes)
				MaterialGeneratorRunCommand.Instance.Execute(generatorVM.ParentObject);

				renameFunctionsAfterGenerating(generatorVM.ParentObject);
				
				TemplateEditViewModel<Material> editTemplateAfterGen = new TemplateEditViewModel<Material>(generatorVM.ParentObject);
				// The inner batch is closed before the window is rebuilt with the generated
				// material, so its scripts stay in the enclosing batch.
				ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
				editWindow.SetupView(editTemplateAfterGen);
			}
			else //operation was cancelled
			{
				UndoAfterCancel(Stamp); //undo save (add material to DataCentre only)
				// After the undo, the collection's restored instance becomes the templated object
				// again.
				ActiveState.TemplatedObject = DataCenter.Instance.Materials[editVM.ParentObject.Id];
				ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
			}
		}
		
		private void generateNonSavedMaterial(TemplateEditWindow<Material> editWindow)
		{
			Material oldParent = ActiveState.TemplatedObject as Material;
			// Generation changes oldParent directly, so this clone is what the edit window gets
			// back if the generator is cancelled.
			Material oldParentClone = oldParent.CreateClone(CloneTypes.WithLinks); //is stored here, in case editWindow is cancelled
			
			TemplateGenerateViewModel<Material> generatorVM = new TemplateGenerateViewModel<Material>(oldParent.Generator);
			
			ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript(); //inner batch script, because generator windows can be cancelled...
			bool? dialogResult = false;
			
			using (TemplateGenerateWindow<Material> generateWindow = new TemplateGenerateWindow<Material>(generatorVM))
			{
				generatorVM.ParentObject.Generator.ExecuteOnChangeFunctions();
				dialogResult = generateWindow.ShowDialog();
			}
		
			if (dialogResult == true)
			{
				//generate (without undo to be able to cancel all changes)
				MaterialGeneratorRunCommand.Instance.Execute(generatorVM.ParentObject);

				renameFunctionsAfterGenerating(generatorVM.ParentObject);
				
				TemplateEditViewModel<Material> editTemplateAfterGen = new TemplateEditViewModel<Material>(generatorVM.ParentObject);
				ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
				editWindow.SetupView(editTemplateAfterGen);
			}
			else //operation was cancelled
			{
				// Rebuilds the edit window from the clone and makes the clone the templated
				// object, so generator changes are discarded.
				editWindow.SetupView(new TemplateEditViewModel<Material>(oldParentClone));
				ActiveState.TemplatedObject = oldParentClone;
				ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
			}
		}

		private void editGeneratedMaterial(TemplateEditViewModel<Material> editVM)
		{
			bool? dialogResult = false;
			
			// Finishes the new-material path: on confirm, the material and its functions are
			// stored and the outer batch begun in generateNewMaterial is ended.
			ActiveState.EditedEntity = editVM.ParentObject;
			using (TemplateEditWindow<Material> editWindow = new TemplateEditWindow<Material>(editVM))
			{
				dialogResult = editWindow.ShowDialog();
			}
			
			if (dialogResult == true)
			{
				// The edit window may replace the templated object, for example through
				// GenerateMaterial, so it is read again instead of using editVM.ParentObject.
				Material editedParent = ActiveState.TemplatedObject as Material;
				
				// The material is added before its functions because addFunctionsAfterEditting
				// names them by the material's Id.
				DataCenter.Instance.Materials.Add(editedParent, true, Stamp);
				addFunctionsAfterEditting(editedParent);

				editedParent.ValidateAllAndUpdateHasProperties();
					
				SendUndoAdded(this);

				ScriptManager.Instance.ScriptHistory.EndBatchScript();

				PreWindowManager.Instance.CollectionVM.SelectLastRow();
			}
			else //operation was cancelled
			{
				UndoAfterCancel(Stamp); //undo Execute

				ScriptManager.Instance.ScriptHistory.CancelBatchScript();
			}
				
			// Cleared whether the dialog was confirmed or cancelled.
			ActiveState.EditedEntity = null;	
			ActiveState.TemplatedObject = null;
		}
		
		private void editSavedMaterial(int materialId)
		{
			Material parentObject;
			if (!FindHelper.TryFindEntity(materialId, DataCenter.Instance.Materials, out parentObject, MessageDisplayType.Box, false))
			{
				return;
			}
			
			if (parentObject.IsLocked)
			{
				MessageCenter.Instance.ErrorMessage("Cannot edit locked material.", string.Format("Material Id={0} is locked and therefore cannot be edit.", parentObject.Id));
				return;
			}
			
			ActiveState.TemplatedObject = parentObject;

			// Stores the current state under Stamp before editing, so a cancel can restore it
			// through UndoAfterCancel.
			DataCenter.Instance.Materials.Save(parentObject, Stamp, false);
			ScriptManager.Instance.ScriptHistory.BeginBatchScript();

			TemplateEditViewModel<Material> editVM = new TemplateEditViewModel<Material>(parentObject);
			bool res;
			// The original id is kept because the object left in ActiveState.TemplatedObject after
			// editing may come back with an Id of 0.
			int tmpMaterialId = parentObject.Id;
			
			ActiveState.EditedEntity = parentObject;
			using (TemplateEditWindow<Material> editWindow = new TemplateEditWindow<Material>(editVM))
			{
				res = editWindow.ShowDialog() == true;
			}
			
			if (res)
			{
				Material editedParent = ActiveState.TemplatedObject as Material;
				
				// An Id of 0 means the edited object replaced the stored one. It gets the original
				// id under the id lock, and the lock is released again before Update writes it to
				// the collection.
				if (editedParent.Id == 0)
				{
					editedParent.IdLock = AccessLocks.EntityIdLock;
					editedParent.SetId(tmpMaterialId);
					editedParent.IdLock = AccessLocks.None;
					DataCenter.Instance.Materials.Update(editedParent);
				}
				addFunctionsAfterEditting(editedParent);

				editedParent.ValidateAllAndUpdateHasProperties();
					
				PreProject.Instance.NeedToSave = true;
				// Confirming an edit clears the redo list.
				UndoRedo.Instance.ClearRedo();

				SendUndoSaved(_instance);

				ScriptManager.Instance.ScriptHistory.EndBatchScript();
			}

			else //operation was cancelled
			{
				UndoAfterCancel(Stamp); //undo Save
				// Revalidates the material restored by the undo.
				DataCenter.Instance.Materials[materialId].ValidateAllAndUpdateHasProperties();

				ScriptManager.Instance.ScriptHistory.CancelBatchScript();
			}

			ActiveState.EditedEntity = null;
			ActiveState.TemplatedObject = null;
		}
		
		/// <summary>
		/// Gives each visible function parameter's function the name NextId_name before the
		/// material is stored. For example, NextId 7 and parameter "E" give "7_E". If a function
		/// with that name already exists, GetSuitableName derives an unused one.
		/// </summary>
		private void renameFunctionsAfterGenerating(Material parentObject)
		{
			foreach (FunctionTemplateParameter<Material> func in
				parentObject.Parameters.Select(p => p.Value).OfType<FunctionTemplateParameter<Material>>().Where(f => f.IsVisible()))
				{
					string functionName = DataCenter.Instance.Materials.NextId + "_" + func.Name;
					if (DataCenter.Instance.AmFunctions.Values.FirstOrDefault(f => f.Name == functionName) != null)
					{
						functionName = HelperFunctions.GetSuitableName(functionName, 
							DataCenter.Instance.AmFunctions.Values.Select(f => f.Name));
					}
					
					func.Function.Name = functionName;
				}
		}
		
		private void addFunctionsAfterEditting(Material parentObject)
		{
			// Visible function parameters come from the material and from its generator; they are
			// joined into one list.
			var parentParameters = parentObject.Parameters.Select(p => p.Value).OfType<FunctionTemplateParameter<Material>>().Where(f => f.IsVisible()).ToList();
			var generatorParameters = parentObject.Generator.Parameters.Select(p => p.Value).OfType<FunctionTemplateParameter<Material>>().Where(f => f.IsVisible());
			
			if (generatorParameters.Count() > 0)
			{
				parentParameters.AddRange(generatorParameters);
			}
			
			foreach (FunctionTemplateParameter<Material> func in parentParameters)
			{
				// Only functions with Id 0, which are not yet in the function collection, are
				// named and added; the others are left as they are.
				if (func.Function.Id == 0)
				{
					// The naming rule matches renameFunctionsAfterGenerating, but it uses the
					// material's own Id, which is set by the time this runs.
					string functionName = parentObject.Id + "_" + func.Name;
					if (DataCenter.Instance.AmFunctions.Values.FirstOrDefault(f => f.Name == functionName) != null)
					{
						functionName = HelperFunctions.GetSuitableName(functionName, 
							DataCenter.Instance.AmFunctions.Values.Select(f => f.Name));
					}

					func.Function.Name = functionName;

					// Added under Stamp, so undo and UndoAfterCancel also remove these functions.
					DataCenter.Instance.AmFunctions.Add(func.Function, true, Stamp);
					
					// Run after the add, so the parameter's link ids follow the function just
					// added.
					func.UpdateLinkIds();
				}
			}
		}
    }
}
