/*
 * Wraps a geometry-library curve (CcGeometry) as a model object whose two ends are resolved to
 * GmPoint entities held by the DataCenter, and keeps render buffers for both normal and
 * axisymmetric display. Construction reads the end points from the curve's vertices and then
 * builds buffers; cloning, deserialization and Link instead restore the ends from stored point
 * Ids, so DeserializeFrom must run before Link. Translate, Scale and Rotate either build a
 * temporary preview mesh (dynamic mode) or change the real geometry after saving state under a
 * command stamp, and they can extrude or revolve the curve into new surfaces and solids. Static
 * events report selection, visibility, focus, highlight, label and lock changes of any curve to a
 * single set of handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
	using AtenaStudio.Preprocessor.Attributes;
	using Collections;
	using Interfaces;
	using Messaging;

	/// <summary>
	/// Abstract base: subclasses supply reversal, subdivision and cloning, while this class handles
	/// endpoint links, buffers, transforms and serialization.
	/// </summary>
	[ClassDisplayString("Curve")]
	public abstract class GmCurve : GmObject, ICreateClone<GmCurve>
	{
		#region Protected Data Members

		/// <summary>
		/// Point entities at the curve ends. LoadLinksFromCcGeometry sets them from the curve's
		/// vertex Ids, the clone constructor sets them per clone type, and Link sets them from the
		/// stored Ids; after Link either one can be null if its Id was not found.
		/// </summary>
		protected GmPoint _startPoint;
		protected GmPoint _endPoint;

		/// <summary>
		/// Ids of the end points as written by Serialize and resolved by Link; UpdateLinkIds stores
		/// 0 for a missing point.
		/// </summary>
		protected int _startPointLinkId;
		protected int _endPointLinkId;
		#endregion

		/// <summary>
		/// Place of the curve in the order of its beam path. The INP writer puts only curves of
		/// order 0 into a beam 1d element group; nothing sets another order, so every curve is 0.
		/// </summary>
		public int CurveOrder { get; set; }

		#region Abstract Methods

		public abstract bool Reverse(CommandStamp stamp = null);
		public abstract bool Subdivide(CcSubdivisionParameters_Curves parameters, bool showBox, CommandStamp stamp, out List<GmCurve> subCurves);
		public abstract GmCurve CreateClone(CloneTypes cloneType);
		#endregion

		#region Events

		/// <summary>
		/// Static events, so one handler hears every curve; the sender is the curve that changed
		/// and the event args are null.
		/// </summary>
		public static event EventHandler IsSelectedChanged;
		public static event EventHandler IsVisibleChanged;
		public static event EventHandler IsFocusedChanged;
		public static event EventHandler IsHighlightedChanged;
		public static event EventHandler IsShownLabelChanged;
		public static event EventHandler IsLockedUpdated;
		#endregion

		#region Constructors

		/// <summary>
		/// Passes a null name to the base and sets no geometry, points or buffers.
		/// </summary>
		protected GmCurve() : base(null)
		{

		}

		/// <summary>
		/// When convertBrep is set, the curve's brep is converted under the stamp before anything
		/// else is done with the curve.
		/// </summary>
		protected GmCurve(CcCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false) : base(name)
		{
			if(convertBrep)
			{
				BrepConverter.Convert(curve.CurveBrep, stamp);
			}

			// The geometry must be assigned first: LoadLinksFromCcGeometry reads its start and end
			// vertices, and CreateRBO reads its mesh data.
			CcGeometry = curve;

			LoadLinksFromCcGeometry(stamp);
			CreateRBO();
		}

		protected GmCurve(GmCurve curve, CloneTypes cloneType) : base(curve, cloneType)
		{
			// The geometry is duplicated rather than reused, and each buffer is copied only when
			// the source curve has one.
			CcGeometry = curve.CcCurve.DuplicateCurve();
			RBO = curve.RBO != null ? new CurveRBO(curve.RBO) : null;
			AxiRBO = curve.AxiRBO != null ? new SurfaceRBO(curve.AxiRBO) : null;

			// WithLinkIds copies only the endpoint Ids, so Link must later resolve them. The extent
			// modes either share the original points or clone them.
			if(cloneType == CloneTypes.WithLinkIds)
			{
				_startPointLinkId = curve.StartPoint.Id;
				_endPointLinkId = curve.EndPoint.Id;
			}
			else if(cloneType == CloneTypes.WithLinks)
			{
				_startPoint = curve.StartPoint;
				_endPoint = curve.EndPoint;

				// Mesh size settings are taken from the source only in this mode; the other modes
				// leave them as they are here.
				_feMeshSizeParams = curve.FEMeshSizeParams;
				_feMeshAdvancedParams = curve.FEMeshAdvancedParams;

				UpdateLinkIds();
			}
			else if(cloneType == CloneTypes.WithoutLinks)
			{
				_startPoint = curve.StartPoint.CreateClone(CloneTypes.WithoutLinks);
				_endPoint = curve.EndPoint.CreateClone(CloneTypes.WithoutLinks);

				UpdateLinkIds();
			}
			else
			{
				// Any other clone type assigns no point fields here; with the base getters
				// UpdateLinkIds then stores 0 for both Ids.
				UpdateLinkIds();
			}
		}

		#endregion

		#region Properties

		public override GmObjectType GmObjectType { get { return GmObjectType.Curve; } }

		/// <summary>
		/// Each cast gives null when the geometry is missing or of another type.
		/// </summary>
		public CcCurve CcCurve { get { return CcGeometry as CcCurve; } }
		public CcSimpleCurve CcSimpleCurve { get { return CcGeometry as CcSimpleCurve; } }

		public CcCurveType CcCurveType
		{
			get
			{
				// Without geometry the enum's default value is returned instead of failing.
				return CcCurve == null ? default(CcCurveType) : CcCurve.CurveType;
			}
		}

		public virtual GmPoint StartPoint { get { return _startPoint; } }
		public virtual GmPoint EndPoint { get { return _endPoint; } }

		public double Length
		{
			get
			{
				// Gives 0 when there is no geometry, so a length of 0 does not by itself mean a
				// degenerate curve.
				return CcCurve == null ? 0 : CcCurve.CurveBrep.Length;
			}
		}

		public virtual bool IsClosed
		{
			get
			{
				return CcCurve != null && CcCurve.IsClosed;
			}
		}

		public virtual bool IsPlanar
		{
			get
			{
				return CcCurve != null && CcCurve.Brep.IsPlanar;
			}
		}
		/// <summary>
		/// CcPlane.Unset stands for no geometry, and Normal below turns that into CcVector3d.Unset.
		/// </summary>
		public virtual CcPlane Plane
		{
			get
			{
				return CcCurve == null ? CcPlane.Unset : CcCurve.Brep.Plane;
			}
		}

		public CcVector3d Normal
		{
			get
			{
				return Plane == CcPlane.Unset ? CcVector3d.Unset : Plane.Normal;
			}
		}

		public virtual CcPoint3d MidPoint
		{
			get
			{
				// Uses the centroid of the brep and gives CcPoint3d.Unset when the geometry or its
				// brep is missing; TangetAtMid takes its tangent at the same centroid.
				return CcCurve == null || CcCurve.Brep == null ? CcPoint3d.Unset : CcCurve.Brep.Centroid;
			}
		}

		public virtual CcVector3d TangetAtMid
		{
			get
			{
				return CcCurve == null || CcCurve.Brep == null ? CcVector3d.Unset : CcCurve.CurveBrep.TangentAtCentroid;
			}
		}

		public virtual bool IsReinforcement
		{
			get
			{
				// The decision rests only on the element type: RECurveType or any subtype of it
				// counts, and a null ElementType gives false.
				return ElementType != null && ElementType is RECurveType;
			}
		}

		/// <summary>
		/// Yields the start and then the end, including nulls; SaveToDataCenter walks this
		/// sequence, so an override decides which points are saved with the curve.
		/// </summary>
		public virtual IEnumerable<GmPoint> AllVertices
		{
			get
			{
				yield return _startPoint;
				yield return _endPoint;
			}
		}

		public List<GmSolid> ReinforcedSolids { get; set; }
		public List<GmSurface> ReinforcedSurfaces { get; set; }
		#endregion

		#region Shared Properties

		/// <summary>
		/// Setters that go through SetProperty raise their static event only when SetProperty
		/// reports a change, so setting an equal value fires nothing.
		/// </summary>
		public override bool IsSelected
		{
			get { return _isSelected; }
			protected set
			{
				if(this.SetProperty(ref _isSelected, value))
				{
					IsSelectedChanged?.Invoke(this, null);
				}
			}
		}

		public override bool IsLocked
		{
			get { return _isLocked; }
			set
			{
				if(this.SetProperty(ref _isLocked, value))
				{
					IsLockedUpdated?.Invoke(this, null);
				}
			}
		}

		public override bool IsVisible
		{
			get { return _isVisible; }
			set
			{
				if(this.SetProperty(ref _isVisible, value))
				{
					IsVisibleChanged?.Invoke(this, null);
				}
			}
		}

		/// <summary>
		/// Focus and highlight compare and assign the field directly instead of going through
		/// SetProperty; the static event still fires only on a real change.
		/// </summary>
		public override bool IsFocused
		{
			get { return _isFocused; }
			protected set
			{
				if(_isFocused != value)
				{
					_isFocused = value;

					IsFocusedChanged?.Invoke(this, null);
				}
			}
		}

		public override bool IsHighlighted
		{
			get { return _isHighlighted; }
			protected set
			{
				if(_isHighlighted != value)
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
				if(this.SetProperty(ref _isShownLabel, value))
				{
					IsShownLabelChanged?.Invoke(this, null);
				}
			}
		}
		#endregion

		#region Graphic Buffer Object

		/// <summary>
		/// Render buffer for the curve itself; CreateRBO builds or refills it from RBOData, the
		/// mesh data held by CcCurve.
		/// </summary>
		public CurveRBO RBO { get; protected set; }

		public CurveBOData RBOData
		{
			get
			{
				return CcCurve == null ? null : CcCurve.CurveBOData;
			}
		}

		/// <summary>
		/// Preview mesh and buffer data from a dynamic Translate, Scale or Rotate; each dynamic
		/// call replaces them, and the static transform paths here do not clear them.
		/// </summary>
		public CcCurveMesh DynamicMesh { get; private set; }
		public CurveBOData DBOData { get; protected set; }

		/// <summary>
		/// Surface preview used when a dynamic extrude or revolve is shown as faces rather than as
		/// contour lines.
		/// </summary>
		public CcSurfaceMesh SurfaceDynamicMesh { get; private set; }
		public SurfaceBOData SurfaceDBOData { get; protected set; }

		public CcCurveMesh Mesh { get { return CcCurve == null ? null : CcCurve.CurveMesh; } }
		#endregion

		#region Axi Mode

		/// <summary>
		/// Mesh data of the curve swept one full turn about the Y axis through the origin, used to
		/// draw the curve as a surface in axisymmetric projects.
		/// </summary>
		public SurfaceBOData AxiBOData { get; private set; }
		public SurfaceRBO AxiRBO { get; private set; }

		/// <summary>
		/// The old buffer is always cleared first, so outside axisymmetric mode the curve ends up
		/// with no axi buffer. With updateBOData the swept mesh is recomputed; otherwise the cached
		/// AxiBOData is used. While importing or deserializing no buffer is built.
		/// </summary>
		public void CreateAxiRBO(bool updateBOData)
		{
			#region Clear Old Axi BO

			if(AxiRBO != null)
			{
				AxiRBO.Clear();
				AxiRBO = null;
			}
			#endregion

			// not axi mode
			if(ProjectSettings.Instance.SpaceType != SpaceType.Axisymmetric)
			{
				return;
			}

			#region Create
			if(updateBOData)
			{
				UpdateAxiBOData();
			}

			if(AxiBOData != null && !ActiveState.Importing && !ActiveState.Deserializing)
			{
				if(AxiRBO != null)
				{
					AxiRBO.CreateBuffersFromBOData(AxiBOData);
				}
				else
				{
					AxiRBO = new SurfaceRBO(AxiBOData);
				}
			}
			else
			{
				AxiRBO = null;
			}
			#endregion
		}

		/// <summary>
		/// Compound curves get no axi data. A duplicate of the curve is revolved so the model's own
		/// curve is not passed to the new surface. Example: a line from (1,0,0) to (2,0,0) swept by
		/// 2π about Y gives a flat ring between radii 1 and 2 in the XZ plane.
		/// </summary>
		public void UpdateAxiBOData()
		{
			if(this.CcCurve is CcCompoundCurve)
			{
				AxiBOData = null;
				return;
			}

			var axialSurface = CcRevolvedSurface.Create(CcCurve.DuplicateCurve() as CcSimpleCurve,
														new CcLine(CcPoint3d.Zero, CcVector3d.YAxis),
														2.0 * Math.PI);
			if(axialSurface == null || !axialSurface.IsValid)
			{
				AxiBOData = null;
			}
			else
			{
				AxiBOData = (axialSurface.Mesh as CcSurfaceMesh).CreateBOData() as SurfaceBOData;
			}
		}
		#endregion

		/// <summary>
		/// Notifies bindings of the values derived from geometry. The transforms pass false, so
		/// their paths do not rebuild the buffer here.
		/// </summary>
		protected override void UpdateProperties(bool createRBO = true)
		{
			RaisePropertyChanged(() => BoundingBox);
			RaisePropertyChanged(() => MidPoint);
			RaisePropertyChanged(() => Length);
			RaisePropertyChanged(() => IsValid);

			if(createRBO)
			{
				CreateRBO();
			}
		}

		#region Data Access
		/// <summary>
		/// Saves the layer, the curve and every vertex under the stamp; the transforms call this
		/// before changing geometry, so the stamp holds the state from before the change.
		/// </summary>
		public override void SaveToDataCenter(CommandStamp stamp)
		{
			DataCenter.Instance.Layers.Save(Layer, stamp);
			DataCenter.Instance.GmCurves.Save(this, stamp);

			foreach(var p in AllVertices)
			{
				p.SaveToDataCenter(stamp);
			}
		}
		#endregion

		/// <summary>
		/// Only the two end points are added as the curve's lower geometry.
		/// </summary>
		public override void GetLowerGeometry(ref GeometryGroup group)
		{
			group.Points.Add(StartPoint);
			group.Points.Add(EndPoint);
		}

		#region Geometry Access

		/// <summary>
		/// Saves the curve first only when a stamp is given and the curve already has an Id above
		/// 0. If the geometry accepts the new vertex, the point fields are re-read from the curve's
		/// vertices and each end point reloads its own links; if it refuses, the fields stay as
		/// they were.
		/// </summary>
		public void ReplaceStartPoint(GmPoint point, CommandStamp stamp = null)
		{
			if(stamp != null && Id > 0)
			{
				DataCenter.Instance.GmCurves.Save(this, stamp);
			}

			if(CcCurve.ReplaceStartPoint(point.CcPoint, true))
			{
				LoadLinksFromCcGeometry(stamp);
				LoadChildrenLinksFromCcGeometry();

				RaisePropertyChanged(() => StartPoint);
			}
		}
		public void ReplaceEndPoint(GmPoint point, CommandStamp stamp = null)
		{
			if(stamp != null && Id > 0)
			{
				DataCenter.Instance.GmCurves.Save(this, stamp);
			}

			if(CcCurve.ReplaceEndPoint(point.CcPoint, true))
			{
				LoadLinksFromCcGeometry(stamp);
				LoadChildrenLinksFromCcGeometry();

				RaisePropertyChanged(() => EndPoint);
			}
		}

		/// <summary>
		/// Same steps as the single-end methods, but both vertices are replaced in one call to the
		/// geometry and both ends are notified.
		/// </summary>
		public void ReplaceEndPoints(GmPoint newStartPoint, GmPoint newEndPoint, CommandStamp stamp = null)
		{
			if(stamp != null && Id > 0)
			{
				DataCenter.Instance.GmCurves.Save(this, stamp);
			}

			if(CcCurve.ReplaceEndPoints(newStartPoint.CcPoint, newEndPoint.CcPoint, true))
			{
				LoadLinksFromCcGeometry(stamp);
				LoadChildrenLinksFromCcGeometry();

				RaisePropertyChanged(() => StartPoint);
				RaisePropertyChanged(() => EndPoint);
			}
		}

		/// <summary>
		/// Lets each end point re-read its own links from its geometry after the curve's vertices
		/// changed.
		/// </summary>
		public override void LoadChildrenLinksFromCcGeometry(CommandStamp stamp = null)
		{
			StartPoint.LoadLinksFromCcGeometry();
			EndPoint.LoadLinksFromCcGeometry();
		}

		/// <summary>
		/// Finds each GmPoint in DataCenter.GmPoints by the Id of the matching vertex of the Cc
		/// curve. When no point is found, Debugger.Break is called and the field keeps its previous
		/// value. Fixed links are then loaded and, unless updateLinkIds is false, the stored Ids
		/// are taken from the new points.
		/// </summary>
		public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
		{
			if(stamp != null && Id > 0)
			{
				DataCenter.Instance.GmCurves.Save(this, stamp);
			}

			GmPoint startPoint;
			if(FindHelper.TryFindEntity<GmPoint>(CcCurve.VertexAtStart.Id,
												 DataCenter.Instance.GmPoints,
												 out startPoint))
			{
				_startPoint = startPoint;
			}
			else
			{
				System.Diagnostics.Debugger.Break();
			}

			GmPoint endPoint;
			if(FindHelper.TryFindEntity<GmPoint>(CcCurve.VertexAtEnd.Id,
												 DataCenter.Instance.GmPoints,
												 out endPoint))
			{
				_endPoint = endPoint;
			}
			else
			{
				System.Diagnostics.Debugger.Break();
			}

			LoadFixedLinksFromCcGeometry(stamp);

			if(updateLinkIds)
			{
				UpdateLinkIds();
			}

			RaisePropertyChanged(() => StartPoint);
			RaisePropertyChanged(() => EndPoint);
		}

		/// <summary>
		/// Location is copied into a local because the library takes it by ref; the GmPoint itself
		/// is not passed in.
		/// </summary>
		public PointRelation GetPointRelation(GmPoint point, double tolerance)
		{
			var location = point.Location;
			return CcCurve.GetPointRelation(ref location, tolerance);
		}

		/// <summary>
		/// Gives null, not an empty list, when there is no geometry.
		/// </summary>
		public List<CcPoint3d> GetSubdivisionLocations(CcSubdivisionParameters_Curves parameters)
		{
			return CcCurve?.GetSubdivisionLocations(parameters);
		}
		#endregion

		#region Transformation Operations
		/// <summary>
		/// Dynamic calls build only preview meshes and leave the model alone; static calls save
		/// state and then either extrude or move, but only if CanTranslate allows it.
		/// </summary>
		public override void Translate(TranslationParameters parameters)
		{
			if(parameters.IsDynamic)
			{
				DynamicMesh = null;
				DBOData = null;

				SurfaceDynamicMesh = null;
				SurfaceDBOData = null;

				if(parameters.CanExtrude)
				{
					// Turns off the library's message log for the preview; the static extrude path
					// turns it on again.
					CcMessageLog.Active = false;

					var translationVector = parameters.TranslationDelta;

					// All previews were cleared above, so a zero extrusion vector leaves nothing
					// to draw.
					if(translationVector.IsZero)
					{
						return;
					}

					var polyline = new CcPolyline((CcCurve as CcSimpleCurve).Approximate(CcSettings.SmoothingQuality, false));
					SurfaceDynamicMesh = CcFastSurfaceMeshCreator.CreateExtrudedSurfaceMesh(polyline, parameters.TranslationDelta, false);
					if(SurfaceDynamicMesh != null)
					{
						// The extruded mesh is built from the curve where it is and then shifted
						// by PositionDelta, so the offset of the start and the extrusion vector
						// stay separate.
						var positionDelta = parameters.PositionDelta;
						SurfaceDynamicMesh.Translate(ref positionDelta);

						if(parameters.CanCreateSurfacesAfterExtrusion)
						{
							SurfaceDBOData = SurfaceDynamicMesh.CreateBOData() as SurfaceBOData;
						}
						else
						{
							// Without surface creation only the contour lines of the extruded mesh
							// are shown, wrapped as a curve mesh.
							DynamicMesh = new CcCurveMesh()
							{
								LinesVertices = SurfaceDynamicMesh.LinesContourVertices,
								LinesIndices = SurfaceDynamicMesh.LinesContourIndices,
							};

							DBOData = DynamicMesh.CreateBOData() as CurveBOData;
						}
					}
				}
				else
				{
					// Plain move preview: a copy of the current mesh is shifted by both deltas,
					// and the real geometry is left alone.
					var mesh = CcCurve.CurveMesh.Duplicate();
					mesh.Translate(parameters.PositionDelta, parameters.TranslationDelta);
					DynamicMesh = mesh as CcCurveMesh;
					DBOData = DynamicMesh.CreateBOData() as CurveBOData;
				}
			}
			else if(CanTranslate(parameters))
			{
				SaveToDataCenter(parameters.Stamp);

				if(parameters.CanExtrude)
				{
					CcMessageLog.Active = true;

					// The curve itself stays in place. A surface is swept along TranslationDelta,
					// then moved by PositionDelta and converted into model entities under the
					// stamp.
					var extrudedSurface = CcExtrudedSurface.Create(CcCurve as CcSimpleCurve, parameters.TranslationDelta);
					if(extrudedSurface != null && extrudedSurface.IsValid)
					{
						extrudedSurface.Translate(parameters.PositionDelta);
						BrepConverter.Convert(extrudedSurface.SurfaceBrep, parameters.Stamp);

						// Unless a parametric extruded surface is kept, the boundary edges drop
						// the extruded surface as their parent, so any surface created next is
						// built from bare edges.
						if(!parameters.CanCreateSurfacesAfterExtrusion || !parameters.KeepParametric)
						{
							foreach(var c in extrudedSurface.SurfaceBrep.OuterBoundary.Edges)
							{
								c.RemoveParent(extrudedSurface);
							}
						}

						if(parameters.CanCreateSurfacesAfterExtrusion)
						{
							if(parameters.KeepParametric)
							{
								DataCenter.Instance.GmSurfaces.Add(new GmExtrudedSurface(extrudedSurface, null, parameters.Stamp), true, parameters.Stamp);
							}
							else
							{
								// For a non-parametric result, a new surface is built from the
								// extruded boundary edges and added only if both the geometry and
								// the model object could be created.
								var offsetSurface = CcSurfaceCreator.Create(extrudedSurface.SurfaceBrep.OuterBoundary.Edges);
								if(offsetSurface != null)
								{
									var offsetGmSurface = GmSurface.Create(offsetSurface, null, parameters.Stamp);
									if(offsetGmSurface != null)
									{
										DataCenter.Instance.GmSurfaces.Add(offsetGmSurface, parameters.Stamp != null, parameters.Stamp);
									}
								}
							}
						}
					}
				}
				else
				{
					// Both deltas are added into one move; for example, a PositionDelta of (1,0,0)
					// plus a TranslationDelta of (0,2,0) moves the curve by (1,2,0). The end
					// points then read their new locations from their Cc points.
					CcCurve.Translate(parameters.PositionDelta + parameters.TranslationDelta);

					#region Refresh location
					StartPoint.RefreshLocationFromCcPoint(parameters.Stamp);
					EndPoint.RefreshLocationFromCcPoint(parameters.Stamp);
					#endregion

					UpdateProperties(false);
				}

				// Flags the model's bounding box for a new computation after any real change.
				DataCenter.Instance.NeedToUpdateBoundingBox = true;
			}
		}

		/// <summary>
		/// A preview scales a copy of the mesh about ScaleCenter; a real scale changes the geometry
		/// and refreshes the end points. Example: a uniform factor of 2 about the origin moves an
		/// end at (1,0,0) to (2,0,0).
		/// </summary>
		public override void Scale(ScalingParameters parameters)
		{
			if(parameters.IsDynamic)
			{
				var mesh = CcCurve.CurveMesh.Duplicate();
				mesh.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
				DynamicMesh = mesh as CcCurveMesh;
				DBOData = DynamicMesh.CreateBOData() as CurveBOData;
			}
			else if(CanScale(parameters))
			{
				SaveToDataCenter(parameters.Stamp);

				CcCurve.Scale(parameters.ScaleCenter, parameters.ScaleFactor);

				#region Refresh location
				StartPoint.RefreshLocationFromCcPoint(parameters.Stamp);
				EndPoint.RefreshLocationFromCcPoint(parameters.Stamp);
				#endregion

				UpdateProperties(false);

				DataCenter.Instance.NeedToUpdateBoundingBox = true;
			}
		}

		/// <summary>
		/// Same pattern as Translate: a dynamic call builds a rotated or revolved preview, and a
		/// static call, if CanRotate allows it, saves state and then either revolves the curve into
		/// new geometry or rotates it.
		/// </summary>
		public override void Rotate(RotationParameters parameters)
		{
			if(parameters.IsDynamic)
			{
				DBOData = null;
				DynamicMesh = null;

				SurfaceDBOData = null;
				SurfaceDynamicMesh = null;

				if(parameters.CanRevolve)
				{
					CcMessageLog.Active = false;

					var polyline = new CcPolyline((CcCurve as CcSimpleCurve).Approximate(CcSettings.SmoothingQuality, false));

					var surfaceMesh = CcFastSurfaceMeshCreator.CreateRevolvedSurfaceMesh(polyline, parameters.Arc);
					if(surfaceMesh != null)
					{
						SurfaceDynamicMesh = surfaceMesh;

						if(parameters.CanCreateSurfacesAfterRevolve)
						{
							SurfaceDBOData = surfaceMesh.CreateBOData() as SurfaceBOData;
						}
						else
						{
							DynamicMesh = new CcCurveMesh()
							{
								LinesVertices = surfaceMesh.LinesContourVertices,
								LinesIndices = surfaceMesh.LinesContourIndices,
							};

							DBOData = DynamicMesh.CreateBOData() as CurveBOData;
						}
					}
				}
				else
				{
					var c = CcCurve.CurveMesh.Duplicate();
					c.Rotate(parameters.Arc);
					DynamicMesh = c as CcCurveMesh;
					// The null-conditional call leaves the buffer data null when the duplicate is
					// not a curve mesh.
					DBOData = DynamicMesh?.CreateBOData() as CurveBOData;
				}
			}
			else if(CanRotate(parameters))
			{
				SaveToDataCenter(parameters.Stamp);

				if(parameters.CanRevolve)
				{
					CcMessageLog.Active = true;

					// A full turn, within AngleTolerance of 2π, is built as two half revolutions
					// of -π and +π. These are collapsed together, and the front surface's boundary
					// is then marked non-collapsible.
					if(CcMath.EpsilonEquals(parameters.Arc.Angle, 2.0 * Math.PI, CcSettings.AngleTolerance))
					{
						var axis = parameters.Arc.Axis;
						var frontSurface = CcRevolvedSurface.Create(this.CcCurve as CcSimpleCurve, axis, -Math.PI);
						var backSurface = CcRevolvedSurface.Create(this.CcCurve as CcSimpleCurve, axis, Math.PI);

						#region Collapse
						Dictionary<CcGeometryBase, List<CcGeometryBase>> collapsedDictionary;
						HashSet<CcGeometryBase> oldRemoved;

						CcGeometryOrganizer.Collapse(new CcGeometryBase[]
													 {
														 frontSurface,
														 backSurface
													 }, out collapsedDictionary, out oldRemoved);
						#endregion

						#region Set as non-collapsible
						foreach(var p in frontSurface.SurfaceBrep.OuterBoundary.Vertices)
						{
							p.Brep.IsCollapsible = false;
						}

						foreach(var c in frontSurface.SurfaceBrep.OuterBoundary.Edges)
						{
							c.Brep.IsCollapsible = false;
						}

						frontSurface.SurfaceBrep.IsCollapsible = false;
						#endregion

						BrepConverter.Convert(frontSurface.SurfaceBrep, parameters.Stamp);
						BrepConverter.Convert(backSurface.SurfaceBrep, parameters.Stamp);

						if(parameters.CanCreateSurfacesAfterRevolve)
						{
							// Each revolved surface is treated as having four boundary edges. The
							// code takes the edge after the base curve and the edge opposite it
							// (index plus 2, wrapped into 0 to 3). Example: a base curve at index
							// 3 gives edges 0 and 2; at index 1 it gives edges 2 and 0.
							var frontIndex = frontSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(frontSurface.BaseCurve);
							var backIndex = backSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(backSurface.BaseCurve);

							var containersIndex = (frontIndex == 3 ? 0 : frontIndex + 1);
							var backContainersIndex = (backIndex == 3 ? 0 : backIndex + 1);

							var containersIndexOpposite = containersIndex + 2;
							if(containersIndexOpposite > 3)
							{
								containersIndexOpposite -= 4;
							}

							var backContainersIndexOpposite = backContainersIndex + 2;
							if(backContainersIndexOpposite > 3)
							{
								backContainersIndexOpposite -= 4;
							}

							#region Create containing surfaces
							var surfaces = new List<GmSurface>();

							// Each container joins the matching edge pair of the front and back
							// halves into one planar surface; only valid results are added and
							// collected.
							var containerSurfaceA = CcPlanarSurface.Create(new CcSimpleCurve[]
																		   {
																			   frontSurface.SurfaceBrep.OuterBoundary.Edges[containersIndex],
																			   backSurface.SurfaceBrep.OuterBoundary.Edges[backContainersIndex],
																		   });
							if(containerSurfaceA != null && containerSurfaceA.IsValid)
							{
								var gmContainerSurfaceA = new GmPlanarSurface(containerSurfaceA, null, parameters.Stamp);
								DataCenter.Instance.GmSurfaces.Add(gmContainerSurfaceA, true, parameters.Stamp);
								surfaces.Add(gmContainerSurfaceA);
							}

							var containerSurfaceB = CcPlanarSurface.Create(new CcSimpleCurve[]
																		   {
																			   frontSurface.SurfaceBrep.OuterBoundary.Edges[containersIndexOpposite],
																			   backSurface.SurfaceBrep.OuterBoundary.Edges[backContainersIndexOpposite],
																		   });
							if(containerSurfaceB != null && containerSurfaceB.IsValid)
							{
								var gmContainerSurfaceB = new GmPlanarSurface(containerSurfaceB, null, parameters.Stamp);
								DataCenter.Instance.GmSurfaces.Add(gmContainerSurfaceB, true, parameters.Stamp);
								surfaces.Add(gmContainerSurfaceB);
							}
							#endregion

							#region Create another surfaces
							// With KeepParametric the two halves stay revolved surfaces. Otherwise
							// new surfaces are built from their boundary edges, and both are added
							// only if both could be created.
							if(parameters.KeepParametric)
							{
								var gmFornSurface = new GmRevolvedSurface(frontSurface, null, parameters.Stamp);
								var gmBackSurface = new GmRevolvedSurface(backSurface, null, parameters.Stamp);

								DataCenter.Instance.GmSurfaces.Add(gmFornSurface, true, parameters.Stamp);
								DataCenter.Instance.GmSurfaces.Add(gmBackSurface, true, parameters.Stamp);

								surfaces.Add(gmFornSurface);
								surfaces.Add(gmBackSurface);
							}
							else
							{
								var frontSimpleSurface = CcSurfaceCreator.Create(frontSurface.SurfaceBrep.OuterBoundary.Edges);
								var backSimpleSurface = CcSurfaceCreator.Create(backSurface.SurfaceBrep.OuterBoundary.Edges);

								if(frontSimpleSurface != null && backSimpleSurface != null)
								{
									var gmFrontSimpleSurface = GmSurface.Create(frontSimpleSurface, null, parameters.Stamp);
									var gmBackSimpleSurface = GmSurface.Create(backSimpleSurface, null, parameters.Stamp);

									if(gmFrontSimpleSurface != null && gmBackSimpleSurface != null)
									{
										DataCenter.Instance.GmSurfaces.Add(gmFrontSimpleSurface, parameters.Stamp != null, parameters.Stamp);
										DataCenter.Instance.GmSurfaces.Add(gmBackSimpleSurface, parameters.Stamp != null, parameters.Stamp);

										surfaces.Add(gmFrontSimpleSurface);
										surfaces.Add(gmBackSimpleSurface);
									}
								}
							}
							#endregion

							// The solid is built from whichever surfaces were created above, so a
							// cap or half that failed is simply missing from the list passed to
							// GmSolid.Create.
							if(parameters.CanCreateSolidsAfterRevolve)
							{
								var solid = GmSolid.Create(surfaces, null, parameters.Stamp);
								if(solid != null)
								{
									DataCenter.Instance.GmSolids.Add(solid, parameters.Stamp != null, parameters.Stamp);
								}
							}
						}
					}
					else
					{
						// A partial revolve follows the same steps as the static extrude: convert,
						// detach the edges unless the surface stays parametric, then optionally
						// add a surface.
						var revolvedSurface = CcRevolvedSurface.Create(CcCurve as CcSimpleCurve, parameters.Arc.Axis, parameters.Arc.Angle);
						if(revolvedSurface != null && revolvedSurface.IsValid)
						{
							BrepConverter.Convert(revolvedSurface.SurfaceBrep, parameters.Stamp);

							if(!parameters.CanCreateSurfacesAfterRevolve || !parameters.KeepParametric)
							{
								foreach(var c in revolvedSurface.SurfaceBrep.OuterBoundary.Edges)
								{
									c.RemoveParent(revolvedSurface);
								}
							}

							if(parameters.CanCreateSurfacesAfterRevolve)
							{
								if(parameters.KeepParametric)
								{
									DataCenter.Instance.GmSurfaces.Add(new GmRevolvedSurface(revolvedSurface, null, parameters.Stamp), true, parameters.Stamp);
								}
								else
								{
									var offsetSurface = CcSurfaceCreator.Create(revolvedSurface.SurfaceBrep.OuterBoundary.Edges);
									if(offsetSurface != null)
									{
										var offsetGmSurface = GmSurface.Create(offsetSurface, null, parameters.Stamp);
										if(offsetGmSurface != null)
										{
											DataCenter.Instance.GmSurfaces.Add(offsetGmSurface, parameters.Stamp != null, parameters.Stamp);
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// The curve is turned about the arc's plane normal through its center, and the
					// end points then read their new locations.
					CcCurve.Rotate(parameters.Arc.Angle, parameters.Arc.Plane.Normal, parameters.Arc.Center);

					#region Refresh location
					StartPoint.RefreshLocationFromCcPoint(parameters.Stamp);
					EndPoint.RefreshLocationFromCcPoint(parameters.Stamp);
					#endregion

					UpdateProperties(false);
				}

				DataCenter.Instance.NeedToUpdateBoundingBox = true;
			}
		}
		#endregion

		/// <summary>
		/// With updateMeshAndBOData the curve's mesh data and the axi data are rebuilt first. No
		/// buffers are made while importing or deserializing. An existing RBO is refilled; a simple
		/// curve that belongs to a compound curve refills it without modifying its local buffer
		/// data.
		/// </summary>
		public override void CreateRBO(bool updateMeshAndBOData = false)
		{
			if(updateMeshAndBOData && CcCurve != null)
			{
				CcCurve.CreateMeshAndBOData();
			}

			if(!ActiveState.Importing && !ActiveState.Deserializing)
			{
				CreateAxiRBO(updateMeshAndBOData);

				if(RBOData != null)
				{
					if(RBO != null)
					{
						var modifyLocalBOData = !(this is GmSimpleCurve && (this as GmSimpleCurve).ParentCompoundCurve != null);
						RBO.CreateBuffersFromBOData(RBOData, modifyLocalBOData);
					}
					else
					{
						RBO = new CurveRBO(RBOData);
					}
				}
				else
				{
					RBO = null;
				}
			}
		}

		/// <summary>
		/// Yields both buffers even when either one is null.
		/// </summary>
		public override IEnumerable<RBO> GetAllRBOs()
		{
			yield return RBO;
			yield return AxiRBO;
		}

		/// <summary>
		/// The end points are written as Ids in the attributes S and E; DeserializeFrom reads them
		/// back into the link Ids, and Link resolves them.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			base.Serialize(writer);

			writer.WriteAttributeString("S", StartPoint.Id.ToString());
			writer.WriteAttributeString("E", EndPoint.Id.ToString());
		}

		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			// Without S the method returns early, and the E attribute is not read.
			if(!SerializeHelper.TryLoadAttribProperty(element, "S", out _startPointLinkId))
			{
				return;
			}

			SerializeHelper.TryLoadAttribProperty(element, "E", out _endPointLinkId);
		}

		/// <summary>
		/// Points whose Id is not found become null. During undo or redo, the geometry gets the
		/// curve's Id and layer again, and its end vertices are replaced by the GmPoints' Cc
		/// points. If the stored start lies at the curve's start vertex they are passed in order,
		/// otherwise swapped; compound curves skip this step.
		/// </summary>
		public override void Link()
		{
			base.Link();

			GmPoint startEntity;
			if(FindHelper.TryFindEntity(_startPointLinkId, DataCenter.Instance.GmPoints, out startEntity))
			{
				_startPoint = startEntity;
			}
			else
			{
				_startPoint = null;
			}

			GmPoint endPoint;
			if(FindHelper.TryFindEntity(_endPointLinkId, DataCenter.Instance.GmPoints, out endPoint))
			{
				_endPoint = endPoint;
			}
			else
			{
				_endPoint = null;
			}

			if(ActiveState.UndoRedoInProcess && CcGeometry != null)
			{
				CcGeometry.Id = Id;
				SetLayerToCcGeometry();

				if(!(this is GmCompoundCurve))
				{
					if(_startPoint.Location.EpsilonEquals(CcCurve.VertexAtStart.Location))
					{
						CcCurve.ReplaceEndPoints(_startPoint.CcPoint, _endPoint.CcPoint);
					}
					else
					{
						CcCurve.ReplaceEndPoints(_endPoint.CcPoint, _startPoint.CcPoint);
					}
				}
			}

			RaisePropertyChanged(() => StartPoint);
			RaisePropertyChanged(() => EndPoint);
		}

		/// <summary>
		/// A null point stores 0, and each end point also refreshes its own link Ids.
		/// </summary>
		public override void UpdateLinkIds()
		{
			base.UpdateLinkIds();

			_startPointLinkId = StartPoint != null ? StartPoint.Id : 0;
			_endPointLinkId = EndPoint != null ? EndPoint.Id : 0;

			if(StartPoint != null)
			{
				StartPoint.UpdateLinkIds();
			}

			if(EndPoint != null)
			{
				EndPoint.UpdateLinkIds();
			}
		}

		/// <summary>
		/// Builds a selection name from a prefix and the Id: N for nodes and E for elements, BR for
		/// reinforcement and C otherwise. A reinforcement element with an REType is named by its
		/// macro element number, which is the base Id plus the curve's zero-based position plus 1.
		/// For example, a base of 100 and the third entity give $E$ME103.
		/// </summary>
		public override string T3dSelectionName(bool isNode, bool isReinf)
		{
			if(isNode)
			{
				if(isReinf)
				{
					return "$N$BR" + _id;
				}
				else
				{
					return "$N$C" + _id;
				}
			}
			else
			{
				if(isReinf)
				{
					if(ElementType != null)
					{
						var elementType = ElementType as REType;
						if(elementType != null)
						{
							var index = elementType.GeometryEntities.ToList().IndexOf(this);
							return "$E$ME" + (elementType.BaseInpMacroElementId + index + 1);
						}
					}
					return "$E$BR" + _id;
				}
				else
				{
					return "$E$C" + _id;
				}
			}
		}
	}
}
