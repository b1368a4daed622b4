/*
 * Finds pairs of surfaces that are geometrically the same but share no boundary curves, and turns
 * them into 3d interfaces. The interactive path runs in this order: startInteraction calls
 * SetupSurfacePairs, which fills the shared Pairs list, selects both surfaces of each pair and
 * draws a preview. Each later selection change passes through ProcessSurfaces, which drops any
 * pair that is no longer fully selected. Apply then builds the interfaces from Pairs under a new
 * undo stamp. Scripts take a second path: TryParseScript turns id pairs into surface tuples, and
 * processScript builds them without touching Pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

using CALMENO.GeometryLibrary;

using Newtonsoft.Json.Linq;

using OpenTK;
using AtenaStudio.Preprocessor.Data.Scripting;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class Interfaces3dAutoCreateCommand : CADCommand, IScriptable
    {
        #region singleton
        /// <summary>
        /// Single shared instance; the private constructor below keeps other code from creating
        /// more.
        /// </summary>
        private static readonly Interfaces3dAutoCreateCommand _instance = new Interfaces3dAutoCreateCommand();

        public static Interfaces3dAutoCreateCommand Instance { get { return _instance; } }
        #endregion

        private readonly string _selectSurfacesPrompt = "Unselect surfaces which you want to remove from automatic selection. " + RegularMessages.EnterToConfirmEscapeToCancel;

        /// <summary>
        /// Candidate surface pairs shared by SetupSurfacePairs, ProcessSurfaces, updateDBOs and
        /// Apply; Apply empties it only after a successful build.
        /// </summary>
        public List<Tuple<GmSurface, GmSurface>> Pairs = new List<Tuple<GmSurface, GmSurface>>();
        /// <summary>
        /// Read only by SetupSurfacePairs; a value not handled in its switch lets every pair
        /// through.
        /// </summary>
        public InterfacesAutoCreateGeometryFilter Filter;
        /// <summary>
        /// Preview buffer registered in DBOs by startInteraction and refilled by updateDBOs with
        /// the solid data of each candidate interface.
        /// </summary>
        private SolidDBO _solidDBO = new SolidDBO();

        private Interfaces3dAutoCreateCommand() : base("Interfaces 3d automatically created")
        {
            _startInformation = "Start automatically creating interfaces 3d...";
        }

        protected override void DoExecute(object parameter)
        {
            // A null parameter starts interactive selection, a string is read as surface ids to
            // unselect, and a list of pairs comes from a script; any other type is ignored.
            if (parameter == null) startInteraction();
            else if (parameter is string) processCommandLine(parameter.ToString());
            else if (parameter is List<Tuple<GmSurface, GmSurface>>) processScript(parameter);
        }

        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            // Skips pruning while selection is being changed on purpose, so Pairs is not cut down
            // in the middle of that change.
            if (DontReactOnSelectionChange) return;

            ProcessSurfaces(DataCenter.Instance.SelectedGmSurfaces);
        }

        /// <summary>
        /// Builds one interface and registers it; returns null when the geometry kernel logged
        /// errors, so callers must check for null.
        /// </summary>
        private GmInterface3d createInterface3d(GmSurface surface1, GmSurface surface2, CommandStamp stamp, string name)
        {
            // The message log is on only around the kernel call, so only errors from Create are
            // reported below.
            CcMessageLog.Active = true;
            // Both surfaces are saved under the stamp before creation, so Undo can restore their
            // earlier state.
            DataCenter.Instance.GmSurfaces.Save(surface1, stamp);
            DataCenter.Instance.GmSurfaces.Save(surface2, stamp);

            CcInterface3d resultInterface = CcInterface3d.Create(surface1.CcSurface, surface2.CcSurface);
            CcMessageLog.Active = false;
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog()) return null;

            GmInterface3d gmInterface = new GmInterface3d(resultInterface, name, true, stamp, true);
            // Undo recording is requested only when a stamp is supplied.
            DataCenter.Instance.GmInterfaces3d.Add(gmInterface, stamp != null, stamp);

            return gmInterface;
        }

        public override void Apply()
        {
            base.Apply();
            // A fresh stamp groups every interface from this Apply into one undo step.
            NewStamp();

            // The undo entry is sent and Pairs is cleared only when the list was not empty; a
            // failed call keeps Pairs for another attempt.
            if (createInterfaces3dFromSurfacePairs(Pairs, Stamp))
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

        protected override void processScript<T>(T parameter)
        {
            // An empty or wrongly typed parameter does nothing.
            if (parameter is List<Tuple<GmSurface, GmSurface>> list && list.Count > 0)
            {
                // Uses the stamp of the running script instead of a new one, so the script's own
                // undo handling covers these changes.
                createInterfaces3dFromSurfacePairs(list, ActiveState.StampOfScriptExecuteCommand);
            }
        }

        protected override void startInteraction()
        {
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            // -1 is passed so any number of surfaces can stay selected.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            ActiveState.SelectPredicate = GmObjectConstants.Interface3d_AutoCreatePredicate;
            ActiveState.CursorInteracting = true;

            ShowPrompt(_selectSurfacesPrompt);

            // Only the pair preview is drawn while the command runs.
            DBOs.Clear();
            DBOs.Add(_solidDBO);
            // Builds the automatic pairs right away, so the user starts from a full selection and
            // only removes surfaces.
            SetupSurfacePairs();

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);

            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.Interfaces3dAutoCreate);
        }

        protected override void processCommandLine(string text)
        {
            // Text such as "4,8" names surfaces to unselect; an unparsable list or an unknown id
            // stops here with a message.
            if (ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids, MessageDisplayType.MLCenter) &&
                FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out List<GmSurface> gmSurfaces, MessageDisplayType.MLCenter))
            {
                foreach (var surface in gmSurfaces)
                {
                    surface.Unselect();
                }
                // Pairs are pruned against the remaining selection, just as a manual selection
                // change would do.
                ProcessSurfaces(DataCenter.Instance.SelectedGmSurfaces);
                RaiseGeometrySelectionWasChanged();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Covers points, curves, solids and layers as well as interfaces, since building
            // interfaces can change more than surfaces.
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                       DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                       DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                       DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids,
                       DataCenter.Instance.GmInterfaces3d, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        #region IScriptable
        /// <summary>
        /// Returns null for any parameter that is not a pair list.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is List<Tuple<GmSurface, GmSurface>> originalSet)
            {
                var sb = new StringBuilder();

                foreach (var pair in originalSet)
                {
                    // Example: pairs (3,7) and (5,9) give "[3, 7],[5, 9]," before the trailing
                    // comma is removed.
                    sb.FormatAppend("[{0}, {1}],", pair.Item1.Id, pair.Item2.Id);
                }

                // An empty list leaves the builder empty, so there is no comma to remove.
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }

                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { sb.ToString() }, new[] { "surfacePairs" }, new[] { true });

                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else return null;
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Scripts are refused in a project space that does not allow 3d interfaces.
            if (!GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Interface3d))
            {
                RegularMessages.ErrorNotSupportedTypeInSpace(GmObjectType.Interface3d, MessageDisplayType.MLCenter);
                return false;
            }

            // Exactly one argument is expected: a nested list of id pairs.
            if (args.Length == 1 && args[0] != null &&
                ConvertHelper.TryCompositeIronPythonListToSimpleLists(args[0], out var originalSet, MessageDisplayType.MLCenter))
            {
                var pairs = new List<Tuple<GmSurface, GmSurface>>();
                // Any bad entry fails the whole parse with a null result, so a script never
                // creates only part of its pairs.
                foreach (var pair in originalSet)
                {
                    if (!ConvertHelper.TryIronPythonListToStandardArray(pair, out var planeSet, MessageDisplayType.MLCenter))
                    {
                        return false;
                    }

                    // Each inner list must hold exactly two ids, for example [3, 7].
                    if (planeSet.Length != 2)
                    {
                        RegularMessages.ErrorWrongNumberOfParameters("surfacePairs", planeSet.Length, 2, MessageDisplayType.MLCenter);
                        return false;
                    }

                    if (!ParserHelper.TryParse(planeSet[0].ToString(), out int id1, MessageDisplayType.MLCenter) ||
                        !ParserHelper.TryParse(planeSet[1].ToString(), out int id2, MessageDisplayType.MLCenter))
                    {
                        return false;
                    }

                    // Both ids must name existing surfaces.
                    if (!FindHelper.TryFindEntity(id1, DataCenter.Instance.GmSurfaces, out GmSurface surface1, MessageDisplayType.MLCenter, false) ||
                        !FindHelper.TryFindEntity(id2, DataCenter.Instance.GmSurfaces, out GmSurface surface2, MessageDisplayType.MLCenter, false))
                    {
                        return false;
                    }
                    pairs.Add(new Tuple<GmSurface, GmSurface>(surface1, surface2));
                }
                result = pairs;
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Returns true whenever the list is not empty, even if every single creation failed; false
        /// only for an empty list.
        /// </summary>
        private bool createInterfaces3dFromSurfacePairs(List<Tuple<GmSurface, GmSurface>> pairs, CommandStamp stamp)
        {
            if (pairs.Count > 0)
            {
                var allInterfaces = new List<GmInterface3d>();
                foreach (var pair in pairs)
                {
                    var resultInterface = createInterface3d(pair.Item1, pair.Item2, stamp, null);
                    // Failed pairs are skipped without stopping the rest.
                    if (resultInterface != null) allInterfaces.Add(resultInterface);
                }

                if (allInterfaces.Count > 0)
                {
                    // Extrudability is fixed for the whole batch first, then each interface is
                    // checked on its own below.
                    TopologyModifier.MakeExtrudable(null, allInterfaces, stamp, out _, out _, out _, out string result);

                    var inextrudableInterfaces = new List<GmInterface3d>();
                    foreach (var itf in allInterfaces)
                    {
                        // Anything other than Direct extrudability counts as a failure, but the
                        // interface is kept and only marked through UpdateIsValid.
                        if (CcExtrudabilityHelper.GetExtrudability(itf.FirstSurface.CcSurface, itf.SecondSurface.CcSurface, out result) !=
                            CcExtrudability.Direct)
                            inextrudableInterfaces.Add(itf);

                        itf.UpdateIsValid();
                    }

                    // Cursor interaction is turned off while the error is shown and restored
                    // afterwards, so the previous state is kept.
                    var cursorInteracting = ActiveState.CursorInteracting;
                    ActiveState.CursorInteracting = false;
                    if (inextrudableInterfaces.Count > 0)
                    {
                        // A dialog box appears only outside scripting, so scripts run without a
                        // blocking popup.
                        MessageLoggingCenter.Instance.ErrorMessage($"These interfaces 3d ({inextrudableInterfaces.Count}): {ConvertHelper.ToStringSeparatedByComma(inextrudableInterfaces.Select(i => i.Id).ToArray())} are invalid, because they are not extrudable.", showBox: !ActiveState.Scripting);
                    }
                    ActiveState.CursorInteracting = cursorInteracting;
                    // The input pairs, failed ones included, are written to script history, but
                    // only when at least one interface was built.
                    var script = ToScript(pairs);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                }
                RaiseForceToRedraw();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the preview: a temporary kernel interface is made for each pair, and only its
        /// solid data is kept.
        /// </summary>
        private void updateDBOs()
        {
            var sbDatas = new List<SolidBOData>();

            foreach (var pair in Pairs)
            {
                CcMessageLog.Active = true;
                CcInterface3d resultInterface = CcInterface3d.Create(pair.Item1.CcSurface, pair.Item2.CcSurface);
                CcMessageLog.Active = false;
                // Clears the links on both kernel surfaces afterwards, so the preview-only
                // interface does not stay attached to them.
                pair.Item1.CcSurface.ParentInterface = null;
                pair.Item2.CcSurface.ParentInterface = null;

                // Pairs whose build logged errors are left out of the preview.
                if (!CcMessageLog.HasErrors)
                    sbDatas.Add(resultInterface.SolidBOData);
            }

            _solidDBO.UpdateBuffers(sbDatas);
        }

        public void SetupSurfacePairs()
        {
            // Starts from an empty selection, so only the surfaces found below end up selected.
            foreach (var s in DataCenter.Instance.GmSurfaces)
            {
                s.Unselect();
            }
            Pairs.Clear();

            var surfaces = DataCenter.Instance.GmSurfaces.ToArray();
            // Checks every unordered pair (i < j), which takes quadratic time in the number of
            // surfaces.
            for (int i = 0; i < surfaces.Length; i++)
            {
                var surface1 = surfaces[i];
                for (int j = i + 1; j < surfaces.Length; j++)
                {
                    var surface2 = surfaces[j];

                    #region filter
                    switch (Filter)
                    {
                        case InterfacesAutoCreateGeometryFilter.AllExceptFrozen:
                            // Pairs with a frozen surface are skipped.
                            if (surface1.IsFrozen || surface2.IsFrozen) continue;
                            break;
                        case InterfacesAutoCreateGeometryFilter.OnlyVisible:
                            // A surface counts as visible only if it and its layer are both
                            // visible.
                            if (!surface1.IsVisible || !surface1.Layer.IsVisible || !surface2.IsVisible || !surface2.Layer.IsVisible)
                                continue;
                            break;
                        case InterfacesAutoCreateGeometryFilter.OnlyFrozenVisible:
                            // Both surfaces must be frozen and visible.
                            if (!surface1.IsFrozen || !surface2.IsFrozen ||
                                !surface1.IsVisible || !surface1.Layer.IsVisible ||
                                !surface2.IsVisible || !surface2.Layer.IsVisible)
                                continue;
                            break;
                    }
                    #endregion


                    // Accepts surfaces that are not yet in an interface, match geometrically, and
                    // share no boundary curve, which means they are separate copies of the same
                    // shape.
                    if (surface1.ParentInterface == null &&
                        surface2.ParentInterface == null &&
                        surface1.IsGeometricallySameAs(surface2) &&
                        surface1.CcSurface.SurfaceBrep.GetAllCurves(CcBoundaryType.All).Intersect(surface2.CcSurface.SurfaceBrep.GetAllCurves(CcBoundaryType.All)).Count() == 0)
                    {
                        surface1.Select();
                        surface2.Select();
                        Pairs.Add(new Tuple<GmSurface, GmSurface>(surface1, surface2));
                        // Stops at the first match, so each surface1 gets at most one later
                        // partner in this scan.
                        break;
                    }
                }
            }

            updateDBOs();
            RaiseForceToRedraw();
        }

        public void ProcessSurfaces(IEnumerable<GmSurface> selectedSurfaces)
        {
            // Loops over a copy, because pairs are removed from Pairs inside the loop.
            foreach (var pair in Pairs.ToList())
            {
                // A pair survives only while both of its surfaces are still selected; unselecting
                // either one drops it.
                if (!selectedSurfaces.Contains(pair.Item1) || !selectedSurfaces.Contains(pair.Item2))
                    Pairs.Remove(pair);
            }

            updateDBOs();
            RaiseForceToRedraw();
            RaiseGeometrySelectionWasChanged();
        }
    }
}
