/*
 * Defines the abstract base for volumetric geometry: a solid held as a boundary representation,
 * which can own hole solids that link back through ParentHoleSolid, and which can carry beam or
 * shell properties. Mesh and boolean-operation data are derived from the Brep through
 * CcSolidMeshCreator and stored in the base class's Mesh and BOData slots; the two static helpers
 * let derived types first check a Brep and then build both from it. Beam and shell setup has three
 * stages. A topology exploration orders the six faces of a hexahedral solid. Two NURBS surfaces
 * are then spanned by the edges that leave the bottom and top faces. Finally, local coordinate
 * systems are placed midway between matching points on those two surfaces. Geometric transforms
 * are forwarded to the hole solids, and the beam and shell LCSs are either rebuilt or shifted.
 * T3dRegion writes the solid, its holes and its fixed children as one region command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading.Tasks;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Derived types supply SolidType and DuplicateSolid. The base keeps the hole hierarchy, the
    /// beam and shell properties, and the T3d output that all solid kinds share.
    /// </summary>
    public abstract class CcSolid : CcGeometryBase
    {
        /// <summary>
        /// Created lazily by AddHoleSolid, so it stays null for a solid that never had a hole.
        /// HasHoleSolids checks for both null and empty.
        /// </summary>
        protected List<CcSolid>                 _holeSolids;

        public abstract CcSolidType             SolidType                   { get; }

        /// <summary>
        /// copyHoles decides whether the hole solids are duplicated together with the solid.
        /// </summary>
        public abstract CcSolid                 DuplicateSolid              (bool copyHoles);

        /// <summary>
        /// With the message log active, the log validates the Brep and only its error state decides
        /// the result. Otherwise a null or invalid Brep just returns false without any message. The
        /// log entry is initialised with id 0 and labelled with the given type and calling method
        /// name.
        /// </summary>
        protected static bool                   ValidateBrep                (CcSolidBrep brep, CcSolidType type, string callingMethodName)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, type, callingMethodName, null);
                CcMessageLog.ValidateSolidBrep("brep", brep);
                if (CcMessageLog.HasErrors)
                    return false;
            }
            else if (brep == null || !brep.IsValid)
                return false;

            return true;
        }

        /// <summary>
        /// Builds the full-level mesh from the solid's Brep at the configured smoothing quality,
        /// then builds the BO data from that mesh, storing each on the solid. Returns false at the
        /// first step that yields null and logs which step failed when the log is active. A failure
        /// in the BO step leaves the new mesh assigned.
        /// </summary>
        protected static bool                   CreateMeshAndBOData         (CcSolid solid, CcSolidType type, string callingMethodName)
        {
            solid.SolidMesh = solid.CreateSolidMesh(CcSolidMeshLevel.All);
            if (solid.SolidMesh == null)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, type, callingMethodName, null);
                    CcMessageLog.AddError("Solid mesh wasn't created.");
                }
                return false;
            }

            // The as-cast makes BO data of any type other than SolidBOData count as a failure, the
            // same as null.
            solid.SolidBOData = solid.SolidMesh.CreateBOData() as SolidBOData;
            if (solid.SolidBOData == null)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, type, callingMethodName, null);
                    CcMessageLog.AddError("Solid BO data wasn't created.");
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Typed views over the base class's BOData and Mesh. A stored value of another type reads
        /// back as null.
        /// </summary>
        public SolidBOData                      SolidBOData                 { get => BOData as SolidBOData; set => BOData = value; }

        public CcSolidMesh                      SolidMesh                   { get => Mesh as CcSolidMesh; set => Mesh = value; }

        /// <summary>
        /// Uses the global CcSettings.SmoothingQuality. TryCreateHole calls the mesh creator
        /// directly with the same setting.
        /// </summary>
        public CcSolidMesh                      CreateSolidMesh             (CcSolidMeshLevel level)
        {
            return CreateSolidMesh(CcSettings.SmoothingQuality, level);
        }

        public CcSolidMesh                      CreateSolidMesh             (SmoothingQuality smoothingQuality, CcSolidMeshLevel level)
        {
            return CcSolidMeshCreator.CreateSolidMesh(SolidBrep, smoothingQuality, level);
        }

        #region Initializing

        /// <summary>
        /// Keeps the given id, unlike the copy constructor, which always draws a new one.
        /// </summary>
        protected CcSolid                       (int id)
        {
            Id = id;
        }

        /// <summary>
        /// The copy always gets a new id from CcGlobals.NewVolumeId. Each direct hole is duplicated
        /// with copyHoles false and attached through AddHoleSolid, so the copied holes name this
        /// new solid as their parent and holes of holes are not copied.
        /// </summary>
        protected CcSolid                       (CcSolid solid, bool copyHoles) : base(solid)
        {
            Id = CcGlobals.NewVolumeId();
            if (copyHoles && solid.HoleSolids != null)
                foreach (var holeSolid in solid.HoleSolids)
                    AddHoleSolid(holeSolid.DuplicateSolid(false));
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null when no Brep is set or when the Brep is not a CcSolidBrep. IsHexa and
        /// GetBoundingBox test Brep for null before using it.
        /// </summary>
        public CcSolidBrep                      SolidBrep                   { get => Brep as CcSolidBrep; }

        /// <summary>
        /// Solid is faceted if its Brep contains only planar surfaces and its curve is only linear.
        /// </summary>
        public virtual bool                     IsFaceted
        {
            // Returns false at the first non-planar surface or non-line curve. A Brep with no
            // surfaces and no curves counts as faceted.
            get
            {
                // All surfaces are planar.
                foreach (var surface in SolidBrep.GetAllSurfaces(CcBoundaryType.All))
                    if (!surface.IsPlanar)
                        return false;

                // All curves are linear.
                foreach (var curve in SolidBrep.GetAllCurves(CcBoundaryType.All))
                    if (curve.CurveType != CcCurveType.Line)
                        return false;

                return true;
            }
        }

        /// <summary>
        /// Hexa, if it contains six surfaces and a total of 8 vertices.
        /// </summary>
        public virtual bool                     IsHexa
        {
            // The test counts topology only and checks no geometry. Example: a cube has 6 faces
            // with 4 outer edges each. Those 24 entries reduce to 12 shared edges, whose 24
            // endpoints collapse to 8 corners. A solid with any other count at one of the three
            // steps is rejected.
            get
            {
                if (Brep == null)
                    return false;

                var surfaces = SolidBrep.GetAllSurfacesExceptConnectedToHoles();
                if (surfaces.Count() != 6)
                    return false;

                // Number of unique simple curves (siblings not included).
                var curves = new List<CcSimpleCurve>();
                foreach (var surface in surfaces)
                    curves.AddRange(surface.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary));
                // Distinct relies on the curves' equality, so an edge shared by two faces must be
                // the same or an equal object to be counted once. The 24 outer-edge entries of six
                // quad faces must reduce to exactly 12.
                curves = curves.Distinct().ToList();
                if (curves.Count != 12)
                    return false;

                // Number of unique vertices shared among all outer curves.
                var vertices = new HashSet<CcPoint>();
                // The HashSet merges corners shared by several edges. The 12 edges give 24
                // endpoint entries, which must collapse to 8 distinct vertices.
                foreach (var curve in curves)
                {
                    vertices.Add(curve.VertexAtStart);
                    vertices.Add(curve.VertexAtEnd);
                }
                if (vertices.Count != 8)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// A solid is a hole exactly while AddHoleSolid has linked it to a parent; RemoveHoleSolid
        /// clears that link again.
        /// </summary>
        public bool                             IsHole                      { get => ParentHoleSolid != null; }
        public CcSolid                          ParentHoleSolid             { get; set; }

        public IEnumerable<CcSolid>             HoleSolids                  { get => _holeSolids; }
        /// <summary>
        /// Both null (never had a hole) and empty (all holes removed) count as having no holes.
        /// </summary>
        public bool                             HasHoleSolids               { get => _holeSolids != null && _holeSolids.Count > 0; }

        /// <summary>
        /// Same value as HasHoleSolids under another name.
        /// </summary>
        public bool                             HasHoles                    { get => HasHoleSolids; }


        /// <summary>
        /// Also sets the hole's ParentHoleSolid so the list and the back link stay in step. There
        /// is no duplicate check, so a solid added twice appears twice in the list.
        /// </summary>
        public void                             AddHoleSolid                (CcSolid solid)
        {
            if (_holeSolids == null)
                _holeSolids = new List<CcSolid>();

            _holeSolids.Add(solid);
            solid.ParentHoleSolid = this;
        }

        /// <summary>
        /// Needs the list to exist, that is, at least one earlier AddHoleSolid. The parent link is
        /// cleared even when the solid was not found in the list.
        /// </summary>
        public void                             RemoveHoleSolid             (CcSolid solid)
        {
            _holeSolids.Remove(solid);
            solid.ParentHoleSolid = null;
        }

        public override CcObjectType            ObjectType                  { get => CcObjectType.Solid; }

        /// <summary>
        /// Returns null rather than an empty collection, so callers must test for null.
        /// </summary>
        public override IReadOnlyCollection<CcGeometryBase> Parents         { get => null; }

        public bool                             HasBeamProperties           { get => BeamProperties != null; }
        public CcBeam3dProperties               BeamProperties              { get; set; }

        /// <summary>
        /// Having properties is not enough. IsBeam also needs the IsValid flag that the topology
        /// step and ValidateBeam set.
        /// </summary>
        public bool                             IsBeam                      { get => BeamProperties != null && BeamProperties.IsValid; }

        public bool                             HasShellProperties          { get => ShellProperties != null; }
        public CcShell3dProperties              ShellProperties             { get; set; }

        public bool                             IsShell                     { get => ShellProperties != null && ShellProperties.IsValid; }

        /// <summary>
        /// Shell properties take precedence. Beam properties are returned only through an as-cast,
        /// which gives null if they are not a CcBeamShell3dProperties.
        /// </summary>
        public CcBeamShell3dProperties          ShellBeamProperties         { get => ShellProperties != null ? ShellProperties : (BeamProperties != null ? BeamProperties as CcBeamShell3dProperties : null); }


        #endregion

        #region Members

        /// <summary>
        /// Only properties whose LCSs were already built are touched. Each set V1 or V3 vector is
        /// read into a local, rotated and assigned back so the change reaches the property. The
        /// shell or beam data is then rebuilt as a whole from the solid's faces as they are at the
        /// time of the call, which recomputes the topology and LCSs instead of rotating the old
        /// ones.
        /// </summary>
        protected override void                 RotateShellBeamProperties   (double angleRadians, CcVector3d rotationAxis)
        {
            if (ShellProperties != null)
            {
                if (ShellProperties.LCSs != null)
                {
                    if (!ShellProperties.VectorV1.IsUnset)
                    {
                        var vectorV1 = ShellProperties.VectorV1;
                        vectorV1.Rotate(angleRadians, rotationAxis);
                        ShellProperties.VectorV1 = vectorV1;
                    }

                    if (!ShellProperties.VectorV3.IsUnset)
                    {
                        var vectorV3 = ShellProperties.VectorV3;
                        vectorV3.Rotate(angleRadians, rotationAxis);
                        ShellProperties.VectorV3 = vectorV3;
                    }

                    // The rebuild runs ValidateInputData, topology exploration and LCS creation
                    // again, so it can change IsValid as well as the LCSs.
                    CreateShellData(ShellProperties);
                }
            }

            if (BeamProperties != null)
            {
                if (BeamProperties.LCSs != null)
                {
                    if (!BeamProperties.VectorV3.IsUnset)
                    {
                        var vectorV3 = BeamProperties.VectorV3;
                        vectorV3.Rotate(angleRadians, rotationAxis);
                        BeamProperties.VectorV3 = vectorV3;
                    }

                    if (!BeamProperties.VectorV1.IsUnset)
                    {
                        var vectorV1 = BeamProperties.VectorV1;
                        vectorV1.Rotate(angleRadians, rotationAxis);
                        BeamProperties.VectorV1 = vectorV1;
                    }

                    CreateBeamData(BeamProperties);
                }
            }            
        }

        /// <summary>
        /// Unlike rotation, scaling does not rebuild the data. Each LCS origin is scaled about
        /// scaleCenter and written back, while the LCS axes and the V1 and V3 vectors stay as they
        /// are.
        /// </summary>
        protected override void                 ScaleShellBeamProperties    (CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (ShellProperties != null)
            {
                if (ShellProperties.LCSs != null)
                {
                    foreach (var lcs in ShellProperties.LCSs)
                    {
                        // The origin is read into a local, changed and assigned back so the scaled
                        // value reaches the LCS.
                        var origin = lcs.Origin;
                        origin.Scale(scaleCenter, scaleVector);
                        lcs.Origin = origin;
                    }
                }
            }

            if (BeamProperties != null)
            {
                if (BeamProperties.LCSs != null)
                {
                    foreach (var lcs in BeamProperties.LCSs)
                    {
                        var origin = lcs.Origin;
                        origin.Scale(scaleCenter, scaleVector);
                        lcs.Origin = origin;
                    }
                }
            }
        }

        /// <summary>
        /// Translation moves each LCS origin by the same vector and leaves the axes and the V1 and
        /// V3 vectors alone, since a translation does not change directions.
        /// </summary>
        protected override void                 TranslateShellBeamProperties(CcVector3d translationVector)
        {
            if (ShellProperties != null)
            {
                if (ShellProperties.LCSs != null)
                {
                    foreach (var lcs in ShellProperties.LCSs)
                    {
                        var origin = lcs.Origin;
                        origin.Translate(ref translationVector);
                        lcs.Origin = origin;
                    }
                }
            }

            if (BeamProperties != null)
            {
                if (BeamProperties.LCSs != null)
                {
                    foreach (var lcs in BeamProperties.LCSs)
                    {
                        var origin = lcs.Origin;
                        origin.Translate(ref translationVector);
                        lcs.Origin = origin;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as rotation. Set direction vectors are transformed by the
        /// matrix, and the shell or beam data is rebuilt, so LCS origins and axes come from the
        /// faces again.
        /// </summary>
        protected override void                 TransformShellBeamProperties(ref CcTMatrix tMatrix)
        {
            if (ShellProperties != null)
            {
                if (ShellProperties.LCSs != null)
                {
                    if (!ShellProperties.VectorV3.IsUnset)
                    {
                        var vectorV3 = ShellProperties.VectorV3;
                        vectorV3.Transform(ref tMatrix);
                        ShellProperties.VectorV3 = vectorV3;
                    }

                    if (!ShellProperties.VectorV1.IsUnset)
                    {
                        var vectorV1 = ShellProperties.VectorV1;
                        vectorV1.Transform(ref tMatrix);
                        ShellProperties.VectorV1 = vectorV1;
                    }

                    CreateShellData(ShellProperties);
                }
            }

            if (BeamProperties != null)
            {
                if (BeamProperties.LCSs != null)
                {
                    if (!BeamProperties.VectorV3.IsUnset)
                    {
                        var vectorV3 = BeamProperties.VectorV3;
                        vectorV3.Transform(ref tMatrix);
                        BeamProperties.VectorV3 = vectorV3;
                    }

                    if (!BeamProperties.VectorV1.IsUnset)
                    {
                        var vectorV1 = BeamProperties.VectorV1;
                        vectorV1.Transform(ref tMatrix);
                        BeamProperties.VectorV1 = vectorV1;
                    }

                    CreateBeamData(BeamProperties);
                }
            }
        }


        /// <summary>
        /// Replces a SYMMETRICALLY TYPE ONLY (no shape changes!) the outer boundary surface with the new one keeping the same orientation.
        /// </summary>
        /// <param name="newSurface"></param>
        /// <param name="surfaceIndex"></param>
        /// <param name="newOrientation"></param>
        public virtual bool                     ReplaceOuterBoundaryFace    (CcSurface newSurface, int surfaceIndex, bool newOrientation)
        {
            // All surface vertices must be same, or edges cannot be replaced.
            if (!SolidBrep.OuterBoundary.Faces[surfaceIndex].IsGeometricallySameAs(newSurface, true))
            {
                // The face is left in place and false is returned.
                Debugger.Break();
                return false;
            }

            // The old face drops this solid as a parent before it is replaced, and the new face
            // gains it afterwards. This keeps each face's parent list limited to solids that use
            // it. surfaceIndex must be valid for both Faces and FacesOrientations.
            SolidBrep.OuterBoundary.Faces[surfaceIndex].RemoveParent(this);
            SolidBrep.OuterBoundary.Faces[surfaceIndex] = newSurface;
            // Unlike ReplaceHoleBoundaryFace, this also overwrites the face's orientation flag
            // with newOrientation.
            SolidBrep.OuterBoundary.FacesOrientations[surfaceIndex] = newOrientation;
            SolidBrep.OuterBoundary.Faces[surfaceIndex].AddParent(this);

            return true;
        }

        /// <summary>
        /// Replces a SYMMETRICALLY TYPE ONLY (no shape changes!) the hole boundary surface with the new one keeping the orientation.
        /// </summary>
        /// <param name="newSurface"></param>
        /// <param name="holeSolidIndex"></param>
        /// <param name="surfaceIndex"></param>
        public virtual bool                     ReplaceHoleBoundaryFace(CcSurface newSurface, int holeSolidIndex, int surfaceIndex)
        {
            // All surface vertices must be same, or edges cannot be replaced.
            if (!_holeSolids[holeSolidIndex].SolidBrep.OuterBoundary.Faces[surfaceIndex].IsGeometricallySameAs(newSurface, true))
            {
                Debugger.Break();
                return false;
            }

            // Parent links are moved on the hole solid, because the face belongs to that hole's
            // Brep. The hole's stored orientation flag for this face is not changed.
            _holeSolids[holeSolidIndex].SolidBrep.OuterBoundary.Faces[surfaceIndex].RemoveParent(_holeSolids[holeSolidIndex]);
            _holeSolids[holeSolidIndex].SolidBrep.OuterBoundary.Faces[surfaceIndex] = newSurface;
            _holeSolids[holeSolidIndex].SolidBrep.OuterBoundary.Faces[surfaceIndex].AddParent(_holeSolids[holeSolidIndex]);

            return true;
        }

        /// <summary>
        /// Recomputes the box from the outer boundary faces only, unless the global fast mode has
        /// the NoBoundingBox flag. The result is always true. The argument must be a CcSolidBrep,
        /// because it is cast to one to reach its faces.
        /// </summary>
        public override bool                UpdateBrep(CcBrep brep)
        {
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
                brep.BoundingBox = CcSolidCreator.CreateBoundingBox((brep as CcSolidBrep).OuterBoundary.Faces);

            return true;
        }

        /// <summary>
        /// Both point queries are answered by CcGeometryRelationDetector for this solid, with the
        /// tolerance passed through unchanged.
        /// </summary>
        public bool                             IsAnyPointInside(IEnumerable<CcPoint3d> points, double tolerance)
        {
            return CcGeometryRelationDetector.IsAnyPointInside(this, points, tolerance);
        }

        public PointRelation                    GetPointRelation(ref CcPoint3d point, double tolerance)
        {
            return CcGeometryRelationDetector.GetPointRelation(this, ref point, tolerance);
        }

        /// <summary>
        /// Holes are accepted one at a time in the given order, and each one is tested against the
        /// outer faces plus every hole already attached. Any intersection rejects the whole call:
        /// holes accepted earlier in the call are detached and false is returned. Once every hole
        /// is accepted, the solid mesh is rebuilt; if that fails, every given solid is detached
        /// again. An empty sequence still rebuilds the mesh and returns true.
        /// </summary>
        public bool                             TryCreateHole(IEnumerable<CcSolid> solids)
        {
            // Create outer boundary face to face mesh and test if any highlight mesh is created.
            // Then add hole solids, create a new solid mesh, and replace it.

            var addedHoles = new List<CcSolid>();
            foreach (var holeSolid in solids)
            {
                // The face list is rebuilt for every candidate, so holes accepted in earlier
                // iterations are also checked against the next one.
                var solidSurfaces = new List<CcSurface>();
                solidSurfaces.AddRange(SolidBrep.OuterBoundary.Faces);
                if (HasHoleSolids)
                    foreach (var hole in HoleSolids)
                        solidSurfaces.AddRange(hole.SolidBrep.OuterBoundary.Faces);

                // Shared by all parallel iterations. They only ever write false, so concurrent
                // writes cannot turn a failure back into success.
                bool valid = true;

                double tolerance = CcSettings.CoordinateTolerance;
                // The solid's faces are split across threads, and each iteration compares one face
                // against every outer face of the candidate hole.
                Parallel.For(0, solidSurfaces.Count, (i) =>
                {
                    var surface1 = solidSurfaces[i];
                    foreach (var surface2 in holeSolid.SolidBrep.OuterBoundary.Faces)
                    {
                        // Overlap check.
                        if (CcBoundingBox.Overlap(surface1.BoundingBox, surface2.BoundingBox, tolerance))
                        {
                            // The bounding-box test is a cheap filter, and only overlapping pairs
                            // reach the mesh intersection. Each hit adds its highlight to
                            // CcMessageLog.ErrorBOData, so one rejected hole can leave several
                            // highlights, one per intersecting face pair.
                            if (surface1.SurfaceMesh.IntersectsMesh(surface2.SurfaceMesh, tolerance, out CcHighlightMesh highlight))
                            {
                                // The null-conditional covers a hit reported without a highlight
                                // mesh. The candidate is still marked as rejected in that case.
                                var highlightBOData = highlight?.CreateBOData();
                                if (highlightBOData != null)
                                    CcMessageLog.ErrorBOData.Add(highlightBOData as HighlightBOData);
                                valid = false;
                            } 
                        }
                    }
                });

                if (!valid)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(Id, SolidType, "TryCreateHole", null);
                        CcMessageLog.AddError("Cannot create a hole in the solid. Hole surfaces intersect an outer boundary of the solid.");
                    }

                    // Holes accepted before the failing one in this call are detached again.
                    foreach (var addedHole in addedHoles)
                        RemoveHoleSolid(addedHole);
                    return false;
                }

                // Attached only after passing the test. It is remembered so that a later rejection
                // in the same call can detach it again.
                AddHoleSolid(holeSolid);
                addedHoles.Add(holeSolid);
            }

            // Update solid mesh.
            CcSolidMesh solidMesh = CcSolidMeshCreator.CreateSolidMesh(SolidBrep, CcSettings.SmoothingQuality, CcSolidMeshLevel.All);
            // If the mesh with the new holes cannot be built, every solid in the argument is
            // detached, snapshotted with ToArray first. The previous mesh and BO data stay in
            // place because they have not been replaced yet.
            if (solidMesh == null)
            {
                foreach (var holeSolid in solids.ToArray())
                    RemoveHoleSolid(holeSolid);
                return false;
            }

            // The mesh is replaced only on success, and the BO data is regenerated from the new
            // mesh so the two stay consistent.
            SolidMesh = solidMesh;

            BOData = SolidMesh.CreateBOData();

            return true;
        }


        /// <summary>
        /// Lazily yields this solid first and then its direct holes. Holes of holes are not
        /// visited.
        /// </summary>
        public IEnumerable<CcSolid>             GetAllSolids()
        {
            yield return this;
            if (HasHoleSolids)
                foreach (var holeSolid in HoleSolids)
                    yield return holeSolid;
        }

        /// <summary>
        /// Recomputes the orientation flags of the outer boundary of this solid and of each direct
        /// hole from their current faces. Whatever flags were stored before are replaced.
        /// </summary>
        public void                             UpdateAlFacesOrientations()
        {
            foreach (var solid in GetAllSolids())
            {
                var surfaces = solid.SolidBrep.OuterBoundary.Faces;
                solid.SolidBrep.OuterBoundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(surfaces);
            }
        }

        /// <summary>
        /// Non-faceted solids give null. Otherwise a new solid is built by CcSolidCreator from the
        /// outer boundary surfaces, and this solid itself is not changed.
        /// </summary>
        public virtual CcSolid                  ConvertToBrepSolid          ()
        {
            // Apply only to faceted solids.
            if (!IsFaceted)
                return null;

            return CcSolidCreator.CreateSolid(SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary));
        }

        /// <summary>
        /// The half space keeps one side of its plane: AgreementFlag true selects the lower parts,
        /// false the upper parts.
        /// </summary>
        public IEnumerable<CcSolid>             Clip                        (CcHalfSpace halfSpace)
        {
            return Clip(halfSpace.ClippingPlane, halfSpace.AgreementFlag);
        }

        /// <summary>
        /// Returns null whenever Cut reports failure. Otherwise it returns only the side the flag
        /// selects and drops the other.
        /// </summary>
        public virtual IEnumerable<CcSolid>     Clip(CcPlane clippingPlane, bool agreementFlag)
        {
            if (!Cut(clippingPlane, out IEnumerable<CcSolid> lowerSolids, out IEnumerable<CcSolid> upperSolids))
                return null;

            return agreementFlag ? lowerSolids : upperSolids;
        }

        /// <summary>
        /// This infinite plane cuts solid onto two parts at most, the lower and upper part.
        /// </summary>
        /// <param name="cuttingPlane"></param>
        /// <param name="lowerSolids"></param>
        /// <param name="upperSolids"></param>
        /// <returns></returns>
        public virtual bool                     Cut                         (CcPlane cuttingPlane, out IEnumerable<CcSolid> lowerSolids, out IEnumerable<CcSolid> upperSolids)
        {
            lowerSolids = null;
            upperSolids = null;

            return lowerSolids != null && upperSolids != null;
        }

        /// <summary>
        /// This clipping half space is bounded by polygonal in three dimensions and will cut solid resulting in complement of two parts at most.
        /// </summary>
        /// <param name="halfSpace"></param>
        /// <returns></returns>
        public virtual CcSolid                  Clip                        (CcPolygonalBoundedHalfSpace halfSpace)
        {
            return null;
        }

        /// <summary>
        /// The accurate flag is not consulted. The box cached on the Brep is returned, or
        /// CcBoundingBox.Empty when there is no Brep.
        /// </summary>
        public override CcBoundingBox           GetBoundingBox              (bool accurate)
        {
            if (Brep == null)
                return CcBoundingBox.Empty;

            return Brep.BoundingBox;
        }

        /// <summary>
        /// Only the hole solids are handled here, each through its own public Rotate with the same
        /// angle, axis and center. Scale, translate and transform below follow the same pattern.
        /// </summary>
        protected override void                 RotateObject                (double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (HasHoleSolids)
                foreach (var holeSolid in HoleSolids)
                    holeSolid.Rotate(angleRadians, rotationAxis, rotationCenter);
        }

        protected override void                 ScaleObject                 (CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (HasHoleSolids)
                foreach (var holeSolid in HoleSolids)
                    holeSolid.Scale(scaleCenter, scaleVector);
        }

        protected override void                 TranslateObject             (CcVector3d translationVector)
        {
            if (HasHoleSolids)
                foreach (var holeSolid in HoleSolids)
                    holeSolid.Translate(translationVector);
        }

        protected override void                 TransformObject             (ref CcTMatrix tMatrix)
        {
            if (HasHoleSolids)
                foreach (var holeSolid in HoleSolids)
                    holeSolid.Transform(ref tMatrix);
        }
        #endregion

        #region Beam

        /// <summary>
        /// For each edge that is not a Nurbs curve, the last Nurbs-curve parent is removed from
        /// both end vertices. Last with a predicate throws InvalidOperationException if a vertex
        /// has no such parent. When nurbsSurface is not null, the surface is also removed from
        /// every edge's parents, so the helper surface does not stay linked into the solid's edges.
        /// </summary>
        private void        unlinkChildGeometryFromNurbsSurface(CcNurbsSurface nurbsSurface, List<CcSimpleCurve> curves)
        {
            foreach (var edge in curves)
            {
                // A Nurbs surface cannot use non-Nurbs edges, otherwise it wont work in T3D.
                if (!(edge is CcNurbsCurve))
                {
                    edge.VertexAtStart.RemoveParent(edge.VertexAtStart.Parents.Last(p => p is CcNurbsCurve));
                    edge.VertexAtEnd.RemoveParent(edge.VertexAtEnd.Parents.Last(p => p is CcNurbsCurve));
                }

                if (nurbsSurface != null)
                    edge.RemoveParent(nurbsSurface);
            }
        }

        /// <summary>
        /// A beam needs a hexahedral solid, and only then is CcBeamTopologyExplorer asked.
        /// </summary>
        public bool         IsBeamApplicable()
        {
            if (!IsHexa)
                return false;
            
            return CcBeamTopologyExplorer.IsBeam(this);
        }

        /// <summary>
        /// Creates a coordinate system for a beam where origin is located at offset U, and its orientation resolved from given normal and edge.
        /// </summary>
        protected void      CreateBeamLCSs(CcBeam3dProperties beamProperties)
        {
            // OrderedSurfaces follows the explorer's order: 0 is bottom, 1 is top, 2 is starting,
            // 3 is ending, and 4 and 5 are the two sides.
            var startingSurface = beamProperties.OrderedSurfaces[2];
            var bottomSurface = beamProperties.OrderedSurfaces[0];
            var endingSurface = beamProperties.OrderedSurfaces[3];
            var topSurface = beamProperties.OrderedSurfaces[1];
            var sideSurface2 = beamProperties.OrderedSurfaces[5];
            var sideSurface1 = beamProperties.OrderedSurfaces[4];

            // The bottom face must be one of the outer boundary faces, because its index selects
            // the orientation flag that decides the sign of the normal.
            var indexOfBottomSurface = SolidBrep.OuterBoundary.Faces.IndexOf(bottomSurface);
            bool isBottomFaceOriented = SolidBrep.OuterBoundary.FacesOrientations[indexOfBottomSurface];

            // A normal is taken at the centroid of the bottom surface, flipped according to its orientation.
            CcVector3d bottomSurfaceNormal = bottomSurface.NormalAtCentroid;
            CcVector3d normal = isBottomFaceOriented ? bottomSurfaceNormal : -bottomSurfaceNormal;
            
            // X axis of LCS is from starting surface centroid to ending surface centroid as it represents main direction of beam element.
            CcLineSegment lineSegmentAlongX = new CcLineSegment(startingSurface.Centroid, endingSurface.Centroid);

            // Orthonormal axes of LCSs defined from X direction and normal.
            CcOrthonormalXYZ orthonormal = CcOrthonormalXYZ.CreateFromXZ(lineSegmentAlongX.Tangent, normal);
            // T3dLCS is cleared before any early return, so a failed build never leaves the
            // previous T3d frame in place. LCSs, by contrast, are replaced only when the build
            // reaches its end.
            beamProperties.T3dLCS = null;
            if (!lineSegmentAlongX.IsValid || !orthonormal.IsValid)
            {
                Debugger.Break();
                return;
            }

            // Bottom and top surfaces are represented by Nurbs surfaces; LCSs are placed between them.
            var verticalEdgesSurface1 = new List<CcSimpleCurve>()
            {
                CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, startingSurface),
                CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, sideSurface2),
                CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, endingSurface),
                CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, sideSurface1)
            };

            // Built from the four edges where the bottom face meets the starting face, side 2, the
            // ending face and side 1, in that order.
            var nurbsSurface1 = CcNurbsSurface.Create(verticalEdgesSurface1);
            // Parent links are undone before the null check. When creation failed, only the vertex
            // links of non-Nurbs edges are touched.
            unlinkChildGeometryFromNurbsSurface(nurbsSurface1, verticalEdgesSurface1);
            if (nurbsSurface1 == null)
            {
                Debugger.Break();
                return;
            }

            var verticalEdgesSurface2 = new List<CcSimpleCurve>()
            {
                CcHexaTopologyExplorer.GetCommonEdge(topSurface, startingSurface),
                CcHexaTopologyExplorer.GetCommonEdge(topSurface, sideSurface2),
                CcHexaTopologyExplorer.GetCommonEdge(topSurface, endingSurface),
                CcHexaTopologyExplorer.GetCommonEdge(topSurface, sideSurface1)
            };

            var nurbsSurface2 = CcNurbsSurface.Create(verticalEdgesSurface2);
            unlinkChildGeometryFromNurbsSurface(nurbsSurface2, verticalEdgesSurface2);
            if (nurbsSurface2 == null)
            {
                Debugger.Break();
                return;
            }

            // Match the starting corner points of the other nurbs surface by finding closest parameter of surface.
            // First corner point of this surface.
            var nrbSurfPoint = nurbsSurface1.PointAt(nurbsSurface1.DomainU.T0, nurbsSurface1.DomainV.T0);

            // The four corners of the second surface are tried at normalised (u, v) = (0,0),
            // (0,1), (1,0) and (1,1), and the one nearest the first surface's (T0, T0) corner is
            // kept. The strict less-than keeps the earlier corner on ties.
            double minSquareLength = double.MaxValue;
            double nrbSurf2CornerU = 0.0;
            double nrbSurf2CornerV = 0.0;

            var uValues = new[] { 0.0, 0.0, 1.0, 1.0 };
            var vValues = new[] { 0.0, 1.0, 0.0, 1.0 };

            for (int i = 0; i < uValues.Length; i++)
            {
                double u = uValues[i];
                double v = vValues[i];

                // Maps a normalised value into the domain. For a domain of [2, 6] and u = 1 this
                // gives 2 + 1·4 = 6.
                double uDomain = nurbsSurface2.DomainU.T0 + u * (nurbsSurface2.DomainU.T1 - nurbsSurface2.DomainU.T0);
                double vDomain = nurbsSurface2.DomainV.T0 + v * (nurbsSurface2.DomainV.T1 - nurbsSurface2.DomainV.T0);

                var point = nurbsSurface2.PointAt(uDomain, vDomain);
                if ((point - nrbSurfPoint).SquareLength < minSquareLength)
                {
                    minSquareLength = (point - nrbSurfPoint).SquareLength;
                    nrbSurf2CornerU = uDomain;
                    nrbSurf2CornerV = vDomain;
                }
            }

            // Coordinates of LCSs offsets.
            var LCSs = new List<CcCoordinateSystem>();
            // One LCS is created per entry in CcSettings.Beam3dLCSsAtNormU. Beam3dLCSsAtNormV is
            // read with the same index, so it must be at least as long.
            for (int i = 0; i < CcSettings.Beam3dLCSsAtNormU.Length; i++)
            {
                double norU = CcSettings.Beam3dLCSsAtNormU[i];
                double norV = CcSettings.Beam3dLCSsAtNormV[i];
                double nurbsSurf1U = nurbsSurface1.DomainU.T0 + norU * (nurbsSurface1.DomainU.T1 - nurbsSurface1.DomainU.T0);
                double nurbsSurf1V = nurbsSurface1.DomainV.T0 + norV * (nurbsSurface1.DomainV.T1 - nurbsSurface1.DomainV.T0);

                double nurbsSurf2U;
                // If the matched corner lies at the U end of the second surface, its U direction
                // runs opposite to the first surface's, so the normalised value is mirrored.
                // Example: with a domain of [0, 2] and norU = 0.25, the first surface uses U = 0.5
                // and the second uses 0 + 0.75·2 = 1.5. V is handled the same way below.
                if (nrbSurf2CornerU == nurbsSurface2.DomainU.T1)
                    nurbsSurf2U = nurbsSurface2.DomainU.T0 + (1.0 - norU) * (nurbsSurface2.DomainU.T1 - nurbsSurface2.DomainU.T0);
                else
                    nurbsSurf2U = nurbsSurface2.DomainU.T0 + norU * (nurbsSurface2.DomainU.T1 - nurbsSurface2.DomainU.T0);

                double nurbsSurf2V;
                if (nrbSurf2CornerV == nurbsSurface2.DomainV.T1)
                    nurbsSurf2V = nurbsSurface2.DomainV.T0 + (1.0 - norV) * (nurbsSurface2.DomainV.T1 - nurbsSurface2.DomainV.T0);
                else
                    nurbsSurf2V = nurbsSurface2.DomainV.T0 + norV * (nurbsSurface2.DomainV.T1 - nurbsSurface2.DomainV.T0);

                var point1 = nurbsSurface1.PointAt(nurbsSurf1U, nurbsSurf1V);
                var point2 = nurbsSurface2.PointAt(nurbsSurf2U, nurbsSurf2V);

                // The LCS origin is the midpoint between matching points on the bottom and top
                // surfaces. All LCSs share the same orthonormal axes.
                var center = (point1 + point2) / 2.0;

                LCSs.Add(CcCoordinateSystem.Create(center, orthonormal));
            }
            // Save LCSs.
            beamProperties.LCSs = LCSs;
                        
            // Get edges for orientations on T3d side.
            var orientationEdges = new List<CcSimpleCurve>()
            {            
            // orientationEdges[0] edge for vector_v1
                CcHexaTopologyExplorer.GetCommonEdge(topSurface, sideSurface2),
            // orientationEdges[1] edge for vector_v3
                CcHexaTopologyExplorer.GetCommonEdge(topSurface, startingSurface),
            // orientationEdges[2] edge for remaining axis.
                CcHexaTopologyExplorer.GetCommonEdge(startingSurface, sideSurface2)
            };
            // The T3d-side frame is described by three edge ids rather than by vectors. The order
            // of the list decides which edge stands for which axis.
            beamProperties.T3dLCS = new T3dLCS3d(orientationEdges[0].Id, orientationEdges[1].Id, orientationEdges[2].Id);
        }

        /// <summary>
        /// Order matters. The topology step fills OrderedSurfaces and sets IsValid, and
        /// CreateBeamLCSs indexes OrderedSurfaces, so it runs only after that step succeeded. Input
        /// that fails ValidateInputData leaves the properties untouched.
        /// </summary>
        protected void      CreateBeamData(CcBeam3dProperties beamProperties)
        {
            if (beamProperties.ValidateInputData())
            {
                SetBeamHexaTopology(beamProperties);

                if (!beamProperties.IsValid)
                    return;

                CreateBeamLCSs(beamProperties);

                ValidateBeam(beamProperties);
            }
        }

        /// <summary>
        /// General condition is that vectorV1 cannot be parallel to vectorV3, as all exploring methods need orthonormal axes.
        /// </summary>
        /// <param name="vectorV1Def"></param>
        /// <param name="vectorV1"></param>
        /// <param name="vectorV3Def"></param>
        /// <param name="vectorV3"></param>
        /// <returns></returns>
        public CcBeam3dProperties CreateBeam(CcVectorVxDef vectorV1Def, ref CcVector3d vectorV1, CcVectorVxDef vectorV3Def, ref CcVector3d vectorV3)
        {
            // The vectors are copied into new properties, and the ref parameters are only read.
            // The result is not attached to the solid; SetBeam does that.
            CcBeam3dProperties beamProperties = new CcBeam3dProperties
            {
                VectorV1 = vectorV1,
                VectorV1Def = vectorV1Def,
                VectorV3 = vectorV3,
                VectorV3Def = vectorV3Def
            };
            CreateBeamData(beamProperties);

            return beamProperties;
        }

        /// <summary>
        /// Front is eg. XZ plane, and top is XY plane. Estimates vectorV1 and vectorV3 from given surfaces orientation.
        /// </summary>
        /// <param name="frontSurface"></param>
        /// <param name="topSurface"></param>
        public CcBeam3dProperties CreateBeam(CcSurface frontSurface, CcSurface topSurface)
        {
            CcBeam3dProperties beamProperties = new CcBeam3dProperties { FrontSurface = frontSurface, TopSurface = topSurface };
            CreateBeamData(beamProperties);

            return beamProperties;
        }

        /// <summary>
        /// Removes the short-edge marks these properties put on this solid before discarding them.
        /// A solid without beam properties is left alone.
        /// </summary>
        public void         RemoveBeam()
        {
            if (BeamProperties == null)
                return;

            BeamProperties.RemoveShortEdges(this);
            BeamProperties = null;
        }

        /// <summary>
        /// The new data is built first, then the old properties release their short edges and the
        /// new ones mark theirs. The properties are attached even when CreateBeamData left them
        /// invalid, and IsBeam reports that through IsValid.
        /// </summary>
        public void         SetBeam(CcBeam3dProperties beamProperties)
        {
            CreateBeamData(beamProperties);

            BeamProperties?.RemoveShortEdges(this);

            BeamProperties = beamProperties;
            BeamProperties.SetShortEdges(this);
        }

        public void         ValidateBeam(CcBeam3dProperties beamProperties)
        {
            // Sets the flag without any check. CreateBeamData calls this after topology
            // exploration and LCS creation.
            beamProperties.IsValid = true;
        }

        private void        SetBeamHexaTopology(CcBeam3dProperties beamProperties)
        {
            // Vector-based exploration wins when both V1 and V3 are set. Otherwise the
            // front/top-face form is used, and only that form fills RightTopEdge and
            // RightBottomEdge. With neither input, IsValid keeps its previous value.
            if (beamProperties.VectorV1 != CcVector3d.Unset && beamProperties.VectorV3 != CcVector3d.Unset)
                beamProperties.IsValid = CcHexaTopologyExplorer.ExploreBeam3d(this,
                    beamProperties.VectorV1, beamProperties.VectorV3,
                    out beamProperties.OrderedSurfaces, out beamProperties.ShortEdges,
                    out CcCurve dummyRightTop, out CcCurve dummyRightBottom);
            else if (beamProperties.TopSurface != null && beamProperties.FrontSurface != null)
                beamProperties.IsValid = CcHexaTopologyExplorer.ExploreBeam3d(this, beamProperties.FrontSurface,
                    beamProperties.TopSurface, out beamProperties.OrderedSurfaces, out beamProperties.ShortEdges,
                    out beamProperties.RightTopEdge, out beamProperties.RightBottomEdge);
        }

        #endregion

        #region Shell

        public bool         IsShellApplicable()
        {
            // Unlike IsBeamApplicable, no hexa check is made first; the shell explorer alone
            // decides.
            return CcShellTopologyExplorer.IsShell(this);
        }

        /// <summary>
        /// Creates a coordinate system for a shell where origin is located at offset U, and its orientation resolved from given normal and edge.
        /// </summary>
        protected void      CreateShellLCSs(CcShell3dProperties shellProperties)
        {
            // Hexahedral solids get their LCSs built here between bottom and top NURBS surfaces,
            // as for beams. Any other shape is passed to CcShellTopologyExplorer.CreateLCSs.
            if (IsHexa)
            {
                CcOrthonormalXYZ orthonormal = CcOrthonormalXYZ.World;

                CcSurface[] orderedSurfaces = null;
                List<CcLineCurve> edges = null;

                // Cleared up front so that every early return below leaves no stale T3d frame.
                shellProperties.T3dLCS = null;

                // With V3 given, the axes take V3 as Z and V1 for X, and the exploration is run
                // again to get the ordered faces.
                if (shellProperties.VectorV3 != CcVector3d.Unset)
                {
                    orthonormal = CcOrthonormalXYZ.CreateFromZX(shellProperties.VectorV3, shellProperties.VectorV1);

                    // For invalid geometry, orthonormal will be uninitialized.
                    if (!orthonormal.IsValid)
                        return;

                    if (!CcHexaTopologyExplorer.ExploreShell3d(this, shellProperties.VectorV1,
                        shellProperties.VectorV3, out orderedSurfaces, out edges))
                        return;
                }
                else if (shellProperties.TopSurface != null)
                {
                    // Without V3, the top face's centroid normal, negated if the face is stored
                    // reversed, becomes V3 and is written back into the properties. The top face
                    // must be an outer boundary face.
                    var indexOfEdge = SolidBrep.OuterBoundary.Faces.IndexOf(shellProperties.TopSurface);
                    bool isTopSurfaceOriented = SolidBrep.OuterBoundary.FacesOrientations[indexOfEdge];

                    var topSurfaceNormal = shellProperties.TopSurface.NormalAtCentroid;
                    shellProperties.VectorV3 = isTopSurfaceOriented ? topSurfaceNormal : -topSurfaceNormal;

                    orthonormal = CcOrthonormalXYZ.CreateFromZX(shellProperties.VectorV3, shellProperties.VectorV1);

                    // For invalid geometry, orthonormal will be uninitialized.
                    if (!orthonormal.IsValid)
                        return;

                    if (!CcHexaTopologyExplorer.ExploreShell3d(this,
                        shellProperties.VectorV1, shellProperties.TopSurface, out orderedSurfaces, out edges))
                        return;
                }

                // Bottom and top surfaces are represented by Nurbs surfaces; LCSs are placed between them.
                var bottomSurface = orderedSurfaces[0];
                var startingSurface = orderedSurfaces[2];
                var endingSurface = orderedSurfaces[3];
                var topSurface = orderedSurfaces[1];
                var sideSurface2 = orderedSurfaces[5];
                var sideSurface1 = orderedSurfaces[4];

                // The same construction as in CreateBeamLCSs follows: two NURBS surfaces, corner
                // matching, mirrored parameters and midpoint origins.
                var verticalEdgesSurface1 = new List<CcSimpleCurve>()
                {
                    CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, startingSurface),
                    CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, sideSurface2),
                    CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, endingSurface),
                    CcHexaTopologyExplorer.GetCommonEdge(bottomSurface, sideSurface1)
                };

                var nurbsSurface1 = CcNurbsSurface.Create(verticalEdgesSurface1);
                unlinkChildGeometryFromNurbsSurface(nurbsSurface1, verticalEdgesSurface1);
                if (nurbsSurface1 == null)
                {
                    Debugger.Break();
                    return;
                }

                var verticalEdgesSurface2 = new List<CcSimpleCurve>()
                {
                    CcHexaTopologyExplorer.GetCommonEdge(topSurface, startingSurface),
                    CcHexaTopologyExplorer.GetCommonEdge(topSurface, sideSurface2),
                    CcHexaTopologyExplorer.GetCommonEdge(topSurface, endingSurface),
                    CcHexaTopologyExplorer.GetCommonEdge(topSurface, sideSurface1)
                };

                var nurbsSurface2 = CcNurbsSurface.Create(verticalEdgesSurface2);
                unlinkChildGeometryFromNurbsSurface(nurbsSurface2, verticalEdgesSurface2);
                if (nurbsSurface2 == null)
                {
                    Debugger.Break();
                    return;
                }

                // Match the starting corner points of the other nurbs surface by finding closest parameter of surface.
                // First corner point of this surface.
                var nrbSurfPoint = nurbsSurface1.PointAt(nurbsSurface1.DomainU.T0, nurbsSurface1.DomainV.T0);

                double minSquareLength = double.MaxValue;
                double nrbSurf2CornerU = 0.0;
                double nrbSurf2CornerV = 0.0;

                var uValues = new[] { 0.0, 0.0, 1.0, 1.0 };
                var vValues = new[] { 0.0, 1.0, 0.0, 1.0 };

                for (int i = 0; i < uValues.Length; i++)
                {
                    double u = uValues[i];
                    double v = vValues[i];

                    double uDomain = nurbsSurface2.DomainU.T0 + u * (nurbsSurface2.DomainU.T1 - nurbsSurface2.DomainU.T0);
                    double vDomain = nurbsSurface2.DomainV.T0 + v * (nurbsSurface2.DomainV.T1 - nurbsSurface2.DomainV.T0);

                    var point = nurbsSurface2.PointAt(uDomain, vDomain);
                    if ((point - nrbSurfPoint).SquareLength < minSquareLength)
                    {
                        minSquareLength = (point - nrbSurfPoint).SquareLength;
                        nrbSurf2CornerU = uDomain;
                        nrbSurf2CornerV = vDomain;
                    }
                }

                // Coordinates of LCSs offsets.
                var LCSs = new List<CcCoordinateSystem>();
                // Shell offsets come from Shell3dLCSsAtNormU and Shell3dLCSsAtNormV, a separate
                // pair of settings from the beam ones, indexed together.
                for (int i = 0; i < CcSettings.Shell3dLCSsAtNormU.Length; i++)
                {
                    double norU = CcSettings.Shell3dLCSsAtNormU[i];
                    double norV = CcSettings.Shell3dLCSsAtNormV[i];

                    double nurbsSurf1U = nurbsSurface1.DomainU.T0 + norU * (nurbsSurface1.DomainU.T1 - nurbsSurface1.DomainU.T0);
                    double nurbsSurf1V = nurbsSurface1.DomainV.T0 + norV * (nurbsSurface1.DomainV.T1 - nurbsSurface1.DomainV.T0);

                    double nurbsSurf2U;
                    if (nrbSurf2CornerU == nurbsSurface2.DomainU.T1)
                        nurbsSurf2U = nurbsSurface2.DomainU.T0 + (1.0 - norU) * (nurbsSurface2.DomainU.T1 - nurbsSurface2.DomainU.T0);
                    else
                        nurbsSurf2U = nurbsSurface2.DomainU.T0 + norU * (nurbsSurface2.DomainU.T1 - nurbsSurface2.DomainU.T0);

                    double nurbsSurf2V;
                    if (nrbSurf2CornerV == nurbsSurface2.DomainV.T1)
                        nurbsSurf2V = nurbsSurface2.DomainV.T0 + (1.0 - norV) * (nurbsSurface2.DomainV.T1 - nurbsSurface2.DomainV.T0);
                    else
                        nurbsSurf2V = nurbsSurface2.DomainV.T0 + norV * (nurbsSurface2.DomainV.T1 - nurbsSurface2.DomainV.T0);

                    var point1 = nurbsSurface1.PointAt(nurbsSurf1U, nurbsSurf1V);
                    var point2 = nurbsSurface2.PointAt(nurbsSurf2U, nurbsSurf2V);

                    var center = (point1 + point2) / 2.0;

                    LCSs.Add(CcCoordinateSystem.Create(center, orthonormal));
                }
                // Save LCSs.
                shellProperties.LCSs = LCSs;

                // Get edges for orientations on T3d side.
                var orientationEdges = new List<CcSimpleCurve>()
                {
                // orientationEdges[0] edge for vector_v3
                    CcHexaTopologyExplorer.GetCommonEdge(topSurface, sideSurface2),
                // orientationEdges[1] edge for vector_v1
                    CcHexaTopologyExplorer.GetCommonEdge(topSurface, startingSurface),
                // orientationEdges[2] edge for remaining axis.
                    CcHexaTopologyExplorer.GetCommonEdge(startingSurface, sideSurface2)
                };

                // As for beams, the T3d frame is passed as three edge ids whose list order assigns
                // their roles.
                shellProperties.T3dLCS = new T3dLCS3d(orientationEdges[0].Id, orientationEdges[1].Id, orientationEdges[2].Id);
            }
            else
            {
                // Not hexa.
                CcShellTopologyExplorer.CreateLCSs(this, shellProperties);
            }
        }

        /// <summary>
        /// Hexa solids use the hexa explorer and all others the general shell explorer. LCSs are
        /// built only when that exploration leaves IsValid true.
        /// </summary>
        protected void      CreateShellData(CcShell3dProperties shellProperties)
        {
            if (shellProperties.ValidateInputData())
            {
                if (IsHexa)
                    SetShellHexaTopology(shellProperties);
                else
                    SetShellTopology(shellProperties);

                if (shellProperties.IsValid)
                {
                    CreateShellLCSs(shellProperties);
                    ValidateShell(shellProperties);
                }
            }
        }

        public CcShell3dProperties
                            CreateShell(CcVectorVxDef vectorV1Def, ref CcVector3d vectorV1, CcVectorVxDef vectorV3Def, ref CcVector3d vectorV3)
        {
            // As with CreateBeam, the result is not attached to the solid and must be passed to
            // SetShell.
            CcShell3dProperties shellProperties = new CcShell3dProperties
            {
                VectorV1 = vectorV1,
                VectorV1Def = vectorV1Def,
                VectorV3 = vectorV3,
                VectorV3Def = vectorV3Def
            };
            CreateShellData(shellProperties);

            return shellProperties;
        }

        public CcShell3dProperties
                            CreateShell(CcVectorVxDef vectorV1Def, ref CcVector3d vectorV1, CcSurface topSurface)
        {
            // The top face stands in for V3 here; CreateShellLCSs derives V3 from its normal.
            CcShell3dProperties shellProperties = new CcShell3dProperties
            {
                VectorV1 = vectorV1,
                VectorV1Def = vectorV1Def,
                TopSurface = topSurface
            };
            CreateShellData(shellProperties);

            return shellProperties;
        }

        public void         RemoveShell()
        {
            // A solid without shell properties is left alone.
            if (ShellProperties == null)
                return;

            // Releases both the short edges and the quad faces these properties marked on this
            // solid.
            ShellProperties.RemoveShortEdges(this);
            ShellProperties.RemoveQuadFaces(this);
            ShellProperties = null;
        }

        public void         SetShell(CcShell3dProperties shellProperties)
        {
            // Builds the data, releases the old properties' short edges, then marks short edges
            // and quad faces for the new ones.
            CreateShellData(shellProperties);

            ShellProperties?.RemoveShortEdges(this);

            ShellProperties = shellProperties;
            ShellProperties.SetShortEdges(this);
            ShellProperties.SetQuadFaces(this);
        }

        public void         ValidateShell(CcShell3dProperties shellProperties)
        {
            shellProperties.IsValid = true;
        }

        private void        SetShellHexaTopology(CcShell3dProperties shellProperties)
        {
            // Same precedence as for beams: with both vectors set the vector form is used,
            // otherwise a top face selects the face form, and with neither IsValid is left
            // untouched.
            if (shellProperties.VectorV1 != CcVector3d.Unset && shellProperties.VectorV3 != CcVector3d.Unset)
                shellProperties.IsValid = CcHexaTopologyExplorer.ExploreShell3d(this, shellProperties.VectorV1,
                    shellProperties.VectorV3, out shellProperties.OrderedSurfaces,
                    out shellProperties.ShortEdges);
            else if (shellProperties.TopSurface != null)
                shellProperties.IsValid = CcHexaTopologyExplorer.ExploreShell3d(this, shellProperties.VectorV1,
                    shellProperties.TopSurface, out shellProperties.OrderedSurfaces,
                    out shellProperties.ShortEdges);
        }

        private void        SetShellTopology(CcShell3dProperties shellProperties)
        {
            // Mirrors SetShellHexaTopology but uses CcShellTopologyExplorer, for solids that are
            // not hexa.
            if (shellProperties.VectorV1 != CcVector3d.Unset && shellProperties.VectorV3 != CcVector3d.Unset)
                shellProperties.IsValid = CcShellTopologyExplorer.ExploreShell3d(this, shellProperties.VectorV1,
                    shellProperties.VectorV3, out shellProperties.OrderedSurfaces,
                    out shellProperties.ShortEdges);
            else if (shellProperties.TopSurface != null)
                shellProperties.IsValid = CcShellTopologyExplorer.ExploreShell3d(this, shellProperties.VectorV1,
                    shellProperties.TopSurface, out shellProperties.OrderedSurfaces,
                    out shellProperties.ShortEdges);
        }

        #endregion

        #region T3d

        public string       T3dRegion()
        {
            // Writes "region <Id>" followed by boundary lists grouped by face type in the order
            // patch, surface, shell. Each group keyword appears only when that group is not empty.
            // Example: region 5 with patch 10 oriented and surface 12 oriented gives "region 5
            // boundary patch 10 boundary surface -12". The common part, subregion ids, hole flag,
            // extrude clause and fixed geometry follow.
            StringBuilder sb = new StringBuilder();

            // Must start with patch/surface/shell.
            var patches = SolidBrep.OuterBoundary.Faces.Where(s => s.T3dFaceType == T3dFaceType.Patch);
            var surfaces = SolidBrep.OuterBoundary.Faces.Where(s => s.T3dFaceType == T3dFaceType.Surface);
            var shells = SolidBrep.OuterBoundary.Faces.Where(s => s.T3dFaceType == T3dFaceType.Shell);

            sb.AppendFormat("region {0}", Id);

            if (patches.Count() > 0)
                sb.Append(" boundary patch");

            foreach (var patch in patches)
            {
                var surfaceIndex = SolidBrep.OuterBoundary.Faces.IndexOf(patch);
                bool isFaceOriented = false;
                // A nonzero entry in ReorderedFacesOrientations overrides the stored flag: 1 means
                // oriented and any other nonzero value means reversed. A zero entry, or no array,
                // falls back to FacesOrientations. Example: an entry of -1 with a stored true
                // gives reversed.
                if (SolidBrep.ReorderedFacesOrientations != null && SolidBrep.ReorderedFacesOrientations[surfaceIndex] != 0)
                    isFaceOriented = SolidBrep.ReorderedFacesOrientations[surfaceIndex] == 1;
                else
                    isFaceOriented = SolidBrep.OuterBoundary.FacesOrientations[surfaceIndex];

                // For patches, an oriented face is written without a sign and a reversed one with
                // a minus.
                sb.AppendFormat(" {0}{1}", isFaceOriented ? "" : "-", patch.Id);
            }

            if (surfaces.Count() > 0)
                sb.Append(" boundary surface");

            foreach (var surface in surfaces)
            {
                var surfaceIndex = SolidBrep.OuterBoundary.Faces.IndexOf(surface);
                bool isFaceOriented = false;
                if (SolidBrep.ReorderedFacesOrientations != null && SolidBrep.ReorderedFacesOrientations[surfaceIndex] != 0)
                    isFaceOriented = SolidBrep.ReorderedFacesOrientations[surfaceIndex] == 1;
                else
                    isFaceOriented = SolidBrep.OuterBoundary.FacesOrientations[surfaceIndex];

                // For surfaces, and for shells below, the sign works the other way round: an
                // oriented face gets the minus.
                sb.AppendFormat(" {0}{1}", isFaceOriented ? "-" : "", surface.Id);
            }

            if (shells.Count() > 0)
                sb.Append(" boundary shell");

            foreach (var shell in shells)
            {
                var surfaceIndex = SolidBrep.OuterBoundary.Faces.IndexOf(shell);
                bool isFaceOriented = false;
                if (SolidBrep.ReorderedFacesOrientations != null && SolidBrep.ReorderedFacesOrientations[surfaceIndex] != 0)
                    isFaceOriented = SolidBrep.ReorderedFacesOrientations[surfaceIndex] == 1;
                else
                    isFaceOriented = SolidBrep.OuterBoundary.FacesOrientations[surfaceIndex];

                sb.AppendFormat(" {0}{1}", isFaceOriented ? "-" : "", shell.Id);
            }

            // T3dStringCommon appends to the same builder at this point, between the boundary
            // lists and the subregion list.
            T3dStringCommon(sb);

            //~~ Write inner hole regions IDs.
            if (HasHoleSolids)
            {
                // Lists the direct holes by id. Each hole's own region gets the " hole" keyword,
                // because its ParentHoleSolid is set.
                sb.Append(" subregion");
                foreach (var holeSolid in HoleSolids)
                    sb.AppendFormat(" {0}", holeSolid.Id);
            }

            if (IsHole)
                sb.Append(" hole");

            // The extrude clause is written only for a valid shell. For hexa solids it adds the
            // top face (ordered index 1) by its lowercase face type and id, for example " extrude
            // patch 7".
            if (IsShell)
            {
                sb.Append(" extrude");

                if (IsHexa)
                {
                    // The length check guards the index-1 read when exploration did not fill
                    // OrderedSurfaces.
                    if (ShellProperties.OrderedSurfaces != null && ShellProperties.OrderedSurfaces.Length > 1)
                    {
                        CcSurface topSurface = ShellProperties.OrderedSurfaces[1];
                        sb.AppendFormat(" {0} {1}", topSurface.T3dFaceType.ToString().ToLower(), topSurface.Id);
                    }
                }
            }

            // Fixed children are grouped by kind. Surfaces are further split by T3d face type so
            // each type goes under its own keyword.
            writeFixedGeometry(sb, "fixed vertex", FixedGeometryChildren.OfType<CcPoint>());
            writeFixedGeometry(sb, "fixed curve", FixedGeometryChildren.OfType<CcSimpleCurve>());
            writeFixedGeometry(sb, "fixed patch", FixedGeometryChildren.OfType<CcSurface>().Where(s => s.T3dFaceType == T3dFaceType.Patch));
            writeFixedGeometry(sb, "fixed surface", FixedGeometryChildren.OfType<CcSurface>().Where(s => s.T3dFaceType == T3dFaceType.Surface));
            writeFixedGeometry(sb, "fixed shell", FixedGeometryChildren.OfType<CcSurface>().Where(s => s.T3dFaceType == T3dFaceType.Shell));

            return sb.ToString();
        }


        /// <summary>
        /// Writes nothing for an empty group. Otherwise it writes the keyword and then the ids
        /// separated by single spaces with no trailing space, for example " fixed curve 3 4 9". The
        /// sequence is enumerated three times (Any, Last and foreach), so it must yield the same
        /// items each time.
        /// </summary>
        private void        writeFixedGeometry(StringBuilder sb, string keyword, IEnumerable<CcGeometryBase> fixedGeometry)
        {
            if (fixedGeometry.Any())
            {
                sb.AppendFormat(" {0} ", keyword);
                var lastItem = fixedGeometry.Last();
                foreach (var g in fixedGeometry)
                {
                    sb.Append(g.Id);
                    if (lastItem != g)
                        sb.Append(" ");
                }
            }
        }
        #endregion
    }
}
