/*
 * Gathers lists derived from the geometric model's selection, focus and highlight state, and the
 * methods that reset, lock and rebuild that model. The three SelectedOrDependent properties widen
 * the current selection downward, from solids and interfaces to their surfaces, edges and
 * vertices. Clear tears everything down in a fixed order: it frees OpenGL buffers, empties every
 * collection, optionally seeds a fresh layer, drops undo and redo history, and re-attaches
 * collection listeners. CreateRBOs is the rebuild side, walking every entity of the singleton
 * Instance to create its render buffers again.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics.OpenGL;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    // repr. singleton koji nosi podatke o gm objektima i o layer-ima
    public sealed partial class DataCenter : ObservableObject
    {
        #region Properties
        #region Selected, Focused, Highlighted

        #region Selected
        /// <summary>
        /// Points reached from every selected kind, collected in a HashSet so a vertex shared by
        /// several faces or curves appears once. For example, two selected quadrilateral surfaces
        /// sharing one edge give 4 + 4 vertices but only 6 points. Only outer boundary vertices of
        /// solids, surfaces and 3d interface surfaces are gathered, while curves contribute
        /// AllVertices.
        /// </summary>
        public IEnumerable<GmPoint> SelectedOrDependentGmPoints
        {
            get
            {
                var points = new HashSet<GmPoint>();
                foreach (var s in SelectedGmSolids)
                {
                    foreach (var face in s.OuterBoundary.Faces)
                    {
                        foreach (var p in face.OuterBoundary.Vertices)
                        {
                            points.Add(p);
                        }
                    }
                }
                foreach (var s in SelectedGmSurfaces)
                {
                    foreach (var p in s.OuterBoundary.Vertices)
                    {
                        points.Add(p);
                    }
                }
                foreach (var c in SelectedGmCurves)
                {
                    foreach (var p in c.AllVertices)
                    {
                        points.Add(p);
                    }
                }
                foreach (var p in SelectedGmPoints)
                {
                    points.Add(p);
                }
                foreach (var i2 in SelectedGmInterfaces2d)
                {
                    foreach (var p in i2.FirstCurve.AllVertices)
                    {
                        points.Add(p);
                    }
                    foreach (var p in i2.SecondCurve.AllVertices)
                    {
                        points.Add(p);
                    }
                }
                foreach (var i3 in SelectedGmInterfaces3d)
                {
                    foreach (var p in i3.FirstSurface.OuterBoundary.Vertices)
                    {
                        points.Add(p);
                    }
                    foreach (var p in i3.SecondSurface.OuterBoundary.Vertices)
                    {
                        points.Add(p);
                    }
                }

                return points;
            }
        }

        /// <summary>
        /// Same widening as the point set, one level up: solids give the edges of each face,
        /// surfaces their outer boundary edges, and 2d interfaces their two curves directly. The
        /// HashSet removes edges shared between faces.
        /// </summary>
        public IEnumerable<GmCurve> SelectedOrDependentGmCurves
        {
            get
            {
                var curves = new HashSet<GmCurve>();
                foreach (var s in SelectedGmSolids)
                {
                    foreach (var face in s.OuterBoundary.Faces)
                    {
                        foreach (var c in face.OuterBoundary.Edges)
                        {
                            curves.Add(c);
                        }
                    }
                }
                foreach (var s in SelectedGmSurfaces)
                {
                    foreach (var c in s.OuterBoundary.Edges)
                    {
                        curves.Add(c);
                    }
                }
                foreach (var c in SelectedGmCurves)
                {
                    curves.Add(c);
                }
                foreach (var i2 in SelectedGmInterfaces2d)
                {
                    curves.Add(i2.FirstCurve);
                    curves.Add(i2.SecondCurve);
                }
                foreach (var i3 in SelectedGmInterfaces3d)
                {
                    foreach (var c in i3.FirstSurface.OuterBoundary.Edges)
                    {
                        curves.Add(c);
                    }
                    foreach (var c in i3.SecondSurface.OuterBoundary.Edges)
                    {
                        curves.Add(c);
                    }
                }

                return curves;
            }
        }

        /// <summary>
        /// Only solids, surfaces and 3d interfaces can contribute surfaces; selected curves, points
        /// and 2d interfaces add nothing here.
        /// </summary>
        public IEnumerable<GmSurface> SelectedOrDependentGmSurfaces
        {
            get
            {
                var surfaces = new HashSet<GmSurface>();
                foreach (var s in SelectedGmSolids)
                {
                    foreach (var face in s.OuterBoundary.Faces)
                    {
                        surfaces.Add(face);
                    }
                }
                foreach (var s in SelectedGmSurfaces)
                {
                    surfaces.Add(s);
                }
                foreach (var i3 in SelectedGmInterfaces3d)
                {
                    surfaces.Add(i3.FirstSurface);
                    surfaces.Add(i3.SecondSurface);
                }

                return surfaces;
            }
        }

        /// <summary>
        /// Rebuilds all three sets on every read, so it costs three full walks of the selection.
        /// Example: one selected surface whose outer boundary has three vertices and three edges
        /// counts 3 + 3 + 1 = 7. Selected solids and interfaces themselves are not counted, only
        /// what they reach.
        /// </summary>
        public int SelectedDependentGmObjectsCount => SelectedOrDependentGmPoints.Count() + SelectedOrDependentGmCurves.Count() + SelectedOrDependentGmSurfaces.Count();
        #endregion

        #region Focused
        /// <summary>
        /// Each focused and highlighted property is a deferred Where over the backing list, so it
        /// reflects the current flags each time it is enumerated.
        /// </summary>
        public IEnumerable<GmPoint> FocusedGmPoints => _gmPoints.Where(p => p.IsFocused);
        public IEnumerable<GmCurve> FocusedGmCurves => _gmCurves.Where(c => c.IsFocused);
        public IEnumerable<GmSurface> FocusedGmSurfaces => _gmSurfaces.Where(s => s.IsFocused);
        public IEnumerable<GmSolid> FocusedGmSolids => _gmSolids.Where(s => s.IsFocused);
        public IEnumerable<GmInterface2d> FocusedGmInterfaces2d => _gmInterfaces2d.Where(i => i.IsFocused);
        public IEnumerable<GmInterface3d> FocusedGmInterfaces3d => _gmInterfaces3d.Where(i => i.IsFocused);
        /// <summary>
        /// Materialises the six focused lists into one list, always in the order points, curves,
        /// surfaces, solids, 2d interfaces, 3d interfaces.
        /// </summary>
        public IEnumerable<GmObject> FocusedGmObjects
        {
            get
            {
                var result = new List<GmObject>();
                result.AddRange(FocusedGmPoints);
                result.AddRange(FocusedGmCurves);
                result.AddRange(FocusedGmSurfaces);
                result.AddRange(FocusedGmSolids);
                result.AddRange(FocusedGmInterfaces2d);
                result.AddRange(FocusedGmInterfaces3d);
                return result;
            }
        }
        #endregion

        #region Highlighted
        public IEnumerable<GmPoint> HighlightedGmPoints => _gmPoints.Where(p => p.IsHighlighted);
        public IEnumerable<GmCurve> HighlightedGmCurves => _gmCurves.Where(c => c.IsHighlighted);
        public IEnumerable<GmSurface> HighlightedGmSurfaces => _gmSurfaces.Where(s => s.IsHighlighted);
        public IEnumerable<GmSolid> HighlightedGmSolids => _gmSolids.Where(s => s.IsHighlighted);
        public IEnumerable<GmInterface2d> HighlightedGmInterfaces2d => _gmInterfaces2d.Where(i => i.IsHighlighted);
        public IEnumerable<GmInterface3d> HighlightedGmInterfaces3d => _gmInterfaces3d.Where(i => i.IsHighlighted);
        #endregion

        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Resets the model. With deleteRBOs false the OpenGL buffers owned by the entities are
        /// left alone. With createDefaultLayer false the model ends with no layers and
        /// ActiveState.Layer unchanged.
        /// </summary>
        public void Clear(bool createDefaultLayer = true, bool deleteRBOs = true)
        {
            if (deleteRBOs)
            {
                // Buffer ids have to be read from the entities before the collections below are
                // emptied, because after that GetAllEntities no longer reaches them.
                var bufferIds = new List<int>();
                foreach (var gmObject in GetAllEntities().OfType<GmObject>())
                {
                    foreach (var rbo in gmObject.GetAllRBOs())
                    {
                        if (rbo != null)
                        {
                            // Each render object appends its own ids to the shared list through
                            // the ref parameter, so one GL call can free them all.
                            rbo.GetBufferIds(ref bufferIds);
                        }
                    }
                }
                // An empty model skips the GL call entirely.
                if (bufferIds.Count > 0)
                {
                    GL.DeleteBuffers(bufferIds.Count, bufferIds.ToArray());
                }
            }

            // clear all collections
            foreach (IPreprocessorCollection c in _collections)
            {
                // Clearing every registered collection, layers included, happens before the
                // default layer is added, so afterwards Layers holds that single layer.
                c.Clear();
            }

            if (createDefaultLayer)
            {
                // dodati default layer
                var layer = new Layer() { Name = "Layer 1" };
                // The new layer is both flagged active and stored as ActiveState.Layer, so the
                // layer object and the shared state agree.
                layer.IsActive = true;
                Layers.Add(layer);
                ActiveState.Layer = layer;
            }

            // clear undo and redo stacks
            ClearUndoRedo(this, null);

            // Listeners are detached and attached again only after the collections are reset and
            // the default layer is added.
            this.UnregisterCollectionChangedListeners();
            this.RegisterCollectionChangedListeners();
        }

        public void Initialize()
        {
            // Templates are loaded here and not during Clear, so clearing the model keeps them.
            TemplatesManager.LoadAllTemplates();
        }

        public void Lock()
        {
            // Only flips the shared flag; unlike LockAllCollections it raises no event.
            ActiveState.DataCenterLocked = true;
        }

        public void Unlock()
        {
            ActiveState.DataCenterLocked = false;
        }

        /// <summary>
        /// Locks every collection not listed in except, matched with Contains. With no arguments
        /// every collection is locked.
        /// </summary>
        public void LockAllCollections(params IPreprocessorCollection[] except)
        {
            foreach (var coll in _collections)
            {
                if (!except.Contains(coll))
                {
                    coll.IsLocked = true;
                }
            }

            // Raised once after the loop, even when except covered every collection and nothing
            // changed.
            IsLockedCollectionsChanged?.Invoke();
        }

        public void UnlockAllCollections(params IPreprocessorCollection[] except)
        {
            foreach (var coll in _collections)
            {
                if (!except.Contains(coll))
                {
                    coll.IsLocked = false;
                }
            }

            IsLockedCollectionsChanged?.Invoke();
        }

        /// <summary>
        /// Static; it works on the singleton Instance and not on a particular object. Points,
        /// curves and surfaces each get a CreateRBO(false) and a CreateAxiRBO(true) call, while
        /// solids and interfaces only get CreateRBO(false).
        /// </summary>
        public static void CreateRBOs()
        {
            foreach (var point in Instance.GmPoints)
            {
                point.CreateRBO(false);
                point.CreateAxiRBO(true);
            }

            foreach (var curve in Instance.GmCurves)
            {
                curve.CreateRBO(false);
                curve.CreateAxiRBO(true);
                // Simple curves also set up their beam data and render objects, then refresh the
                // beam-invalid render object.
                if (curve is GmSimpleCurve)
                {
                    (curve as GmSimpleCurve).SetupBeamBODataAndRBOs();
                    (curve as GmSimpleCurve).UpdateBeamInvalidRBO();
                }

                if (curve is GmCompoundCurve)
                {
                    var cc = curve as GmCompoundCurve;
                    // Segment vertex and segment curve lists of a compound curve may be null, and
                    // each is skipped in that case. Each segment item gets its own
                    // CreateRBO(false) call.
                    if (cc.SegmentVertices != null)
                    {
                        foreach (var v in cc.SegmentVertices)
                        {
                            v.CreateRBO(false);
                        }
                    }
                    if (cc.SegmentCurves != null)
                    {
                        foreach (var sc in cc.SegmentCurves)
                        {
                            sc.CreateRBO(false);
                        }
                    }
                }
            }

            foreach (var surface in Instance.GmSurfaces)
            {
                surface.CreateRBO(false);
                surface.CreateAxiRBO(true);
            }

            foreach (var solid in Instance.GmSolids)
            {
                solid.CreateRBO(false);
            }

            foreach (var interf2d in Instance.GmInterfaces2d)
            {
                interf2d.CreateRBO(false);
            }

            foreach (var interf3d in Instance.GmInterfaces3d)
            {
                interf3d.CreateRBO(false);
            }
        }
        #endregion
    }
}
