/*
 * Changes the beam orientation vectors of 1D beam curves, either interactively or from a script
 * tuple. DoExecute picks the path from the parameter type: null or an element type list starts
 * interaction, a string selects curves by id, and a tuple runs the script path. During
 * interaction, each selection change rebuilds the preview coordinate systems and highlights
 * through UpdatePreviewLCSs. Apply then saves and modifies every selected simple curve under one
 * new stamp. Both Apply and the script path go through changeBeamVectorOfCurves, which also writes
 * a script line to history that TryParseScript can turn back into the same tuple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Localization;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Tools;

namespace AtenaStudio.Preprocessor.Commands
{
	using Commands = AtenaStudio.Localization.Commands;

	/// <summary>
	/// Single shared instance, so settings and collected state carry over between runs unless
	/// startInteraction or DoExecute resets them.
	/// </summary>
	public sealed class CurvesBeamVectorChangeCommand: CADCommand, IScriptable
	{
		private readonly string _prompt = Commands.CurvesSeparatedByComma;
		private static readonly CurvesBeamVectorChangeCommand _instance = new CurvesBeamVectorChangeCommand();
		/// <summary>
		/// Null means no restriction; otherwise only curves listed in one of these element types'
		/// GeometryEntities can be selected.
		/// </summary>
		private List<ElementType> _availableElTypes = null;
		
		public CcVectorVxDef Mode = CcVectorVxDef.ElementType;
		public CcVector3d UserDefinedVectorV3 = CcVector3d.Zero;
		/// <summary>
		/// One entry per selected simple curve, holding the curve, the element type's V3 (only in
		/// ElementType mode when not reversing, else null), its highlight data and its preview
		/// LCSs.
		/// </summary>
		public List<Tuple<GmCurve, CcVector3d?, HighlightBOData, List<CcCoordinateSystem>>> PreviewLCSs = new List<Tuple<GmCurve, CcVector3d?, HighlightBOData, List<CcCoordinateSystem>>>();
		/// <summary>
		/// Read only while IsReversingVectorV1 is true; in that case Apply and the preview ignore
		/// Mode and UserDefinedVectorV3.
		/// </summary>
		public CcDirection ReverseVectorV1Direction = CcDirection.Opposite;
		public bool IsReversingVectorV1 = false;
		/// <summary>
		/// Set of distinct curves processed since startInteraction; a curve changed twice counts
		/// once in the total that Exit reports.
		/// </summary>
		private HashSet<GmSimpleCurve> _changedCurves = new HashSet<GmSimpleCurve>();

		private CurvesBeamVectorChangeCommand(): base(Commands.CurvesBeamVectorChangeUndoRedo) 
		{
			this._startInformation = Commands.CurvesBeamVectorChangeStartInformation;
			this._endInformation = Commands.CurvesBeamVectorChangeEndInformation;
		}

		public static CurvesBeamVectorChangeCommand Instance => _instance;

		#region Geometry selection

		/// <summary>
		/// Selection occurs only when this predicate returns true.
		/// </summary>
		public Predicate<IProjectEntity> Curve_Beam1dPredicate
		{
			// A new delegate is built on each get, but it reads _availableElTypes when called, so
			// a cached predicate sees later restriction changes.
			get
			{ 
				return new Predicate<IProjectEntity>
				(
					delegate (IProjectEntity e) 
					{ 
						// Curves that fail the basic beam test are rejected without logging; only
						// element-type mismatches produce an error.
						if (!GmObjectConstants.Curve_Beam1dPredicate(e))
						{
							return false;
						}
						if (this._availableElTypes != null)
						{
							// if we are limiting a selection to available element types - only curves assigned to these element types are accepted
							foreach (ElementType et in this._availableElTypes)
							{
								if (et.GeometryEntities.Contains(e))
								{
									return true;
								}
                            }
							// curve has not been assigned to any element type from available element types
							var m = string.Format("Curve {0} is not assigned to available element types.", e.Id);
							// Logged once per rejected call, so startInteraction, which tests
							// every curve, can log one error per unassigned beam curve.
							MessageLoggingCenter.Instance.ErrorMessage(m, null, false);
							return false;
						}
						return true;
					} 
				);
			}
		}

		#endregion

		#region CADCommand

		protected override void DoExecute(object parameter)
		{
			if (parameter == null)
			{
				// Clears any restriction left from an earlier run opened from the element types
				// window.
				this._availableElTypes = null;
				this.startInteraction();
			}
			else if (parameter is List<ElementType>) // this means that command window was opened from element types window an command is executed from this window  
			{
				this._availableElTypes = parameter as List<ElementType>;
				this.startInteraction();
			}
			else if (parameter is string)
			{
				this.processCommandLine(parameter.ToString());
			}
			else if (parameter is Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d>)
			{
				this.processScript(parameter);
			}
			else
			{
				// Script tuples must match exactly this generic type; for example, a List of
				// curves typed as IEnumerable still matches only if the tuple itself was built
				// with these type arguments.
				throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
			}
		}

		public override void ReactOnSelectionChange()
		{
			// Set while code changes the selection itself, so the preview is rebuilt once
			// afterwards and not once per curve.
			if (this.DontReactOnSelectionChange)
			{
				return;
			}

			base.ReactOnSelectionChange();
			this.UpdatePreviewLCSs();
			this.RaiseGeometrySelectionWasChanged();
		}

		public override void Apply()
		{
			base.Apply();
			// select curves to apply 
			IEnumerable<GmSimpleCurve> curves = DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>();
			// Returns before NewStamp when nothing is selected, so no undo record or script line
			// is produced.
			if (curves.Count() == 0)
			{
				return;
			}

			// The stamp must exist before changeBeamVectorOfCurves saves each curve, because Undo
			// and Redo look curves up by this stamp.
			this.NewStamp();
			// For example, reversing with Opposite passes Opposite and the mode is ignored; when
			// not reversing, None is passed and the mode applies.
			var direction = this.IsReversingVectorV1 ? this.ReverseVectorV1Direction : CcDirection.None;
			// Warnings and errors from the curve changes are gathered into one batch and shown
			// together as a single error message.
			CcMessageLog.StartBatch(CcLogMode.Full);
			this.changeBeamVectorOfCurves(curves, this.Mode, direction, this.UserDefinedVectorV3, this.Stamp);
			CcMessageLog.EndBatch();
			if (CcMessageLog.BatchHasErrors)
			{
				MessageCenter.Instance.ErrorMessage(CcMessageLog.BatchResultString, CcMessageLog.BatchErrorDetails(), true);
			}

			this.SendUndoSaved(this);

			// clear handled tempobjects
			this.PreviewLCSs.Clear();
			this.TempCoordinateSystems.Clear();
            this.HighlightedDBOs.Clear();
			
			this.RaiseForceToRedraw();
			this.RaiseWasApplied();
		}

		public override void Escape()
		{
            // command is exited when we have not selection
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
		    {
		        // Escape with an empty selection leaves the command; otherwise it only clears the
		        // selection and stays active.
		        this.Exit();
		        return;
		    }
            this.ShowPrompt(this._prompt);
			// Deselection is done with reactions suppressed, then the preview is rebuilt once,
			// which leaves it empty.
			this.DontReactOnSelectionChange = true;			
		    this.RaiseUnmarkedAll(null);
		    this.DontReactOnSelectionChange = false;
            this.UpdatePreviewLCSs();
            this.RaiseWasEscaped();
			this.RaiseForceToRedraw();
		}

		public override void Exit()
		{
			if (!ActiveState.Scripting)
			{
				MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(this._endInformation, this._changedCurves.Count), null, false);
			}
			// Undoes the freezing and tooltips set in startInteraction for every curve, not only
			// the selected ones.
			foreach (GmCurve c in DataCenter.Instance.GmCurves)
			{
				c.IsFrozen = false;
				c.ToolTip = null;
			}
			DataCenter.Instance.UnlockAllCollections();
			base.Exit();
		}

		protected override void startInteraction()
		{
			base.startInteraction();

			MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(this._startInformation, $"{Commands.EnterToConfirm}, {Commands.EscapeToLeave}"), null, false);
			// Resets the changed-curve count and the preview before any selection is reapplied
			// below.
			this._changedCurves.Clear();
			this.PreviewLCSs.Clear();
			SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves, true);
			SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
			ActiveState.SelectPredicate = this.Curve_Beam1dPredicate;

			this.ShowPrompt(this._prompt);
			DataCenter.Instance.LockAllCollections(DataCenter.Instance.GmCurves);
			foreach (GmCurve c in DataCenter.Instance.GmCurves)
			{
				// Curves that fail the predicate are frozen; if ActiveState.CursorMessage is set,
				// its second item becomes their tooltip, and the message is cleared afterwards.
				c.IsFrozen = !this.Curve_Beam1dPredicate(c);
				if (c.IsFrozen && ActiveState.CursorMessage != null)
				{
					c.ToolTip = ActiveState.CursorMessage.Item2;
				}
			}
			ActiveState.CursorMessage = null;
			PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
			PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.CurvesBeamVectorChange);
			PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);

			// callback reactOnSelectionChange will not be called -> do it because curves may be selected and therefore LCS must be drawn
			GmCurve[] selectedCurves = DataCenter.Instance.GmCurves.Where(c => c.IsSelected && this.Curve_Beam1dPredicate(c)).ToArray();
			this.DontReactOnSelectionChange = true;			
		    this.RaiseUnmarkedAll();
			foreach (GmCurve c in selectedCurves)
			{
				c.Select();
            }
			this.DontReactOnSelectionChange = false;
			// Called directly because the flag suppressed every per-curve reaction during
			// reselection.
			this.ReactOnSelectionChange();

			this.RaiseForceToRedraw();
		}

		#endregion

		#region Execution

		protected override void processCommandLine(string text)
		{
			// Text that does not parse, or ids that are not found, end the call without changing
			// the selection.
			if (!ParserHelper.TryParseArraySeparatedByComma(text, out int[] curveIds))
			{
				return;
			}
			List<GmCurve> newCurvesToSelect;
			if (!FindHelper.TryFindEntities(curveIds, DataCenter.Instance.GmCurves, out newCurvesToSelect))
			{
				return;
			}
			if (newCurvesToSelect.Count > 0)
			{
				foreach (GmCurve c in newCurvesToSelect)
				{
					// Ids of ineligible curves are skipped; under an element-type restriction the
					// predicate logs an error for each one.
					if (this.Curve_Beam1dPredicate(c))
					{
						var newStatus = SelectionManager.Instance.CreateNewSelectionStatus(c);
						c.SetSelected(newStatus);
					}
				}
				
				this.UpdatePreviewLCSs();
				this.RaiseGeometrySelectionWasChanged(); 
			}
		}

		/// <summary>
		/// TryParseScript has already kept only beam curves, but the _availableElTypes restriction
		/// is not applied on this path.
		/// </summary>
		protected override void processScript<T>(T parameter)
		{
			// Assumes DoExecute already checked the tuple type; any other parameter would make curvesAndBeamVector
			// null.
			Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d> curvesAndBeamVector = parameter as Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d>;
			this.changeBeamVectorOfCurves(curvesAndBeamVector.Item1, curvesAndBeamVector.Item2, curvesAndBeamVector.Item3, curvesAndBeamVector.Item4, ActiveState.StampOfScriptExecuteCommand);
			// Each script call ends the command; Exit reports the count only when
			// ActiveState.Scripting is false.
			this.Exit();
		}

		public override void Undo(CommandStamp stamp)
		{
			// Restores the curves and layers saved under this stamp by changeBeamVectorOfCurves.
			this.UndoAndLink(stamp, DataCenter.Instance.GmCurves, DataCenter.Instance.Layers);
			this.RaiseForceToRedraw();
		}

		public override void Redo(CommandStamp stamp)
		{
			this.RedoAndLink(stamp, DataCenter.Instance.GmCurves, DataCenter.Instance.Layers);
			this.RaiseForceToRedraw();
		}

		public string ToScript(object parameter)
		{
			if (parameter is Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d>)
			{
				Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d> t = parameter as Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d>;
				IEnumerable<GmSimpleCurve> curves = t.Item1;
				CcVectorVxDef mode = t.Item2;
				CcDirection reverseVectorV1Direction = t.Item3;
				CcVector3d userDefinedVectorV3 = t.Item4;

				// list can contain elements from various objects, but later only curves (1D elements) will be taken into account, that are valid for changeBeamVector
				string scriptBody = ScriptHelper.CreateScriptBodyFromGeometryList<GmSimpleCurve>(curves, "curves");
				// A reverse direction outranks the mode, so the script then stores only curves and
				// reverseV1Direction; otherwise it stores mode and manualV3 but no direction.
				if (reverseVectorV1Direction != CcDirection.None)
				{
					scriptBody += $", {ConvertHelper.ToStringSeparatedByComma(new object[] { reverseVectorV1Direction.ToString() }, new string[] { "reverseV1Direction" }, new bool[1])}";
				}
				else
				{
					scriptBody += $", {ConvertHelper.ToStringSeparatedByComma(new object[] { mode.ToString() }, new string[] { "mode" }, new bool[1])}";
					scriptBody += $", {ConvertHelper.ToStringSeparatedByComma(new object[] { new double[] { userDefinedVectorV3[0], userDefinedVectorV3[1], userDefinedVectorV3[2] }.ToStringSeparatedByComma() }, new string[] { "manualV3" }, new bool[] { true })}";
				}

				return ScriptManager.CreateScript(this.GetType().Name, scriptBody);
			}
			throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Arguments come in the order curves, mode, reverse direction, V3; each of the last
			// three may be null and then keeps its default.
			if (args.Length == 4)
			{
				int index = 0;

				List<GmCurve> curves;
				if (!ScriptHelper.TryConvertParameterToGeometryCollection<GmCurve>(args[index], out curves))
				{
					return false;
				}
				// in a selection there can be some entities like layers, curves, points etc. -> convert to collection of curves
				List<GmSimpleCurve> simpleCurves = curves.OfType<GmSimpleCurve>().Where(c => GmObjectConstants.Curve_Beam1dPredicate(c)).ToList();
				index++;

				// A null mode argument falls back to None, which leaves beams
				// untouched unless a reverse direction is given.
				CcVectorVxDef mode = CcVectorVxDef.None;
				if (args[index] != null && !ParserHelper.TryParse(args[index].ToString(), out mode))
				{
					return false;
				}
				index++;

				CcDirection reverseVectorV1Direction = CcDirection.None;
				if (args[index] != null && !ParserHelper.TryParse(args[index].ToString(), out reverseVectorV1Direction))
				{
					return false;
				}
				index++;

				// Stays Unset when the argument is null, and that value is carried into the tuple
				// unchanged.
				CcVector3d userDefinedVectorV3 = CcVector3d.Unset;
				if (args[index] != null)
				{
					if (!ConvertHelper.TryIronPythonListToStandardArray(args[index], out double[] data))
					{
						return false;
					}
					// For example, [0, 0, 1] becomes the vector (0, 0, 1); [0, 1] reports 2 values
					// where 3 are expected and fails.
					if (data.Length != 3)
					{
						RegularMessages.ErrorWrongNumberOfValues(data.Length, 3);
						return false;
					}
					userDefinedVectorV3 = new CcVector3d(data[0], data[1], data[2]);
				}

				result = new Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d>(simpleCurves, mode, reverseVectorV1Direction, userDefinedVectorV3);
				return true;
			}
			return false;
		}

		#endregion

		#region Supporting functions

		private void changeBeamVectorOfCurves(IEnumerable<GmSimpleCurve> curves, CcVectorVxDef mode, CcDirection reverseVectorV1Direction, CcVector3d userDefinedVectorV3, CommandStamp stamp)
		{
			foreach (GmSimpleCurve c in curves)
			{
				// Saved before any change so the stamp holds the prior state, even for modes that
				// leave the beam untouched.
				DataCenter.Instance.GmCurves.Save(c, stamp);
				if (reverseVectorV1Direction != CcDirection.None)
				{
					c.SetBeamVectorV1Direction(reverseVectorV1Direction);
                }
				else
				{
					switch (mode)
					{
						// None and any unlisted mode leave the beam untouched, yet
						// the curve is still saved and counted as changed.
						case CcVectorVxDef.None:
						default:
							break;
						case CcVectorVxDef.AtenaDefault:
							c.SetBeam(mode, null);
							break;
						case CcVectorVxDef.UserDefined:
							c.SetBeam(mode, userDefinedVectorV3);
							break;
						case CcVectorVxDef.ElementType:
							// Takes V3 from the curve's element type, whose geometry is cast to
							// GeometryBeam1D; a different geometry type throws here.
							c.SetBeam(mode, ((GeometryBeam1D)c.ElementType.Geometry).LocalAxisZ);
							break;
					}
				}
				this._changedCurves.Add(c);
            }
			// Script runs are recognised by reference to the script stamp and skip the
			// invalid-vector warning.
			if (!ReferenceEquals(stamp, ActiveState.StampOfScriptExecuteCommand))
			{
				// Lazy query, evaluated again for each Count and for the id list, after all curves
				// have been changed.
				IEnumerable<GmCurve> criticalCurves = curves.Where(c => c.HasInvalidBeamVector);
				if (criticalCurves.Count() > 0)
				{
                    string m = $"Curves ({criticalCurves.Count()}): {criticalCurves.Select(c => c.Id).ToArray().ToStringSeparatedByComma()} have invalid beam vectors (see highlighted problematic parts).";
                    MessageLoggingCenter.Instance.WarningMessage(m, null, true);
                }
			}
			// Every call, including script runs, adds a script line to history, built from the
			// same arguments.
			string script = this.ToScript(new Tuple<IEnumerable<GmSimpleCurve>, CcVectorVxDef, CcDirection, CcVector3d>(curves, mode, reverseVectorV1Direction, userDefinedVectorV3));
			ScriptManager.Instance.ScriptHistory.AddScript(script);
		}

		public void UpdatePreviewLCSs()
		{
			// The preview is rebuilt from the current selection each time, never updated in place.
			this.PreviewLCSs.Clear();
			this.TempCoordinateSystems.Clear();
			this.HighlightedDBOs.Clear();
			CcVector3d? vector3;
			// highlight and lcss are declared outside the loop and set by each validation.
			HighlightBOData highlight = null;
			List<CcCoordinateSystem> lcss = null;

			foreach (GmSimpleCurve c in DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>())
			{
				vector3 = null;
				// Uses the same order of choices as changeBeamVectorOfCurves, except that
				// AtenaDefault and None validate with UserDefinedVectorV3, while Apply passes null
				// for AtenaDefault.
				if (this.IsReversingVectorV1)
				{
					c.ValidateBeam(this.ReverseVectorV1Direction, out highlight, out lcss);
                }
				else if (this.Mode == CcVectorVxDef.ElementType)
				{
					vector3 = ((GeometryBeam1D)c.ElementType.Geometry).LocalAxisZ;
					c.ValidateBeam(this.Mode, vector3, out highlight, out lcss);
				}
				else
				{
					c.ValidateBeam(this.Mode, this.UserDefinedVectorV3, out highlight, out lcss);
				}				
				this.PreviewLCSs.Add(new Tuple<GmCurve, CcVector3d?, HighlightBOData, List<CcCoordinateSystem>>(c, vector3, highlight, lcss));
				// Validation may return no LCSs or no highlight; only non-null results are added
				// to the drawn temporary collections.
				if (lcss != null)
				{
					this.TempCoordinateSystems.AddRange(lcss); // adding preview LCSs to command TempCoordinateSystems, which will be drawn in app.draw	
				}
				if (highlight is not null)
				{
					HighlightedDBO h = new HighlightedDBO(highlight);
					this.HighlightedDBOs.Add(h);
				}
			}
		}

		#endregion
	}
}
