/*
 * Represents one point of the geometric model. Its three coordinates are value-or-expression
 * objects, and a CcPoint stored in CcGeometry carries the actual position, mesh and parent-curve
 * links. Parent curves and the spring type are kept twice, as objects and as id arrays.
 * UpdateLinkIds copies the objects into the ids after each link change. On load, DeserializeFrom
 * fills only the ids, so Link has to run afterwards to turn them back into objects. Coordinates
 * with expressions register the point with every global parameter they use. Transforms either
 * build throwaway preview meshes (dynamic mode) or change the CcPoint, save under the command
 * stamp and copy the new location back into the coordinates.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Globalization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Commands;
using System.IO;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Serialize reads this name through AttributeHelper and writes it as the XML element name, so
    /// renaming it changes the element written to project files.
    /// </summary>
    [SerializeName("Point")]
    [ClassDisplayString("Point")]
    public sealed class GmPoint : GmObject, ISerializableObject, ICreateClone<GmPoint>, IGlobalParametric
    {
        /// <summary>
        /// The X, Y and Z coordinates start as ValueOrExpression.Unset. The number constructors
        /// then set Value, and the clone constructor replaces the whole object.
        /// </summary>
        public ValueOrExpression ValueOrExpressionX { get; private set; } = ValueOrExpression.Unset;

        public ValueOrExpression ValueOrExpressionY { get; private set; } = ValueOrExpression.Unset;

        public ValueOrExpression ValueOrExpressionZ { get; private set; } = ValueOrExpression.Unset;

        /// <summary>
        /// Holds the curves this point lies on. Because it is a set, adding the same curve twice
        /// keeps one entry. The Add/Remove methods below change it together with the CcPoint's own
        /// parent list.
        /// </summary>
        HashSet<GmCurve> _parentCurves = new HashSet<GmCurve>();

        SpringPointType _springType;
        /// <summary>
        /// Mirrors _parentCurves by id. UpdateLinkIds, DeserializeFrom and the WithLinkIds clone
        /// write it, and Link reads it to find the curves again.
        /// </summary>
        int[] _parentCurveLinkIds;
        /// <summary>
        /// Mirrors _springType by id. UpdateLinkIds and the clone constructor store 0 when there is
        /// no spring type.
        /// </summary>
        int _springTypeLinkId;

        #region Events
        /// <summary>
        /// These events are static, so one handler receives changes from every GmPoint. The sender
        /// tells which point changed.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        public static event EventHandler IsVisibleChanged;

        public static event EventHandler IsFocusedChanged;

        public static event EventHandler IsHighlightedChanged;

        public static event EventHandler IsShownLabelChanged;

        public static event EventHandler IsLockedUpdated;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds a point from plain numbers. The coordinates are set first, then the CcPoint is
        /// built from them, then the ids are refreshed and the render buffers built. No expressions
        /// are involved, so no global parameter registration happens.
        /// </summary>
        public GmPoint(double x, double y, double z, string name = null)
            : base(name)
        {
            ValueOrExpressionX.Value = x;
            ValueOrExpressionY.Value = y;
            ValueOrExpressionZ.Value = z;

            CcGeometry = new CcPoint(new CcPoint3d(ValueOrExpressionX.Value, ValueOrExpressionY.Value, ValueOrExpressionZ.Value));
            UpdateLinkIds();
            CreateRBO();
        }

        public GmPoint(CcPoint3d location, string name = null)
            : this(location.X, location.Y, location.Z, name)
        {

        }

        /// <summary>
        /// Wraps an existing CcPoint instead of creating one. LoadLinksFromCcGeometry then fills
        /// the parent curves from the vertex's own parent list, and IsLocked follows the vertex's
        /// virtual flag.
        /// </summary>
        public GmPoint(CcPoint vertex, string name = null)
            : base(name)
        {
            ValueOrExpressionX.Value = vertex.Location.X;
            ValueOrExpressionY.Value = vertex.Location.Y;
            ValueOrExpressionZ.Value = vertex.Location.Z;

            CcGeometry = vertex;
            LoadLinksFromCcGeometry(needToUpdateLinkIds: true);
            CreateRBO();
        }

        /// <summary>
        /// The coordinate setters run before CcGeometry is assigned. With crossLink true, the point
        /// registers with every global parameter its expressions use. The CcPoint is placed at
        /// parameterData.Location rather than computed from the expressions, and UpdateLinkIds is
        /// not called here.
        /// </summary>
        public GmPoint(LocationValuesOrExpressions parameterData, bool crossLink, string name = null, CommandStamp stamp = null) : base(name)
        {
            SetXValueOrExpression(parameterData.ValueOrExpressionX, crossLink, stamp);
            SetYValueOrExpression(parameterData.ValueOrExpressionY, crossLink, stamp);
            SetZValueOrExpression(parameterData.ValueOrExpressionZ, crossLink, stamp);
            CcGeometry = new CcPoint(parameterData.Location);
            CreateRBO();
        }

        /// <summary>
        /// The clone type decides how links are copied. WithLinkIds keeps only the ids and returns
        /// before UpdateLinkIds, so Link() has to resolve them later. WithLinks shares
        /// the same curve and spring-type objects. Any other type starts with no parents and no
        /// spring type.
        /// </summary>
        public GmPoint(GmPoint point, CloneTypes cloneType)
            : base(point, cloneType)
        {
            // Coordinates are copied with the same clone type. The geometry comes from
            // DuplicatePoint rather than from assigning the source's CcPoint.
            ValueOrExpressionX = new ValueOrExpression(point.ValueOrExpressionX, cloneType);
            ValueOrExpressionY = new ValueOrExpression(point.ValueOrExpressionY, cloneType);
            ValueOrExpressionZ = new ValueOrExpression(point.ValueOrExpressionZ, cloneType);
            CcGeometry = point.CcPoint.DuplicatePoint();

            // Each render buffer is rebuilt from the source's buffer when the source has one; a
            // null buffer on the source stays null here.
            RBO = point.RBO != null ? new PointRBO(point.RBO) : null;
            AxiRBO = point.AxiRBO != null ? new CurveRBO(point.AxiRBO) : null;

            if(cloneType == CloneTypes.WithLinkIds)
            {
                _springTypeLinkId = point.SpringType != null ? point.SpringType.Id : 0;
                _parentCurveLinkIds = point.ParentCurves.Select(c => c.Id).ToArray();
                // The early return keeps the copied ids. If UpdateLinkIds ran, it would rebuild
                // them from the still-empty _parentCurves and the null spring type, giving an
                // empty array and 0.
                return;
            }
            else if (cloneType == CloneTypes.WithLinks)
            {
                // Creates a new set holding the same curve objects, so adding or removing curves
                // on the clone leaves the source's set unchanged.
                _parentCurves = new HashSet<GmCurve>(point.ParentCurves.ToArray());
                _springType = point.SpringType;
            }
            // For WithLinks this turns the shared objects into ids. For any other clone type it
            // stores an empty id array and 0.
            UpdateLinkIds();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Null when CcGeometry holds something other than a CcPoint. RBOData and Mesh guard
        /// against this, but most other members use CcPoint directly.
        /// </summary>
        public CcPoint CcPoint => CcGeometry as CcPoint;

        /// <summary>
        /// Location, X, Y and Z read each coordinate's Result, not the CcPoint's position. The two
        /// can differ until UpdateExpressionResults moves the CcPoint or RefreshLocationFromCcPoint
        /// moves the coordinates.
        /// </summary>
        public CcPoint3d Location => new CcPoint3d(ValueOrExpressionX.Result, ValueOrExpressionY.Result, ValueOrExpressionZ.Result);

        public LocationValuesOrExpressions ValuesOrExpressions => new LocationValuesOrExpressions(ValueOrExpressionX, ValueOrExpressionY, ValueOrExpressionZ);

        public double X => ValueOrExpressionX.Result;

        public double Y => ValueOrExpressionY.Result;

        public double Z => ValueOrExpressionZ.Result;

        /// <summary>
        /// This is display text. A coordinate with an expression shows the expression text followed
        /// by its result: for example, expression a*2 with result 4 and a view format of F2 gives
        /// "a*2 (=4.00)". A plain value shows only the formatted number. The invariant culture
        /// keeps the same decimal separator regardless of the user's locale.
        /// </summary>
        public string ValueOrExpressionXText
        {
            get
            {
                if (ValueOrExpressionX.IsDefinedExpression)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0} (={1:" + ProjectSettings.Instance.ViewCoordinatesFormat + "})",
                        ValueOrExpressionX.ExpressionObject.Expression, ValueOrExpressionX.ExpressionObject.Result);
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0:" + ProjectSettings.Instance.ViewCoordinatesFormat + "}", X);
                }
            }
        }

        /// <summary>
        /// Follows the same rule as ValueOrExpressionXText, applied to Y.
        /// </summary>
        public string ValueOrExpressionYText
        {
            get
            {
                if (ValueOrExpressionY.IsDefinedExpression)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0} (={1:" + ProjectSettings.Instance.ViewCoordinatesFormat + "})",
                        ValueOrExpressionY.ExpressionObject.Expression, ValueOrExpressionY.ExpressionObject.Result);
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0:" + ProjectSettings.Instance.ViewCoordinatesFormat + "}", Y);
                }
            }
        }

        /// <summary>
        /// Follows the same rule as ValueOrExpressionXText, applied to Z.
        /// </summary>
        public string ValueOrExpressionZText
        {
            get
            {
                if (ValueOrExpressionZ.IsDefinedExpression)
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0} (={1:" + ProjectSettings.Instance.ViewCoordinatesFormat + "})",
                        ValueOrExpressionZ.ExpressionObject.Expression, ValueOrExpressionZ.ExpressionObject.Result);
                }
                else
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0:" + ProjectSettings.Instance.ViewCoordinatesFormat + "}", Z);
                }
            }
        }

        /// <summary>
        /// Exposes the live set. The Add/Remove methods change it and, in the same step, update the
        /// CcPoint's parents and the link ids.
        /// </summary>
        public IEnumerable<GmCurve> ParentCurves => _parentCurves;

        public SpringPointType SpringType => _springType;
        #endregion

        public override GmObjectType GmObjectType => GmObjectType.Point;

        /// <summary>
        /// True when at least one parent curve is a reinforcement curve; false when the point has
        /// no parent curves.
        /// </summary>
        public bool IsMacroJoint => ParentCurves.Any(c => (c.IsReinforcement));

        /// <summary>
        /// A point fixed to a geometry mesh always counts as a T3D vertex. Otherwise it needs at
        /// least one simple parent curve that is either an edge or has an element type with 1D beam
        /// geometry. A null ElementType makes that comparison false instead of throwing.
        /// </summary>
        public bool IsT3dVertex
        {
            get
            {
                if (FixedToGeometryMesh == null) return ParentCurves.OfType<GmSimpleCurve>().Any(c => c.IsEdge || c.ElementType?.Geometry.GeometryType == ElementGeometryType.GeometryBeam1D);
                else return true;
            }
        }

        /// <summary>
        /// A four-part id with a public setter; nothing in this class reads or writes it.
        /// </summary>
        public (int, int, int, int) SmartNodeId { get; set; }

        /// <summary>
        /// Supplies the static render data from the CcPoint. It is null without a CcPoint, and
        /// CreateRBO then sets RBO to null.
        /// </summary>
        public PointBOData RBOData
        {
            get
            {
                if (CcPoint == null) return null;
                else return CcPoint.PointBOData;
            }
        }

        public CcPointMesh Mesh
        {
            get
            {
                if (CcPoint == null) return null;
                else return CcPoint.PointMesh;
            }
        }

        public PointRBO RBO { get; private set; }

        /// <summary>
        /// DynamicMesh through SurfaceDBOData hold preview geometry from dynamic transforms and are
        /// never written back to the CcPoint. Translate and Rotate clear all six at the start of
        /// each dynamic call, while Scale replaces only DynamicMesh and DBOData.
        /// </summary>
        public CcPointMesh DynamicMesh { get; private set; }

        public PointBOData DBOData { get; private set; }


        public CcCurveMesh CurveDynamicMesh { get; private set; } = null;

        public CurveBOData CurveDBOData { get; private set; } = null;

        public CcSurfaceMesh SurfaceDynamicMesh { get; private set; } = null;

        public SurfaceBOData SurfaceDBOData { get; private set; } = null;

        /// <summary>
        /// Holds the ring drawn for the point in axisymmetric projects. UpdateAxiBOData fills it,
        /// and CreateAxiRBO turns it into AxiRBO.
        /// </summary>
        public CurveBOData AxiBOData { get; private set; }

        public CurveRBO AxiRBO { get; private set; }

        /// <summary>
        /// The static event fires only when SetProperty reports that the value actually changed, so
        /// setting the same value again raises nothing.
        /// </summary>
        public override bool IsSelected
        {
            get { return _isSelected; }
            protected set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        public override bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Unlike IsSelected, this compares and assigns the field directly instead of going through
        /// SetProperty; the static event still fires only on a real change.
        /// </summary>
        public override bool IsFocused
        {
            get { return _isFocused; }
            protected set
            {
                if (_isFocused != value)
                {
                    _isFocused = value;
                    IsFocusedChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Follows the same direct compare-and-assign pattern as IsFocused.
        /// </summary>
        public override bool IsHighlighted
        {
            get { return _isHighlighted; }
            protected set
            {
                if (_isHighlighted != value)
                {
                    _isHighlighted = value;
                    IsHighlightedChanged?.Invoke(this, null);
                }
            }
        }

        public override bool IsShownLabel
        {
            get { return _isShownLabel; }
            set
            {
                if (SetProperty(ref _isShownLabel, value))
                {
                    IsShownLabelChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Unlike the other state events, this one passes EventArgs.Empty rather than null.
        /// </summary>
        public override bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                if (SetProperty(ref _isLocked, value))
                {
                    IsLockedUpdated?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Refreshes bindings for the links and the coordinate texts. The transform methods pass
        /// false, which skips rebuilding the render buffers.
        /// </summary>
        protected override void UpdateProperties(bool createRBO = true)
        {
            RaisePropertyChanged(() => SpringType);
            RaisePropertyChanged(() => ParentCurves);
            RaisePropertyChanged(() => ValueOrExpressionXText);
            RaisePropertyChanged(() => ValueOrExpressionYText);
            RaisePropertyChanged(() => ValueOrExpressionZText);

            if (createRBO)
            {
                CreateRBO();
            }
        }

        /// <summary>
        /// Render buffers are rebuilt only when the code is neither importing nor deserializing; in
        /// those phases only the optional mesh rebuild can run. An existing RBO keeps its object
        /// and refills its buffers, a missing one is created, and missing BO data sets RBO to null.
        /// </summary>
        public override void CreateRBO(bool updateBOData = false)
        {
            // With updateBOData set, the CcPoint's mesh and BO data are rebuilt first, so RBOData
            // matches the current location before the buffers are filled.
            if (updateBOData && CcPoint != null)
            {
                CcPoint.CreateMeshAndBOData();
            }

            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                // Runs on every rebuild. Outside axisymmetric projects it only clears an existing
                // ring's buffers.
                CreateAxiRBO(true);

                if (RBOData != null)
                {
                    if (RBO != null)
                    {
                        RBO.CreateBuffersFromBOData(RBOData);
                    }
                    else
                    {
                        RBO = new PointRBO(RBOData);
                    }
                }
                else
                {
                    RBO = null;
                }
            }
        }

        /// <summary>
        /// Saves the layer and the point under the same stamp.
        /// </summary>
        public override void SaveToDataCenter(CommandStamp stamp)
        {
            DataCenter.Instance.Layers.Save(Layer, stamp);
            DataCenter.Instance.GmPoints.Save(this, stamp);
        }

        /// <summary>
        /// Walks upward from each simple parent curve. A curve with no surfaces counts itself; a
        /// surface with no solids counts itself; otherwise the surface's solids count. Duplicates
        /// are removed, so a point on two edges of one surface that belongs to solid S yields just
        /// S. With no simple parent curve the result is null, not an empty sequence.
        /// </summary>
        public override IEnumerable<GmObject> GetHighestGeometryParents()
        {
            IEnumerable<GmSimpleCurve> parentCurves = ParentCurves.OfType<GmSimpleCurve>();

            if (parentCurves.Count() == 0)
            {
                return null;
            }

            List<GmObject> highests = new List<GmObject>();
            foreach (GmSimpleCurve c in parentCurves)
            {
                if (c.ParentSurfaces.Count() == 0)
                {
                    highests.Add(c);
                }
                else
                {
                    foreach (GmSurface s in c.ParentSurfaces)
                    {
                        if (s.ParentSolids.Count() == 0)
                            highests.Add(s);
                        else
                        {
                            highests.AddRange(s.ParentSolids);
                        }
                    }
                }
            }

            return highests.Distinct();
        }

        /// <summary>
        /// Clears the old ring first. Only in axisymmetric projects is a new ring built; otherwise
        /// an existing AxiRBO object stays, with its buffers cleared.
        /// </summary>
        public void CreateAxiRBO(bool updateBOData)
        {
            if (AxiRBO != null)
            {
                AxiRBO.Clear();
            }

            if (ProjectSettings.Instance.SpaceType != SpaceType.Axisymmetric)
                return;

            if (updateBOData) UpdateAxiBOData();

            if (AxiBOData != null)
            {
                AxiRBO = new CurveRBO(AxiBOData);
            }
            else
            {
                AxiRBO = null;
            }
        }

        /// <summary>
        /// Builds the path the point sweeps around the Y axis: a circle in a plane parallel to
        /// world ZX, at the point's Y, with radius |X|. For example, a point at (3, 5, 0) gives a
        /// circle of radius 3 centred on (0, 5, 0). If the circle is not valid or produces no mesh,
        /// the method returns and AxiBOData keeps its previous value.
        /// </summary>
        public void UpdateAxiBOData()
        {
            CcPlane plane = CcPlane.WorldZX;
            plane.Origin = new CcPoint3d(0, Location.Y, 0);

            CcCircle circle = new CcCircle(plane, Math.Abs(Location.X));

            if (!circle.IsValid)
                return;

            CcCurveMesh mesh = circle.CreateCurveMesh(CcCurveMeshLevel.Lines);

            if (mesh == null)
                return;

            AxiBOData = mesh.CreateBOData() as CurveBOData;
        }

        /// <summary>
        /// Yields RBO and then AxiRBO; either may be null.
        /// </summary>
        public override IEnumerable<RBO> GetAllRBOs()
        {
            yield return RBO;
            yield return AxiRBO;
        }

        /// <summary>
        /// A point has nothing below it, so the group is left unchanged.
        /// </summary>
        public override void GetLowerGeometry(ref GeometryGroup group)
        {
        }

        /// <summary>
        /// Adds each parent curve and then recurses into it, so the group also gets whatever the
        /// curves add above themselves.
        /// </summary>
        public override void GetHigherGeometry(ref GeometryGroup group)
        {
            foreach (GmCurve c in ParentCurves)
            {
                group.Curves.Add(c);
                c.GetHigherGeometry(ref group);
            }
        }
   
        /// <summary>
        /// Runs in this order: unregister the point from the parameters of the incoming expression,
        /// copy its value and expression into X, then register again with those same parameters
        /// only when crossLink is true.
        /// </summary>
        public void SetXValueOrExpression(ValueOrExpression valueOrExpression, bool crossLink, CommandStamp stamp)
        {
            unregisterFromGlobalParameter(valueOrExpression, stamp);
            ValueOrExpressionX.Value = valueOrExpression.Value;
            ValueOrExpressionX.ExpressionObject = valueOrExpression.ExpressionObject;
            if (crossLink)
            {
                registerToGlobalParameter(valueOrExpression, stamp);
            }
        }

        /// <summary>
        /// Follows the same steps as SetXValueOrExpression, applied to Y.
        /// </summary>
        public void SetYValueOrExpression(ValueOrExpression valueOrExpression, bool crossLink, CommandStamp stamp)
        {
            unregisterFromGlobalParameter(valueOrExpression, stamp);
            ValueOrExpressionY.Value = valueOrExpression.Value;
            ValueOrExpressionY.ExpressionObject = valueOrExpression.ExpressionObject;
            if (crossLink)
            {
                registerToGlobalParameter(valueOrExpression, stamp);
            }
        }

        /// <summary>
        /// Follows the same steps as SetXValueOrExpression, applied to Z.
        /// </summary>
        public void SetZValueOrExpression(ValueOrExpression valueOrExpression, bool crossLink, CommandStamp stamp)
        {
            unregisterFromGlobalParameter(valueOrExpression, stamp);
            ValueOrExpressionZ.Value = valueOrExpression.Value;
            ValueOrExpressionZ.ExpressionObject = valueOrExpression.ExpressionObject;
            if (crossLink)
            {
                registerToGlobalParameter(valueOrExpression, stamp);
            }
        }

        /// <summary>
        /// Does nothing when there is no expression or the expression lists no parameters, so plain
        /// values pass straight through.
        /// </summary>
        private void unregisterFromGlobalParameter(ValueOrExpression valueOrExpression, CommandStamp stamp = null)
        {
            if (valueOrExpression.ExpressionObject != null && valueOrExpression.ExpressionObject.IncludedParameters != null)
            {
                foreach (GlobalParameter p in valueOrExpression.ExpressionObject.IncludedParameters)
                {
                    p.UnregisterEntity(this, stamp);
                }
            }
        }

        /// <summary>
        /// Mirrors unregisterFromGlobalParameter, with the same null guards.
        /// </summary>
        private void registerToGlobalParameter(ValueOrExpression valueOrExpression, CommandStamp stamp = null)
        {
            if (valueOrExpression.ExpressionObject != null && valueOrExpression.ExpressionObject.IncludedParameters != null)
            {
                foreach (GlobalParameter p in valueOrExpression.ExpressionObject.IncludedParameters)
                {
                    p.RegisterEntity(this, stamp);
                }
            }
        }

        /// <summary>
        /// Makes the CcPoint's position the coordinates' source after the CcPoint was moved
        /// directly. Each coordinate leaves its global parameters, drops its expression and becomes
        /// a plain number at the CcPoint's location. Each committed translate, scale and plain
        /// rotation calls this, so afterwards the point no longer follows any parameter.
        /// </summary>
        public void RefreshLocationFromCcPoint(CommandStamp stamp)
        {
            unregisterFromGlobalParameter(ValueOrExpressionX, stamp);
            unregisterFromGlobalParameter(ValueOrExpressionY, stamp);
            unregisterFromGlobalParameter(ValueOrExpressionZ, stamp);
            ValueOrExpressionX.ExpressionObject = null;
            ValueOrExpressionY.ExpressionObject = null;
            ValueOrExpressionZ.ExpressionObject = null;
            ValueOrExpressionX.Value = CcPoint.Location.X;
            ValueOrExpressionY.Value = CcPoint.Location.Y;
            ValueOrExpressionZ.Value = CcPoint.Location.Z;

            RaisePropertyChanged(() => ValueOrExpressionXText);
            RaisePropertyChanged(() => ValueOrExpressionYText);
            RaisePropertyChanged(() => ValueOrExpressionZText);
            RaisePropertyChanged(() => Location);
        }

        /// <summary>
        /// Turns into a plain number, where it is, each coordinate whose expression uses the
        /// parameter, and unregisters from that expression's parameters. The other coordinates
        /// keep following theirs; with a stamp those parameters are saved too, so an undo links
        /// them to the restored point again.
        /// </summary>
        public void FreeCoordinatesUsing(GlobalParameter parameter, CommandStamp stamp)
        {
            foreach (ValueOrExpression coordinate in new[] { ValueOrExpressionX, ValueOrExpressionY, ValueOrExpressionZ })
            {
                // A coordinate without an expression, or with an expression that lists no
                // parameters, is left untouched.
                if (coordinate.ExpressionObject == null || coordinate.ExpressionObject.IncludedParameters == null) continue;
                if (!coordinate.ExpressionObject.IncludedParameters.Contains(parameter))
                {
                    foreach (GlobalParameter p in coordinate.ExpressionObject.IncludedParameters) DataCenter.Instance.GlobalParameters.Save(p, stamp, true);
                    continue;
                }
                unregisterFromGlobalParameter(coordinate, stamp);
                // Result is read before the expression is cleared, so the coordinate keeps the
                // value the expression last produced.
                coordinate.Value = coordinate.Result;
                coordinate.ExpressionObject = null;
            }

            RaisePropertyChanged(() => ValueOrExpressionXText);
            RaisePropertyChanged(() => ValueOrExpressionYText);
            RaisePropertyChanged(() => ValueOrExpressionZText);
        }

        /// <summary>
        /// With a stamp, the point's current state is saved before the change. The curve goes into
        /// both _parentCurves and the CcPoint's parent list, and then the ids are rebuilt. A curve
        /// that is already present leaves the set unchanged.
        /// </summary>
        public void AddParentCurve(GmCurve newCurve, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmPoints.Save(this, stamp);
            }

            _parentCurves.Add(newCurve);
            CcPoint.AddParent(newCurve.CcCurve);

            RaisePropertyChanged(() => ParentCurves);
            RaisePropertyChanged(() => IsVisibleInCollection);
            UpdateLinkIds();
        }

        /// <summary>
        /// Batch form of AddParentCurve: one save, one round of notifications and one id update for
        /// the whole list. An empty list still raises the notifications.
        /// </summary>
        public void AddParentCurves(IEnumerable<GmCurve> newCurves, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmPoints.Save(this, stamp);
            }

            foreach (GmCurve curve in newCurves)
            {
                _parentCurves.Add(curve);
                CcPoint.AddParent(curve.CcCurve);
            }

            RaisePropertyChanged(() => ParentCurves);
            RaisePropertyChanged(() => IsVisibleInCollection);
            UpdateLinkIds();
        }

        /// <summary>
        /// Removing a curve that is not in the set leaves _parentCurves unchanged, but
        /// CcPoint.RemoveParent is still called with that curve.
        /// </summary>
        public void RemoveParentCurve(GmCurve curveToRemove, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmPoints.Save(this, stamp);
            }

            _parentCurves.Remove(curveToRemove);
            CcPoint.RemoveParent(curveToRemove.CcCurve);

            RaisePropertyChanged(() => ParentCurves);
            RaisePropertyChanged(() => IsVisibleInCollection);
            UpdateLinkIds();
        }

        /// <summary>
        /// Batch form of RemoveParentCurve, with one save and one id update.
        /// </summary>
        public void RemoveParentCurves(IEnumerable<GmCurve> curvesToRemove, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmPoints.Save(this, stamp);
            }

            foreach (GmCurve curve in curvesToRemove)
            {
                _parentCurves.Remove(curve);
                CcPoint.RemoveParent(curve.CcCurve);
            }

            RaisePropertyChanged(() => ParentCurves);
            RaisePropertyChanged(() => IsVisibleInCollection);
            UpdateLinkIds();
        }

        /// <summary>
        /// Rebuilds _parentCurves from the CcPoint's parents. Negative ids are skipped, and each
        /// other id is looked up among DataCenter's curves; ids that are not found are left out.
        /// The point is saved first only when a stamp is given and the point already has a positive
        /// Id.
        /// </summary>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool needToUpdateLinkIds = true)
        {
            if (stamp != null && Id > 0)
                DataCenter.Instance.GmPoints.Save(this, stamp);

            _parentCurves.Clear();

            if (CcPoint.Parents != null)
            {
                foreach (var parent in CcPoint.Parents.Where(p => p.Id >= 0))
                {
                    if (FindHelper.TryFindEntity(parent.Id, DataCenter.Instance.GmCurves, out GmCurve gmCurve, MessageDisplayType.MLCenter))
                        _parentCurves.Add(gmCurve);
                }
            }

            // The lock state follows the CcPoint's virtual flag, and the IsLocked setter raises
            // IsLockedUpdated when it changes.
            IsLocked = CcPoint.IsT3dVirtual;

            if (needToUpdateLinkIds)
                UpdateLinkIds();

            RaisePropertyChanged(() => IsVisibleInCollection);
            RaisePropertyChanged(() => ParentCurves);
        }

        /// <summary>
        /// Besides the base links, this drops the spring type: the old type forgets this point, and
        /// no new link is created.
        /// </summary>
        public override void ClearAllNonGeometryLinks(CommandStamp stamp)
        {
            base.ClearAllNonGeometryLinks(stamp);

            if (SpringType != null)
                SetSpringType(null, true, false, stamp);
        }
        /// <summary>
        /// Moves the spring type rather than copying it: this point takes it with a new cross-link,
        /// and the source point then releases it.
        /// </summary>
        public override void TakeAllNonGeometryLinks(GmObject geometry, CommandStamp stamp)
        {
            base.TakeAllNonGeometryLinks(geometry, stamp);

            if (geometry is GmPoint way)
            {
                if (way.SpringType != null)
                {
                    SetSpringType(way.SpringType, true, true, stamp);
                    way.SetSpringType(null, true, false, stamp);
                }
            }
        }
        /// <summary>
        /// The spring type is copied only when Analysis is among the assigned items. Every
        /// receiving point gets the same spring type object.
        /// </summary>
        public override void CopyAllNonGeometryLinks(List<GmObject> geometryToRecieve, CommandStamp stamp, AssignItemsEnum assignItems = AssignItemsEnum.All)
        {
            base.CopyAllNonGeometryLinks(geometryToRecieve, stamp, assignItems);

            if (assignItems.HasFlag(AssignItemsEnum.Analysis))
            {
                if (SpringType != null)
                {
                    foreach (var p in geometryToRecieve.OfType<GmPoint>())
                        p.SetSpringType(SpringType, true, true, stamp);
                }
            }
        }
        /// <summary>
        /// Keeps both sides of the link in step. With removePreviousCrossLink the old type forgets
        /// this point, and with createNewCrossLink the new type records it. Passing null clears the
        /// type, and UpdateLinkIds then stores id 0.
        /// </summary>
        public void SetSpringType(SpringPointType springType, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.SaveGmObject(this, stamp);
            }

            if (removePreviousCrossLink && _springType != null)
            {
                _springType.RemoveGmObject(this, false, stamp);
            }

            _springType = springType;
            if (createNewCrossLink && _springType != null)
            {
                _springType.AddGmObject(this, false, stamp);
            }

            UpdateLinkIds();
            RaisePropertyChanged("SpringType");
        }

        /// <summary>
        /// Dynamic mode builds preview meshes only, from a copy of the point mesh, and leaves the
        /// CcPoint and coordinates unchanged. With CanExtrude, a line preview runs from the point
        /// shifted by PositionDelta to the point shifted by both deltas. For example, point
        /// (0,0,0), PositionDelta (1,0,0) and TranslationDelta (0,2,0) give a line from (1,0,0) to
        /// (1,2,0).
        /// </summary>
        public override void Translate(TranslationParameters parameters)
        {
            if (parameters.IsDynamic)
            {
                DynamicMesh = null;
                CurveDynamicMesh = null;
                SurfaceDynamicMesh = null;
                DBOData = null;
                CurveDBOData = null;
                SurfaceDBOData = null;
                CcMesh ccp = CcPoint.PointMesh.Duplicate(null);
                ccp.Translate(parameters.PositionDelta, parameters.TranslationDelta);
                DynamicMesh = ccp as CcPointMesh;

                DBOData = DynamicMesh is null ? null : DynamicMesh.CreateBOData() as PointBOData;

                if (parameters.CanExtrude)
                {
                    CcPoint3d fromPnt = Location;
                    var positionDelta = parameters.PositionDelta;
                    fromPnt.Translate(ref positionDelta);
                    CcPoint3d toPnt = Location;
                    var endDelta = parameters.PositionDelta + parameters.TranslationDelta;
                    toPnt.Translate(ref endDelta);
                    CcLineSegment ccline = new CcLineSegment(fromPnt, toPnt);
                    CurveDynamicMesh = ccline.CreateCurveMesh(CcCurveMeshLevel.Lines);
                    CurveDBOData = CurveDynamicMesh is null ? null : CurveDynamicMesh.CreateBOData() as CurveBOData;
                }
                else
                {
                    CurveDBOData = null;
                }
            }
            else
            {
                // Committed mode saves first and then moves the CcPoint. With CanExtrude, this
                // point moves only by PositionDelta; a new point is added at that place plus
                // TranslationDelta and joined to this point by a new line curve.
                if (CanTranslate(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);
                    if (parameters.CanExtrude)
                    {
                        CcPoint.Translate(parameters.PositionDelta);
                        // A separate CcPoint with id 0 and no parents is built at the moved
                        // location and then shifted by TranslationDelta to become the extrusion's
                        // far end.
                        CcPoint tcPoint = new CcPoint(CcPoint.Location, 0, null);
                        tcPoint.Translate(parameters.TranslationDelta);

                        GmPoint ed = new GmPoint(tcPoint);
                        DataCenter.Instance.GmPoints.Add(ed, parameters.Stamp != null, parameters.Stamp);
                        GmLineCurve newLCurve = new GmLineCurve(this, ed, null, parameters.Stamp, false);
                        DataCenter.Instance.GmCurves.Add(newLCurve, parameters.Stamp != null, parameters.Stamp);

                    }
                    else
                    {
                        // Without extrusion, the point moves by the sum of both deltas in one
                        // step.
                        CcPoint.Translate(parameters.PositionDelta + parameters.TranslationDelta);
                    }

                    // Copies the moved CcPoint back into the coordinates and drops any
                    // expressions. This happens before DataCenter's coordinate update reads the
                    // point.
                    RefreshLocationFromCcPoint(parameters.Stamp);

                    DataCenter.Instance.NeedToUpdateBoundingBox = true;

                    DataCenter.Instance.GmPoints.UpdateCoordinates(this);

                    UpdateProperties(false);
                }
            }
        }

        /// <summary>
        /// Dynamic scaling previews from CcPoint.Mesh rather than PointMesh, and leaves any curve
        /// and surface previews as they were.
        /// </summary>
        public override void Scale(ScalingParameters parameters)
        {
            if (parameters.IsDynamic)
            {
                CcMesh ccp = CcPoint.Mesh.Duplicate(null);
                ccp.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
                DynamicMesh = ccp as CcPointMesh;

                DBOData = DynamicMesh.CreateBOData() as PointBOData;
            }
            else
            {
                // Committed scaling saves the point, scales the CcPoint about ScaleCenter by
                // ScaleFactor, then refreshes the coordinates from it.
                if (CanScale(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);

                    CcPoint.Scale(parameters.ScaleCenter, parameters.ScaleFactor);

                    RefreshLocationFromCcPoint(parameters.Stamp);

                    DataCenter.Instance.NeedToUpdateBoundingBox = true;

                    DataCenter.Instance.GmPoints.UpdateCoordinates(this);

                    UpdateProperties(false);
                }
            }
        }

        /// <summary>
        /// Has four paths: dynamic or committed, each either a plain rotation of the point or a
        /// revolve that sweeps it along an arc.
        /// </summary>
        public override void Rotate(RotationParameters parameters)
        {
            if (parameters.IsDynamic)
            {
                DynamicMesh = null;
                CurveDynamicMesh = null;
                SurfaceDynamicMesh = null;
                SurfaceDBOData = null;
                CurveDBOData = null;
                DBOData = null;

                // A plain rotation preview rotates a copy of the point mesh in the arc's plane
                // about its centre by its angle.
                if (!parameters.CanRevolve)
                {
                    CcMesh ccp = CcPoint.PointMesh.Duplicate(null);
                    ccp.Rotate(parameters.Arc.Plane, parameters.Arc.Center, parameters.Arc.Angle);
                    DynamicMesh = ccp as CcPointMesh;

                    DBOData = DynamicMesh.CreateBOData() as PointBOData;
                }
                else
                {
                    CcMessageLog.Active = false;

                    //line creation
                    if (parameters.Arc.Angle == Math.PI * 2.0 && parameters.CanCreateSurfacesAfterRevolve)
                    {
                        CcCircle revArc = new CcCircle(parameters.Arc.Plane, (Location - parameters.Arc.Center).Length);

                        if (!revArc.IsValid)
                            return;

                        CcVector3d diff = Location - revArc.StartPoint;
                        revArc.Translate(ref diff);

                        GmPoint thisstartapp = this;

                        CcPoint3d p = revArc.PointAt(Math.PI / 2.0);

                        // The circle is split at its midpoint. Each half is defined by three
                        // points: start, an interior point at parameter π/2 or 3π/2, and end.
                        CcCircularArc arc1 = new CcCircularArc(revArc.StartPoint, p, revArc.MidPoint);

                        CcPoint3d p2 = revArc.PointAt(3.0 * Math.PI / 2.0);

                        CcCircularArc arc2 = new CcCircularArc(
                            revArc.MidPoint,
                            p2,
                            revArc.EndPoint);

                        CcPoint tcPoint = new CcPoint(revArc.MidPoint);

                        // The FastMode flags are saved, NoArea is cleared while the arc curves are
                        // created, and then the saved flags are restored.
                        var catlog = CcGlobals.FastMode;
                        CcGlobals.FastMode &= ~CcFastMode.NoArea;
                        // The two arcs share this point's CcPoint at their outer ends and tcPoint
                        // at the middle, so together they close the loop.
                        CcCircularArcCurve ccArc1 = CcCircularArcCurve.Create(arc1, true, thisstartapp.CcPoint, tcPoint);
                        CcCircularArcCurve ccArc2 = CcCircularArcCurve.Create(arc2, false, tcPoint, thisstartapp.CcPoint);

                        CcGlobals.FastMode = catlog;

                        if (ccArc1 is not null && ccArc2 is not null)
                        {

                            CcCurveMesh curveMesh1 = ccArc1.CircularArc.CreateCurveMesh(CcCurveMeshLevel.Lines);
                            CcCurveMesh curveMesh2 = ccArc2.CircularArc.CreateCurveMesh(CcCurveMeshLevel.Lines);
                            CcCurveMesh joinedCurveMesh = new CcCurveMesh();
                            joinedCurveMesh.Join(curveMesh1);
                            joinedCurveMesh.Join(curveMesh2);
                            CurveDynamicMesh = joinedCurveMesh;

                            if (CurveDynamicMesh is not null) CurveDBOData = CurveDynamicMesh.CreateBOData() as CurveBOData;

                            //Surface creation

                            if (parameters.CanCreateSurfacesAfterRevolve)
                            {
                                CcPlanarSurface plsf = CcPlanarSurface.Create(new CcSimpleCurve[] { ccArc1, ccArc2 });
                                SurfaceDynamicMesh = plsf.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles | CcSurfaceMeshLevel.Triangles);

                                if (SurfaceDynamicMesh is not null) SurfaceDBOData = SurfaceDynamicMesh.CreateBOData() as SurfaceBOData;

                            }
                        }
                    }
                    else
                    {
                        // Any other angle, or a full turn without surfaces, previews a single arc.
                        // It is built around the centre with the point's distance as radius, then
                        // shifted so its start sits on the point.
                        CcCircularArc arc = new CcCircularArc(parameters.Arc.Plane, parameters.Arc.Center,
                            (Location - parameters.Arc.Center).Length, parameters.Arc.Angle);
                        CcVector3d diff = Location - arc.PointAtStart;
                        arc.Translate(ref diff);
                        if (arc.IsValid)
                        {
                            CurveDynamicMesh = arc.CreateCurveMesh(CcCurveMeshLevel.Lines);
                            if (CurveDynamicMesh is not null) CurveDBOData = CurveDynamicMesh.CreateBOData() as CurveBOData;
                        }
                    }
                }
            }
            else
            {
                // Committed mode saves the point first, before any of the rotation or revolve
                // branches.
                if (CanRotate(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);

                    if (!parameters.CanRevolve)
                    {
                        // A plain rotation turns the CcPoint by the arc angle about the plane
                        // normal through the centre; the coordinates then follow.
                        CcPoint.Rotate(parameters.Arc.Angle, parameters.Arc.Plane.Normal, parameters.Arc.Center);
                        RefreshLocationFromCcPoint(parameters.Stamp);
                    }
                    else
                    {
                        //line creation

                        CcMessageLog.Active = true;

                        // A full-turn revolve adds a point at the circle's midpoint and two arc
                        // curves running from this point and back to it. When
                        // CanCreateSurfacesAfterRevolve is set, it also adds a surface bounded by
                        // the two arcs. Everything is added with the stamp, and this point itself
                        // does not move.
                        if (parameters.Arc.Angle == Math.PI * 2.0)
                        {
                            CcCircle revArc = new CcCircle(parameters.Arc.Plane, (Location - parameters.Arc.Center).Length);

                            if (!revArc.IsValid)
                                return;

                            CcVector3d diff = Location - revArc.StartPoint;
                            revArc.Translate(ref diff);

                            GmPoint startapp = this;

                            GmPoint endapp = new GmPoint(Location);

                            CcPoint3d p = revArc.PointAt(Math.PI / 2.0);
                            CcCircularArc arc1 = new CcCircularArc(revArc.StartPoint, p, revArc.MidPoint);
                            CcPoint3d p2 = revArc.PointAt(3.0 * Math.PI / 2.0);
                            CcCircularArc arc2 = new CcCircularArc(
                                revArc.MidPoint,
                                p2,
                                revArc.EndPoint);

                            CcPoint tcPoint = new CcPoint(revArc.MidPoint);
                            CcMessageLog.Active = true;
                            CcCircularArcCurve ccArc1 = CcCircularArcCurve.Create(arc1, true, startapp.CcPoint, tcPoint);
                            CcCircularArcCurve ccArc2 = CcCircularArcCurve.Create(arc2, false, tcPoint, startapp.CcPoint);
                            CcMessageLog.Active = false;

                            // Wraps tcPoint, which is already the shared middle end of both arcs,
                            // in a GmPoint and adds it, so the arcs' midpoint exists in the model.
                            GmPoint tmpEndApp = new GmPoint(tcPoint);
                            DataCenter.Instance.GmPoints.Add(tmpEndApp, true, parameters.Stamp);

                            GmCircularArcCurve gmArc1 = new GmCircularArcCurve(ccArc1, null, null, false);
                            GmCircularArcCurve gmArc2 = new GmCircularArcCurve(ccArc2, null, null, false);

                            DataCenter.Instance.GmCurves.Add(gmArc1, true, parameters.Stamp);
                            DataCenter.Instance.GmCurves.Add(gmArc2, true, parameters.Stamp);

                            if (parameters.CanCreateSurfacesAfterRevolve)
                            {
                                CcMessageLog.Active = true;
                                CcSurface ss = CcSurfaceCreator.Create(new CcSimpleCurve[] { gmArc1.CcSimpleCurve, gmArc2.CcSimpleCurve });
                                CcMessageLog.Active = false;
                                GmSurface newgmSurface = GmSurface.Create(ss, null, null, false);

                                DataCenter.Instance.GmSurfaces.Add(newgmSurface, true, parameters.Stamp);

                            }

                        }
                        else
                        {
                            // A partial revolve adds a point at the arc's end and one arc curve
                            // from this point to it. Nothing is added when the arc is not valid.
                            CcCircularArc arc = new CcCircularArc(parameters.Arc.Plane, parameters.Arc.Center, (Location - parameters.Arc.Center).Length, parameters.Arc.Angle);
                            CcVector3d diff = Location - arc.PointAtStart;

                            arc.Translate(ref diff);

                            if (arc.IsValid)
                            {
                                GmPoint ed = new GmPoint(arc.PointAtEnd);
                                DataCenter.Instance.GmPoints.Add(ed, parameters.Stamp != null, parameters.Stamp);

                                CcCircularArcCurve ccArc = new CcCircularArcCurve(arc, CcPoint, ed.CcPoint);

                                if (ccArc is not null && ccArc.IsValid)
                                {
                                    GmCircularArcCurve gmArc = new GmCircularArcCurve(ccArc, null, parameters.Stamp, false);
                                    DataCenter.Instance.GmCurves.Add(gmArc, parameters.Stamp != null, parameters.Stamp);
                                }
                            }
                        }
                    }

                    // Runs after every committed rotation or revolve, except when the full-turn
                    // branch returned early on an invalid circle.
                    DataCenter.Instance.NeedToUpdateBoundingBox = true;

                    DataCenter.Instance.GmPoints.UpdateCoordinates(this);
                    UpdateProperties(false);

                }
            }
        }

        #region Serialize
        /// <summary>
        /// Wraps the clone constructor; link handling follows its clone type rules.
        /// </summary>
        public GmPoint CreateClone(CloneTypes cloneType)
        {
            return new GmPoint(this, cloneType);
        }

        public override void Serialize(XmlWriter writer)
        {
            // Points hidden from the collection write nothing unless segment curves or points are
            // being serialized.
            if (!IsVisibleInCollection && !ActiveState.SerializingSegmentCurvesOrPoints) return;

            SerializeNameAttribute attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            // Atena3D projects write all three coordinates as XYZ. Other projects write XY, so Z
            // is not stored.
            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
            {
                writer.WriteAttributeString("XYZ", string.Format("{0}, {1}, {2}", ValueOrExpressionX.GetAttributeString(),
                    ValueOrExpressionY.GetAttributeString(), ValueOrExpressionZ.GetAttributeString()));
            }
            else
            {
                writer.WriteAttributeString("XY", string.Format("{0}, {1}", ValueOrExpressionX.GetAttributeString(),
                    ValueOrExpressionY.GetAttributeString()));
            }

            if (ParentCurves.Count() > 0)
            {
                // Parent curve ids are sorted before writing, so parents with ids 7 and 3 are
                // written in the order 3, 7.
                writer.WriteAttributeString("Curves", ConvertHelper.ToStringSeparatedByComma(ParentCurves.Select(c => c.Id).
                    OrderBy(id => id).ToArray()));
            }

            if (_springType != null)
            {
                writer.WriteAttributeString("SpringType", _springType.Id.ToString());
            }

            if (_feMeshSizeParams != null)
            {
                writer.WriteAttributeString("MeshSize", _feMeshSizeParams.Id.ToString());
            }

            if (_feMeshAdvancedParams != null)
            {
                writer.WriteAttributeString("MeshAdvanced", _feMeshAdvancedParams.Id.ToString());
            }

            SuffixSerialization(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads XYZ, or XY when XYZ is absent, and returns null with an error message at the first
        /// coordinate that is not valid. Z is read only when there are three entries and the
        /// project is Atena3D; otherwise Z is zero. With no coordinate attribute, or a list that
        /// fails to parse, all three stay Unset and a point is still built.
        /// </summary>
        public static GmPoint DeserializeFromProject(XElement element)
        {
            ValueOrExpression x = ValueOrExpression.Unset;
            ValueOrExpression y = ValueOrExpression.Unset;
            ValueOrExpression z = ValueOrExpression.Unset;

            XAttribute attr = element.Attribute("XYZ") ?? element.Attribute("XY");

            if (attr != null && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out string[] coords, MessageDisplayType.MLCenter))
            {
                x.DeserializeFrom(element, coords[0]);
                if (!x.IsValid)
                {
                    RegularMessages.ErrorInvalidCoordinate("X", coords[0], MessageDisplayType.MLCenter);
                    return null;
                }
                y.DeserializeFrom(element, coords[1]);
                if (!y.IsValid)
                {
                    RegularMessages.ErrorInvalidCoordinate("Y", coords[1], MessageDisplayType.MLCenter);
                    return null;
                }
                if (coords.Length == 3 && PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    z.DeserializeFrom(element, coords[2]);
                    if (!z.IsValid)
                    {
                        RegularMessages.ErrorInvalidCoordinate("Z", coords[2], MessageDisplayType.MLCenter);
                        return null;
                    }
                }
                else
                {
                    z = ValueOrExpression.Zero;
                }
            }

            // Built with crossLink true, so expression parameters are registered here.
            // DeserializeFrom then stores the link ids, and Link must still be called to turn them
            // into objects.
            GmPoint obj = new GmPoint(new LocationValuesOrExpressions(x, y, z), true);
            obj.DeserializeFrom(element);
            return obj;
        }

        /// <summary>
        /// Only stores ids; Link finds the objects later. A missing or unparsable attribute leaves
        /// the corresponding stored id as it was.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute attr = element.Attribute("Curves");
            if (attr != null && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] curveIds, MessageDisplayType.MLCenter))
            {
                _parentCurveLinkIds = curveIds;
            }

            attr = element.Attribute("SpringType");
            if (attr != null && ParserHelper.TryParse(attr.Value, out int springTypeId, MessageDisplayType.MLCenter))
            {
                _springTypeLinkId = springTypeId;
            }
        }

        /// <summary>
        /// Turns the stored ids into objects. If the curve lookup fails, the point ends with no
        /// parents. If the spring-type id is not found, the type is cleared. If the id names
        /// another kind of element type, an error is reported and the current _springType is kept.
        /// </summary>
        public override void Link()
        {
            base.Link();
            List<GmCurve> curves;
            if (FindHelper.TryFindEntities(_parentCurveLinkIds, DataCenter.Instance.GmCurves, out curves, MessageDisplayType.MLCenter))
            {
                _parentCurves = new HashSet<GmCurve>(curves);
            }
            else
            {
                _parentCurves.Clear();
            }

            ElementType spType;
            if (FindHelper.TryFindEntity(_springTypeLinkId, DataCenter.Instance.ElementTypes, out spType, MessageDisplayType.MLCenter))
            {
                if (!(spType is SpringPointType))
                {
                    RegularMessages.ErrorNotTypeOf(spType.Name, "SpringPointType", MessageDisplayType.MLCenter);
                }
                else
                {
                    _springType = spType as SpringPointType;
                }

            }
            else
            {
                _springType = null;
            }

            // During undo/redo, the CcPoint's id, parents and layer are set again from this
            // object's resolved links.
            if (ActiveState.UndoRedoInProcess && CcGeometry != null)
            {
                CcGeometry.Id = Id;
                CcGeometry.SetParents(_parentCurves.Select(c => c.CcCurve));
                SetLayerToCcGeometry();
            }

            if (ActiveState.Deserializing && CcGeometry != null)
            {
                LinkAmSelection();
            }

            // The coordinate expressions resolve their own links, and then UpdateProperties raises
            // notifications and rebuilds the render buffers.
            ValueOrExpressionX.Link();
            ValueOrExpressionY.Link();
            ValueOrExpressionZ.Link();


            UpdateProperties();
        }

        /// <summary>
        /// Rebuilds every stored id from the current objects, including those of the coordinate
        /// expressions. No spring type gives 0.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            _parentCurveLinkIds = ParentCurves.Select(c => c.Id).ToArray();
            _springTypeLinkId = SpringType != null ? SpringType.Id : 0;

            ValueOrExpressionX.UpdateLinkIds();
            ValueOrExpressionY.UpdateLinkIds();
            ValueOrExpressionZ.UpdateLinkIds();
        }

        /// <summary>
        /// Recomputes each coordinate that has an expression, then moves the CcPoint to the
        /// results; plain values are used as they are. Without a CcPoint, a new one is built with
        /// this Id and the parent curves' CcCurves.
        /// </summary>
        public void UpdateExpressionResults()
        {
            if (ValueOrExpressionX.IsDefinedExpression)
            {
                ValueOrExpressionX.ExpressionObject.TryComputeExpression(MessageDisplayType.MLCenter);
            }
            if (ValueOrExpressionY.IsDefinedExpression)
            {
                ValueOrExpressionY.ExpressionObject.TryComputeExpression(MessageDisplayType.MLCenter);
            }
            if (ValueOrExpressionZ.IsDefinedExpression)
            {
                ValueOrExpressionZ.ExpressionObject.TryComputeExpression(MessageDisplayType.MLCenter);
            }

            if (CcPoint != null)
            {
                CcPoint.MoveTo(ValueOrExpressionX.Result, ValueOrExpressionY.Result, ValueOrExpressionZ.Result);
            }
            else
            {
                CcGeometry = new CcPoint(new CcPoint3d(ValueOrExpressionX.Result, ValueOrExpressionY.Result, ValueOrExpressionZ.Result),
                       Id, ParentCurves.Select(c => c.CcCurve));
            }
        }
        #endregion

        #region T3D serialization

        /// <summary>
        /// Writes the CcPoint's vertex line, followed by the common suffix from T3dStringCommon.
        /// </summary>
        public override string T3dString(bool useParams)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CcPoint.T3dVertex());
            T3dStringCommon(sb);
            return sb.ToString();
        }

        /// <summary>
        /// Returns the joint line that CcPoint.InpJoint produces for this point.
        /// </summary>
        public string InpString()
        {
            return CcPoint.InpJoint();
        }

        /// <summary>
        /// Only points that count as T3D vertices get a name: a fixed prefix followed by the id, so
        /// id 12 gives $N$V12. Other points get an empty string.
        /// </summary>
        public override string T3dSelectionName(bool isNode, bool isReinf)
        {
            if (IsT3dVertex)
            {
                return "$N$V" + _id.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
