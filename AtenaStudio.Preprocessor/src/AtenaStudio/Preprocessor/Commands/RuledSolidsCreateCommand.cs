/*
 * Builds a ruled solid between two surfaces. The surfaces come from the interactive selection,
 * from a command line of comma-separated surface ids, or from a tuple made by TryParseScript.
 * DoExecute routes each input by its type. Selection and command-line input fill Surface1 and
 * Surface2 through processSurfaces, and Apply then builds the solid. Apply and processScript run
 * the same sequence: save both surfaces under a stamp, create the geometry while the message log
 * is active, and stop on logged errors. They then optionally collapse the new solid into the
 * unfrozen, unlocked model, add it to the data center and record a script line. Undo and Redo
 * revert by stamp across points, curves, surfaces, solids and layers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using Localization = AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RuledSolidsCreateCommand : CADCommand, IScriptable
    {
        /// <summary>
        /// The constructor is private, so every run shares this one object and its public fields
        /// between uses.
        /// </summary>
        private static readonly RuledSolidsCreateCommand _instance = new RuledSolidsCreateCommand();
        private readonly string _selectTwoSurfacePrompt = Localization.Commands.OppositeSurfacesSeparatedByComma;

        /// <summary>
        /// Both are filled only by processSurfaces and cleared after Apply, on Escape and when
        /// interaction starts.
        /// </summary>
        public GmSurface Surface1;
        public GmSurface Surface2;

        /// <summary>
        /// The class itself only clears this field; any non-null name comes from outside and is
        /// passed to the new GmRuledSolid.
        /// </summary>
        public string SolidName;

        /// <summary>
        /// startInteraction does not reset this, so a value set for one run stays for later runs of
        /// the singleton.
        /// </summary>
        public bool Collapse = true;

        public static RuledSolidsCreateCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Counts the solids added by Apply in one interactive session. startInteraction resets it
        /// and Exit reports it; processScript never increments it.
        /// </summary>
        private int _newSolidsCount;

        private RuledSolidsCreateCommand()
            : base(Localization.Commands.RuledSolidsCreateUndoRedo)
        {
            _startInformation = Localization.Commands.RuledSolidsCreateStartInformation;
            _endInformation = Localization.Commands.RuledSolidsCreateEndInformation;
        }

        #region ICommand Elements

        /// <summary>
        /// Any parameter of another type falls through all three branches and does nothing.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is string)//command line text
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is Tuple<string, GmSurface, GmSurface, bool>)
            {
                processScript(parameter);
            }
        }

        #endregion

        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            // Escape sets this flag while it unmarks, so clearing the selection there does not
            // re-run processSurfaces.
            if (DontReactOnSelectionChange) { return; }

            processSurfaces(DataCenter.Instance.SelectedGmSurfaces);
        }
        public override void Apply()
        {
            base.Apply();
            NewStamp();

            // Needs two distinct surfaces; with only one selected, Enter leaves the model
            // unchanged.
            if (Surface1 == null || Surface2 == null || Surface1 == Surface2) { return; }

            // Both surfaces are saved under Stamp, so the Undo that reverts this stamp also covers
            // them.
            Surface1.SaveToDataCenter(Stamp);
            Surface2.SaveToDataCenter(Stamp);

            // The log is cleared first and is active only around Create, so the report below holds
            // only errors from this creation.
            CcMessageLog.Active = true;
            CcMessageLog.ErrorBOData.Clear();

            CcRuledSolid ruledSolid = CcRuledSolid.Create(Surface1.CcSurface, Surface2.CcSurface);

            CcMessageLog.Active = false;

            // The null-conditional makes a null result count as a failure, the same as a result
            // that is not valid.
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog() || ruledSolid?.IsValid != true)
            {
                return;
            }

            // The collapse targets are gathered before the new solid is added, so it is not among
            // them. Selected solids are skipped, and so are simple curves owned by a compound
            // curve. A point is kept only if some parent curve is not such a child. A point with
            // no parent curves makes All return true, so that point is skipped too.
            EntitiesGroup solidIntersectionEges = Collapse
                ? TopologyExplorer.GetOnlyTheHighestGeometry(
                DataCenter.Instance.GmPoints.Where(p => !p.Layer.IsFrozen && !p.IsLocked &&
                    !p.ParentCurves.All(c => c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmCurves.Where(c => !c.Layer.IsFrozen && !c.IsLocked &&
                    !(c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmSurfaces.Where(s => !s.Layer.IsFrozen && !s.IsLocked && !s.IsHoleSurface),
                DataCenter.Instance.GmSolids.Where(ss => !ss.IsSelected && !ss.Layer.IsFrozen && !ss.IsHoleSolid),
                DataCenter.Instance.GmInterfaces2d.Where(i => !i.IsSelected && !i.Layer.IsFrozen),
                DataCenter.Instance.GmInterfaces3d.Where(i => !i.IsSelected && !i.Layer.IsFrozen)
                )
                : null;

            GmRuledSolid gmRuledSolid = new GmRuledSolid(ruledSolid, SolidName, Stamp, true);

            DataCenter.Instance.GmSolids.Add(gmRuledSolid, true, Stamp);

            // Only this interactive path counts solids for the end message.
            _newSolidsCount++;

            if (Collapse)
            {
                Dictionary<CcGeometryBase, List<CcGeometryBase>> conversionMap;
                HashSet<CcGeometryBase> dynamicEdges;

                // Collapse merges the new solid with the gathered geometry. Each value of
                // conversionMap lists the geometry that replaces one item, and all the lists are
                // flattened into one list for BrepConverter.
                CcGeometryOrganizer.Collapse(solidIntersectionEges.AllCcGeometry, new CcGeometryBase[] { gmRuledSolid.CcSolid }, out conversionMap, out dynamicEdges);

                List<CcGeometryBase> modifiedEdges = new List<CcGeometryBase>();

                foreach (var ccList in conversionMap.Values)
                {
                    modifiedEdges.AddRange(ccList);
                }

                BrepConverter.ConvertAfterCollapsing(modifiedEdges, dynamicEdges, Stamp);
            }

            // The script stores both surface ids, the collapse flag and the name, so
            // TryParseScript can rebuild the same input later.
            var script = ToScript(new Tuple<GmRuledSolid, bool>(gmRuledSolid, Collapse));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            //raised undoable objects
            SendUndoAdded(this);

            RegularMessages.SuccEntityWasAdded((gmRuledSolid).ToString());

            //set to null
            Surface1 = null;
            Surface2 = null;
            SolidName = null;

            //raise events
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        public override void Escape()
        {
            // With nothing selected, Escape leaves the command; otherwise it only drops the
            // current pair and the command stays open.
            if (DataCenter.Instance.SelectedGmSurfaces.Count() == 0)
            {
                Exit();
                return;
            }
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;

            Surface1 = null;
            Surface2 = null;

            RaiseForceToRedraw();
        }

        public override void Exit()
        {
            // The end message is skipped while scripting; processScript calls Exit after each
            // solid it makes.
            if (!ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newSolidsCount));
            }

            base.Exit();
        }

        protected override void startInteraction()
        {
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation,
                    string.Format("{0}, {1}", Localization.Commands.EnterToConfirm, Localization.Commands.EscapeToLeave)));

            // Selection is limited to surfaces, the user cannot switch the entity type, and at
            // most two surfaces can be picked, matching the two slots processSurfaces fills.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;

            Surface1 = null;
            Surface2 = null;
            SolidName = null;
            _newSolidsCount = 0;

            // The same predicate is checked again for ids typed on the command line.
            ActiveState.SelectPredicate = GmObjectConstants.Surface_RuledSolidCreatePredicate;

            ShowPrompt(_selectTwoSurfacePrompt);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.RuledSolidsCreate);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSolid);

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        protected override void processCommandLine(string text)
        {
            // An empty line acts as the Enter confirmation and builds from the current pair.
            if (string.IsNullOrEmpty(text))
            {
                Apply();
                return;
            }

            // The selection is cleared first, so typed ids replace it. If parsing or the lookup
            // fails, the selection stays empty.
            RaiseUnselectAll();

            int[] ids;

            if (ParserHelper.TryParseArraySeparatedByComma(text, out ids))
            {
                List<GmSurface> surfacesToExecute;

                if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out surfacesToExecute))
                {
                    // One surface failing the predicate rejects the whole input. This return also
                    // skips the redraw below.
                    if (surfacesToExecute.Any(s => !GmObjectConstants.Surface_RuledSolidCreatePredicate(s))) return;

                    foreach (var gmSurface in surfacesToExecute) gmSurface.Select();

                    // For "5,9" Surface1 becomes surface 5 and Surface2 surface 9. Three ids give
                    // a count of three, which leaves both fields null.
                    processSurfaces(surfacesToExecute);
                }
            }
            RaiseForceToRedraw();
        }

        protected override void processScript<T>(T parameter)
        {
            Tuple<string, GmSurface, GmSurface, bool> tuple = parameter as Tuple<string, GmSurface, GmSurface, bool>;
            var name = tuple.Item1;
            var testedSurface1 = tuple.Item2;
            var testedSurface2 = tuple.Item3;
            var collapse = tuple.Item4;

            // The stamp comes from the running script and may be null; the Add call below passes
            // stamp != null as its second argument.
            var stamp = ActiveState.StampOfScriptExecuteCommand;

            DataCenter.Instance.GmSurfaces.Save(testedSurface1, stamp, true);
            DataCenter.Instance.GmSurfaces.Save(testedSurface2, stamp, true);

            CcMessageLog.Active = true;

            var newRuledSolid = CcRuledSolid.Create(testedSurface1.CcSurface, testedSurface2.CcSurface);

            CcMessageLog.Active = false;

            // Unlike Apply, this path does not clear ErrorBOData before the creation. A failed
            // creation gives null, also when it logged no error, and adds nothing.
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog() || newRuledSolid == null) { return; }

            // The same collapse targets as in Apply, again gathered before the new solid is added.
            EntitiesGroup solidIntersectionEges = collapse
                ? TopologyExplorer.GetOnlyTheHighestGeometry(
                DataCenter.Instance.GmPoints.Where(p => !p.Layer.IsFrozen && !p.IsLocked &&
                    !p.ParentCurves.All(c => c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmCurves.Where(c => !c.Layer.IsFrozen && !c.IsLocked &&
                    !(c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmSurfaces.Where(s => !s.Layer.IsFrozen && !s.IsLocked && !s.IsHoleSurface),
                DataCenter.Instance.GmSolids.Where(ss => !ss.IsSelected && !ss.Layer.IsFrozen && !ss.IsHoleSolid),
                DataCenter.Instance.GmInterfaces2d.Where(i => !i.IsSelected && !i.Layer.IsFrozen),
                DataCenter.Instance.GmInterfaces3d.Where(i => !i.IsSelected && !i.Layer.IsFrozen)
                )
                : null;

            GmRuledSolid gmRuledSolid = new GmRuledSolid(newRuledSolid, name, stamp, true);

            DataCenter.Instance.GmSolids.Add(gmRuledSolid, stamp != null, stamp);

            if (collapse)
            {
                Dictionary<CcGeometryBase, List<CcGeometryBase>> conversionMap;
                HashSet<CcGeometryBase> dynamicEdges;

                CcGeometryOrganizer.Collapse(solidIntersectionEges.AllCcGeometry, new CcGeometryBase[] { gmRuledSolid.CcSolid }, out conversionMap, out dynamicEdges);

                List<CcGeometryBase> modifiedEdges = new List<CcGeometryBase>();

                foreach (var ccList in conversionMap.Values)
                {
                    modifiedEdges.AddRange(ccList);
                }

                BrepConverter.ConvertAfterCollapsing(modifiedEdges, dynamicEdges, stamp);
            }
            var script = ToScript(new Tuple<GmRuledSolid, bool>(gmRuledSolid, collapse));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            Exit();
        }

        /// <summary>
        /// Layers are included along with the geometry collections, so layer changes under this
        /// stamp are reverted too.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Surface ids are read from the ruled solid's BaseSurface and SecondSurface. The arguments
        /// go out in the order surface1, surface2, collapse, name, which is the order
        /// TryParseScript reads them.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GmRuledSolid, bool>)
            {
                var tuple = parameter as Tuple<GmRuledSolid, bool>;

                var gmRuledSolid = tuple.Item1;
                var collapse = tuple.Item2;

                var argsPart = ConvertHelper.ToStringSeparatedByComma<object>(
                    new object[] { gmRuledSolid.CcRuledSolid.BaseSurface.Id, gmRuledSolid.CcRuledSolid.SecondSurface.Id, collapse, gmRuledSolid.Name },
                    new string[] { "surface1", "surface2", "collapse", "name" },
                    new bool[4], true, -1, null);
                var script = ScriptManager.CreateScript(this.GetType().Name, argsPart, "");

                return script;
            }
            else
            {
                // Only the tuple built by Apply and processScript is accepted.
                throw new ArgumentException("Unsupported script parameter.", "parameter");
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any count other than four arguments returns false with a null result.
            if (args.Length == 4)
            {
                //id1
                Int32 id1;

                if (ParserHelper.TryParse(args[0].ToString(), out id1) == false) { return false; }

                //id2
                Int32 id2;

                if (ParserHelper.TryParse(args[1].ToString(), out id2) == false) { return false; }

                //surface1
                GmSurface testedSurface1;

                // Lookups show no error message; an unknown id simply makes parsing fail.
                if (FindHelper.TryFindEntity(id1, DataCenter.Instance.GmSurfaces, out testedSurface1, errorDisplay: MessageDisplayType.None) == false) { return false; }

                //surface2
                GmSurface testedSurface2;

                if (FindHelper.TryFindEntity(id2, DataCenter.Instance.GmSurfaces, out testedSurface2, errorDisplay: MessageDisplayType.None) == false) { return false; }

                //collapse
                bool collapse = false;

                // A null collapse argument leaves the flag false, unlike the field's default of
                // true; text that does not parse fails the whole script.
                if (args[2] != null && ParserHelper.TryParse(args[2].ToString(), out collapse) == false) { return false; }

                //name
                string name = null;

                // A null name argument stays null in the tuple.
                if (args[3] != null)
                {
                    name = args[3].ToString();
                }

                result = new Tuple<string, GmSurface, GmSurface, bool>(name, testedSurface1, testedSurface2, collapse);
                return true;
            }

            return false;
        }

        private void processSurfaces(IEnumerable<GmSurface> surfaces)
        {
            // The count is taken once before the fields are cleared. Zero or more than two
            // surfaces leave both fields null.
            int count = surfaces.Count();

            Surface1 = null;
            Surface2 = null;

            if (count == 1)
            {
                Surface1 = surfaces.ElementAt(0);
            }
            else if (count == 2)
            {
                Surface1 = surfaces.ElementAt(0);
                Surface2 = surfaces.ElementAt(1);
            }

            // Listeners are told of the change even when both fields end up null.
            RaiseGeometrySelectionWasChanged();
        }
    }
}
