/*
 * Creates a 2d interface either on one shared curve or between two curves, from interactive
 * selection, typed curve ids, the settings fields or a script. Selection and typed ids only fill
 * the text fields SharedCurveId, Curve1Id and Curve2Id through processCurves; Apply parses those
 * fields, finds the curves and calls createInterface2d. Scripts take a separate path:
 * TryParseScript builds a name and curve-list tuple, DoExecute passes it to processScript and
 * createInterface2dFromCurves, which uses the script stamp. createInterface2d is the single place
 * that builds the interface, adds it, makes it extrudable and records the script line, and Undo
 * and Redo revert or replay everything stored under the command stamp.
 */
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Only one instance exists: the constructor is private and the static constructor stores the
    /// object that Instance returns, so the mode and id fields are shared by every caller.
    /// </summary>
    public sealed class Interfaces2dCreateCommand : CADCommand, IScriptable
    {
        private static readonly Interfaces2dCreateCommand _instance;

        static Interfaces2dCreateCommand()
        {
            _instance = new Interfaces2dCreateCommand();
        }

        public static Interfaces2dCreateCommand Instance => _instance;

        private readonly string _selectCurvesPrompt = $"Select one shared curve or two close curves, between them will be created interface 2d. {RegularMessages.EnterToConfirmEscapeToCancel}";

        private Interfaces2dCreateCommand() : base("Interface 2d created")
        {
            _startInformation = "Start creating interface 2d...";
            
            // Starts in two-curve mode with no interface name.
            Interface2dName = null;
            IsOneSharedCurve = false;
        }

        /// <summary>
        /// Dispatches on the parameter type. Null starts the interactive mode, a string is typed
        /// curve ids, and the name and curve-list tuple is what TryParseScript produces; any other
        /// type throws.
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
                processCommandLine(parameter.ToString());
                return;
            }

            if (parameter is Tuple<string, List<GmCurve>>)
            {
                processScript(parameter);
                return;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Copies the current curve selection into the id fields, except while
        /// DontReactOnSelectionChange is set, which Escape uses so that clearing the selection
        /// leaves the fields as they are.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            if (DontReactOnSelectionChange)
            {
                return;
            }

            processCurves(DataCenter.Instance.SelectedGmCurves);
        }

        /// <summary>
        /// A null curve2 means the one-shared-curve variant. The curves are passed to Save with the
        /// stamp before the interface is built, and the method returns false, adding nothing, when
        /// the error log reports errors.
        /// </summary>
        private bool createInterface2d(GmCurve curve1, GmCurve curve2, CommandStamp stamp, string name)
        {
            // The message log is active only around the geometry-library call, so the errors
            // checked below are those from Create.
            CcMessageLog.Active = true;

            CcInterface2d ccInterface2d;

            if (curve2 == null)
            {
                DataCenter.Instance.GmCurves.Save(curve1, stamp);
                ccInterface2d = CcInterface2d.Create(curve1.CcCurve as CcSimpleCurve);
            }
            else
            {
                DataCenter.Instance.GmCurves.Save(curve1, stamp);
                DataCenter.Instance.GmCurves.Save(curve2, stamp);
                ccInterface2d = CcInterface2d.Create(curve1.CcCurve as CcSimpleCurve, curve2.CcCurve as CcSimpleCurve);
            }

            CcMessageLog.Active = false;

            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
            {
                return false;
            }

            // The duplicate a one-curve interface makes is added with its points, as the
            // automatic interfaces add theirs.
            var i2d = new GmInterface2d(ccInterface2d, name, true, stamp, true);
            // The second argument is true only when a stamp is given.
            DataCenter.Instance.GmInterfaces2d.Add(i2d, stamp != null, stamp);
            SendUndoAdded(this);

            // Holds one or two curves, matching the variant, so that the recorded script can be
            // replayed through TryParseScript.
            var curves = curve2 != null ? new GmCurve[] { curve1, curve2 } : new GmCurve[] { curve1 };

            List<GmInterface2d> created, modified, changedOpenness;
            // The new interface is processed alone and under the same stamp, so Undo reverts these
            // changes together with the creation.
            TopologyModifier.MakeInterfaces2dExtrudable(new GmInterface2d[] { i2d }, stamp,
                out created, out modified, out changedOpenness);

            // Records the interface's own Name, not the name argument, together with the curve
            // ids.
            var script = ToScript(new Tuple<string, GmCurve[]>(i2d.Name, curves));
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            // The success message is suppressed while a script is running.
            if(!ActiveState.Scripting)
            {
                RegularMessages.SuccEntityWasAdded(i2d.ToString());
            }

            return true;
        }

        /// <summary>
        /// A new stamp is made before parsing, so every save and addition in this creation shares
        /// it. On a parse or lookup failure the method returns after the helpers show their
        /// message, and the fields keep their text for correction.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            NewStamp();

            GmCurve curve1;
            GmCurve curve2;

            if (IsOneSharedCurve)
            {
                int sharedCurveId;

                if (ParserHelper.TryParse(SharedCurveId, out sharedCurveId, MessageDisplayType.MLCenter, true) &&
                    FindHelper.TryFindEntity(sharedCurveId, DataCenter.Instance.GmCurves, out var sharedCurve, 
                    MessageDisplayType.MLCenter, false))
                {
                    curve1 = sharedCurve;
                    curve2 = null;
                }
                else
                {
                    return;
                }
            }

            else
            {
                int curve1Id, curve2Id;

                // The && chain stops at the first failure, so a bad first id is reported without
                // checking the second.
                if (ParserHelper.TryParse(Curve1Id, out curve1Id, 
                        MessageDisplayType.MLCenter, true) &&
                    ParserHelper.TryParse(Curve2Id, out curve2Id, 
                        MessageDisplayType.MLCenter, true) &&
                    FindHelper.TryFindEntity(curve1Id, DataCenter.Instance.GmCurves, out var c1, 
                        MessageDisplayType.MLCenter, false) &&
                    FindHelper.TryFindEntity(curve2Id, DataCenter.Instance.GmCurves, out var c2,
                        MessageDisplayType.MLCenter, false))
                {
                    curve1 = c1;
                    curve2 = c2;
                }
                else
                {
                    return;
                }
            }

            if (createInterface2d(curve1, curve2, Stamp, Interface2dName))
            {
                // The fields are cleared only after a successful creation, which also clears the
                // name.
                resetValues();

                RaiseWasApplied();
                RaiseUnmarkedAll();
                RaiseForceToRedraw();
            }
        }

        /// <summary>
        /// With nothing selected, Escape leaves the command. Otherwise it only clears the
        /// selection. For example, with curves 4 and 9 selected, the first Escape unmarks them and
        /// keeps the ids, and a second Escape exits.
        /// </summary>
        public override void Escape()
        {
            if(DataCenter.Instance.SelectedGmCurves.Count() == 0)
            {
                Exit();
                return;
            }

            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Only the name is cleared here. The id fields are cleared by resetValues when the next
        /// interaction starts.
        /// </summary>
        public override void Exit()
        {
            Interface2dName = null;
            base.Exit();
        }

        /// <summary>
        /// Limits selection to curves, at most one in shared-curve mode and two otherwise. The
        /// limit is read from IsOneSharedCurve at this moment.
        /// </summary>
        protected override void startInteraction()
        {
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            SelectionManager.Instance.MaxNumberOfSelectedEntities = IsOneSharedCurve ? 1 : 2;

            ActiveState.SelectPredicate = GmObjectConstants.Interface2d_CreatePredicate;
            ActiveState.CursorInteracting = true;

            ShowPrompt(_selectCurvesPrompt);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.Interfaces2dCreate);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmInterface2d);

            resetValues();

            RaiseUnmarkedAll();

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Typed text such as "3,7" is parsed into ids 3 and 7, the curves are looked up and fed to
        /// processCurves like a selection. Nothing is created until Apply runs.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            //Ids of curves
            if (ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids, MessageDisplayType.MLCenter) &&
                FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out List<GmCurve> curves,
                MessageDisplayType.MLCenter))
            {
                processCurves(curves);
            }
        }

        protected override void processScript<T>(T parameter)
        {
            var parsed = parameter as Tuple<string, List<GmCurve>>;
            createInterface2dFromCurves(parsed.Item2, parsed.Item1);
        }

        /// <summary>
        /// Undo and Redo use the same set of collections, so a change to one list should be made in
        /// the other too.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, 
                DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.Layers);

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Accepts only a name with a curve array. For example, name "A" with curves 3 and 7 gives
        /// the options curves "3,7" and name "A" under this class's type name. Any other parameter
        /// throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, GmCurve[]>)
            {
                var parsed = parameter as Tuple<string, GmCurve[]>;
                var name = parsed.Item1;
                var curves = parsed.Item2;

                var options = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { ConvertHelper.ToStringSeparatedByComma(curves.Select(c => c.Id).ToArray()), name },
                    new string[] { "curves", "name" }, new bool[] { true, false });

                return ScriptManager.CreateScript(GetType().Name, options, "");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Expects exactly two arguments: a list of curve ids and a name. One curve gives the
        /// shared-curve variant and two give the two-curve variant. An empty list or a list with
        /// three or more ids is reported as a wrong number of parameters and rejected.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 2)
            {
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[0], out int[] curveIds,
                    MessageDisplayType.MLCenter))
                {
                    return false;
                }
                if (!FindHelper.TryFindEntities(curveIds, DataCenter.Instance.GmCurves,
                    out List<GmCurve> curves, MessageDisplayType.MLCenter))
                {
                    return false;
                }
                if (curves.Count < 1 || curves.Count > 2)
                {
                    RegularMessages.ErrorWrongNumberOfParameters("curves", curves.Count, 1, 2,
                        MessageDisplayType.MLCenter);
                    return false;
                }

                // A null name stays null instead of becoming text.
                var name = args[1] != null ? args[1].ToString() : null;

                result = new Tuple<string, List<GmCurve>>(name, curves);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The ids are held as text and parsed only in Apply, and IsOneSharedCurve decides whether
        /// Apply reads SharedCurveId or the pair.
        /// </summary>
        public bool IsOneSharedCurve;
        public string SharedCurveId;
        public string Curve1Id;
        public string Curve2Id;
        public string Interface2dName;

        /// <summary>
        /// The mode flag is not reset, so the chosen variant persists between creations.
        /// </summary>
        private void resetValues()
        {
            SharedCurveId = null;
            Curve1Id = null;
            Curve2Id = null;
            Interface2dName = null;
        }

        /// <summary>
        /// In shared-curve mode the first curve is taken. In two-curve mode one curve fills
        /// Curve1Id, two curves are merged with the existing ids, and any other count clears both
        /// fields.
        /// </summary>
        private void processCurves(IEnumerable<GmCurve> curves)
        {
            var count = curves.Count();

            if (IsOneSharedCurve)
            {
                SharedCurveId = count > 0 ? curves.ElementAt(0).Id.ToString() : null;
            }
            else if (count == 1)
            {
                Curve1Id = curves.ElementAt(0).Id.ToString();
                Curve2Id = null;
            }
            else if (count == 2)
            {
                GmCurve selectedCurve1 = null;
                GmCurve selectedCurve2 = null;

                // An existing id is kept only if it still parses, resolves to a curve and that
                // curve is still selected.
                if(!string.IsNullOrWhiteSpace(Curve1Id) && 
                    ParserHelper.TryParse(Curve1Id, out int id1, MessageDisplayType.MLCenter, true) &&
                    FindHelper.TryFindEntity(id1, DataCenter.Instance.GmCurves, out var gmCurve1,
                    MessageDisplayType.MLCenter, false) &&
                    gmCurve1.IsSelected)
                {
                    selectedCurve1 = gmCurve1;
                }

                if (!string.IsNullOrWhiteSpace(Curve2Id) &&
                    ParserHelper.TryParse(Curve2Id, out int id2, MessageDisplayType.MLCenter, true) &&
                    FindHelper.TryFindEntity(id2, DataCenter.Instance.GmCurves, out var gmCurve2,
                    MessageDisplayType.MLCenter, false) &&
                    gmCurve2.IsSelected)
                {
                    selectedCurve2 = gmCurve2;
                }

                // If neither existing id is still selected, the collection order decides. If both
                // are still selected, no field changes.
                if(selectedCurve1 == null && selectedCurve2 == null)
                {
                    Curve1Id = curves.ElementAt(0).Id.ToString();
                    Curve2Id = curves.ElementAt(1).Id.ToString();
                }
                else if(selectedCurve1 == null)
                {
                    // Fills the free slot with the curve other than the one kept. For example,
                    // with Curve2Id "9" still selected and the selection {4, 9}, Curve1Id becomes
                    // "4".
                    Curve1Id = curves.First(c => c != selectedCurve2).Id.ToString();
                }
                else if(selectedCurve2 == null)
                {
                    Curve2Id = curves.First(c => c != selectedCurve1).Id.ToString();
                }
            }
            else
            {
                Curve1Id = null;
                Curve2Id = null;
            }

            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// Assumes one or two curves, as TryParseScript checks, and ignores any beyond the second.
        /// It creates under the script command's stamp and redraws whether or not creation
        /// succeeded.
        /// </summary>
        private void createInterface2dFromCurves(List<GmCurve> curves, string name)
        {
            GmCurve curve1, curve2;

            if(curves.Count == 1)
            {
                curve1 = curves[0];
                curve2 = null;
            }
            else
            {
                curve1 = curves[0];
                curve2 = curves[1];
            }

            // Returns when the list holds null entries in the positions used.
            if(curve1 == null && curve2 == null)
            {
                return;
            }

            createInterface2d(curve1, curve2, ActiveState.StampOfScriptExecuteCommand, name);

            RaiseForceToRedraw();
        }
    }
}
