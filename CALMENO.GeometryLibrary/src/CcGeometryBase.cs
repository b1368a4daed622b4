using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALMENO.GeometryLibrary.Interfaces;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Base of every geometry kind. It keeps the boundary representation, the mesh built from it
    /// and the render data built from the mesh, and it keeps these three in step through every
    /// transform.
    /// </summary>
    public abstract class CcGeometryBase
    {
        #region Fields

        private int _id;

        #endregion Fields

        protected CcGeometryBase() { }

        /// <summary>
        /// Copy constructor. Brep and Mesh are duplicated with this new object as their owner.
        /// FixedGeometryChildren is copied into a new list, so the two objects never share that
        /// list. Id, SavedCcId, UnderlyingGeometry and the parent set are not copied here.
        /// </summary>
        protected CcGeometryBase(CcGeometryBase geometry)
        {
            Brep = geometry.Brep?.Duplicate(this);
            Mesh = geometry.Mesh?.Duplicate(this);
            this.BOData = geometry.BOData?.Duplicate();
            IsValid = geometry.IsValid;
            FixedGeometry = geometry.FixedGeometry;
            // ToList builds a separate list, so adding a child to the copy leaves the source's
            // list unchanged.
            FixedGeometryChildren = geometry.FixedGeometryChildren.ToList();
            IsT3dVirtual = geometry.IsT3dVirtual;
            LayerId = geometry.LayerId;
        }

        #region Properties

        public CcBrep Brep { get; internal set; }

        public CcMesh Mesh { get; internal set; }

        public BOData BOData { get; internal set; }

        public virtual ITransformableGeometry UnderlyingGeometry { get; protected set; } = null;

        public int Id
        {
            get => _id;
            // The value being replaced is saved only when it is negative. For example, setting Id
            // to 12 while it holds -5 leaves SavedCcId at -5. Replacing a non-negative id never
            // changes SavedCcId.
            set
            {
                // This tests the old value, before the assignment below overwrites it.
                if (_id < 0) SavedCcId = _id;
                _id = value;
            }
        }

        public int LayerId { get; set; }

        public int SavedCcId { get; private set; }

        public virtual IReadOnlyCollection<CcGeometryBase> Parents => m_parents;
        public virtual bool IsValid { get; internal set; } = true;
        /// <summary>
        /// Returns Empty rather than null while no Brep exists, so callers can always read Is2d and
        /// similar members.
        /// </summary>
        public virtual CcBoundingBox BoundingBox
        {
            get
            {
                if (Brep == null) return CcBoundingBox.Empty;
                return Brep.BoundingBox;
            }
        }

        /// <summary>
        /// Returns Unset while no Brep exists.
        /// </summary>
        public virtual CcPoint3d Centroid
        {
            get
            {
                if (Brep == null) return CcPoint3d.Unset;
                return Brep.Centroid;
            }
        }


        /// <summary>
        /// Returns true if point is shared, e. g. geometry has more than
        ///  one parent somewhere up the tree
        /// </summary>
        public virtual bool IsShared =>
            this.Parents != null
            && this.Parents.Count() > 1;

        /// <summary>
        /// A CcGeometryBase is considered 2D, when its BoundingBox is 2D
        /// </summary>
        public virtual bool Is2d => this.BoundingBox.Is2d;

        /// <summary>
        /// Do not delete an object, which is in FixedGeometry property
        /// Exemple of use: if defining Vector using two points,
        /// you need to store the points in the vector
        /// </summary>
        public CcGeometryBase FixedGeometry { get; set; }

        public List<CcGeometryBase> FixedGeometryChildren { get; private set; } = new();

        /// <summary>
        /// If this geometry was creted on a plane it might have been duplicated to have 3 T3d dept and needs to be recognized and not written into t3d
        /// </summary>
        public bool IsT3dVirtual { get; set; } = false;

        #endregion Properties

        #region GeometryRelation

        public virtual CcGeometryToPlaneRelation PlaneRelation(CcPlane plane)
        {
            return CcGeometryToPlaneRelation.Unknown;
        }

        #endregion GeometryRelation

        /// <summary>
        /// Writes the " fixed ..." clause for the object stored in FixedGeometry. Nothing is
        /// written when FixedGeometry is null or is a solid, an interface or another kind not
        /// listed below.
        /// </summary>
        protected void T3dStringCommon(StringBuilder sb)
        {
            if (FixedGeometry != null)
            {
                switch (FixedGeometry.ObjectType)
                {
                    case CcObjectType.Point:
                        sb.AppendFormat(" fixed vertex {0}", FixedGeometry.Id);
                        break;
                    case CcObjectType.Curve:
                        sb.AppendFormat(" fixed curve {0}", FixedGeometry.Id);
                        break;
                    case CcObjectType.Surface:
                        // A surface is written only when its face type is Surface. For any other
                        // face type the clause is left out.
                        if ((FixedGeometry as CcSurface).T3dFaceType == T3dFaceType.Surface)
                        {
                            sb.AppendFormat(" fixed surface {0}", FixedGeometry.Id);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        #region Brep Methods

        /// <summary>
        /// Sets both directions of the owner link. Call this before anything reads Brep.Owner.
        /// </summary>
        protected static void LinkGeometryWithBrep(CcGeometryBase geometry, CcBrep brep)
        {
            brep.Owner = geometry;
            geometry.Brep = brep;
        }

        /// <summary>
        /// Registers the geometry as a parent of the brep and marks the geometry valid. This
        /// assumes the brep was already linked through LinkGeometryWithBrep.
        /// </summary>
        protected static void FinishCreatingGeometryFromBrep(CcGeometryBase geometry, CcBrep brep)
        {
            brep.AddParent(geometry);
            geometry.IsValid = true;
        }

        #endregion Brep Methods

        #region Abstract methods

        public abstract CcObjectType ObjectType { get; }

        public abstract CcBoundingBox GetBoundingBox(bool accurate);

        internal abstract CcBrep CreateBrep();

        public abstract bool UpdateBrep(CcBrep brep);

        protected abstract bool GetIsValid();

        /// <summary>
        /// Checks if the object is correctly constructed
        /// </summary>
        protected abstract void ValidateObject();

        /// <summary>
        /// Logs all the issues with the object in CcMessageLog
        /// Only use when there is a need to log the issues, otherwise use ValidateObject for speed
        /// </summary>
        public bool IsValidWithLog()
        {
            var logOnBefore = CcMessageLog.Active;
            CcMessageLog.Active = true;
            CcMessageLog.Init(this, "IsValidWithLog");

            ValidateObject();

            CcMessageLog.Active = logOnBefore;

            return !CcMessageLog.HasErrors;
        }

        /// <summary>
        /// If geometry logging is enabled, Logs all the issues with the object in the CcMessageLog
        /// </summary>
        /// <param name="callingMethodName">Name of the calling method</param>
        /// <returns>True if everything is valid, false if there are issues</returns>
        internal bool ValidateObject(string callingMethodName)
        {
            CcMessageLog.Init(this, "ValidateObject", callingMethodName);
            ValidateObject();
            return !CcMessageLog.HasErrors;
        }

        #endregion Abstract methods

        #region Geometry Mesh

        /// <summary>
        /// Each kind chooses its own mesh level: curves use interpolation points, and surfaces and
        /// solids use All. Profile, Unknown and any other kind return null, so callers must handle
        /// a missing mesh.
        /// </summary>
        public CcMesh CreateMesh()
        {
            switch (this.ObjectType)
            {
                case CcObjectType.Point:
                    return (this as CcPoint).CreatePointMesh();
                case CcObjectType.Curve:
                    return (this as CcCurve).CreateCurveMesh(CcCurveMeshLevel.InterpolationPoints);
                case CcObjectType.Surface:
                    return (this as CcSurface).CreateSurfaceMesh(CcSurfaceMeshLevel.All);
                case CcObjectType.Solid:
                    return (this as CcSolid).CreateSolidMesh(CcSolidMeshLevel.All);
                case CcObjectType.Interface:
                    // A 2D interface is meshed as a surface. Every other interface is meshed as a
                    // solid.
                    if (this is CcInterface2d)
                    {
                        return (this as CcInterface2d).CreateSurfaceMesh(CcSurfaceMeshLevel.All);
                    }
                    else
                    {
                        return (this as CcInterface3d).CreateSolidMesh(CcSolidMeshLevel.All);
                    }
                case CcObjectType.Unknown:
                case CcObjectType.Profile:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Everything is cleared first, so any early return leaves IsValid false with Brep, Mesh
        /// and BOData all null. The object becomes valid only when all three were produced.
        /// </summary>
        internal void CreateGeometry()
        {
            IsValid = false;
            Mesh = null;
            Brep = null;
            BOData = null;

            if (!GetIsValid()) return;

            Brep = CreateBrep();
            if (Brep == null) return;
            // The new brep must list this geometry as a parent before the mesh is built from it.
            Brep.AddParent(this);

            CreateMeshAndBOData();

            if (Brep != null && Mesh != null && BOData != null)
            {
                IsValid = true;
            }
        }

        /// <summary>
        /// The brep must be updated before the mesh and BOData are rebuilt, because both are
        /// derived from it.
        /// </summary>
        public void UpdateGeometry()
        {
            UpdateBrep(Brep);
            CreateMeshAndBOData();
        }

        /// <summary>
        /// Creates the mesh and the BOData
        /// </summary>
        public virtual void CreateMeshAndBOData()
        {
            // When CreateMesh returns null, BOData becomes null as well.
            Mesh = CreateMesh();
            BOData = Mesh?.CreateBOData();
        }


        #endregion Geometry Mesh

        #region Geometry Comparison

        /// <summary>
        /// Compares geometry with other geometry, using the geometric coordinate tolerance <br/>
        /// to determine if they are the same <br/><br/>
        /// Similar to .EpsilonEquals() methods already existing,
        /// but between this and other <see cref="CcGeometryBase"/> instead of between Vectors or Points
        /// </summary>
        /// <param name="other"><see cref="CcGeometryBase"/> to compare with</param>
        /// <param name="ignoreOrientation">Ignore the orientation?</param>
        /// <returns>True if this geometry is the same as other, taking into number of entities
        /// and coordinate tolerance if not enough precision is given in the values.</returns>
        public bool IsGeometricallySameAs(CcGeometryBase other)
        {
            // Duplicates are the same geometry whichever way they run.
            return IsGeometricallySameAs(other, true, CcSettings.CoordinateTolerance);
        }

        public bool IsGeometricallySameAs(CcGeometryBase other, bool ignoreOrientation)
        {
            return IsGeometricallySameAs(other, ignoreOrientation, CcSettings.CoordinateTolerance);
        }

        /// <summary>
        /// Compares geometry with other geometry considering given coordinate tolerance <br/>
        /// to determine if they are the same <br/><br/>
        /// Similar to .EpsilonEquals() methods already existing,
        /// but between this and other <see cref="CcGeometryBase"/> instead of between Vectors or Points
        /// </summary>
        /// <param name="other"><see cref="CcGeometryBase"/> to compare with</param>
        /// <param name="ignoreOrientation">Ignore the orientation?</param>
        /// <param name="tolerance">Coordinate tolerance to use</param>
        /// <returns>True if this geometry is the same as other, taking into number of entities
        /// and coordinate tolerance if not enough precision is given in the values.</returns>
        public bool IsGeometricallySameAs(CcGeometryBase other, bool ignoreOrientation, double tolerance)
        {
            // Only same-kind comparisons can succeed. When other is a different kind, the cast
            // gives null and that null is passed to the comparer. Profile and Unknown always
            // return false.
            return this.ObjectType switch
            {
                CcObjectType.Point => CcGeometryComparer.IsGeometricallySameAs(this as CcPoint, other as CcPoint, ignoreOrientation, tolerance),
                CcObjectType.Curve => CcGeometryComparer.IsGeometricallySameAs(this as CcCurve, other as CcCurve, ignoreOrientation, tolerance),
                CcObjectType.Surface => CcGeometryComparer.IsGeometricallySameAs(this as CcSurface, other as CcSurface, ignoreOrientation, tolerance),
                CcObjectType.Solid => CcGeometryComparer.IsGeometricallySameAs(this as CcSolid, other as CcSolid, ignoreOrientation, tolerance),
                CcObjectType.Interface => CcGeometryComparer.IsGeometricallySameAs(this as CcInterface, other as CcInterface, ignoreOrientation, tolerance),
                _ => false,
            };
        }

        #endregion Geometry Comparison

        #region Translate, Rotate, Scale, Transform

        /// <summary>
        /// Rotates the object around given axis of rotation
        /// </summary>
        /// <param name="firstPoint">Starting rotation point</param>
        /// <param name="secondPoint">Ending rotation point</param>
        public bool Rotate(CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d rotationCenter)
        {
            if (CcMessageLog.Active)
            {
                if (!ValidateObject("Rotate")) return false;
                CcMessageLog.Init(this, "Rotate");
                CcMessageLog.ValidateCcPoint3d("firstPoint", firstPoint);
                CcMessageLog.ValidateCcPoint3d("secondPoint", secondPoint);
                CcMessageLog.ValidateCcPoint3d("rotationCenter", rotationCenter);
                if (CcMessageLog.HasErrors) return false;
            }

            var firstVector = firstPoint - rotationCenter;
            var secondVector = secondPoint - rotationCenter;

            var angleRadians = CcVector3d.Angle(firstVector, secondVector);
            var rotationAxis = CcVector3d.CrossProduct(firstVector, secondVector);

            if (CcMessageLog.Active)
            {
                CcMessageLog.ValidateDouble("angleRadians", angleRadians);
                CcMessageLog.ValidateCcVector3dLength("rotationAxis", rotationAxis);
                if (CcMessageLog.HasErrors) return false;
            }
            // The brep is transformed first. All remaining steps run only if that succeeds and the
            // brep was not already flagged as modified before this call. Otherwise only the brep
            // has moved, and the return value is the brep's result.
            bool wasModified = Brep.IsModified;
            bool success = Brep.RotateObject(angleRadians, rotationAxis, rotationCenter);
            if (success && !wasModified)
            {
                // Order matters from here on. First the subclass hook runs, then the underlying
                // geometry is moved, then the mesh. BOData is rebuilt from the moved mesh, then
                // the 3D interface surface data, then the shell and beam properties, and finally
                // the brep is refreshed.
                RotateObject(angleRadians, rotationAxis, rotationCenter);
                if (RotateUnderlyingGeometry(angleRadians, rotationAxis, rotationCenter))
                {
                    Mesh.Rotate(angleRadians, rotationAxis, rotationCenter);
                    BOData = Mesh.CreateBOData();
                    if (this is CcInterface3d interface3d) interface3d.SurfaceBOData = interface3d.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);
                    this.RotateShellBeamProperties(angleRadians, rotationAxis);
                    UpdateBrep(Brep);
                }
            }

            return success;
        }

        /// <summary>
        /// Rotates the object around given axis of rotation
        /// </summary>
        /// <param name="angleRadians">Angle in radians</param>
        /// <param name="rotationAxis">Axis of rotation</param>
        public bool Rotate(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (CcMessageLog.Active && !ValidateObject("Rotate")) return false;
            if (angleRadians == 0) return true;
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(this, "Rotate");
                CcMessageLog.ValidateAngle("angleRadians", angleRadians);
                CcMessageLog.ValidateCcVector3dLength("rotationAxis", rotationAxis);
                CcMessageLog.ValidateCcPoint3d("rotationCenter", rotationCenter);
                if (CcMessageLog.HasErrors) return false;
            }
            bool wasModified = Brep.IsModified;
            bool success = Brep.RotateObject(angleRadians, rotationAxis, rotationCenter);
            if (success && !wasModified)
            {
                RotateObject(angleRadians, rotationAxis, rotationCenter);
                if (RotateUnderlyingGeometry(angleRadians, rotationAxis, rotationCenter))
                {
                    Mesh.Rotate(angleRadians, rotationAxis, rotationCenter);
                    BOData = Mesh.CreateBOData();
                    if (this is CcInterface3d interface3d) interface3d.SurfaceBOData = interface3d.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);
                    this.RotateShellBeamProperties(angleRadians, rotationAxis);
                    // The NoBoundingBox fast-mode flag is set only for the UpdateBrep call. It is
                    // cleared afterwards only if this code set it, so a caller who already had it
                    // on keeps it on.
                    var originalNoBoundingBoxValue = CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox);
                    if (!originalNoBoundingBoxValue) CcGlobals.FastMode |= CcFastMode.NoBoundingBox;
                    UpdateBrep(Brep);
                    if(!originalNoBoundingBoxValue) CcGlobals.FastMode &= ~CcFastMode.NoBoundingBox;
                }
            }

            return success;
        }

        protected virtual void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            //Resetting some values, like EquivalentFormula for different Tasks
            //Do nothing in base class
        }

        /// <summary>
        /// Scales the object around given point
        /// </summary>
        /// <param name="scaleCenter">Scaling center point</param>
        /// <param name="scaleVector">Scaling vector</param>
        public bool Scale(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (CcMessageLog.Active)
            {
                if (!ValidateObject("Scale")) return false;
                CcMessageLog.Init(this, "Scale");
                CcMessageLog.ValidateCcPoint3d("scaleCenter", scaleCenter);
                CcMessageLog.ValidateCcVector3dLength("scaleVector", scaleVector);
                if (CcMessageLog.HasErrors) return false;
            }

            bool wasModified = Brep.IsModified;
            bool success = Brep.ScaleObject(scaleCenter, scaleVector);
            if (success && !wasModified)
            {
                ScaleObject(scaleCenter, scaleVector);
                if (ScaleUnderlyingGeometry(scaleCenter, scaleVector))
                {
                    Mesh.Scale(scaleCenter, scaleVector);
                    BOData = Mesh.CreateBOData();
                    if (this is CcInterface3d interface3d) interface3d.SurfaceBOData = interface3d.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);
                    this.ScaleShellBeamProperties(scaleCenter, scaleVector);
                    var originalNoBoundingBoxValue = CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox);
                    if (!originalNoBoundingBoxValue) CcGlobals.FastMode |= CcFastMode.NoBoundingBox;
                    UpdateBrep(Brep);
                    if(!originalNoBoundingBoxValue) CcGlobals.FastMode &= ~CcFastMode.NoBoundingBox;
                }
            }

            return success;
        }
        protected virtual void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            //Resetting some values, like EquivalentFormula for different Tasks
            //Do nothing in base class
        }

        /// <summary>
        /// Translation of object
        /// </summary>
        /// <param name="x">X portion of translation vector</param>
        /// <param name="y">Y portion of translation vector</param>
        /// <param name="z">Z portion of translation vector</param>
        /// <returns>Returns true on success</returns>
        public bool Translate(double x, double y, double z)
        {
            if (CcMessageLog.Active && !ValidateObject("Translate")) return false;
            if (x == 0 && y == 0 && z == 0) return true;
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(this, "Translate");
                CcMessageLog.ValidateDouble("x", x);
                CcMessageLog.ValidateDouble("y", y);
                CcMessageLog.ValidateDouble("z", z);
                if (CcMessageLog.HasErrors) return false;
            }
            CcVector3d translationVector = new CcVector3d(x, y, z);
            bool wasModified = Brep.IsModified;
            bool success = Brep.TranslateObject(translationVector);
            if (success && !wasModified)
            {
                TranslateObject(translationVector);
                if (TranslateUnderlyingGeometry(translationVector))
                {
                    Mesh.Translate(ref translationVector);
                    BOData = Mesh.CreateBOData();
                    if (this is CcInterface3d interface3d) interface3d.SurfaceBOData = interface3d.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);
                    this.TranslateShellBeamProperties(translationVector);
                    var originalNoBoundingBoxValue = CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox);
                    if (!originalNoBoundingBoxValue) CcGlobals.FastMode |= CcFastMode.NoBoundingBox;
                    UpdateBrep(Brep);
                    if(!originalNoBoundingBoxValue) CcGlobals.FastMode &= ~CcFastMode.NoBoundingBox;
                }
            }

            return success;
        }

        /// <summary>
        /// Translation of object
        /// </summary>
        /// <param name="translationVector">The translation vector</param>
        /// <returns>Returns true on success</returns>
        public bool Translate(CcVector3d translationVector)
        {
            if (CcMessageLog.Active && !ValidateObject("Translate")) return false;
            if (translationVector == CcVector3d.Zero) return true;
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(this, "Translate");
                CcMessageLog.ValidateCcVector3dLength("translationVector", translationVector);
                if (CcMessageLog.HasErrors) return false;
            }
            bool wasModified = Brep.IsModified;
            bool success = Brep.TranslateObject(translationVector);
            if (success && !wasModified)
            {
                TranslateObject(translationVector);
                if (TranslateUnderlyingGeometry(translationVector))
                {
                    Mesh.Translate(ref translationVector);
                    BOData = Mesh.CreateBOData();
                    if (this is CcInterface3d interface3d) interface3d.SurfaceBOData = interface3d.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);
                    this.TranslateShellBeamProperties(translationVector);
                    
                    var originalNoBoundingBoxValue = CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox);
                    if (!originalNoBoundingBoxValue) CcGlobals.FastMode |= CcFastMode.NoBoundingBox;
                    UpdateBrep(Brep);
                    if(!originalNoBoundingBoxValue) CcGlobals.FastMode &= ~CcFastMode.NoBoundingBox;
                }
            }

            return success;
        }

        protected virtual void TranslateObject(CcVector3d translationVector)
        {
            //Resetting some values, like EquivalentFormula for different Tasks
            //Do nothing in base class
        }

        /// <summary>
        /// The identity matrix returns true without modifying anything. tMatrix is passed by ref to
        /// every step in turn.
        /// </summary>
        public bool Transform(ref CcTMatrix tMatrix)
        {
            if (CcMessageLog.Active && !ValidateObject("Transform")) return false;
            if (tMatrix == CcTMatrix.Identity) return true;
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(this, "Transform");
                CcMessageLog.ValidateCcTMatrix("tMatrix", ref tMatrix);
                if (CcMessageLog.HasErrors) return false;
            }

            bool wasModified = Brep.IsModified;
            bool success = Brep.TransformObject(ref tMatrix);
            if (success && !wasModified)
            {
                TransformObject(ref tMatrix);
                if (TransformUnderlyingGeometry(ref tMatrix))
                {
                    Mesh.Transform(ref tMatrix);
                    BOData = Mesh.CreateBOData();
                    if (this is CcInterface3d interface3d) interface3d.SurfaceBOData = interface3d.CreateSurfaceBOData(CcSurfaceMeshLevel.All, CcSettings.SmoothingQuality);
                    this.TransformShellBeamProperties(ref tMatrix);
                    
                    var originalNoBoundingBoxValue = CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox);
                    if (!originalNoBoundingBoxValue) CcGlobals.FastMode |= CcFastMode.NoBoundingBox;
                    UpdateBrep(Brep);
                    if(!originalNoBoundingBoxValue) CcGlobals.FastMode &= ~CcFastMode.NoBoundingBox;
                }
            }

            return success;
        }

        protected virtual void TransformObject(ref CcTMatrix tMatrix)
        {
            //Resetting some values, like EquivalentFormula for different Tasks
            //Do nothing in base class
        }

        #region UnderlyingGeometry

        /// <summary>
        /// Returns true when there is no underlying geometry. The property is set again only after
        /// the transform succeeds, and a failure here stops the mesh and brep refresh in the
        /// caller.
        /// </summary>
        protected bool TransformUnderlyingGeometry(ref CcTMatrix tMatrix)
        {
            if (UnderlyingGeometry != null)
            {
                var copy = UnderlyingGeometry;
                if (copy.Transform(ref tMatrix))
                {
                    UnderlyingGeometry = copy;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same contract as TransformUnderlyingGeometry: true when the property is null, false when
        /// the rotation fails.
        /// </summary>
        protected bool RotateUnderlyingGeometry(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (UnderlyingGeometry != null)
            {
                var copy = UnderlyingGeometry;
                if (copy.Rotate(angleRadians, rotationAxis, rotationCenter))
                {
                    UnderlyingGeometry = copy;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same contract as TransformUnderlyingGeometry: true when the property is null, false when
        /// the scaling fails.
        /// </summary>
        protected bool ScaleUnderlyingGeometry(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (UnderlyingGeometry != null)
            {
                var copy = UnderlyingGeometry;
                if (copy.Scale(scaleCenter, scaleVector))
                {
                    UnderlyingGeometry = copy;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same contract as TransformUnderlyingGeometry: true when the property is null, false when
        /// the translation fails.
        /// </summary>
        protected bool TranslateUnderlyingGeometry(CcVector3d translationVector)
        {
            if (UnderlyingGeometry != null)
            {
                var copy = UnderlyingGeometry;
                if (copy.Translate(ref translationVector))
                {
                    UnderlyingGeometry = copy;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region ShellBeamProperties
        
        /// <summary>
        /// These hooks run after the mesh and BOData have been rebuilt and before the brep is
        /// refreshed. The base versions do nothing.
        /// </summary>
        protected virtual void TranslateShellBeamProperties(CcVector3d translationVector){}
        
        protected virtual void TransformShellBeamProperties(ref CcTMatrix tMatrix){}

        protected virtual void ScaleShellBeamProperties(CcPoint3d scaleCenter, CcVector3d scaleVector){}
        
        protected virtual void RotateShellBeamProperties(double angleRadians, CcVector3d rotationAxis){}

        #endregion
        #endregion Translate, Rotate, Scale, Transform

        #region Parent Methods

        /// <summary>
        /// A set, so a parent added twice is stored once. Parents.Count() above 1 is what makes
        /// IsShared true.
        /// </summary>
        private HashSet<CcGeometryBase> m_parents = new();
        /// <summary>
        /// Replaces the whole set. A null argument throws, while an empty sequence leaves no
        /// parents.
        /// </summary>
        public void SetParents(IEnumerable<CcGeometryBase> parents)
        {
            m_parents.Clear();
            foreach (CcGeometryBase c in parents)
            {
                m_parents.Add(c);
            }
        }

        /// <summary>
        /// Adds a parent link between this and parent
        /// </summary>
        /// <param name="parent">Parent to add</param>
        public void AddParent(CcGeometryBase parent)
        {
            m_parents.Add(parent);
        }

        /// <summary>
        /// Removes parent link from between this and parent
        /// </summary>
        /// <param name="parent">Parent to remove</param>
        public void RemoveParent(CcGeometryBase parent)
        {
            m_parents.Remove(parent);
        }

        /// <summary>
        /// Replaces oldParent with newParent in the parents of this geometry
        /// </summary>
        /// <param name="oldParent"></param>
        /// <param name="newParent"></param>
        public void ReplaceParent(CcGeometryBase oldParent, CcGeometryBase newParent)
        {
            // If oldParent is absent, newParent is still added. If newParent is already present,
            // the set is unchanged.
            m_parents.Remove(oldParent);
            m_parents.Add(newParent);
        }

        public void ClearParents()
        {
            m_parents.Clear();
        }

        #endregion Parent Methods

        #region IO methods

        #endregion IO methods
    }

    /// <summary>
    /// Curve with optional start and end vertex objects. Render data and mesh are exposed through
    /// typed casts, which are null when the stored object has a different type.
    /// </summary>
    public abstract class CcCurve : CcGeometryBase
    {
        #region Properties

        /// <summary>
        /// Returns BrepType for savings optimization reasons, internal geometry writing doesn't necessarily need to do .GetType() calls all the time
        /// </summary>
        public override CcObjectType ObjectType => CcObjectType.Curve;
        public abstract CcCurveType CurveType { get; }

        public CurveBOData CurveBOData { get => BOData as CurveBOData; set => BOData = value; }

        public CcCurveMesh CurveMesh { get => Mesh as CcCurveMesh; set => Mesh = value; }

        public CcCurveBrep CurveBrep => Brep as CcCurveBrep;

        public virtual CcPlane Plane { get; protected set; } = CcPlane.Unset;
        public CcPoint VertexAtStart { get; set; }
        public CcPoint VertexAtEnd { get; set; }

        public virtual HashSet<CcSolid> BeamShell3dShortEdge { get; set; }

        public override CcBoundingBox BoundingBox
        {
            get
            {
                if (Brep == null) return CcBoundingBox.Empty;
                return Brep.BoundingBox;
            }
        }

        public override CcPoint3d Centroid
        {
            get
            {
                if (Brep == null) return CcPoint3d.Unset;
                return Brep.Centroid;
            }
        }


        /// <summary>
        /// Returns true if this curve is a closed curve (Curve direction does not matter)
        /// If not valid or length == 0, then returns false
        /// </summary>
        public virtual bool IsClosed
        {
            get
            {
                if (!IsValid) return false;
                if (Length < CcSettings.ZeroTolerance) return false;
                var start = PointAtStart;
                var end = PointAtEnd;
                return start.IsValid && end.IsValid && start.EpsilonEquals(end);
            }
        }

        #region Abstract Properties

        public abstract CcInterval Domain { get; }
        public abstract int Degree { get; }
        public abstract CcVector3d TangentAtStart { get; }
        public abstract CcVector3d TangentAtEnd { get; }
        public abstract CcPoint3d PointAtEnd { get; }
        public abstract CcPoint3d PointAtStart { get; }

        #endregion Abstract Properties

        #endregion Properties

        #region Length

        /// <summary>
        /// Returns the length of the curve
        /// </summary>
        public double Length
        {
            get
            {
                if (Brep == null) return double.NaN;
                return CurveBrep.Length;
            }
        }

        #endregion Length

        #region Constructors

        /// <summary>
        /// A null or invalid vertex is not stored, so the matching property keeps its previous
        /// value, which is null for a new object.
        /// </summary>
        protected CcCurve(CcPoint startVertex, CcPoint endVertex, int id)
        {
            Id = id;
            if (startVertex != null && startVertex.IsValid) VertexAtStart = startVertex;
            if (endVertex != null && endVertex.IsValid) VertexAtEnd = endVertex;
        }

        protected CcCurve(CcPoint startVertex, CcPoint endVertex, int id, params CcGeometryBase[] parentSurfacesIds) :
            this(startVertex, endVertex, id, parentSurfacesIds != null ? parentSurfacesIds.ToList() : null) { }

        protected CcCurve(CcPoint startVertex, CcPoint endVertex, int id, IEnumerable<CcGeometryBase> parentSurfacesIds) :
            this(startVertex, endVertex, id)
        {
            // A null or empty list leaves the parent set untouched. Duplicates are merged by the
            // set.
            if (parentSurfacesIds == null || parentSurfacesIds.Count() == 0) return;

            SetParents(new HashSet<CcGeometryBase>(parentSurfacesIds));
        }

        /// <summary>
        /// A copy always gets a fresh edge id instead of the source id.
        /// </summary>
        protected CcCurve(CcCurve other)
            : base(other)
        {
            Id = CcGlobals.NewEdgeId();
        }

        #endregion Constructors

        #region Geometry Mesh

        public CcCurveMesh CreateCurveMesh(CcCurveMeshLevel level)
        {
            return CreateCurveMesh(CcSettings.SmoothingQuality, level);
        }

        public CcCurveMesh CreateCurveMesh(SmoothingQuality smoothingQuality, CcCurveMeshLevel level)
        {
            return CcCurveMeshCreator.CreateCurveMesh(CurveBrep, smoothingQuality, level);
        }

        #endregion Geometry Mesh

        #region Virtual Methods

        /// <summary>
        /// The new vertex must lie within tolerance of the current start location. A tolerance of 0
        /// means CoordinateTolerance is used. On a mismatch nothing changes and false is returned.
        /// </summary>
        public virtual bool ReplaceStartPoint(CcPoint newStartPoint, bool updateParent = true, double tolerance = 0)
        {
            var pt = newStartPoint.Location;
            if (!pt.EpsilonEquals(VertexAtStart.Location, tolerance == 0 ? CcSettings.CoordinateTolerance : tolerance))
            {
                System.Diagnostics.Debugger.Break();
                return false;
            }

            // The parent link moves from the old vertex to the new one only when updateParent is
            // true. With false, both vertices keep their links as they were.
            if (updateParent) VertexAtStart.RemoveParent(this);
            VertexAtStart = newStartPoint;
            if (updateParent) VertexAtStart.AddParent(this);
            return true;
        }

        /// <summary>
        /// Mirrors ReplaceStartPoint for the end vertex.
        /// </summary>
        public virtual bool ReplaceEndPoint(CcPoint newEndPoint, bool updateParent = true, double tolerance = 0)
        {
            var pt = newEndPoint.Location;
            if (!pt.EpsilonEquals(VertexAtEnd.Location, tolerance == 0 ? CcSettings.CoordinateTolerance : tolerance))
            {
                System.Diagnostics.Debugger.Break();
                return false;
            }

            if (updateParent) VertexAtEnd.RemoveParent(this);
            VertexAtEnd = newEndPoint;
            if (updateParent) VertexAtEnd.AddParent(this);
            return true;
        }

        /// <summary>
        /// Both locations are checked before anything changes, so the two ends are always replaced
        /// together or not at all.
        /// </summary>
        public virtual bool ReplaceEndPoints(CcPoint newStartPoint, CcPoint newEndPoint, bool updateParent = true, double tolerance = 0)
        {
            if (tolerance == 0) tolerance = CcSettings.CoordinateTolerance;
            if (!newStartPoint.Location.EpsilonEquals(VertexAtStart.Location, tolerance)
                || !newEndPoint.Location.EpsilonEquals(VertexAtEnd.Location, tolerance))
            {
                return false;
            }

            if (updateParent)
            {
                VertexAtStart.RemoveParent(this);
                VertexAtEnd.RemoveParent(this);
            }

            VertexAtStart = newStartPoint;
            VertexAtEnd = newEndPoint;
            if (updateParent)
            {
                VertexAtStart.AddParent(this);
                VertexAtEnd.AddParent(this);
            }

            return true;
        }

        #endregion Virtual Methods

        #region Abstract Methods

        public abstract List<(int id, CcPoint3d pt)> ApproximateReinforcement(bool orientation, double minSegmentLength, double? maxSegmentLength, double? maxSegmentsAngle);

        public abstract CcCurve CopyParallel(CcVector3d vec);
        public abstract CcCurve Offset(double offset);
        public abstract CcPoint3d PointAt(double t);
        public abstract double ParameterAtLength(double length);
        public abstract CcCurve GetTrimmed(double t1, double t2);
        public abstract CcCurve DuplicateCurve();

        /// <summary>
        /// Returns the length of the curve using the default fractionalTolerance
        /// </summary>
        /// <returns></returns>
        public abstract double GetLength();

        /// <summary>
        /// Returns the length of the curve
        /// </summary>
        /// <param name="fractionalTolerance">Fractional tolerance to use</param>
        /// <returns>Length of curve</returns>
        public abstract double GetLength(double fractionalTolerance);
        public abstract void Reverse();

        public abstract CcCoordinateSystem CreateBeamLCSAt(double t);
        public abstract CcCoordinateSystem CreateBeamLCSAtNormalizedT(double normalizedT);

        #endregion Abstract Methods

        #region Boolean Methods

        public override string ToString()
        {
            return $"Curve ID={Id} (S={VertexAtStart?.Id}, E={VertexAtEnd?.Id})";
        }

        #endregion Boolean Methods

        #region Split Methods

        /// <summary>
        /// Trims the curve at the normalized t meaning [0,1]
        /// </summary>
        public CcCurve GetTrimmedNormalized(double normT1, double normT2)
        {
            return GetTrimmed(Domain.T0 + normT1 * Domain.Length, Domain.T0 + normT2 * Domain.Length);
        }

        /// <summary>
        /// Reversed trim of a curve the curve at the normalized t meaning [0,1]
        /// </summary>
        public CcCurve GetTrimmedNormalizedReverse(double normT1, double normT2)
        {
            return GetTrimmed(Domain.T1 - normT2 * Domain.Length, Domain.T1 - normT1 * Domain.Length);
        }


        public PointRelation GetPointRelation(ref CcPoint3d point, double tolerance)
        {
            return CcGeometryRelationDetector.GetPointRelation(this, ref point, tolerance);
        }

        public List<CcPoint3d> GetSubdivisionLocations(CcSubdivisionParameters_Curves parameters)
        {
            return CcSubdivision.CalculateSubdivisionLocations(this, parameters);
        }

        public List<CcCurve> Subdivide(CcSubdivisionParameters_Curves parameters)
        {
            return CcSubdivision.Subdivide(this, parameters);
        }

        /// <summary>
        /// Swaps start and end vertex (no change in points actual location)
        /// </summary>
        protected void SwapVertices()
        {
            var tmp = VertexAtStart;
            VertexAtStart = VertexAtEnd;
            VertexAtEnd = tmp;
        }

        /// <summary>
        /// Creates a subcurves by clipping its region below the clipping plane. 
        /// Parts left outside the clip plane are the resulting CurveSubSegments
        /// </summary>
        public IEnumerable<CcCurve> Clip(CcHalfSpace halfSpace)
        {
            return Clip(halfSpace.ClippingPlane, halfSpace.AgreementFlag);
        }

        /// <summary>
        /// Creates a subcurves by clipping its region above/below the clipping plane. 
        /// Parts left outside the clip Part are the resulting CurveSubSegments
        /// </summary>
        /// <param name="clippingPlane">Clipping plane</param>
        /// <param name="agreementFlag">True for the lower curves, false for the upper curves</param>
        /// <returns>Null if the cut failed, otherwise the selected curves</returns>
        public virtual IEnumerable<CcCurve> Clip(CcPlane clippingPlane, bool agreementFlag)
        {
            if (!Cut(clippingPlane, out var lowerCurves, out var upperCurves, out var cutPoints)) return null;
            return agreementFlag ? lowerCurves : upperCurves;
        }

        /// <summary>
        /// Cuts the curve at all intersection locations with plane curve into separate segments <br/>
        /// </summary>
        /// <param name="cuttingPlane">Plane to cut with</param>
        /// <param name="lowerCurves">The curves on the holding back side of the plane</param>
        /// <param name="upperCurves">The curves on the side where the normal of the plane is pointing forward</param>
        /// <param name="cutPoints">Locations of the intersection points created due to the cut</param>
        /// <returns>False if Cut operation did not find any intersections or did not have sufficient information
        /// to make separate connected CcCurves, True otherwise.</returns>
        public virtual bool Cut(CcPlane cuttingPlane, out IEnumerable<CcCurve> lowerCurves, out IEnumerable<CcCurve> upperCurves, out IEnumerable<CcPoint3d> cutPoints)
        {
            lowerCurves = null; upperCurves = null; cutPoints = null;
            if(lowerCurves == null || upperCurves == null || cutPoints == null) return false;
            return true;
        }
        #endregion Split Methods

        #region Geometry Statistics, Converters & Extractors

        #endregion Geometry Statistics, Converters & Extractors
    }
}
