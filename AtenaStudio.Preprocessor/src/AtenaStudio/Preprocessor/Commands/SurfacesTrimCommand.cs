/*
 * Trims one geometric surface with a loop of simple curves, by interactive selection, typed ids or
 * a script, through one shared command instance. Interactive use has two phases: picking a subject
 * surface, then picking trim curves. Selection events move it between them through
 * ReactOnSelectionChange. Apply trims the surface, records a script line and an undo stamp, and
 * returns to picking a surface. Escape backs out one step per press and exits only when nothing is
 * left to clear. Scripted calls arrive as a surface-and-curves tuple built by TryParseScript, trim
 * under the script execution stamp and then exit.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.Commands
{
	using Commands = AtenaStudio.Localization.Commands;

	public sealed class SurfacesTrimCommand : CADCommand, IScriptable
	{
		#region Singleton

		/// <summary>
		/// Created eagerly, and the constructor is private, so every caller shares this instance's
		/// Phase, SubjectSurface and trim counter.
		/// </summary>
		private static readonly SurfacesTrimCommand _instance = new SurfacesTrimCommand();

		public static SurfacesTrimCommand Instance { get => _instance; }

		#endregion Singleton

		/// <summary>
		/// Raised last in StartSelectingSubjectSurface, after the phase, selection filter and
		/// prompt are set, so subscribers see the new state.
		/// </summary>
		public static event Action SurfaceSelectingWasStarted;

		public static event Action CurvesSelectingWasStarted;

		/// <summary>
		/// Decides how selection changes, typed text and Escape are handled;
		/// StartSelectingSubjectSurface and StartSelectingCurves switch it.
		/// </summary>
		public SurfacesTrimPhases Phase = SurfacesTrimPhases.SelectingSubjectSurface;
		public GmSurface SubjectSurface = null;
		/// <summary>
		/// Reset in startInteraction and raised by each successful Apply; Exit prints it in the end
		/// message.
		/// </summary>
		private int _trimmedSurfacesCount = 0;
		private readonly string _selectSubjectSurfacePrompt = Commands.SurfaceId;
		private readonly string _selectCurvesLoopPrompt = Commands.TrimCurvesSeparatedByComma;

		private SurfacesTrimCommand() : base(Commands.SurfacesTrimUndoRedo)
		{
			_startInformation = Commands.SurfacesTrimStartInformationFmt;
			_endInformation = Commands.SurfacesTrimEndInformationFmt;
		}

		/// <summary>
		/// Null starts interactive mode, a string is typed input, and a surface-and-curves tuple is
		/// a script call; any other type throws.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter == null)
			{
				startInteraction();
				return;
			}

			if (parameter is string)
			{
				processCommandLine(parameter as string);
				return;
			}

			if (parameter is Tuple<GmSurface, List<GmSimpleCurve>>)
			{
				processScript(parameter as Tuple<GmSurface, List<GmSimpleCurve>>);
				return;
			}

			throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
		}

		public override void ReactOnSelectionChange()
		{
			if (DontReactOnSelectionChange)
				return;

			switch (Phase)
			{
				case SurfacesTrimPhases.SelectingSubjectSurface:

					// Takes the first selected surface; with none selected the command stays in
					// the surface phase.
					SubjectSurface = DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault();

					if (SubjectSurface is not null)
						StartSelectingCurves();														//a geometric object was selected then start next interaction				

					break;

				case SurfacesTrimPhases.SelectingTrimCurves:

					var curve = SelectionManager.Instance.LastSelectedEntity as GmCurve;
					if (curve is not null)
					{
						if (curve.IsSelected == false)                                    //the curve was just unselected
							TopologySelector.UnselectCurvesLoop(curve);                     //unselect all
						else                                                              //the curve was just selected
							TopologySelector.SelectAndHighlightCurvesLoop(null);  //select all already highlighted, unlimited				
					}

					// Redraws after every selection change in the curve phase, even when the last
					// selected entity is not a curve.
					RaiseForceToRedraw(null);
					break;
			}
			// Raised in both phases, whether or not the phase changed.
			RaiseGeometrySelectionWasChanged(null);
		}

		public override void Apply()
		{
			base.Apply();

			NewStamp();

			// Only the currently selected curves of type GmSimpleCurve become trim curves; other
			// curve kinds are dropped.
			var trimCurves = DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>().ToList();

			// Marks are cleared before trimming, whatever the result.
			RaiseUnmarkedAll(null);

			// A null result means the trim failed; the command then only redraws and stays in the
			// curve phase so the user can change the loop. On success the counter, script history
			// and undo stamp are updated before returning to surface selection.
			if (CmdHelperFunctions.TrimSurface(SubjectSurface, trimCurves, Stamp) is not null)
			{
				_trimmedSurfacesCount++;
				var script = ToScript(new Tuple<GmSurface, List<GmSimpleCurve>>(SubjectSurface, trimCurves));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				SendUndoSaved(this);
				RaiseWasApplied(null);
				StartSelectingSubjectSurface();
			}
			else
				RaiseForceToRedraw(null);
		}

		/// <summary>
		/// Each press undoes one step. In the curve phase with curves selected it unselects them;
		/// with no curves it drops the surface and returns to the surface phase. In the surface
		/// phase it clears a chosen surface, and exits only when none is chosen. From the curve
		/// phase with curves selected, three presses are needed to exit.
		/// </summary>
		public override void Escape()
		{
			if (Phase == SurfacesTrimPhases.SelectingTrimCurves)
			{
				if (DataCenter.Instance.SelectedGmCurves.Count() > 0)
				{
					var selectedCurves = DataCenter.Instance.SelectedGmCurves.ToArray();
					foreach (var curve in selectedCurves)
						curve.Unselect();
				}
				else
				{
					if (SubjectSurface is not null)
					{
						// Suppresses ReactOnSelectionChange while marks are cleared, so the
						// resulting selection changes cannot pick a surface again or restart the
						// curve phase.
						DontReactOnSelectionChange = true;
						RaiseUnmarkedAll(null);                                               //unmark and remove the selected child entities from the lists
						DontReactOnSelectionChange = false;
						SubjectSurface = null;
					}
					StartSelectingSubjectSurface();
				}

				RaiseWasEscaped(null);
				return;
			}

			if (SubjectSurface is not null)
			{
				DontReactOnSelectionChange = true;
				RaiseUnmarkedAll(null);                                               //unmark and remove the selected child entities from the lists
				DontReactOnSelectionChange = false;
				SubjectSurface = null;
				RaiseWasEscaped(null);
				RaiseForceToRedraw(null);
				return;
			}

			Exit();
		}

		public override void Exit()
		{
			// Scripted runs print no end message.
			if (ActiveState.Scripting == false)
				MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _trimmedSurfacesCount));
			base.Exit();
		}

		protected override void startInteraction()
		{
			base.startInteraction();

			CmdHelperFunctions.CheckVisibilityOfActiveLayer();

			MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, $"{Commands.EnterToConfirm}, {Commands.EscapeToLeave}"));
			PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
			PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.SurfacesTrim);

			// Each interactive start counts trims from zero and forgets any earlier subject
			// surface.
			_trimmedSurfacesCount = 0;
			SubjectSurface = null;

			//surfaces selected by the user before starting this command
			var surfaces = DataCenter.Instance.SelectedGmSurfaces
						   .Where(s => GmObjectConstants.Surface_TrimSubjectSurfacePredicate(s))
						   .ToArray();

			//unselect all surfaces
			foreach (var surface in DataCenter.Instance.GmSurfaces)
				surface.Unselect();

			//the user selected subject surfaces
			var firstSurface = surfaces.FirstOrDefault();
			// A valid surface chosen before the command started becomes the subject at once and
			// skips straight to the curve phase. All surfaces were unselected above, so only this
			// one stays selected.
			if (firstSurface is not null)
			{
				firstSurface.Select();
				SubjectSurface = firstSurface;
				StartSelectingCurves();
			}
			else
				StartSelectingSubjectSurface();
		}

		/// <summary>
		/// Text means one surface id in the surface phase and comma-separated curve ids in the
		/// curve phase. Parse or lookup failures are reported and leave the state unchanged.
		/// </summary>
		protected override void processCommandLine(string text)
		{
			if (Phase == SurfacesTrimPhases.SelectingSubjectSurface)
			{
				if (!ParserHelper.TryParse<int>(text, out int id, MessageDisplayType.MLCenter))
					return;

				if (!FindHelper.TryFindEntity<GmSurface>(id, DataCenter.Instance.GmSurfaces, out GmSurface surface, MessageDisplayType.MLCenter))
					return;

				if (!GmObjectConstants.Surface_TrimSubjectSurfacePredicate(surface))
				{
					// Shows the second item of the cursor message in an error box, then clears
					// that message.
					MessageBoxStd.Error(ActiveState.CursorMessage.Item2, MessageBoxButton.OK);
					ActiveState.CursorMessage = null;
					return;
				}

				surface.Select();
			}
			else
			{
				if (!ParserHelper.TryParseArraySeparatedByComma<int>(text, out int[] ids, MessageDisplayType.MLCenter))
					return;

				if (!FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out List<GmCurve> curves, MessageDisplayType.MLCenter))
					return;

				// Curves are selected with reactions suppressed, then ReactOnSelectionChange runs
				// once for the last selected entity instead of once per curve.
				DontReactOnSelectionChange = true;
				foreach (var curve in curves)
					curve.Select();
				DontReactOnSelectionChange = false;

				ReactOnSelectionChange();
			}
		}

		protected override void processScript<T>(T parameter)
		{
			// The parameter is used as a surface-and-curves tuple. If the trim fails, nothing is
			// recorded and the command still exits.
			var surfaceAndCurves = parameter as Tuple<GmSurface, List<GmSimpleCurve>>;

			if (CmdHelperFunctions.TrimSurface(surfaceAndCurves.Item1, surfaceAndCurves.Item2, ActiveState.StampOfScriptExecuteCommand) is not null)
			{
				var script = ToScript(new Tuple<GmSurface, List<GmSimpleCurve>>(surfaceAndCurves.Item1, surfaceAndCurves.Item2));				
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				RaiseForceToRedraw(null);
			}

			Exit();
		}

		/// <summary>
		/// Passes the stamp to UndoAndLink over points, curves, surfaces, solids, element types,
		/// conditions, selections, monitors and layers.
		/// </summary>
		public override void Undo(CommandStamp stamp)
		{
			//undo cascade: points of curves, curves of surfaces, surfaces of solids, solids of element types, elementTypes of loads, loads of boundaryConditions, boundaryConditions of monitors
			UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.ElementTypes,
												  DataCenter.Instance.AmConditions, DataCenter.Instance.AmSelections, DataCenter.Instance.AmMonitors, DataCenter.Instance.Layers);
			RaiseForceToRedraw(null);
		}

		public override void Redo(CommandStamp stamp)
		{
			//redo cascade: points of curves, curves of surfaces, surfaces of solids, solids of element types, elementTypes of loads, loads of boundaryConditions, boundaryConditions of monitors
			RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.ElementTypes,
													DataCenter.Instance.AmConditions, DataCenter.Instance.AmSelections, DataCenter.Instance.AmMonitors, DataCenter.Instance.Layers);
			RaiseForceToRedraw(null);
		}

		#region IScriptable

		public string ToScript(object parameter)
		{
			switch (parameter)
			{
				// The line holds the surface id and a nested comma list of the curve ids, named
				// surface and trimCurves; for surface 5 and curves 3 and 7 the values are 5 and
				// the list 3,7.
				case Tuple<GmSurface, List<GmSimpleCurve>>:

					var pair = (parameter as Tuple<GmSurface, List<GmSimpleCurve>>);
					var surface = pair.Item1;
					var trimCurves = pair.Item2;

					var sArgsValues =
						ConvertHelper.ToStringSeparatedByComma<object>
						(
							new object[]
							{
								surface.Id,
								ConvertHelper.ToStringSeparatedByComma(
									trimCurves.Select(c => c.Id).ToArray()
								)
							},
							new[] { "surface", "trimCurves" },
							new[] { false, true }
						);

					return ScriptManager.CreateScript(GetType().Name, sArgsValues);

				default:
					throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
			}
		}

		/// <summary>
		/// Needs exactly two arguments: a surface id, then a list of curve ids. A null or
		/// unparsable list, an unknown id or a wrong argument count returns false. Curves that are
		/// not GmSimpleCurve are dropped, so the list may end up empty and still succeed.
		/// </summary>
		public bool TryParseScript(object[] args, out object result)
		{
			result = null;

			if (args.Length == 2)
			{
				var argIndex = 0;

				if (!ParserHelper.TryParse<int>(args[argIndex].ToString(), out int surfaceId, MessageDisplayType.Box))
					return false;
				if (!FindHelper.TryFindEntity<GmSurface>(surfaceId, DataCenter.Instance.GmSurfaces, out GmSurface surface, MessageDisplayType.Box))
					return false;

				argIndex++;

				List<GmSimpleCurve> trimCurves = null;

				if (args[argIndex] is not null)
				{
					if (ConvertHelper.TryIronPythonListToStandardArray(args[argIndex], out int[] ids, MessageDisplayType.Box)
						&& FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out List<GmCurve> curves, MessageDisplayType.Box))
						trimCurves = curves.OfType<GmSimpleCurve>().ToList();

					if (trimCurves is null)
						return false;
				}

				if (trimCurves is null)
					return false;

				result = new Tuple<GmSurface, List<GmSimpleCurve>>(surface, trimCurves);
				return true;
			}

			return false;
		}

		#endregion IScriptable

		#region nonGoverned interface

		/// <summary>
		/// Starts the interaction - surface selecting phase.
		/// </summary>
		public void StartSelectingSubjectSurface()
		{
			// Limits selection to surfaces and locks the entity type; the predicate limits which
			// surfaces qualify as trim subjects.
			Phase = SurfacesTrimPhases.SelectingSubjectSurface;
			SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
			SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

			ActiveState.SelectPredicate = GmObjectConstants.Surface_TrimSubjectSurfacePredicate;
			PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);

			ShowPrompt(_selectSubjectSurfacePrompt);
			RaiseForceToRedraw(null);

			SurfaceSelectingWasStarted?.Invoke();
		}

		/// <summary>
		/// Starts the curves selecting phase.
		/// </summary>
		public void StartSelectingCurves()
		{
			Phase = SurfacesTrimPhases.SelectingTrimCurves;
			SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
			SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

			// The curve phase clears the surface predicate, so any curve can be selected.
			ActiveState.SelectPredicate = null;
			PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);

			ShowPrompt(_selectCurvesLoopPrompt);
			RaiseForceToRedraw(null);

			CurvesSelectingWasStarted?.Invoke();
		}

		#endregion nonGoverned interface
	}
}
