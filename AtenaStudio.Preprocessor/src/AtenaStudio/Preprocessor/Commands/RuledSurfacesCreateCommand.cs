/*
 * Builds a ruled surface between two simple curves and registers it in the model. DoExecute picks
 * the entry path from its parameter: interactive selection, typed curve ids, a replayed script
 * tuple, or a ready GmRuledSurface. The interactive paths fill Curve1 and Curve2 through
 * processCurves, and Apply passes them to createSurface under the command stamp. createSurface
 * builds the library surface, turns a planar result into a plain GmSurface, stores it, can
 * collapse it into nearby editable geometry, and records a script line. ToScript reads the ids of
 * Curve1 and Curve2, so these fields must hold the pair being recorded.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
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

#endregion

namespace AtenaStudio.Preprocessor.Commands
{
    using Commands = AtenaStudio.Localization.Commands;

    /// <summary>
    /// A single instance is created by the static constructor, and the constructor is private. The
    /// IScriptable side is ToScript, which writes the script line, and TryParseScript, which reads
    /// it back into the tuple that DoExecute accepts.
    /// </summary>
    public sealed class RuledSurfacesCreateCommand : CADCommand, IScriptable
    {
        #region Fields
        /// <summary>
        /// The shared command object returned by Instance; its fields therefore carry state from
        /// one use to the next.
        /// </summary>
        static readonly RuledSurfacesCreateCommand _instance;
        /// <summary>
        /// Shown by startInteraction to ask for the two curves, given by id and separated by
        /// commas.
        /// </summary>
        readonly string _selectTwoCurvesPrompt = Commands.OppositeCurvesSeparatedByComma;

        /// <summary>
        /// The pending pair is set by processCurves and createSurface and cleared after a
        /// successful Apply. ToScript reads the ids of both, so they must be non-null whenever a
        /// script line is written.
        /// </summary>
        public GmSimpleCurve Curve1;
        public GmSimpleCurve Curve2;
        /// <summary>
        /// Used by Apply only; script replay takes its collapse flag from the parsed tuple instead.
        /// </summary>
        public bool Collapse = true;
        public string SurfaceName;

        /// <summary>
        /// Counts surfaces made outside scripting since startInteraction reset it; Exit reports
        /// this count in the end message.
        /// </summary>
        int _newSurfacesCount;
        #endregion

        #region Constructors
        static RuledSurfacesCreateCommand()
        {
            _instance = new RuledSurfacesCreateCommand();
        }

        RuledSurfacesCreateCommand()
            : base(Commands.RuledSurfacesCreateUndoRedo)
        {
            _startInformation = Commands.RuledSurfacesCreateStartInformation;
            _endInformation = Commands.RuledSurfacesCreateEndInformation;
        }
        #endregion

        #region Properties
        public static RuledSurfacesCreateCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Methods

        #region Public
        /// <summary>
        /// A null parameter opens interaction, a string is command-line input, the four-item tuple
        /// comes from TryParseScript, and a GmRuledSurface is stored as given. Any other parameter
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
                processCommandLine(parameter as string);
                return;
            }

            if (parameter is Tuple<string, GmCurve, GmCurve, bool>)
            {
                processScript(parameter);
                return;
            }

            if (parameter is GmRuledSurface)
            {
                addSurface(parameter as GmRuledSurface);
                return;
            }

            throw new NotImplementedException();
        }

        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            // Escape sets this flag while it clears marks, so selection changes raised meanwhile
            // leave the pending pair untouched.
            if (DontReactOnSelectionChange)
                return;

            // Only simple curves are passed on. With one simple and one compound curve selected,
            // only Curve1 gets set.
            processCurves(DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>());
        }
        
        List<GmLineCurve> findCommonParentCurves(GmPoint p1, GmPoint p2)
        {
            IEnumerable<GmCurve> curves1 = p1.ParentCurves;
            IEnumerable<GmCurve> curves2 = p2.ParentCurves;
            List<GmLineCurve> commonCurves = new List<GmLineCurve>();
            foreach (GmCurve curve in curves1)
            {
                if (curves2.Contains(curve) &&
                    curve is GmLineCurve)
                {
                    commonCurves.Add(curve as GmLineCurve);
                }
            }
            return commonCurves;
        }
        
        /// <summary>
        /// Saves both curves under the stamp and checks whether their mesh vertices lie in one
        /// plane. If they do, it closes the boundary with up to two line connectors and builds a
        /// plain surface from it. It returns false when the curves are not planar or surface
        /// creation fails.
        /// </summary>
        bool tryToCreatePlanarSurface(CommandStamp stamp, bool collapse, out GmSurface planarSurface)
        {
            Curve1.SaveToDataCenter(stamp);
            Curve2.SaveToDataCenter(stamp);
            
            planarSurface = null;

            List<CcPoint3d> points = new List<CcPoint3d>(Curve1.CcCurve.CurveMesh.LinesVertices.Count + Curve2.CcCurve.CurveMesh.LinesVertices.Count);
            points.AddRange(Curve1.CcCurve.CurveMesh.LinesVertices);
            points.AddRange(Curve2.CcCurve.CurveMesh.LinesVertices);
            
            // Fast mode is switched on only for the plane fit and switched off right after it.
            CcGlobals.EnableFastMode(CcFastMode.All);
            CcPlane plane = default(CcPlane);
            bool curvesArePlanar = new CcPolyline(points).TryGetPlane(out plane);
            CcGlobals.DisableFastMode();
            if (curvesArePlanar)
            {
                List<GmSimpleCurve> boundaryCurves = new List<GmSimpleCurve>() { Curve1, Curve2 };
                
                // Compares the two ways to pair curve ends. Example: A runs (0,0,0)→(10,0,0) and B
                // runs (0,5,0)→(10,5,0). Then 11+22 = 25+25 = 50 and 12+21 = 125+125 = 250, so the
                // ends are joined start to start and end to end. If B were reversed, the crosswise
                // pairing would win.
                double sqrLength11 = (Curve1.StartPoint.Location - Curve2.StartPoint.Location).SquareLength;
                double sqrLength22 = (Curve1.EndPoint.Location - Curve2.EndPoint.Location).SquareLength;
                double sqrLength12 = (Curve1.StartPoint.Location - Curve2.EndPoint.Location).SquareLength;
                double sqrLength21 = (Curve1.EndPoint.Location - Curve2.StartPoint.Location).SquareLength;
                // A zero crosswise distance means the curves already touch there, so the crosswise
                // branch is used. The != checks then skip a connector wherever both ends are the
                // same point object.
                if (sqrLength11 + sqrLength22 < sqrLength12 + sqrLength21 &&
                    !CcMath.IsZero(sqrLength12) &&
                    !CcMath.IsZero(sqrLength21))
                {
                    if (Curve1.StartPoint != Curve2.StartPoint)
                    {
                        GmLineCurve connCurve1 = new GmLineCurve(Curve1.StartPoint, Curve2.StartPoint);
                        boundaryCurves.Add(connCurve1);
                    }
                    if (Curve1.EndPoint != Curve2.EndPoint)
                    {
                        GmLineCurve connCurve2 = new GmLineCurve(Curve1.EndPoint, Curve2.EndPoint);
                        boundaryCurves.Add(connCurve2);
                    }
                }
                else
                {
                    if (Curve1.StartPoint != Curve2.EndPoint)
                    {
                        GmLineCurve connCurve1 = new GmLineCurve(Curve1.StartPoint, Curve2.EndPoint);
                        boundaryCurves.Add(connCurve1);
                    }
                    if (Curve1.EndPoint != Curve2.StartPoint)
                    {
                        GmLineCurve connCurve2 = new GmLineCurve(Curve1.EndPoint, Curve2.StartPoint);
                        boundaryCurves.Add(connCurve2);
                    }
                }
                
                // The group stays null when collapse is false and is only read under collapse.
                // Because All is true for an empty list, points with no parent curves are left
                // out, along with points used only by compound-curve members.
                EntitiesGroup commonGroup = !collapse ? null : TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.GmPoints.Where(
                        (p) => !p.Layer.IsFrozen && !p.IsLocked && !p.ParentCurves.All((c) => c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                        DataCenter.Instance.GmCurves.Where((c) => !c.Layer.IsFrozen && !c.IsLocked && (!(c is GmSimpleCurve) || (c as GmSimpleCurve).ParentCompoundCurve == null)),
                        DataCenter.Instance.GmSurfaces.Where((s) => !s.Layer.IsFrozen && !s.IsLocked && !s.IsHoleSurface),
                        DataCenter.Instance.GmSolids.Where((ss) => !ss.IsSelected && !ss.Layer.IsFrozen && !ss.IsHoleSolid),
                        DataCenter.Instance.GmInterfaces2d.Where((i) => !i.IsSelected && !i.Layer.IsFrozen),
                        DataCenter.Instance.GmInterfaces3d.Where((i) => !i.IsSelected && !i.Layer.IsFrozen));
                
                // If creation fails, the code below detaches the new connectors from their end
                // points.
                planarSurface = GmSurface.Create(boundaryCurves, null, stamp);
                if (planarSurface != null)
                {
                    DataCenter.Instance.GmSurfaces.Add(planarSurface, stamp != null, stamp);
                    if (collapse)
                    {
                        Dictionary<CcGeometryBase, List<CcGeometryBase>> equivalentGeometryMap;
                        HashSet<CcGeometryBase> touchedGeometry;
                        CcGeometryOrganizer.Collapse(commonGroup.AllCcGeometry, new[] { planarSurface.CcSurface }, out equivalentGeometryMap, out touchedGeometry);

                        List<CcGeometryBase> modifiedEntities = new List<CcGeometryBase>();
                        foreach (List<CcGeometryBase> group in equivalentGeometryMap.Values)
                        {
                            modifiedEntities.AddRange(group);
                        }
                        BrepConverter.ConvertAfterCollapsing(modifiedEntities, touchedGeometry, stamp);
                    }
                    string script = ToScript(new Tuple<GmSurface, bool>(planarSurface, collapse));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    return true;
                }

                // Only curves with Id 0 are touched: the connectors made above, which were never
                // stored. They are removed from their end points' parent-curve lists.
                foreach (GmSimpleCurve c in boundaryCurves.Where((c) => c.Id == 0))
                {
                    c.StartPoint.RemoveParentCurve(c);
                    c.EndPoint.RemoveParentCurve(c);
                }
            }

            return false;
        }

        /// <summary>
        /// A fresh stamp is taken before the pair is checked. A missing pair, or the same curve
        /// twice, returns without any change.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            NewStamp();

            if (Curve1 == null || Curve2 == null || Curve1 == Curve2)
                return;

            // Cleared before each attempt, so the error check inside createSurface does not start
            // with older entries.
            CcMessageLog.ErrorBOData.Clear();
            if (!createSurface(Curve1, Curve2, SurfaceName, Collapse, Stamp))
                return;

            // The pair and name are reset only on success; after a failure the same curves stay
            // pending so the user can retry.
            Curve1 = null;
            Curve2 = null;

            SurfaceName = null;

            SendUndoAdded(this);

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        /// <summary>
        /// With no curve selected, Escape ends the command. Otherwise it only clears the marks and
        /// keeps the command running for a new pick.
        /// </summary>
        public override void Escape()
        {
            if (DataCenter.Instance.SelectedGmCurves.Count() == 0)
            {
                Exit();
                return;
            }

            DontReactOnSelectionChange = true;

            RaiseUnmarkedAll();

            DontReactOnSelectionChange = false;

            RaiseForceToRedraw();
        }

        public override void Exit()
        {
            // The summary message is shown only in interactive use, matching how _newSurfacesCount
            // is counted.
            if (!ActiveState.Scripting)
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newSurfacesCount));

            base.Exit();
        }
        #endregion

        #region Protected

        /// <summary>
        /// Replays one parsed script call under the script execution stamp. Exit runs even when no
        /// surface was made.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            Tuple<string, GmCurve, GmCurve, bool> param = parameter as Tuple<string, GmCurve, GmCurve, bool>;
            string name = param.Item1;

            // Non-simple curves become null through the cast; no surface is created for them.
            GmSimpleCurve curve1 = param.Item2 as GmSimpleCurve;
            GmSimpleCurve curve2 = param.Item3 as GmSimpleCurve;
            if (curve1 != null && curve2 != null)
                createSurface(curve1, curve2, name, param.Item4, ActiveState.StampOfScriptExecuteCommand);
            Exit();
        }

        /// <summary>
        /// Sets up interactive picking and resets the pair, name and counter. It also opens the
        /// settings and collection panels for ruled surfaces.
        /// </summary>
        protected override void startInteraction()
        {
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation,
                string.Format("{0}, {1}", Commands.EnterToConfirm, Commands.EscapeToLeave)));

            // Selection is limited to curves, cannot switch to another entity type, is capped at
            // two items, and must pass the ruled-surface predicate.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;
            ActiveState.SelectPredicate = GmObjectConstants.Curve_RuledSurfaceCreatePredicate;

            Curve1 = null;
            Curve2 = null;

            SurfaceName = null;
            _newSurfacesCount = 0;
            ShowPrompt(_selectTwoCurvesPrompt);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.RuledSurfacesCreate);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Empty input acts as Enter and applies the pending pair. Otherwise the text is read as
        /// curve ids. Example: "12,15" selects curves 12 and 15 and makes them Curve1 and Curve2,
        /// as long as both are simple.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Apply();
                return;
            }

            // The old selection is dropped first, even when the text fails to parse.
            RaiseUnselectAll();

            int[] ids;
            List<GmCurve> curves;
            if (ParserHelper.TryParseArraySeparatedByComma(text, out ids) &&
                FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out curves))
            {
                // If any listed curve fails the predicate, the method returns before selecting
                // anything and without a redraw.
                if (curves.Any((c) => !GmObjectConstants.Curve_RuledSurfaceCreatePredicate(c)))
                    return;

                foreach (GmCurve c in curves)
                    c.Select();

                processCurves(curves.OfType<GmSimpleCurve>());
            }

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Undo and Redo both restore points, curves, surfaces and layers, because one creation can
        /// add or relink all of these.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// The arguments are written in the order curve1, curve2, collapse, name. TryParseScript
        /// reads them back by this position. The ids come from the Curve1 and Curve2 fields, not
        /// from the surface.
        /// </summary>
        public string ToScript(object parameter)
        {
            Tuple<GmSurface, bool> param = parameter as Tuple<GmSurface, bool>;

            if (param != null)
            {
                GmSurface surface = param.Item1;
                bool collapse = param.Item2;

                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { Curve1.Id, Curve2.Id, collapse, surface.Name },
                    new[] { "curve1", "curve2", "collapse", "name" },
                    new bool[4], true, -1, null);

                return ScriptManager.CreateScript(GetType().Name, args, "");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Needs exactly four arguments, and both ids must parse and match stored curves. A null
        /// collapse argument means true and a null name stays null. The tuple is ordered (name,
        /// curve1, curve2, collapse), which is the order processScript reads. The curve types are
        /// not checked here.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 4)
            {
                int id1;
                if (!ParserHelper.TryParse(args[0].ToString(), out id1))
                    return false;
                int id2;
                if (!ParserHelper.TryParse(args[1].ToString(), out id2))
                    return false;
                GmCurve curve1;
                if (!FindHelper.TryFindEntity(id1, DataCenter.Instance.GmCurves, out curve1))
                    return false;
                GmCurve curve2;
                if (!FindHelper.TryFindEntity(id2, DataCenter.Instance.GmCurves, out curve2))
                    return false;
                bool collapse = true;
                if (args[2] != null && !ParserHelper.TryParse(args[2].ToString(), out collapse))
                    return false;
                string name = null;
                if (args[3] != null)
                {
                    name = args[3].ToString();
                }

                result = new Tuple<string, GmCurve, GmCurve, bool>(name, curve1, curve2, collapse);
                return true;
            }
            return false;
        }
        #endregion

        #region Private
        /// <summary>
        /// One curve fills only Curve1 and two fill both, in enumeration order. Zero curves, or
        /// three or more, leave both fields null, so Apply does nothing.
        /// </summary>
        void processCurves(IEnumerable<GmSimpleCurve> curves)
        {
            int curveCount = curves.Count();

            Curve1 = null;
            Curve2 = null;

            if (curveCount == 1)
            {
                Curve1 = curves.ElementAt(0);
            }
            else if (curveCount == 2)
            {
                Curve1 = curves.ElementAt(0);
                Curve2 = curves.ElementAt(1);
            }

            RaiseGeometrySelectionWasChanged();
        }

        void addSurface(GmRuledSurface surface)
        {
            DataCenter.Instance.GmSurfaces.Add(surface, true, null);

            string script = ToScript(new Tuple<GmSurface, bool>(surface, false));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// The edge index is taken to equal vertexIndex1, so the edge at that index must run from
        /// vertex 1 to vertex 2. The edge is swapped for an existing line only when both vertices
        /// are stored (Id &gt; 0) and exactly one common line joins them. The orientation flag is
        /// inverted when that line runs the other way.
        /// </summary>
        void tryToReplaceNewLineSegmentByExisting(CcRuledSurface geometry, int vertexIndex1, int vertexIndex2)
        {
            int edgeIndex = vertexIndex1;
            CcPoint vertex1 = geometry.SurfaceBrep.OuterBoundary.Vertices[vertexIndex1];
            CcPoint vertex2 = geometry.SurfaceBrep.OuterBoundary.Vertices[vertexIndex2];

            if (vertex1.Id > 0 && vertex2.Id > 0)
            {
                GmPoint p1 = DataCenter.Instance.GmPoints[vertex1.Id];
                GmPoint p2 = DataCenter.Instance.GmPoints[vertex2.Id];
                List<GmLineCurve> commonCurves = findCommonParentCurves(p1, p2);
                if (commonCurves.Count == 1 &&
                    commonCurves[0] != null)
                {
                    bool inThatSameDirection = commonCurves[0].CcGeometry.IsGeometricallySameAs(geometry.SurfaceBrep.OuterBoundary.Edges[edgeIndex], false);
                    bool finalOrientation = geometry.SurfaceBrep.OuterBoundary.EdgesOrientations[edgeIndex];
                    if (!inThatSameDirection)
                    {
                        finalOrientation = !finalOrientation;
                    }
                    geometry.ReplaceOuterBoundaryEdge(commonCurves[0].CcSimpleCurve, edgeIndex, finalOrientation);
                }
            }
        }

        /// <summary>
        /// Returns false, with nothing stored, when the library reports errors or no surface
        /// results. On success it stores the surface, optionally collapses it, records the script
        /// line and, outside scripting, counts and reports the new entity.
        /// </summary>
        bool createSurface(GmSimpleCurve curve1, GmSimpleCurve curve2, string surfaceName, bool collapse, CommandStamp stamp)
        {
            Curve1 = curve1;
            Curve2 = curve2;

            // A null stamp skips saving the curves' prior state.
            if (stamp != null)
            {
                Curve1.SaveToDataCenter(stamp);
                Curve2.SaveToDataCenter(stamp);
            }

            // The message log is active only around CcRuledSurface.Create, so the error check that
            // follows sees only problems from this creation.
            CcMessageLog.Active = true;
            CcRuledSurface ruledSurface = CcRuledSurface.Create(Curve1.CcCurve as CcSimpleCurve, Curve2.CcCurve as CcSimpleCurve);
            CcMessageLog.Active = false;

            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                return false;

            EntitiesGroup commonGroup = null;
            if (collapse)
            {
                // Uses the same filters as tryToCreatePlanarSurface: frozen layers, locked items,
                // hole surfaces and solids, selected solids and interfaces, and compound-curve
                // members are excluded.
                commonGroup = TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.GmPoints.Where(
                    (p) => !p.Layer.IsFrozen && !p.IsLocked && !p.ParentCurves.All((c) => c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                    DataCenter.Instance.GmCurves.Where((c) => !c.Layer.IsFrozen && !c.IsLocked && (!(c is GmSimpleCurve) || (c as GmSimpleCurve).ParentCompoundCurve == null)),
                    DataCenter.Instance.GmSurfaces.Where((s) => !s.Layer.IsFrozen && !s.IsLocked && !s.IsHoleSurface),
                    DataCenter.Instance.GmSolids.Where((ss) => !ss.IsSelected && !ss.Layer.IsFrozen && !ss.IsHoleSolid),
                    DataCenter.Instance.GmInterfaces2d.Where((i) => !i.IsSelected && !i.Layer.IsFrozen),
                    DataCenter.Instance.GmInterfaces3d.Where((i) => !i.IsSelected && !i.Layer.IsFrozen));
            }

            // The surface's new edges and points are added with it, before any collapse merges
            // them into existing geometry (a collapse only removes or relinks registered items).
            GmSurface surface;
            // For a planar result, each boundary edge is first detached from the ruled surface and
            // then reused to build an ordinary surface. Only non-planar results become a
            // GmRuledSurface.
            if (ruledSurface.IsPlanar)
            {
                foreach (var s in ruledSurface.SurfaceBrep.OuterBoundary.Edges)
                {
                    s.RemoveParent(ruledSurface);
                }
                
                surface = GmSurface.Create(ruledSurface.SurfaceBrep.OuterBoundary.Edges, surfaceName, stamp, true);
            }
            else
            {
                surface = new GmRuledSurface(ruledSurface, surfaceName, stamp, true);
            }
            
            if (surface == null)
                return false;

            DataCenter.Instance.GmSurfaces.Add(surface, true, stamp);
            if (collapse)
            {
                // While Collapse runs, this handler saves each geometry object just before it is
                // changed, under the current stamp, so undo can restore it. The handler is
                // detached right afterwards.
                CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                Dictionary<CcGeometryBase, List<CcGeometryBase>> equivalentGeometryMap;
                HashSet<CcGeometryBase> touchedGeometry;
                CcGeometryOrganizer.Collapse(commonGroup.AllCcGeometry, new[] { surface.CcSurface }, out equivalentGeometryMap, out touchedGeometry);
                CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;

                // All geometry in the equivalence groups is flattened into one list and passed on
                // for conversion together with the touched set.
                List<CcGeometryBase> modifiedEntities = new List<CcGeometryBase>();
                foreach (List<CcGeometryBase> group in equivalentGeometryMap.Values)
                {
                    modifiedEntities.AddRange(group);
                }
                BrepConverter.ConvertAfterCollapsing(modifiedEntities, touchedGeometry, stamp);
            }

            string script = ToScript(new Tuple<GmSurface, bool>(surface, collapse));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // Scripted runs do not raise the counter or show the success message.
            if (!ActiveState.Scripting)
            {
                _newSurfacesCount++;
                RegularMessages.SuccEntityWasAdded(surface.ToString());
            }

            return true;
        }

        /// <summary>
        /// During scripting, saves go under the script execution stamp; otherwise they go under the
        /// command's own Stamp, the same one Apply passes to createSurface.
        /// </summary>
        void CcGeometryOrganizer_GeometryIsGoingToBeModified(IEnumerable<CcGeometryBase> geometryCollection)
        {
            DataCenter.Instance.SaveCcGeometryObjects(geometryCollection, ActiveState.Scripting ? ActiveState.StampOfScriptExecuteCommand : Stamp);
        }
        #endregion

        #endregion
    }
}
