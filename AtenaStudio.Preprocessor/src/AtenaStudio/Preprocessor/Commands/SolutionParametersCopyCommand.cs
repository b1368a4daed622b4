/*
 * Copies solution parameter sets under new names, records each copy as a script line and supports
 * undo and redo. DoExecute has two paths: a list of project entities from the caller, cloned
 * inside one batch script group and registered as one undo step, and a pair of source and new
 * names from a script, cloned once. TryParseScript checks the names and supplies a generated name
 * when none is given. Undo and Redo delegate to base helpers over the AmParameters collection.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class SolutionParametersCopyCommand : UndoableCommand, IScriptable
	{
		#region Singleton

		private static readonly SolutionParametersCopyCommand _instance;

		static SolutionParametersCopyCommand()
		{
			_instance = new SolutionParametersCopyCommand();
		}

		public static SolutionParametersCopyCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		private SolutionParametersCopyCommand() : base("Solution parameters copied")
		{
		}

		#endregion

		#region ICommand


		protected override void DoExecute(object parameter)
		{
			if (parameter is List<IProjectEntity>)
			{
				var parameters = parameter as List<IProjectEntity>;

				// One copy is one history group, as it is one undo step.
				ScriptManager.Instance.ScriptHistory.BeginBatchScript();
				foreach (var item in parameters)
				{
					// Each entity is looked up in AmParameters by its Id, and only its Id is used.
					var parametersItem = DataCenter.Instance.AmParameters[item.Id];

					// The names list is read again on each pass, after the previous clone has been
					// added, so copies made in one call are named against an up-to-date set.
					string newName = NamesHelper.GetSuitableName(Localization.Analysis.SolutionParameters, DataCenter.Instance.AmParameters.Select(p => p.Name));

					// The clone is made with CloneTypes.WithoutLinks, then renamed and validated.
					AmParameters newParameters = parametersItem.CreateClone(CloneTypes.WithoutLinks);
					newParameters.Name = newName;

					newParameters.ValidateAllAndUpdateHasProperties();

					// The script records the source and new names, the same pair the script path
					// below receives.
					var script = ToScript(new Tuple<string, string>(parametersItem.Name, newParameters.Name));
					ScriptManager.Instance.ScriptHistory.AddScript(script);

					// Each clone is added under this command's Stamp, and SendUndoAdded is called
					// once after the loop rather than per clone.
					DataCenter.Instance.AmParameters.Add(newParameters, true, Stamp);
				}

				ScriptManager.Instance.ScriptHistory.EndBatchScript();
				SendUndoAdded(_instance);
			}
			else if (parameter is Tuple<string, string>)
			{
				var tuple = parameter as Tuple<string, string>;
				string parametersName = tuple.Item1;
				string newParametersName = tuple.Item2;

				// The source is found by exact name match, and the clone gets exactly the new name
				// the script carries.
				AmParameters parametersItem = DataCenter.Instance.AmParameters.FirstOrDefault(m => m.Name == parametersName);

				AmParameters newParameters = parametersItem.CreateClone(CloneTypes.WithoutLinks);
				newParameters.Name = newParametersName;

				string script = ToScript(new Tuple<string, string>(parametersItem.Name, newParameters.Name));
				ScriptManager.Instance.ScriptHistory.AddScript(script);

				// Here the stamp comes from the running script, and the flag passed to Add is true
				// only when that stamp is set.
				DataCenter.Instance.AmParameters.Add(newParameters, Settings.ActiveState.StampOfScriptExecuteCommand != null, Settings.ActiveState.StampOfScriptExecuteCommand);
			}
			else
			{
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Undo and Redo pass the stamp and the AmParameters collection to the base helpers.
		/// </summary>
		public override void Undo(CommandStamp stamp)
		{
			UndoAndLink(stamp, [DataCenter.Instance.AmParameters]);
		}

		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, [DataCenter.Instance.AmParameters]);
		}

		#endregion

		#region IScriptable

		public string ToScript(object parameter)
		{
			if (parameter is Tuple<string, string>)
			{
				var tuple = parameter as Tuple<string, string>;

				string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] { tuple.Item1, tuple.Item2 },
						["name", "newName"]);

				string script = ScriptManager.CreateScript(GetType().Name, arguments);

				return script;
			}

			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Exactly two arguments are required, and the first must name an existing parameter
			// set or parsing fails.
			if (args.Length == 2)
			{
				string name = args[0].ToString();
				if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmParameters, out var Model)) return false;

				string newName;
				// An explicit new name already used by any parameter set reports an error with
				// that name and the clashing set's Id and fails; a null new name gets a generated
				// one, so args {"X", null} yield ("X", a fresh name).
				if (args[1] != null)
				{
					newName = args[1].ToString();

					var existModel = DataCenter.Instance.AmParameters.FirstOrDefault(m => m.Name == newName);
					if (existModel != null)
					{
						RegularMessages.ErrorNameAlreadyExists(newName, existModel.Id);
						return false;
					}
				}
				else
				{
					newName = NamesHelper.GetSuitableName(Localization.Analysis.SolutionParameters, DataCenter.Instance.AmParameters.Select(m => m.Name));
				}

				result = new Tuple<string, string>(name, newName);
				return true;
			}
			return false;
		}

		#endregion
	}
}
