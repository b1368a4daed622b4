/*
 * Decides which geometric-model object kinds and entity data types each space type (3D, 2D,
 * axisymmetric) offers, checks whether points and meshes fit the active space, and supplies
 * predicates that vet entities before geometry actions such as fixing, composing, extruding,
 * trimming or creating interfaces. Most lookups read the space type from PreProject.Instance on
 * every call, so they follow whatever project is current; GetAvailableGmObjectTypes and one
 * IsMeshInSpace overload take the space type as a parameter instead. Each predicate first casts
 * the entity to the kind it expects and returns false on a mismatch, in some cases after breaking
 * into the debugger. It then applies its rules in a fixed order, and the first rule that fails
 * usually logs an error through MessageLoggingCenter before returning false. The lookup methods
 * return the shared static arrays themselves, so every caller sees the same array instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System.Diagnostics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Has no fields except readonly arrays, and the checks below read project, selection and
    /// cursor state held elsewhere rather than keeping state of their own.
    /// </summary>
    public static class GmObjectConstants
    {
        /// <summary>
        /// Index order within these arrays may drive the order in which object kinds are listed.
        /// Keep point, curve, surface and solid in that sequence, then the interface kinds.
        /// </summary>
        public static readonly GmObjectType[] GmObjectTypes_3d = new GmObjectType[]
        {
            GmObjectType.Point,
            GmObjectType.Curve,
            GmObjectType.Surface,
            GmObjectType.Solid,
            GmObjectType.Interface2d,
            GmObjectType.Interface3d,
        };

        /// <summary>
        /// Shared by the 2D and axisymmetric spaces. It leaves out Solid and Interface3d, which
        /// matches GetAvailableGmSolidTypes and GetAvailableGmInterface3dTypes returning null for
        /// those spaces.
        /// </summary>
        public static readonly GmObjectType[] GmObjectTypes_2d_Axisymmetric = new GmObjectType[]
        {
            GmObjectType.Point,
            GmObjectType.Curve,
            GmObjectType.Surface,
            GmObjectType.Interface2d,
        };

        /// <summary>
        /// A single entry that GetAvailableGmPointTypes returns for all three supported spaces.
        /// </summary>
        public static readonly EntityDataTypes[] GmPointTypes_2d_3d_Axisymmetric = new EntityDataTypes[]
        {
            EntityDataTypes.GmPoint,
        };

        /// <summary>
        /// The base GmCurve type comes first, followed by the concrete curve kinds. The same list
        /// serves every supported space.
        /// </summary>
        public static readonly EntityDataTypes[] GmCurveTypes_2d_3d_Axisymmetric = new EntityDataTypes[]
        {
            EntityDataTypes.GmCurve,
            EntityDataTypes.GmLineCurve,
            EntityDataTypes.GmCircleCurve,
            EntityDataTypes.GmCircularArcCurve,
            EntityDataTypes.GmEllipseCurve,
            EntityDataTypes.GmEllipticArcCurve,
            EntityDataTypes.GmRoundedPolylineCurve,
            EntityDataTypes.GmPolyCurve,
            EntityDataTypes.GmNurbsCurve,
            EntityDataTypes.GmPolylineCurve,
        };

        /// <summary>
        /// Holds the same entries as GmSurfaceTypes_3d, but as a separate array, so editing one
        /// leaves the other unchanged.
        /// </summary>
        public static readonly EntityDataTypes[] GmSurfaceTypes_2d_Axisymmetric = new EntityDataTypes[]
        {
            EntityDataTypes.GmSurface,
            EntityDataTypes.GmCircularSurface,
            EntityDataTypes.GmEllipticSurface,
            EntityDataTypes.GmExtrudedSurface,
            EntityDataTypes.GmNurbsSurface,
            EntityDataTypes.GmPlanarSurface,
            EntityDataTypes.GmPolygonalSurface,
            EntityDataTypes.GmRectangularSurface,
            EntityDataTypes.GmRegularPolygonalSurface,
            EntityDataTypes.GmRevolvedSurface,
            EntityDataTypes.GmRuledSurface,
            EntityDataTypes.GmTrimSurface,
            EntityDataTypes.GmHoleSurface,
        };

        public static readonly EntityDataTypes[] GmSurfaceTypes_3d = new EntityDataTypes[]
        {
            EntityDataTypes.GmSurface,
            EntityDataTypes.GmCircularSurface,
            EntityDataTypes.GmEllipticSurface,
            EntityDataTypes.GmExtrudedSurface,
            EntityDataTypes.GmNurbsSurface,
            EntityDataTypes.GmPlanarSurface,
            EntityDataTypes.GmPolygonalSurface,
            EntityDataTypes.GmRectangularSurface,
            EntityDataTypes.GmRegularPolygonalSurface,
            EntityDataTypes.GmRevolvedSurface,
            EntityDataTypes.GmRuledSurface,
            EntityDataTypes.GmTrimSurface,
            EntityDataTypes.GmHoleSurface,
        };

        /// <summary>
        /// Solid kinds exist only in 3D. GetAvailableGmSolidTypes returns this array for Atena3D
        /// and null for the two planar spaces.
        /// </summary>
        public static readonly EntityDataTypes[] GmSolidTypes_3d = new EntityDataTypes[]
        {
            EntityDataTypes.GmSolid,
            EntityDataTypes.GmBlockSolid,
            EntityDataTypes.GmFacetedBrepSolid,
            EntityDataTypes.GmMacroElementSolid,
            EntityDataTypes.GmGeneralBrepSolid,
            EntityDataTypes.GmExtrudedSolid,
            EntityDataTypes.GmRevolvedSolid,
            EntityDataTypes.GmRuledSolid,
        };

        /// <summary>
        /// One 2D interface kind, offered in every supported space.
        /// </summary>
        public static readonly EntityDataTypes[] GmInterface2dTypes_2d_3d_Axisymmetric = new EntityDataTypes[]
        {
            EntityDataTypes.GmInterface2d,
        };

        /// <summary>
        /// The 3D interface kind, offered only for Atena3D.
        /// </summary>
        public static readonly EntityDataTypes[] GmInterface3dTypes_3d = new EntityDataTypes[]
        {
            EntityDataTypes.GmInterface3d,
        };

        #region Available GmObject types

        /// <summary>
        /// The two 2D spaces share one list, which has no solids nor 3D interfaces. Any other space
        /// type throws.
        /// </summary>
        public static GmObjectType[] GetAvailableGmObjectTypes(SpaceType spaceType)
        {
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return GmObjectTypes_3d;
                case SpaceType.Axisymmetric:
                case SpaceType.Atena2D:
                    return GmObjectTypes_2d_Axisymmetric;
                default:
                    // Reached for any SpaceType other than the three handled above.
                    throw new NotImplementedException();
            }
        }

        public static EntityDataTypes[] GetAvailableGmPointTypes()
        {
            // The space type comes from the project singleton, so a project must be loaded before
            // this is called.
            SpaceType spaceType = PreProject.Instance.SpaceType;

            // All three supported spaces get the same list. The condition only exists to reject
            // any other space value.
            if (spaceType == SpaceType.Atena3D ||
                spaceType == SpaceType.Atena2D ||
                spaceType == SpaceType.Axisymmetric)
            {
                return GmPointTypes_2d_3d_Axisymmetric;
            }

            throw new NotImplementedException();
        }

        public static EntityDataTypes[] GetAvailableGmCurveTypes()
        {
            SpaceType spaceType = PreProject.Instance.SpaceType;

            if (spaceType == SpaceType.Atena3D ||
                spaceType == SpaceType.Atena2D ||
                spaceType == SpaceType.Axisymmetric)
            {
                return GmCurveTypes_2d_3d_Axisymmetric;
            }

            throw new NotImplementedException();
        }

        public static EntityDataTypes[] GetAvailableGmSurfaceTypes()
        {
            // 3D and the planar spaces return different arrays that currently have identical
            // contents.
            SpaceType spaceType = PreProject.Instance.SpaceType;
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return GmSurfaceTypes_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    return GmSurfaceTypes_2d_Axisymmetric;
                default:
                    throw new NotImplementedException();
            }
        }

        public static EntityDataTypes[] GetAvailableGmSolidTypes()
        {
            SpaceType spaceType = PreProject.Instance.SpaceType;
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return GmSolidTypes_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    // Returns null rather than an empty array, so callers must test for null
                    // before iterating.
                    return null;
                default:
                    throw new NotImplementedException();
            }
        }


        public static EntityDataTypes[] GetAvailableGmInterface2dTypes()
        {
            SpaceType spaceType = PreProject.Instance.SpaceType;

            if (spaceType == SpaceType.Atena3D ||
                spaceType == SpaceType.Atena2D ||
                spaceType == SpaceType.Axisymmetric)
            {
                // The same one-entry array is returned whatever the supported space.
                return GmInterface2dTypes_2d_3d_Axisymmetric;
            }

            throw new NotImplementedException();
        }

        public static EntityDataTypes[] GetAvailableGmInterface3dTypes()
        {
            SpaceType spaceType = PreProject.Instance.SpaceType;
            switch (spaceType)
            {
                case SpaceType.Atena3D:
                    return GmInterface3dTypes_3d;
                case SpaceType.Atena2D:
                case SpaceType.Axisymmetric:
                    // As with solids, the planar spaces yield null, not an empty array.
                    return null;
                default:
                    throw new NotImplementedException();
            }
        }

        #endregion

        #region Space type

        /// <summary>
        /// True only in the axisymmetric space. This matches the X &gt;= 0 rule enforced by
        /// IsPointInSpace and IsMeshInSpace.
        /// </summary>
        public static bool CanAcceptOnlyNotNegativeCoordinates()
        {
            SpaceType spaceType = PreProject.Instance.SpaceType;
            if (spaceType == SpaceType.Axisymmetric)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null mesh returns false, and in 3D any mesh fits. In the two planar spaces the
        /// bounding box must lie in the Z = 0 plane within PlanarityTolerance. The axisymmetric
        /// space also requires Min.X &gt;= -ZeroTolerance. An error is logged only when reportError
        /// is true and the cursor is not interacting, but false is returned either way. Any other
        /// space type falls through to true.
        /// </summary>
        public static bool IsMeshInSpace(CcMesh mesh, SpaceType spaceType, bool reportError = true)
        {
            if (mesh == null)
            {
                return false;
            }

            if (spaceType == SpaceType.Atena3D)
            {
                return true;
            }
            else if (spaceType == SpaceType.Atena2D || spaceType == SpaceType.Axisymmetric)
            {
                // Testing only the box extremes is enough, because if both Min.Z and Max.Z are
                // near zero then every vertex is as well.
                CcBoundingBox bb = mesh.BoundingBox;

                bool inSpace = true;

                // Both ends are tested separately. For example, a box spanning Z from 0 to 0.5
                // fails on Max.Z even though Min.Z is zero.
                if (!CcMath.IsZero(bb.Min.Z, CcSettings.PlanarityTolerance) ||
                    !CcMath.IsZero(bb.Max.Z, CcSettings.PlanarityTolerance))
                {
                    inSpace = false;
                }

                if (spaceType == SpaceType.Axisymmetric)
                {
                    // A slightly negative X within ZeroTolerance still passes, so round-off just
                    // left of the axis is accepted.
                    if (bb.Min.X < -CcSettings.ZeroTolerance)
                    {
                        inSpace = false;
                    }
                }

                if (!inSpace)
                {
                    // The message is suppressed during cursor interaction, presumably to avoid
                    // flooding the log while the pointer moves, but the mesh is still rejected.
                    if (reportError && !ActiveState.CursorInteracting)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Mesh with bounding box: {0} cannot be in space {1}", bb.ToString(), spaceType.ToString()));
                    }
                    return false;
                }
            }

            // Also reached for a space type other than the three named, which counts as in space.
            return true;
        }

        /// <summary>
        /// Uses the project's current space type and the default reportError of true, so failures
        /// are logged unless the cursor is interacting.
        /// </summary>
        public static bool IsMeshInSpace(CcMesh mesh)
        {
            SpaceType spaceType = PreProject.Instance.SpaceType;

            return IsMeshInSpace(mesh, spaceType);
        }

        /// <summary>
        /// Unlike the mesh check, X has no tolerance here. In the axisymmetric space any X below
        /// 0.0, even -1e-12, is rejected, while Z is still compared against PlanarityTolerance. Any
        /// space type other than the three named returns true.
        /// </summary>
        public static bool IsPointInSpace(CcPoint3d point)
        {
            SpaceType spaceType = PreProject.Instance.SpaceType;
            if (spaceType == SpaceType.Atena3D)
            {
                return true;
            }
            else if (spaceType == SpaceType.Atena2D || spaceType == SpaceType.Axisymmetric)
            {
                bool inSpace = true;

                if (!CcMath.IsZero(point.Z, CcSettings.PlanarityTolerance))
                {
                    inSpace = false;
                }

                if (spaceType == SpaceType.Axisymmetric)
                {
                    if (point.X < 0.0)
                    {
                        inSpace = false;
                    }
                }

                // No message is logged while the cursor is interacting, but the negative result
                // is still returned.
                if (!inSpace)
                {
                    if (!ActiveState.CursorInteracting)
                    {
                        // G4 formatting shows each coordinate with about four significant digits.
                        MessageLoggingCenter.Instance.ErrorMessage(string.Format("Point: ({0:G4}, {1:G4}, {2:G4}) cannot be in space {3}", point.X, point.Y, point.Z, spaceType));
                    }
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region GmObject resolve action predicates

        /// <summary>
        /// Like every predicate below, this is an expression-bodied property, so each read creates
        /// a new delegate. A curve is rejected when either end point is selected, because the
        /// message treats those selected points as ones that cannot be fixed to this parent curve.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_PointsFixPredicate => (e) =>
        {
            GmCurve curve = e as GmCurve;
            if (curve == null)
            {
                // A non-curve entity breaks into the debugger and then returns false without
                // logging a message.
                Debugger.Break();
                return false;
            }

            if (curve.StartPoint.IsSelected || curve.EndPoint.IsSelected)
            {
                string arePoints;
                if (curve.StartPoint.IsSelected && curve.EndPoint.IsSelected)
                {
                    // The suffix builds the plural or singular form. For example, points 3 and 7
                    // on curve 12 give "Points 3, 7 cannot be fixed to a parent curve 12.", and
                    // only point 3 gives "Point 3 ...".
                    arePoints = "s " + curve.StartPoint.Id + ", " + curve.EndPoint.Id;
                }
                else
                {
                    arePoints = " " + (curve.StartPoint.IsSelected ? curve.StartPoint.Id.ToString() : curve.EndPoint.Id.ToString());
                }
                string msg = string.Format("Point{0} cannot be fixed to a parent curve {1}.", arePoints, e.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Only compound curves are refused as ruled-surface edges. Every other curve passes.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_RuledSurfaceCreatePredicate => (e) =>
        {
            GmCurve curve = e as GmCurve;
            if (curve == null)
            {
                Debugger.Break();
                return false;
            }
            if (curve is GmCompoundCurve)
            {
                string msg = string.Format("Curve {0} cannot be used as a ruled surface edge, because it is a compound curve.", e.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            return true;
        };

        /// <summary>
        /// The checks run in order: compound curves, then curves whose element geometry is beam 1D,
        /// truss or cable, then curves carrying a condition whose SubjectType is Curve. Only the
        /// first failure is logged.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_BrepSurfaceCreatePredicate => (e) =>
        {
            GmCurve curve = e as GmCurve;
            if (curve == null)
            {
                Debugger.Break();
                return false;
            }
            if (curve is GmCompoundCurve)
            {
                string msg = string.Format("Curve {0} cannot be used as a surface edge, because it is a compound curve.", e.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            // Curves without an element type skip the geometry check and go on to the condition
            // check.
            if (curve.ElementType != null)
            {
                if (curve.ElementType.Geometry is GeometryBeam1D || curve.ElementType.Geometry is GeometryTruss || curve.ElementType.Geometry is GeometryCable)
                {
                    string msg = string.Format("Curve {0} cannot be used as a surface edge, because it has assigned a beam 1D or a reinforcing type.", e.Id);
                    MessageLoggingCenter.Instance.ErrorMessage(msg);
                    return false;
                }
            }
            // AmConditions is enumerated here, so it must not be null for any curve passed in.
            if (curve.AmConditions.Any(ac => ac.SubjectType == ConditionSubject.Curve))
            {
                string msg = string.Format("Curve {0} cannot be used as a surface edge, because it has assigned a boundary condition assignable only on reinforcements.", e.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Any curve that is not a GmSimpleCurve passes, so compound curves can be decomposed.
        /// Simple curves are refused with a message.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_DecomposePredicate => (e) =>
        {
            GmCurve curve = e as GmCurve;
            if (curve == null)
            {
                Debugger.Break();
                return false;
            }
            if (curve is GmSimpleCurve)
            {
                string msg = string.Format("Curve {0} cannot be decomposed, because it is a simple curve.", e.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            return true;
        };

        /// <summary>
        /// A non-curve returns false silently, with no debugger break. Compound curves always pass.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_SubdividePredicate => (e) =>
        {
            if (!(e is GmCurve))
            {
                return false;
            }

            GmSimpleCurve sc = e as GmSimpleCurve;

            if (sc != null)
            {
                // A simple curve that belongs to an interface is refused, unless
                // ActiveState.Importing is set, in which case it passes.
                if (sc.ParentInterface != null && !ActiveState.Importing)
                {
                    string msg = string.Format("Curve {0} cannot be subdivided because it is a part of an interface {1}.", sc.Id, sc.ParentInterface.Id);
                    MessageLoggingCenter.Instance.ErrorMessage(msg);
                    return false;
                }
            }

            return true;
        };

        /// <summary>
        /// A non-simple curve fails silently. A simple curve needs all three of the following: an
        /// element type, beam 1D geometry and a beam vector. A failure in any of them gives the
        /// same message.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_Beam1dPredicate => (e) =>
        {
            GmSimpleCurve curve = e as GmSimpleCurve;
            if (curve == null)
            {
                return false; // no message for this
            }
            if (curve.ElementType == null || !(curve.ElementType.Geometry is GeometryBeam1D) || !curve.HasBeamVector)
            {
                string msg = string.Format("Curve {0} has not assigned a beam 1D.", curve.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Vets one curve for composing into a polycurve. In order, it refuses compound curves,
        /// then curves that already belong to a surface or an interface, or that carry a spring
        /// type, conditions, monitors or any of the four FE mesh parameter sets. Only the first
        /// failing check is logged.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_ComposePredicate => (obj) =>
        {
            GmCurve gmObject = obj as GmCurve;
            if (gmObject == null)
            {
                Debugger.Break();
                return false;
            }
            if (gmObject is GmCompoundCurve)
            {
                string msg = string.Format("Curve {0} cannot be used to create a polycurve, because it is already a polycurve.", gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            // The checks below assume that every GmCurve that is not compound is a GmSimpleCurve.
            GmSimpleCurve gmSimpleCurve = gmObject as GmSimpleCurve;
            if (gmSimpleCurve.ParentSurfaces.Count() > 0)
            {
                string msg = string.Format("Curve {0} cannot be used to create a polycurve, because it is already a part of a surface.", gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            if (gmSimpleCurve.ParentInterface != null)
            {
                string msg = string.Format("Curve {0} cannot be used to create a polycurve, because it is already a part of an interface.", gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            if (gmSimpleCurve.SpringType != null)
            {
                string msg = string.Format("Curve {0} cannot be used to create a polycurve, because it has assigned a spring type.", gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            if (gmObject.AmConditions.Count() > 0)
            {
                string msg = string.Format("Curve {0} cannot be used to create a polycurve, because it has assigned a boundary condition.", gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            if (gmObject.AmMonitors.Count() > 0)
            {
                string msg = string.Format("Curve {0} cannot be used to create a polycurve, because it has assigned a monitor.", gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            // Any single non-null parameter set blocks composing, for example a size setting
            // alone.
            if (gmObject.FEMeshAdvancedParams != null ||
                gmObject.FEMeshExtrusionParams != null ||
                gmObject.FEMeshSizeParams != null ||
                gmObject.FEMeshTypeParams != null)
            {
                string msg = string.Format("Curve {0} cannot be used to create a polycurve, because it has assigned a FE mesh parameters.", gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Set-level check for composing. All simple curves in the selection must share one element
        /// type, compared pairwise with !=. Non-simple entries are dropped by OfType, and an empty
        /// or single-curve set passes. For example, with element types A, A, B, the pair (0,1)
        /// passes and the pair (0,2) fails, so the message names the first and third curves.
        /// </summary>
        public static Predicate<IEnumerable<IProjectEntity>> Curves_ComposePredicate => (obj) =>
        {
            List<GmSimpleCurve> gmObjects = obj.OfType<GmSimpleCurve>().ToList();

            if (gmObjects == null)
            {
                Debugger.Break();
                return false;
            }

            for (int i = 0; i < gmObjects.Count; i++)
            {
                for (int j = i + 1; j < gmObjects.Count; j++)
                {
                    if (gmObjects[i].ElementType != gmObjects[j].ElementType)
                    {
                        string msg = string.Format("Curves {0} and {1} cannot be used to create a polycurve, because they have a different element type.", gmObjects[i].Id, gmObjects[j].Id);
                        MessageLoggingCenter.Instance.ErrorMessage(msg);
                        return false;
                    }
                }
            }

            return true;
        };

        /// <summary>
        /// Uses the first selected surface from DataCenter. A simple curve is refused if it is
        /// already an edge of that surface's outer boundary or of any of its holes' outer
        /// boundaries. When no surface is selected, every simple curve passes, and non-simple
        /// entities fail silently.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_HoleCurvePredicate => (e) =>
        {
            GmSimpleCurve simpleCurve = e as GmSimpleCurve;
            if (simpleCurve == null)
            {
                return false;
            }

            GmSurface selSurface = DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault();
            if (selSurface != null)
            {
                if (selSurface.OuterBoundary.Edges.Contains(simpleCurve) ||
                   (selSurface.HoleSurfaces != null && selSurface.HoleSurfaces.Any(h => h.OuterBoundary.Edges.Contains(simpleCurve))))
                {
                    // This rejection is reported as an Information cursor message rather than a
                    // logged error.
                    ActiveState.CursorMessage = new Tuple<MessageType, string>(MessageType.Information, string.Format("Curve {0} cannot be used to trim or create hole, because is already part of a selected surface.", simpleCurve.Id));
                    return false;
                }
            }

            return true;
        };

        /// <summary>
        /// The logic is inverted compared with most of the predicates above. Anything that is not a
        /// compound curve passes, including non-curve entities, and only poly-curves are logged and
        /// refused.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_Extrusion => (e) =>
        {
            GmCompoundCurve gmObject = e as GmCompoundCurve;

            if (gmObject == null)
            {
                return true; // no message for this
            }

            MessageLoggingCenter.Instance.ErrorMessage(string.Format("Poly-curve {0} cannot be extruded.", gmObject.Id));

            return false;
        };

        /// <summary>
        /// Mirrors Curve_Extrusion for revolving: only compound curves are refused.
        /// </summary>
        public static Predicate<IProjectEntity> Curve_Revolve => (e) =>
        {
            GmCompoundCurve gmObject = e as GmCompoundCurve;

            if (gmObject == null)
            {
                return true; // no message for this
            }

            MessageLoggingCenter.Instance.ErrorMessage(string.Format("Poly-curve {0} cannot be revolved.", gmObject.Id));

            return false;
        };

        /// <summary>
        /// A surface is refused when any edge of its outer boundary is selected. Edges of holes are
        /// not examined.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_CurvesFixPredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                Debugger.Break();
                return false;
            }

            if (surface.OuterBoundary.Edges.Any(ed => ed.IsSelected))
            {
                // The ids of all selected outer edges are joined with ConvertHelper, so a single
                // message lists every offending curve, such as edges 4 and 9 on surface 2.
                string fixedIds = ConvertHelper.ToStringSeparatedByComma(
                    surface.OuterBoundary.Edges.Where(ed => ed.IsSelected).Select(ed => ed.Id).ToArray());

                string msg = string.Format("Curve(s) {0} cannot be fixed to a parent surface {1}.", fixedIds, surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true; // fixing respected
        };

        /// <summary>
        /// The same rule as Surface_CurvesFixPredicate, but applied to the outer boundary's
        /// vertices instead of its edges.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_PointsFixPredicate => (e) =>
        {
            GmSurface gmObject = e as GmSurface;

            if (gmObject == null)
            {
                Debugger.Break();
                return false;
            }

            if (gmObject.OuterBoundary.Vertices.Any(ed => ed.IsSelected))
            {
                string fixedIds = ConvertHelper.ToStringSeparatedByComma(
                    gmObject.OuterBoundary.Vertices.Where(v => v.IsSelected).Select(ed => ed.Id).ToArray());

                string msg = string.Format("Point(s) {0} cannot be fixed to a parent surface {1}.", fixedIds, gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Refuses surfaces with shell 2D geometry, tested by the runtime type of Geometry. A
        /// surface without an element type passes.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_BrepSolidCreatePredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                Debugger.Break();
                return false;
            }

            if (surface.ElementType != null && surface.ElementType.Geometry is GeometryShell2D)
            {
                string msg = string.Format("Surface {0} cannot be used for a solid boundary, because it has assigned a shell 2D {1}.", e.Id, surface.ElementType.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// The same rule for ruled solids, but tested through the GeometryType enum, which requires
        /// Geometry to be non-null whenever ElementType is set.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_RuledSolidCreatePredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                Debugger.Break();
                return false;
            }

            if (surface.ElementType != null && surface.ElementType.Geometry.GeometryType == ElementGeometryType.GeometryShell2D)
            {
                string msg = string.Format("Surface {0} cannot be used as a ruled solid surface, because it has assigned a shell 2D {1}.", e.Id, surface.ElementType.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// A non-surface fails silently. A surface passes only with an element type, shell 2D
        /// geometry and a shell vector, and all three failures share one message.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_Shell2dPredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                return false; // no message 
            }

            if (surface.ElementType == null || !(surface.ElementType.Geometry is GeometryShell2D) || !surface.HasShellVector)
            {
                string msg = string.Format("Surface {0} has not assigned a shell 2D.", surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Passes when at least one parent solid reports shell properties. A surface with no parent
        /// solids fails.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_Shell3dTopSurfacePredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                return false; // no message 
            }

            if (surface.ParentSolids.Count(s => s.HasShellProperties) == 0)
            {
                string msg = string.Format("Surface {0} is not a part of a solid with an assigned shell 3D.", surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// The checks run in order. A surface already marked as the beam top surface is refused,
        /// and the surface must belong to at least one highlighted solid. If any such solid has no
        /// top surface yet, the surface passes. Otherwise it must share an edge with a top surface
        /// of one of those solids. For example, if face F shares curve 5 with the top face T, F
        /// passes, while a face opposite T with no common edge fails.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_Beam3dFrontSurfacePredicate => (e) =>
        {
            GmSurface selectedSurface = e as GmSurface;
            if (selectedSurface == null)
            {
                return false; // no message 
            }

            if (selectedSurface.IsSelectedBeamTopSurface)
            {
                string msg = string.Format("Surface {0} is already a top surface.", selectedSurface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            // This is a lazy query, so Count() and each foreach below re-evaluate it against the
            // current highlight flags.
            IEnumerable<GmSolid> solids = selectedSurface.ParentSolids.Where(s => s.IsHighlighted);

            if (solids.Count() == 0)
            {
                string msg = string.Format("Surface {0} is not a part of selected solid with an assigned beam 3d.", selectedSurface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            foreach (GmSolid solid in solids)
            {
                if (solid.OuterBoundary.Faces.FirstOrDefault(s => s.IsSelectedBeamTopSurface) == null)
                {
                    return true;
                }
            }

            foreach (GmSolid solid in solids)
            {
                foreach (GmSurface ruledSolidSurface in solid.OuterBoundary.Faces)
                {
                    if (ruledSolidSurface.IsSelectedBeamTopSurface)
                    {
                        // The foreach casts each edge to GmSimpleCurve, and edges are matched by
                        // the == operator, which finds a shared curve object.
                        foreach (GmSimpleCurve surfaceEdges1 in ruledSolidSurface.OuterBoundary.Edges)
                        {
                            foreach (GmSimpleCurve surfaceEdges2 in selectedSurface.OuterBoundary.Edges)
                            {
                                if (surfaceEdges1 == surfaceEdges2)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            string msg2 = string.Format("Surface {0} has not a shared edge with a top surface.", selectedSurface.Id);
            MessageLoggingCenter.Instance.ErrorMessage(msg2);
            return false;
        };

        /// <summary>
        /// Mirrors Surface_Beam3dFrontSurfacePredicate with the roles swapped: a surface already
        /// marked as front is refused, and an adjacent surface must share an edge with an existing
        /// front surface.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_Beam3dTopSurfacePredicate => (e) =>
        {
            GmSurface selectedSurface = e as GmSurface;
            if (selectedSurface == null)
            {
                return false;
            }

            if (selectedSurface.IsSelectedBeamFrontSurface)
            {
                string msg = string.Format("Surface {0} is already a front surface.", selectedSurface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            IEnumerable<GmSolid> solids = selectedSurface.ParentSolids.Where(s => s.IsHighlighted);

            if (solids.Count() == 0)
            {
                string msg = string.Format("Surface {0} is not a part of solid with a beam 3d.", selectedSurface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            foreach (GmSolid solid in solids)
            {
                if (solid.OuterBoundary.Faces.FirstOrDefault(s => s.IsSelectedBeamFrontSurface) == null)
                {
                    return true;
                }
            }

            foreach (GmSolid solid in solids)
            {
                foreach (GmSurface ruledSolidSurface in solid.OuterBoundary.Faces)
                {
                    if (ruledSolidSurface.IsSelectedBeamFrontSurface)
                    {
                        foreach (GmSimpleCurve surfaceEdges1 in ruledSolidSurface.OuterBoundary.Edges)
                        {
                            foreach (GmSimpleCurve surfaceEdges2 in selectedSurface.OuterBoundary.Edges)
                            {
                                if (surfaceEdges1 == surfaceEdges2)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            string msg2 = string.Format("Surface {0} has not a shared edge with a front surface.", selectedSurface.Id);
            MessageLoggingCenter.Instance.ErrorMessage(msg2);
            return false;
        };

        /// <summary>
        /// Only surfaces that belong to no solid and are not planar pass. The solid check runs
        /// first, so a planar surface inside a solid reports the solid message.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_TrimSubjectSurfacePredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                return false; // no message 
            }

            if (surface.ParentSolids.Count() > 0)
            {
                string msg = string.Format("Surface Id = {0} cannot be trimmed, because it is a part of a solid.", surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            if (surface.IsPlanar)
            {
                string msg = string.Format("Surface Id = {0} cannot be trimmed, because it is planar.", surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Refuses only surfaces that are part of a solid. Planar surfaces pass, unlike in
        /// Surface_TrimSubjectSurfacePredicate.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_HoleSubjectSurfacePredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                return false;
            }

            if (surface.ParentSolids.Count() > 0)
            {
                string msg = string.Format("Surface Id = {0} cannot be trimmed, because it is a part of a solid.", surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Refuses surfaces inside a solid, and also surfaces already selected. Because selection
        /// marks the surfaces chosen as holes, picking the same surface twice is refused.
        /// </summary>
        public static Predicate<IProjectEntity> Surface_HoleSurfacesPredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                return false; // no message 
            }

            if (surface.ParentSolids.Count() > 0)
            {
                string msg = string.Format("Surface Id = {0} cannot be a hole, because is part of solid.", surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            if (surface.IsSelected)
            {
                string msg = string.Format("Surface Id = {0} has been already chosen to create a hole.", surface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        public static Predicate<IProjectEntity> Solid_PointsFixPredicate => (e) =>
        {
            GmSolid gmObject = e as GmSolid;

            if (gmObject == null)
            {
                Debugger.Break();
                return false;
            }

            // CcBoundaryType.All gathers points from the whole solid into a HashSet, so each
            // selected point is listed only once in the message.
            HashSet<GmPoint> allPoints = gmObject.GetAllPoints(CcBoundaryType.All);
            if (allPoints.Any(p => p.IsSelected))
            {
                string fixedIds = ConvertHelper.ToStringSeparatedByComma(
                    allPoints.Where(p => p.IsSelected).Select(p => p.Id).ToArray());

                string msg = string.Format("Point(s) {0} cannot be fixed to a parent solid {1}.", fixedIds, gmObject.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// A non-solid fails silently. A solid without an element type, or whose geometry is not
        /// shell 3D, is refused.
        /// </summary>
        public static Predicate<IProjectEntity> Solid_Shell3dPredicate => (e) =>
        {
            GmSolid solid = e as GmSolid;

            if (solid == null)
            {
                return false; // no message 
            }

            if (solid.ElementType == null || !(solid.ElementType.Geometry is GeometryShell3D))
            {
                string msg = string.Format("Solid {0} doesn't have an assigned shell 3D.", solid.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// The same pattern as Solid_Shell3dPredicate, but for beam 3D geometry.
        /// </summary>
        public static Predicate<IProjectEntity> Solid_Beam3dPredicate => (e) =>
        {
            GmSolid solid = e as GmSolid;

            if (solid == null)
            {
                return false; // no message 
            }

            if (solid.ElementType == null || !(solid.ElementType.Geometry is GeometryBeam3D))
            {
                string msg = string.Format("Solid {0} doesn't have an assigned beam 3D.", solid.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// A non-solid returns false silently. Macro-element solids must also have an element type,
        /// and a missing one reports the localized construction-process message.
        /// </summary>
        public static Predicate<IProjectEntity> Solid_MacroElementPredicate => (e) =>
        {
            GmSolid solid = e as GmSolid;
            if (solid == null)
            {
                return false;
            }

            // A solid that is not a macro element is reported and returns false.
            if (!(solid is GmMacroElementSolid))
            {
                RegularMessages.ErrorNotTypeOf(solid.Name, nameof(GmMacroElementSolid));
                return false;
            }

            if (solid.ElementType == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage(Analysis.ConstructionProcessToElementType);
                return false;
            }

            return true;
        };

        /// <summary>
        /// Accepts any GmObject that has an element type. Other entities fail silently, and an
        /// object without one gets the localized construction-process message.
        /// </summary>
        public static Predicate<IProjectEntity> ConstructionProcessToGeometryAssignPredicate => (e) =>
        {
            GmObject gmObject = e as GmObject;
            if (gmObject == null)
            {
                return false; // no message 
            }

            if (gmObject.ElementType == null)
            {
                MessageLoggingCenter.Instance.ErrorMessage(Analysis.ConstructionProcessToElementType);
                return false;
            }

            return true;
        };


        /// <summary>
        /// Compound curves are refused, as are simple curves that already belong to an interface
        /// 2d. The message names that interface.
        /// </summary>
        public static Predicate<IProjectEntity> Interface2d_CreatePredicate => (e) =>
        {
            GmCurve curve = e as GmCurve;
            if (curve == null)
            {
                Debugger.Break();
                return false;
            }
            if (curve is GmCompoundCurve)
            {                
                string msg = string.Format("Compound curve {0} cannot be used for interface 2d.", e.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            // Relies on every non-compound GmCurve being a GmSimpleCurve.
            GmSimpleCurve simpleCurve = curve as GmSimpleCurve;
            if (simpleCurve.ParentInterface != null)
            {
                string msg = string.Format("Curve {0} is already part of interface 2d {1}.", e.Id, simpleCurve.ParentInterface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }

            return true;
        };

        /// <summary>
        /// A silent filter that logs no messages. A curve passes only when it is selected and not
        /// already in an interface. Because the interface check applies only to simple curves, a
        /// selected compound curve passes.
        /// </summary>
        public static Predicate<IProjectEntity> Interface2d_AutoCreatePredicate => (e) =>
        {
            GmCurve curve = e as GmCurve;
            if (curve == null)
            {
                Debugger.Break();
                return false;
            }

            if (!curve.IsSelected)
            {
                return false;
            }
            if (curve is GmSimpleCurve && (curve as GmSimpleCurve).ParentInterface != null)
            {
                return false;
            }

            return true;
        };

        /// <summary>
        /// Refuses a surface already owned by an interface 3d and names that interface. Any other
        /// surface passes.
        /// </summary>
        public static Predicate<IProjectEntity> Interface3d_CreatePredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                Debugger.Break();
                return false;
            }
            
            if (surface.ParentInterface != null)
            {
                string msg = string.Format("Surface {0} is already part of interface 3d {1}.", e.Id, surface.ParentInterface.Id);
                MessageLoggingCenter.Instance.ErrorMessage(msg);
                return false;
            }
            
            return true;
        };

        /// <summary>
        /// The surface counterpart of Interface2d_AutoCreatePredicate. It silently keeps selected
        /// surfaces that are not yet part of an interface.
        /// </summary>
        public static Predicate<IProjectEntity> Interface3d_AutoCreatePredicate => (e) =>
        {
            GmSurface surface = e as GmSurface;
            if (surface == null)
            {
                Debugger.Break();
                return false;
            }

            if (!surface.IsSelected)
            {
                return false;
            }
            if (surface.ParentInterface != null)
            {
                return false;
            }

            return true;
        };
        #endregion
    }
}
