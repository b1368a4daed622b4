/*
 * Moves geometric model objects onto a target layer as a single undoable, scriptable command.
 * DoExecute accepts one of two inputs. The first is a layer with two flags, which takes the
 * current selection and can grow it upward to parent objects and downward to dependent geometry.
 * The second is a layer with an explicit geometry list, as built by TryParseScript when a script
 * is replayed. Both inputs end in the private overload, which records a script line, calls
 * SetLayer on each object along with its hole and background boundaries, and then refreshes the
 * UI. Undo and Redo restore the same DataCenter collections under the stamp, then reset the layers
 * tree and redraw.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Defines the <see cref="GeometryToLayerAddCommand"/> class.
    /// </summary>
    public sealed class GeometryToLayerAddCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Defines the _instance.
        /// </summary>
        private static readonly GeometryToLayerAddCommand _instance;

        /// <summary>
        /// Initializes static members of the <see cref="GeometryToLayerAddCommand"/> class.
        /// </summary>
        static GeometryToLayerAddCommand()
        {
            // The constructor is private, so this static constructor creates the only instance,
            // and callers reach it through Instance.
            _instance = new GeometryToLayerAddCommand();
        }

        /// <summary>
        /// Gets the Instance.
        /// </summary>
        public static GeometryToLayerAddCommand Instance { get { return _instance; } }

        /// <summary>
        /// Prevents a default instance of the <see cref="GeometryToLayerAddCommand"/> class from being created.
        /// </summary>
        private GeometryToLayerAddCommand() : base(string.Empty) { }

        /// <summary>
        /// The DoExecute.
        /// </summary>
        /// <param name="parameter">The parameter<see cref="object"/>.</param>
        protected override void DoExecute(object parameter)
        {
            // In this form Item2 means includeLowerGeometry and Item3 means includeHigherGeometry.
            // The geometry comes from the current selection, and the changes are saved under this
            // command's own stamp.
            if (parameter is Tuple<Layer, bool, bool> positionedTuple)
            {
                addGeometryToLayer(positionedTuple.Item1, positionedTuple.Item2, positionedTuple.Item3);
                return;
            }
            else if (parameter is Tuple<Layer, IEnumerable<GmObject>> geometryTuple)
            {
                // This is the explicit list produced by TryParseScript. It uses
                // ActiveState.StampOfScriptExecuteCommand instead of base.Stamp, which also makes
                // the overload skip SendUndoSaved. Any other parameter type falls through to
                // NotSupportedException.
                addGeometryToLayer(geometryTuple.Item1, geometryTuple.Item2, ActiveState.StampOfScriptExecuteCommand);
                return;
            }
            else throw new NotSupportedException();
        }

        /// <summary>
        /// The EndCommand.
        /// </summary>
        protected override void EndCommand()
        {
            // Adds nothing beyond the base behaviour.
            base.EndCommand();
        }

        /// <summary>
        /// The Undo.
        /// </summary>
        /// <param name="stamp">The stamp<see cref="CommandStamp"/>.</param>
        public override void Undo(CommandStamp stamp)
        {
            // Restores layers, geometry and what SetLayer saves with it (conditions with their load
            // cases, monitors, selections, mesh parameters) under this stamp; then clears the
            // layers tree selection because the selected nodes may now sit in different layers.
            UndoAndLink(stamp, DataCenter.Instance.Layers, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshAdvancedParams);
            // The tree refresh is skipped when no layers view model exists, but the viewport
            // redraw below still runs.
            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// The Redo.
        /// </summary>
        /// <param name="stamp">The stamp<see cref="CommandStamp"/>.</param>
        public override void Redo(CommandStamp stamp)
        {
            // Lists the same collections in the same order as Undo, so redo reapplies exactly what
            // undo rolled back, followed by the same tree reset and redraw.
            RedoAndLink(stamp, DataCenter.Instance.Layers, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks, DataCenter.Instance.AmMonitors, DataCenter.Instance.AmSelections,
                DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshAdvancedParams);
            if (PreWindowManager.Instance.LayersVM != null)
            {
                PreWindowManager.Instance.LayersVM.SelectedNodes.Clear();
                PreWindowManager.Instance.LayersVM.RaiseNeedToReloadTree();
            }
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Accepts only the layer-plus-geometry tuple; the flag form has to be resolved to an
        /// explicit list first. The layer is written by name, then one list per geometry kind in a
        /// fixed order: points, curves, surfaces, solids, interfaces2d, interfaces3d. That order is
        /// the positional order TryParseScript reads back.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<Layer, IEnumerable<GmObject>> geomTuple)
            {
                Layer layer = geomTuple.Item1;
                IEnumerable<GmObject> geometry = geomTuple.Item2;

                string body = ConvertHelper.ToStringSeparatedByComma<object>(new object[] { layer.Name }, new string[] { "layer" }, new bool[1], true, -1, null);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(geometry.OfType<GmPoint>(), "points", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(geometry.OfType<GmCurve>(), "curves", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(geometry.OfType<GmSurface>(), "surfaces", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(geometry.OfType<GmSolid>(), "solids", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(geometry.OfType<GmInterface2d>(), "interfaces2d", true);
                body += ScriptHelper.CreateScriptBodyFromGeometryList(geometry.OfType<GmInterface3d>(), "interfaces3d", true);

                // The script command is named after this type, and the body holds the layer
                // argument and the six lists.
                return ScriptManager.CreateScript(GetType().Name, body, "");
            }
            else throw new NotSupportedException();
        }

        /// <summary>
        /// Expects exactly seven arguments: the layer name followed by the six geometry collections
        /// in ToScript's order. Any other count returns false and leaves result null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 7)
            {
                int index = 0;
                var layerArg = args[index]; index++;

                Layer layer;
                // Looks up the layer by the argument's string form among
                // DataCenter.Instance.Layers. If no layer matches, parsing stops and returns
                // false.
                if (!FindHelper.TryFindEntity(layerArg.ToString(), DataCenter.Instance.Layers, out layer, MessageDisplayType.Box)) return false;

                // The lists start empty, so a null argument adds nothing for that kind. A non-null
                // argument that fails to convert makes the whole parse return false.
                List<GmPoint> points = new List<GmPoint>();
                List<GmCurve> curves = new List<GmCurve>();
                List<GmSurface> surfaces = new List<GmSurface>();
                List<GmSolid> solids = new List<GmSolid>();
                List<GmInterface2d> interfaces2d = new List<GmInterface2d>();
                List<GmInterface3d> interfaces3d = new List<GmInterface3d>();
                var pointArg = args[index]; index++;
                var curveArg = args[index]; index++;
                var surfaceArg = args[index]; index++;
                var solidArg = args[index]; index++;
                var interface2dArg = args[index]; index++;
                var interface3dArg = args[index]; index++;

                if (pointArg != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmPoint>(pointArg, out points)) return false;
                if (curveArg != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmCurve>(curveArg, out curves)) return false;
                if (surfaceArg != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmSurface>(surfaceArg, out surfaces)) return false;
                if (solidArg != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmSolid>(solidArg, out solids)) return false;
                if (interface2dArg != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmInterface2d>(interface2dArg, out interfaces2d)) return false;
                if (interface3dArg != null && !ScriptHelper.TryConvertParameterToGeometryCollection<GmInterface3d>(interface3dArg, out interfaces3d)) return false;

                // Flattens all kinds into one list in script order. The resulting tuple matches
                // DoExecute's second branch, so a replayed script runs through the explicit-list
                // path.
                List<GmObject> geometry = new List<GmObject>();


                geometry.AddRange(points);
                geometry.AddRange(curves);
                geometry.AddRange(surfaces);
                geometry.AddRange(solids);
                geometry.AddRange(interfaces2d);
                geometry.AddRange(interfaces3d);

                result = new Tuple<Layer, IEnumerable<GmObject>>(layer, geometry);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The addGeometryToLayer.
        /// </summary>
        /// <param name="layer">The layer<see cref="Layer"/>.</param>
        /// <param name="includeLowerGeometry">The includeLowerGeometry<see cref="bool"/>.</param>
        /// <param name="includeHigherGeometry">The includeHigherGeometry<see cref="bool"/>.</param>
        private void addGeometryToLayer(Layer layer, bool includeLowerGeometry, bool includeHigherGeometry)
        {
            IEnumerable<GmObject> geometry = null;

            // Picks the geometry from the flags. With (false, false) only the selection is used.
            // With includeHigher set, the selection is expanded upward, and also downward if
            // includeLower is set. With (true, false), SelectedOrDependentGmObjects is used.
            if (!includeLowerGeometry && !includeHigherGeometry)
            {
                // Copying the selection into a HashSet drops any duplicates before the objects are
                // moved.
                geometry = new HashSet<GmObject>(DataCenter.Instance.SelectedGmObjects);
            }
            else if (includeHigherGeometry)
            {
                // Upward walk from each selected point. It adds every parent curve. For
                // GmSimpleCurve it goes further and adds the curve's parent interface, its parent
                // surfaces, those surfaces' interfaces and their parent solids. Other curve types
                // stop at the curve. The set keeps parents shared by several points only once.
                HashSet<GmObject> expandedSelection = new HashSet<GmObject>();
                foreach (var point in DataCenter.Instance.SelectedGmPoints)
                {
                    foreach (var curve in point.ParentCurves)
                    {
                        expandedSelection.Add(curve);
                        if (curve is GmSimpleCurve simpleCurve)
                        {
                            if (simpleCurve.ParentInterface != null) expandedSelection.Add(simpleCurve.ParentInterface);
                            foreach (var surface in simpleCurve.ParentSurfaces)
                            {
                                expandedSelection.Add(surface);
                                if (surface.ParentInterface != null) expandedSelection.Add(surface.ParentInterface);
                                foreach (var solid in surface.ParentSolids)
                                {
                                    expandedSelection.Add(solid);
                                }
                            }
                        }
                    }
                }
                // Selected simple curves add their interface, surfaces, surface interfaces and
                // solids. The curves themselves join the set through the SelectedGmObjects loop
                // below.
                foreach (var curve in DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>())
                {
                    if (curve.ParentInterface != null) expandedSelection.Add(curve.ParentInterface);
                    foreach (var surface in curve.ParentSurfaces)
                    {
                        expandedSelection.Add(surface);
                        if (surface.ParentInterface != null) expandedSelection.Add(surface.ParentInterface);
                        foreach (var solid in surface.ParentSolids)
                        {
                            expandedSelection.Add(solid);
                        }
                    }
                }
                // Selected surfaces add only their parent interface and parent solids.
                foreach (var surface in DataCenter.Instance.SelectedGmSurfaces)
                {
                    if (surface.ParentInterface != null) expandedSelection.Add(surface.ParentInterface);
                    foreach (var solid in surface.ParentSolids)
                    {
                        expandedSelection.Add(solid);
                    }
                }
                // Adds the original selection, so the result is the selection plus all its
                // ancestors found above.
                foreach (var gmObject in DataCenter.Instance.SelectedGmObjects)
                {
                    expandedSelection.Add(gmObject);
                }
                // With both flags set, the expanded set is passed to TopologyExplorer, and its
                // AllGeometry becomes the input. For example, a single selected point yields its
                // curve, surface and solid, plus the geometry TopologyExplorer returns for them.
                if (includeLowerGeometry) geometry = TopologyExplorer.GetCompleteGeometryHiarchy(expandedSelection.OfType<GmPoint>(), expandedSelection.OfType<GmCurve>(), expandedSelection.OfType<GmSurface>(), expandedSelection.OfType<GmSolid>(), expandedSelection.OfType<GmInterface2d>(), expandedSelection.OfType<GmInterface3d>()).AllGeometry;
                else geometry = expandedSelection;
            }
            else
            {
                // Lower-only mode relies on DataCenter's precomputed selected-or-dependent set.
                geometry = DataCenter.Instance.SelectedOrDependentGmObjects;
            }

            // base.Stamp ties every SetLayer change here to this command's undo entry.
            addGeometryToLayer(layer, geometry, base.Stamp);
        }

        /// <summary>
        /// The addGeometryToLayer.
        /// </summary>
        /// <param name="layer">The layer<see cref="Layer"/>.</param>
        /// <param name="geometry">The geometry<see cref="IEnumerable{GmObject}"/>.</param>
        /// <param name="stamp">The stamp<see cref="CommandStamp"/>.</param>
        private void addGeometryToLayer(Layer layer, IEnumerable<GmObject> geometry, CommandStamp stamp)
        {
            // With nothing to move, the method returns before any script line is recorded or any
            // undo is saved.
            if (geometry == null || geometry.Count() == 0) return;

            // The script line is recorded before any object changes. This also happens on the
            // replay path, because DoExecute's second branch calls this same method.
            string script = ToScript(new Tuple<Layer, IEnumerable<GmObject>>(layer, geometry));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);


            foreach (var gmObject in geometry)
            {
                // Per the Undo comment, SetLayer also saves related conditions, monitors,
                // selections and mesh parameters under this stamp.
                gmObject.SetLayer(layer, true, true, stamp);
                // Hole surfaces are not necessarily part of the geometry set. Each one is
                // therefore moved explicitly together with its outer boundary edges and vertices.
                // For example, a plate with one hole moves the hole surface and that hole's
                // boundary curves and points too.
                if (gmObject is GmSurface surface)
                {
                    if (surface.HasHoleSurfaces)
                    {
                        foreach (var holeSurface in surface.HoleSurfaces)
                        {
                            holeSurface.SetLayer(layer, true, true, stamp);
                            foreach (var edge in holeSurface.OuterBoundary.Edges)
                            {
                                edge.SetLayer(layer, true, true, stamp);
                            }
                            foreach (var vertex in holeSurface.OuterBoundary.Vertices)
                            {
                                vertex.SetLayer(layer, true, true, stamp);
                            }
                        }
                    }

                    // A trim surface also moves its background surface with that surface's outer
                    // boundary edges and vertices, so the background stays on the same layer as
                    // the trimmed surface.
                    if (surface is GmTrimSurface trimSurf)
                    {
                        GmSurface backgroundSurface = trimSurf.BackgroundSurface;
                        backgroundSurface.SetLayer(layer, true, true, stamp);
                        foreach (var edge in backgroundSurface.OuterBoundary.Edges)
                        {
                            edge.SetLayer(layer, true, true, stamp);
                        }
                        foreach (var vertex in backgroundSurface.OuterBoundary.Vertices)
                        {
                            vertex.SetLayer(layer, true, true, stamp);
                        }
                    }
                }

                // For each hole solid, this moves the hole solid itself, each face of its outer
                // boundary, and the vertices and edges of each face's outer boundary.
                if (gmObject is GmSolid solid)
                {
                    if (solid.HasHoleSolids)
                    {
                        foreach (var holeSolid in solid.HoleSolids)
                        {
                            holeSolid.SetLayer(layer, true, true, stamp);
                            foreach (var face in holeSolid.OuterBoundary.Faces)
                            {
                                face.SetLayer(layer, true, true, stamp);
                                foreach (var vertex in face.OuterBoundary.Vertices)
                                {
                                    vertex.SetLayer(layer, true, true, stamp);
                                }
                                foreach (var edge in face.OuterBoundary.Edges)
                                {
                                    edge.SetLayer(layer, true, true, stamp);
                                }
                            }
                        }
                    }
                }
            }

            // When the stamp equals the script-execution stamp, SendUndoSaved is not called. Any
            // other stamp, such as base.Stamp from the flag form, does call it.
            if (stamp != ActiveState.StampOfScriptExecuteCommand)
            {
                SendUndoSaved(this);
            }

            if (PreWindowManager.Instance.LayersVM != null)
            {
                // Tooltips are refreshed because they can depend on the layer contents, which have
                // just changed. All viewports are then redrawn whether or not the layers view
                // model exists.
                PreWindowManager.Instance.LayersVM.UpdateAllToolTips();
            }
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
    }
}
