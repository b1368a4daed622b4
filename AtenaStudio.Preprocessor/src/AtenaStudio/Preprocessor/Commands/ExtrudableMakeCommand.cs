/*
 * Makes solid or 3D-interface geometry extrudable by passing it to
 * TopologyModifier.MakeExtrudable, either interactively or from a script. DoExecute chooses the
 * path from its parameter. An entity type starts selection mode for solids or for interfaces, and
 * a string is read as command-line ids to select; an empty string applies the command. A tuple of
 * lists runs the script path at once. Apply works on the current DataCenter selection under a new
 * stamp, reports which ids were fixed, unfixed or already extrudable, and adds to counters that
 * Exit prints. Any run that fixes something writes a script line into the script history through
 * ToScript.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class ExtrudableMakeCommand : CADCommand, IScriptable
	{
		/// <summary>
		/// Single shared instance; the constructor is private, so every caller goes through
		/// Instance.
		/// </summary>
		private static readonly ExtrudableMakeCommand _instance = new ExtrudableMakeCommand();

		public static ExtrudableMakeCommand Instance { get { return _instance; } }
		/// <summary>
		/// Set only by DoExecute when an entity type is passed. It decides whether selection, id
		/// parsing and the settings panel deal with solids or with 3D interfaces.
		/// </summary>
		public bool MakeSolidsExtrudable { get { return _makeSolidsExtrudable; } }

		private readonly string _selectSolidsPrompt = Localization.Commands.SolidsSeparatedByComma;
		private readonly string _selectInterfacesPrompt = Localization.Commands.Interfaces3dSeparatedByComma;
		/// <summary>
		/// Totals summed over every Apply in one interaction. startInteraction resets them, and
		/// Exit passes them to _endInformation as fixed, unfixed and already extrudable.
		/// </summary>
		private int _fixedCount;
		private int _unfixedCount;
		private int _alreadyExtrudableCount;
		private bool _makeSolidsExtrudable;

		private ExtrudableMakeCommand()
			: base(Localization.Commands.ExtrudableMakeUndoRedo)
		{
			this._startInformation = Localization.Commands.ExtrudableMakeStartInfoFmt;
			this._endInformation = Localization.Commands.ExtrudableMakeEndInfoFmt;
		}

		protected override void DoExecute(object parameter)
		{
			// A parameter that matches none of these branches is ignored without any message.
			if (parameter is EntityDataTypes entityDataType && entityDataType == EntityDataTypes.GmSolid)
			{
				this._makeSolidsExtrudable = true;
				this.startInteraction();
			}
			else if (parameter is EntityDataTypes entityDataType2 && entityDataType2 == EntityDataTypes.GmInterface3d)
			{
				this._makeSolidsExtrudable = false;
				this.startInteraction();
			}
			else if (parameter is string txt)
			{
				this.processCommandLine(txt);
			}
			else if (parameter is Tuple<List<GmSolid>, List<GmInterface3d>>)
			{
				this.processScript(parameter as Tuple<List<GmSolid>, List<GmInterface3d>>);
			}
		}

		public override void ReactOnSelectionChange()
		{
			base.ReactOnSelectionChange();
			this.RaiseGeometrySelectionWasChanged(null);
		}

		private void addTextToResultMessage(StringBuilder resultMessage, List<GmObject> gmObjects, string startingText)
		{
			// Each geometry kind present gets one sentence, with the ids in ascending order, so
			// fixed solids 7 and 3 produce "Fixed solids (2):" followed by 3 then 7. Objects that
			// are neither solids nor 3D interfaces are not reported.
			IEnumerable<GmSolid> fixedGmSolids = gmObjects.OfType<GmSolid>();
			if (fixedGmSolids.Count() > 0)
			{
				resultMessage.FormatAppend("{0} solids ({1}): {2}. ", startingText, fixedGmSolids.Count(), fixedGmSolids
					.Select((GmSolid s) => s.Id)
					.OrderBy((int id) => id)
					.ToArray()
					.ToStringSeparatedByComma());
			}
			IEnumerable<GmInterface3d> gmInterface3D = gmObjects.OfType<GmInterface3d>();
			if (gmInterface3D.Count() > 0)
			{
				resultMessage.FormatAppend("{0} interfaces 3d ({1}): {2}. ", startingText, gmInterface3D.Count(), gmInterface3D
					.Select((GmInterface3d s) => s.Id)
					.OrderBy((int id) => id)
					.ToArray()
					.ToStringSeparatedByComma());
			}
		}

		public override void Apply()
		{
			base.Apply();
			IEnumerable<GmSolid> solids = DataCenter.Instance.SelectedGmSolids;
			IEnumerable<GmInterface3d> interfaces3d = DataCenter.Instance.SelectedGmInterfaces3d;
			// With nothing selected the method returns before making a stamp, so no undo step or
			// message is produced.
			if (solids.Count() == 0 && interfaces3d.Count() == 0)
			{
				return;
			}
			// The stamp is made before any geometry changes, so everything MakeExtrudable does
			// below is undone as one step under base.Stamp.
			this.NewStamp();
			List<GmObject> fixedGmObjects;
			List<GmObject> unfixedGmObjects;
			List<GmObject> alreadyExtrudableGmObjects;
			this.makeExtrudable(solids, interfaces3d, base.Stamp, out fixedGmObjects, out unfixedGmObjects, out alreadyExtrudableGmObjects);
			StringBuilder resultMessage = new StringBuilder();
			if (fixedGmObjects != null)
			{
				this._fixedCount += fixedGmObjects.Count;
				this.addTextToResultMessage(resultMessage, fixedGmObjects, "Fixed");
			}
			if (unfixedGmObjects != null)
			{
				this._unfixedCount += unfixedGmObjects.Count;
				this.addTextToResultMessage(resultMessage, unfixedGmObjects, "Unfixed");
			}
			if (alreadyExtrudableGmObjects != null)
			{
				this._alreadyExtrudableCount += alreadyExtrudableGmObjects.Count;
				this.addTextToResultMessage(resultMessage, alreadyExtrudableGmObjects, "Already extrudable");
			}
			// The hint about edges and geometry matching is added only when at least one object
			// stayed unfixed.
			string unfixedMessage = string.Empty;
			if (unfixedGmObjects.Count > 0)
			{
				unfixedMessage = "(check edges count/direction matching, fixed geometry matching)";
			}
			string resultMessageString = resultMessage.ToString();
			// The message is empty when all three result lists are null or empty, and that case is
			// reported as "Nothing was done".
			if (!string.IsNullOrEmpty(resultMessageString))
			{
				MessageCenter.Instance.InfoMessage(resultMessageString + unfixedMessage, null);
			}
			else
			{
				MessageCenter.Instance.InfoMessage("Nothing was done");
			}
			// The undo entry is saved first, and only then are the selection cleared, the view
			// redrawn and listeners told the command was applied.
			this.SendUndoSaved(this);
			this.RaiseUnmarkedAll(null);
			this.RaiseForceToRedraw(null);
			this.RaiseWasApplied(null);
		}

		public override void Escape()
		{
			// With no selection, Escape leaves the command. Otherwise it only clears the selection
			// and keeps the command running.
			if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
			{
				this.Exit();
				return;
			}
			base.ShowPrompt(this._selectSolidsPrompt);
			// The flag is raised around the unmark so that clearing the selection is not handled
			// as a selection change. It is lowered right after.
			base.DontReactOnSelectionChange = true;
			this.RaiseUnmarkedAll(null);
			base.DontReactOnSelectionChange = false;
			this.RaiseWasEscaped(null);
			this.RaiseForceToRedraw(null);
		}

		public override void Exit()
		{
			// During scripting no end summary is printed.
			if (!ActiveState.Scripting)
			{
				MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(this._endInformation, this._fixedCount, this._unfixedCount, this._alreadyExtrudableCount));
			}
			base.Exit();
		}

		public override void Undo(CommandStamp stamp)
		{
			// These twelve collections are rolled back for the stamp. Redo uses the same list, so
			// the two lists must be changed together.
			IPreprocessorCollection[] dataToUndo = new IPreprocessorCollection[]
			{
				DataCenter.Instance.GmPoints,
				DataCenter.Instance.GmCurves,
				DataCenter.Instance.GmSurfaces,
				DataCenter.Instance.GmSolids,
				DataCenter.Instance.GmInterfaces2d,
				DataCenter.Instance.GmInterfaces3d,
				DataCenter.Instance.ElementTypes,
				DataCenter.Instance.AmConditions,
				DataCenter.Instance.AmLoadCases,
				DataCenter.Instance.AmMonitors,
				DataCenter.Instance.AmSelections,
				DataCenter.Instance.Layers
			};
			this.UndoAndLink(stamp, dataToUndo);
			this.RaiseForceToRedraw(null);
		}

		public override void Redo(CommandStamp stamp)
		{
			IPreprocessorCollection[] dataToRedo = new IPreprocessorCollection[]
			{
				DataCenter.Instance.GmPoints,
				DataCenter.Instance.GmCurves,
				DataCenter.Instance.GmSurfaces,
				DataCenter.Instance.GmSolids,
				DataCenter.Instance.GmInterfaces2d,
				DataCenter.Instance.GmInterfaces3d,
				DataCenter.Instance.ElementTypes,
				DataCenter.Instance.AmConditions,
				DataCenter.Instance.AmLoadCases,
				DataCenter.Instance.AmMonitors,
				DataCenter.Instance.AmSelections,
				DataCenter.Instance.Layers
			};
			this.RedoAndLink(stamp, dataToRedo);
			this.RaiseForceToRedraw(null);
		}

		public string ToScript(object parameter)
		{
			// Solids take precedence: if the solids list is non-empty, only the solids are
			// written. The interfaces are used only when there are no solids, so a tuple of two
			// solids and one interface scripts just the two solids. Any other parameter returns
			// null.
			if (parameter is Tuple<List<GmSolid>, List<GmInterface3d>>)
			{
				var tuple = parameter as Tuple<List<GmSolid>, List<GmInterface3d>>;
				var solids = tuple.Item1;
				var interfaces3d = tuple.Item2;
				string scriptBody = null;
				if (solids != null && solids.Count > 0)
				{
					scriptBody = ScriptHelper.CreateScriptBodyFromGeometryList(solids, "solids", false);
				}
				else
				{
					scriptBody = ScriptHelper.CreateScriptBodyFromGeometryList(interfaces3d, "interfaces3d", false);
				}
				return ScriptManager.CreateScript(GetType().Name, scriptBody, "");
			}
			return null;
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Exactly two arguments are expected, solids then interfaces. Either one may be null
			// to mean none, and other lengths fail without a message.
			if (args.Length == 2)
			{
				List<GmSolid> solids = null;
				List<GmInterface3d> interfaces3d = null;
				int index = 0;
				if (args[index] != null && !ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out solids))
				{
					return false;
				}
				index++;
				if (args[index] != null && !ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out interfaces3d))
				{
					return false;
				}
				// When both are null, an error reports zero parameters given against one or two
				// expected. If the command has no name in CommandMap, execution breaks into an
				// attached debugger instead.
				if (solids == null && interfaces3d == null)
				{
					if (!CommandMap.TryGetKey(nameof(ExtrudableMakeCommand), out string commandName))
					{
						System.Diagnostics.Debugger.Break();
					}
					else
					{
						RegularMessages.ErrorWrongNumberOfParametersInScript(commandName, 0, new int[] { 1, 2 });
					}
					return false;
				}
				result = new Tuple<List<GmSolid>, List<GmInterface3d>>(solids, interfaces3d);
				return true;
			}
			return false;
		}

		protected override void startInteraction()
		{
			string startMessage = Localization.Commands.EnterToConfirm + ", " + Localization.Commands.EscapeToLeave;
			MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, startMessage));
			// Selection is limited to one entity type. The items of that type that are already
			// selected are captured, all marks are cleared, and those items are selected again, so
			// a preselection of the chosen kind survives.
			if (this._makeSolidsExtrudable)
			{
				SelectionManager.Instance.SelectOnly(SelectionEntityType.Solids, true);
				base.ShowPrompt(this._selectSolidsPrompt);
				GmSolid[] solids = DataCenter.Instance.GmSolids.Where((GmSolid s) => s.IsSelected).ToArray();
				this.RaiseUnmarkedAll(null);
				foreach (var item in solids)
				{
					item.Select();
				}
			}
			else
			{
				SelectionManager.Instance.SelectOnly(SelectionEntityType.Interfaces3d, true);
				base.ShowPrompt(this._selectInterfacesPrompt);
				GmInterface3d[] interfaces3d = DataCenter.Instance.GmInterfaces3d.Where((GmInterface3d s) => s.IsSelected).ToArray();
				this.RaiseUnmarkedAll(null);
				foreach (var item in interfaces3d)
				{
					item.Select();
				}
			}
			// The entity type cannot be switched while the command runs, which keeps the selection
			// consistent with _makeSolidsExtrudable.
			SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
			PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
			PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.ExtrudableMake);
			if (this._makeSolidsExtrudable)
			{
				PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);
			}
			else
			{
				PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmInterface3d);
			}
			// The counters start at zero for each new interaction, so Exit reports only this
			// session.
			this._fixedCount = 0;
			this._unfixedCount = 0;
			this._alreadyExtrudableCount = 0;
			this.RaiseForceToRedraw(null);
		}

		protected override void processCommandLine(string text)
		{
			// An empty line means the user confirmed, so it applies the command to the current
			// selection.
			if (string.IsNullOrEmpty(text))
			{
				this.Apply();
				return;
			}
			var delimiters = new[] { ',' };
			var options = StringSplitOptions.RemoveEmptyEntries;
			// Ids are split on commas with empty entries dropped, so "3,,5" selects 3 and 5. An
			// item that does not parse to an existing entity is skipped silently.
			var parameters = text.Split(delimiters, options);
			foreach (var item in parameters)
			{
				if (this._makeSolidsExtrudable)
				{
					if (ParserHelper.TryParseEntityFromId(item, DataCenter.Instance.GmSolids, out GmSolid solidToSelect))
					{
						solidToSelect.Select();
					}
				}
				else
				{
					if (ParserHelper.TryParseEntityFromId(item, DataCenter.Instance.GmInterfaces3d, out GmInterface3d interface3dToSelect))
					{
						interface3dToSelect.Select();
					}
				}
			}
			this.RaiseGeometrySelectionWasChanged(null);
			this.RaiseForceToRedraw(null);
		}

		protected override void processScript<T>(T parameter)
		{
			Tuple<List<GmSolid>, List<GmInterface3d>> parsed = parameter as Tuple<List<GmSolid>, List<GmInterface3d>>;
			// The script stamp is used in place of a new one, the result lists are discarded, and
			// the command exits at once with no summary because scripting is active.
			this.makeExtrudable(parsed.Item1, parsed.Item2, ActiveState.StampOfScriptExecuteCommand, out _, out _, out _);
			this.Exit();
		}

		private void makeExtrudable(IEnumerable<GmSolid> solids, IEnumerable<GmInterface3d> interfaces3d, CommandStamp stamp, out List<GmObject> fixedGmObjects, out List<GmObject> unfixedGmObjects, out List<GmObject> alreadyExtrudableGmObjects)
		{
			// The fourth output is not used here.
			TopologyModifier.MakeExtrudable(solids, interfaces3d, stamp, out fixedGmObjects, out unfixedGmObjects, out alreadyExtrudableGmObjects, out _);
			// A script is recorded only when something was fixed. It holds the whole input lists,
			// not just the fixed objects, and ToScript keeps only one of the two lists.
			if (fixedGmObjects != null && fixedGmObjects.Count > 0)
			{
				var solidsList = solids?.ToList();
				var interfaces3dList = interfaces3d?.ToList();
				string script = this.ToScript(new Tuple<List<GmSolid>, List<GmInterface3d>>(solidsList, interfaces3dList));
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
			}
		}
	}
}
