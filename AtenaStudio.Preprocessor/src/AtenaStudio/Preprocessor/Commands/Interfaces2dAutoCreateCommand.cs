/*
 * A singleton CAD command that finds pairs of geometrically coincident curves and turns each pair
 * into a 2d interface. Interactive use starts by selecting the curves of every matched pair and
 * previewing the prospective interfaces in a surface display buffer. The user then prunes the list
 * by unselecting curves, in the viewport or by typing ids, and any pair whose two curves are not
 * both still selected is dropped. Apply creates the remaining interfaces under one fresh stamp and
 * records a script of curve id pairs. Scripts replay such a list without interaction, and undo or
 * redo restores the point, curve, surface, solid, interface and layer collections together.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using IronPython.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class Interfaces2dAutoCreateCommand : CADCommand, Interfaces.IScriptable
    {
        private static readonly Interfaces2dAutoCreateCommand _instance;

        /// <summary>
        /// The static constructor and the private constructor keep the command a single shared
        /// instance, reached through Instance.
        /// </summary>
        static Interfaces2dAutoCreateCommand()
        {
            _instance = new Interfaces2dAutoCreateCommand();
        }

        public static Interfaces2dAutoCreateCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Chooses which curves SetupCurvePairs may pair; any value not handled in its switch
        /// applies no restriction.
        /// </summary>
        public Enums.InterfacesAutoCreateGeometryFilter Filter;

        private readonly string _selectCurvesPrompt = $"Unselect curves which you want to remove from automatic selection. {Messaging.RegularMessages.EnterToConfirmEscapeToCancel}";

        /// <summary>
        /// Candidate pairs: built by SetupCurvePairs, pruned by ProcessCurves, and consumed and
        /// then cleared by a successful Apply.
        /// </summary>
        public List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>> Pairs = new List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>>();

        /// <summary>
        /// Preview buffer for the prospective interfaces; startInteraction registers it in DBOs and
        /// updateDBOs refills it.
        /// </summary>
        private SurfaceDBO _surfaceDBO = new SurfaceDBO();

        private Interfaces2dAutoCreateCommand() : base("Interfaces 2d automatically created")
        {
            _startInformation = "Start automatically creating interfaces 2d...";
        }

        /// <summary>
        /// Routes by argument type: null starts interactive mode, a string is a list of curve ids
        /// to unselect, and a pair list comes from a script; any other type is ignored.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is string)
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>>)
            {
                processScript(parameter);
            }
        }

        /// <summary>
        /// Unless selection reactions are suppressed, each selection change prunes Pairs against
        /// the current curve selection.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            if (DontReactOnSelectionChange)
            {
                return;
            }

            ProcessCurves(Data.Storage.DataCenter.Instance.SelectedGmCurves);
        }

        /// <summary>
        /// Both curves are saved under the stamp before the kernel call so that undo can restore
        /// their prior state. The message log is switched on only around the creation so that
        /// kernel errors are captured; if any are reported, false is returned and nothing is added
        /// to the model.
        /// </summary>
        private bool createInterface2d(Data.GeometricModel.GmCurve curve1, Data.GeometricModel.GmCurve curve2, CommandStamp stamp, string name)
        {
            CcMessageLog.Active = true;
            Data.Storage.DataCenter.Instance.GmCurves.Save(curve1, stamp, true);
            Data.Storage.DataCenter.Instance.GmCurves.Save(curve2, stamp, true);
            CcInterface2d ccInterface2d = CcInterface2d.Create(curve1.CcSimpleCurve, curve2.CcSimpleCurve);
            CcMessageLog.Active = false;

            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
            {
                return false;
            }

            // The name passed by createInterfaces2dFromCurvePairs is always null. The add is
            // recorded for undo only when a stamp is given.
            Data.GeometricModel.GmInterface2d gmInterface2d = new Data.GeometricModel.GmInterface2d(ccInterface2d, name, true, stamp, true);
            Data.Storage.DataCenter.Instance.GmInterfaces2d.Add(gmInterface2d, stamp != null, stamp);
            // Runs the extrudability adjustment on the single new interface under the same stamp;
            // its three outputs are discarded.
            Data.GeometricModel.TopologyModifier.MakeInterfaces2dExtrudable(new Data.GeometricModel.GmInterface2d[] { gmInterface2d }, stamp, out _, out _, out _);

            return true;
        }

        public override void Apply()
        {
            base.Apply();
            // One new stamp for the whole batch makes every interface created by this Apply a
            // single undo step.
            NewStamp();

            // True whenever Pairs is non-empty, so with an empty list no undo entry is sent and no
            // events are raised.
            if (createInterfaces2dFromCurvePairs(Pairs, Stamp))
            {
                SendUndoAdded(this);
                Pairs.Clear();
                RaiseWasApplied();
                RaiseUnmarkedAll();
            }
        }

        public override void Escape()
        {
            Exit();
        }

        public override void Exit()
        {
            base.Exit();
        }

        /// <summary>
        /// DoExecute routes only the pair-list type here, so the cast yields the list. Script runs
        /// use the script-execution stamp, and an empty list does nothing.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var pairs = parameter as List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>>;

            if (pairs.Count > 0)
            {
                createInterfaces2dFromCurvePairs(pairs, Settings.ActiveState.StampOfScriptExecuteCommand);
            }
        }

        protected override void startInteraction()
        {
            // Restricts picking to curves, locks that entity type and lifts the selection limit
            // (-1) so that every curve of every pair can stay selected.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            ActiveState.SelectPredicate = Data.GeometricModel.GmObjectConstants.Interface2d_AutoCreatePredicate;
            ActiveState.CursorInteracting = true;
            ShowPrompt(_selectCurvesPrompt);
            // The preview buffer replaces any earlier display objects before SetupCurvePairs fills
            // it.
            DBOs.Clear();
            DBOs.Add(_surfaceDBO);
            SetupCurvePairs();
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.Interfaces2dAutoCreate);
        }

        /// <summary>
        /// Typed ids unselect curves. Example: "3,7" unselects curves 3 and 7, and any pair
        /// containing either is then dropped. Nothing changes unless every id parses and matches an
        /// existing curve.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids, Messaging.MessageDisplayType.MLCenter)
                && FindHelper.TryFindEntities(ids, Data.Storage.DataCenter.Instance.GmCurves, out List<Data.GeometricModel.GmCurve> curves, Messaging.MessageDisplayType.MLCenter))
            {
                foreach (var curve in curves)
                {
                    curve.Unselect();
                }

                ProcessCurves(Data.Storage.DataCenter.Instance.SelectedGmCurves);
                RaiseGeometrySelectionWasChanged();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // The collections restored here include the 2d interface collection, so interface
            // creation is undone together with the curve changes.
            UndoAndLink(stamp, Data.Storage.DataCenter.Instance.GmPoints, Data.Storage.DataCenter.Instance.GmCurves, Data.Storage.DataCenter.Instance.GmSurfaces, Data.Storage.DataCenter.Instance.GmSolids, Data.Storage.DataCenter.Instance.GmInterfaces2d, Data.Storage.DataCenter.Instance.GmInterfaces3d, Data.Storage.DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Restores the same collections that Undo rolls back, then forces a redraw.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, Data.Storage.DataCenter.Instance.GmPoints, Data.Storage.DataCenter.Instance.GmCurves, Data.Storage.DataCenter.Instance.GmSurfaces, Data.Storage.DataCenter.Instance.GmSolids, Data.Storage.DataCenter.Instance.GmInterfaces2d, Data.Storage.DataCenter.Instance.GmInterfaces3d, Data.Storage.DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Builds the argument text by joining id pairs. Example: pairs (1,2) and (5,9) give "[1,
        /// 2],[5, 9],", and the trailing comma is removed. An empty list gives an empty string.
        /// This text becomes the value of the curvePairs argument in the generated script.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>>)
            {
                var pairs = parameter as List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>>;
                var sb = new StringBuilder();

                foreach (var pair in pairs)
                {
                    sb.FormatAppend("[{0}, {1}],", pair.Item1.Id, pair.Item2.Id);
                }

                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }

                string str = ConvertHelper.ToStringSeparatedByComma(new object[] { sb.ToString() }, new string[] { "curvePairs" }, new bool[] { true }, true, -1, null);
                return ScriptManager.CreateScript(GetType().Name, str, "");
            }
            else
            {
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Rejects the script outright when the project's space type has no 2d interfaces.
            if (!Data.GeometricModel.GmObjectConstants.GetAvailableGmObjectTypes(Settings.PreProject.Instance.SpaceType).Contains(Data.GeometricModel.GmObjectType.Interface2d))
            {
                Messaging.RegularMessages.ErrorNotSupportedTypeInSpace(Data.GeometricModel.GmObjectType.Interface2d, Messaging.MessageDisplayType.MLCenter);
                return false;
            }

            // Expects exactly one non-null argument: a nested list such as [[1, 2], [5, 9]].
            if (args.Length == 1 && args[0] != null)
            {
                if (!ConvertHelper.TryCompositeIronPythonListToSimpleLists(args[0], out List<PythonList> curvePairArrays, Messaging.MessageDisplayType.MLCenter))
                {
                    return false;
                }

                var pairs = new List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>>();

                // Each inner list must have exactly two entries that parse as integers and name
                // existing curves. The first failure aborts the whole parse and leaves result
                // null, so a partial list is never returned.
                foreach (var curvePairArray in curvePairArrays)
                {
                    if (!ConvertHelper.TryIronPythonListToStandardArray(curvePairArray, out object[] curvePairArr, Messaging.MessageDisplayType.MLCenter))
                    {
                        return false;
                    }
                    else if (curvePairArr.Length != 2)
                    {
                        Messaging.RegularMessages.ErrorWrongNumberOfParameters("curvePairs", curvePairArr.Length, 2, Messaging.MessageDisplayType.MLCenter);
                        return false;
                    }

                    if (!ParserHelper.TryParse(curvePairArr[0].ToString(), out int curve1Id, Messaging.MessageDisplayType.MLCenter, true)
                        || !ParserHelper.TryParse(curvePairArr[1].ToString(), out int curve2Id, Messaging.MessageDisplayType.MLCenter, true))
                    {
                        return false;
                    }

                    if (!FindHelper.TryFindEntity(curve1Id, Data.Storage.DataCenter.Instance.GmCurves, out Data.GeometricModel.GmCurve curve1, Messaging.MessageDisplayType.MLCenter, false)
                        || !FindHelper.TryFindEntity(curve2Id, Data.Storage.DataCenter.Instance.GmCurves, out Data.GeometricModel.GmCurve curve2, Messaging.MessageDisplayType.MLCenter, false))
                    {
                        return false;
                    }

                    pairs.Add(new Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>(curve1, curve2));
                }

                result = pairs;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The per-pair result is not checked, so a pair that reports errors does not stop later
        /// pairs, and the recorded script still lists every pair.
        /// </summary>
        private bool createInterfaces2dFromCurvePairs(List<Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>> pairs, CommandStamp stamp)
        {
            if (pairs.Count > 0)
            {
                foreach (var pair in pairs)
                {
                    createInterface2d(pair.Item1, pair.Item2, stamp, null);
                }

                string script = ToScript(pairs);
                Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                RaiseForceToRedraw();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates a throwaway kernel interface for each pair only to obtain its surface display
        /// data, then resets ParentInterface on both kernel curves so that no link to the preview
        /// object is left behind.
        /// </summary>
        private void updateDBOs()
        {
            var ccSurfaceDataCollection = new List<SurfaceBOData>();

            foreach (var pair in Pairs)
            {
                CcMessageLog.Active = true;
                var ccInterface2d = CcInterface2d.Create(pair.Item1.CcSimpleCurve, pair.Item2.CcSimpleCurve);
                CcMessageLog.Active = false;
                pair.Item1.CcSimpleCurve.ParentInterface = null;
                pair.Item2.CcSimpleCurve.ParentInterface = null;

                // Pairs whose creation left errors in the message log get no preview surface.
                if (!CcMessageLog.HasErrors)
                {
                    ccSurfaceDataCollection.Add(ccInterface2d.SurfaceBOData);
                }
            }

            _surfaceDBO.UpdateBuffers(ccSurfaceDataCollection);
        }

        /// <summary>
        /// Compares every unordered pair of curves once (j starts at i + 1), so the cost grows with
        /// the square of the curve count. All curves are unselected first, so afterwards only
        /// curves in matched pairs are selected.
        /// </summary>
        public void SetupCurvePairs()
        {
            foreach (var curve in Data.Storage.DataCenter.Instance.GmCurves)
            {
                curve.Unselect();
            }

            Pairs.Clear();
            var curvesArray = Data.Storage.DataCenter.Instance.GmCurves.ToArray();

            for (int i = 0; i < curvesArray.Length; i++)
            {
                var curve1 = curvesArray[i];

                for (int j = i + 1; j < curvesArray.Length; j++)
                {
                    var curve2 = curvesArray[j];

                    // A continue inside this switch skips to the next j, not just out of the
                    // switch. OnlyFrozenVisible needs both curves frozen, and both visible on
                    // visible layers.
                    switch (Filter)
                    {
                        case Enums.InterfacesAutoCreateGeometryFilter.AllExceptFrozen:
                            if (curve1.IsFrozen) continue;
                            if (curve2.IsFrozen) continue;
                            break;
                        case Enums.InterfacesAutoCreateGeometryFilter.OnlyVisible:
                            if (!curve1.IsVisible || !curve1.Layer.IsVisible) continue;
                            if (!curve2.IsVisible || !curve2.Layer.IsVisible) continue;
                            break;
                        case Enums.InterfacesAutoCreateGeometryFilter.OnlyFrozenVisible:
                            if (!curve1.IsFrozen || !curve2.IsFrozen) continue;
                            if (!curve1.IsVisible || !curve1.Layer.IsVisible) continue;
                            if (!curve2.IsVisible || !curve2.Layer.IsVisible) continue;
                            break;
                        default: break;
                    }

                    // Curves already owned by an interface are never paired again.
                    if ((curve1 is Data.GeometricModel.GmSimpleCurve) && ((curve1 as Data.GeometricModel.GmSimpleCurve).ParentInterface != null))
                    {
                        continue;
                    }

                    if ((curve2 is Data.GeometricModel.GmSimpleCurve) && ((curve2 as Data.GeometricModel.GmSimpleCurve).ParentInterface != null))
                    {
                        continue;
                    }

                    // The break stops at the first match for curve1. Example: if A coincides with
                    // both B and C, A yields only (A, B), though (B, C) can still be found when B
                    // becomes curve1.
                    if (curve1.IsGeometricallySameAs(curve2))
                    {
                        curve1.Select();
                        curve2.Select();
                        Pairs.Add(new Tuple<Data.GeometricModel.GmCurve, Data.GeometricModel.GmCurve>(curve1, curve2));
                        break;
                    }
                }
            }

            // Refreshes the preview from the new Pairs and redraws.
            updateDBOs();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Only removes pairs: a pair survives only if both of its curves are in the given
        /// selection, so selecting extra curves never adds pairs. Iterating a copy allows removal
        /// from Pairs during the loop.
        /// </summary>
        public void ProcessCurves(IEnumerable<Data.GeometricModel.GmCurve> selectedCurves)
        {
            foreach (var pair in Pairs.ToList())
            {
                if (!selectedCurves.Contains(pair.Item1) || !selectedCurves.Contains(pair.Item2))
                {
                    Pairs.Remove(pair);
                }
            }

            updateDBOs();
            RaiseForceToRedraw();
            RaiseGeometrySelectionWasChanged();
        }
    }
}
