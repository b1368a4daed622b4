using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using CALMENO.GeometryLibrary.Localization;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// Represents a geometric solid defined by an extruded planar surface.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Extruded solid is defined by a planar surface which is translated (extruded)
	/// by an extrusion vector that defines the extrusion direction and the length of the solid.
	/// The solid's volume and surface area are returned as NaN
	/// if the extrusion vector is nonperpendicular to the base surface.
	/// </para>
	/// <para>
	/// The base surface of the solid can have holes bounded by planar holes surfaces,
	/// which are created as translated copies (copies created by the same extrusion) of
	/// the planar holes surfaces on the base surface.
	/// </para>
	/// <para>
	/// The solid is invalid if it has no base surface, its base surface is invalid defined,
	/// or its extrusion vector is invalid, ia. extrusion vector length is zero.
	/// Solid is also invalid if some of its boundary surfaces cannot be correctly created,
	/// or some of its boundary surfaces intersect each other.
	/// </para>
	/// <para>
	/// The extrusion solid and its base surface share their solid brep definition,
	/// which contains the complete geometry information necessary to
	/// define the solid's overall shape and structure.
	/// </para>
	/// <para>
	/// Solid, as well as all other object's or boundary surface's or geometry,
	/// is rued (=defined) based on a right-handed coordinate system.
	/// </para>
	/// </remarks>
	[DebuggerDisplay("Extruded solid Id = {Id}, Surfaces = {SolidBrep.OuterBoundary.Faces.Count}")]
	public sealed class CcExtrudedSolid : CcSolid
	{
		#region Constructors

		/// <summary>
		/// Constructor. Creates an empty extruded solid.
		/// </summary>
		private CcExtrudedSolid() : base(CcGlobals.NewVolumeId())
		{
		}

		/// <summary>
		/// Copy constructor. Creates a copy of the specified solid.
		/// </summary>
		/// <param name="otherSolid">An extruded solid to be copied.</param>
		/// <param name="copyHoles">If true the holes are also copied.</param>
		private CcExtrudedSolid(CcExtrudedSolid otherSolid, bool copyHoles) : base(otherSolid, copyHoles)
		{
			// The extrusion vector is a value copy; the base surface is re-read from the copied
			// brep so it refers to the copy's own first outer face, not to the source solid's base
			// surface.
			ExtrusionVector = otherSolid.ExtrusionVector;
			// Relies on the brep invariant that the base surface is always outer face 0.
			BaseSurface = SolidBrep.OuterBoundary.Faces[0];
		}

		#endregion


		#region Create the solid (private)

		/// <summary>
		/// Constructs an extruded solid including its solid brep geometry.
		/// </summary>
		/// <param name="baseSurface">The base surface of the solid, cannot be null.</param>
		/// <param name="extrusionVector">Extrusion vector that defines the length and the extrusion direction of the solid.</param>
		/// <returns>A new extruded solid, or null if the solid could not be constructed.</returns>
		private static CcExtrudedSolid CreateSolid(CcSurface baseSurface, CcVector3d extrusionVector)
		{
			// The empty constructor allocates a new volume id even when construction later fails
			// and null is returned.
			CcExtrudedSolid extrusionSolid = new CcExtrudedSolid();

			extrusionSolid.BaseSurface = baseSurface;
			extrusionSolid.ExtrusionVector = extrusionVector;

			// CreateGeometry builds the brep from BaseSurface and ExtrusionVector, so both must be
			// assigned before this call.
			extrusionSolid.CreateGeometry();

			// Invalid results are discarded rather than returned, so callers only ever see null or
			// a valid solid.
			if (extrusionSolid.IsValid)
			{
				return extrusionSolid;
			}
			return null;
		}
		#endregion


		#region Create the solid (public static)

		/// <summary>
		/// Constructs a upright extruded solid including its solid brep geometry.
		/// </summary>
		/// <param name="baseSurface">The base surface of the solid, cannot be null.</param>
		/// <param name="depth">Upright extrusion depth (upright level) added to (or subracted from) the base surface level.</param>
		/// <returns>A new extruded solid, or null if the solid could not be constructed.</returns>
		/// <remarks>
		/// <para>
		/// Base surface z-plane origin z-value defines the level of the base surface.
		/// If depth = 0, the extruded solid has zero depth, but it is still a valid solid,
		/// which has both volume and surface area.
		/// </para>
		/// <para>
		/// The base surface must have a valid plane; the z-axis of that plane defines the extrusion direction.
		/// </para>
		/// </remarks>
		public static CcExtrudedSolid Create(CcSurface baseSurface, double depth)
		{
			// With the message log active the log performs the validation and records the reasons;
			// otherwise the same checks run silently and only null signals failure.
			if (CcMessageLog.Active)
			{
				CcMessageLog.Init(0, CcSolidType.Extruded, "Create");
				CcMessageLog.ValidateOtherObject("baseSurface", baseSurface);
				CcMessageLog.ValidateCoordinateDouble("depth", depth);
				
				if (CcMessageLog.HasErrors)
				{
					return null;
				}
			}
			else
			{
				if (baseSurface == null ||
					!baseSurface.IsValid ||
					!CcSettings.IsValidCoordinateDouble(depth))
				{
					return null;
				}
			}
			// Upright extrusion needs the plane's z-axis, so a base surface without a valid plane
			// is rejected even if the surface itself is valid.
			if (!baseSurface.Plane.IsValid)
			{
				if (CcMessageLog.Active)
				{
					CcMessageLog.AddError(string.Format(CcErrors.NonplanarForUprightExtrusionFmt, "baseSurface"));
				}
				return null;
			}

			// Depth is signed: for example, a z-axis of (0, 0, 1) and depth -2.5 gives an
			// extrusion vector of (0, 0, -2.5), below the base level.
			return CreateSolid(baseSurface, baseSurface.Plane.ZAxis * depth);
		}

		/// <summary>
		/// Constructs an extruded solid including its solid brep geometry.
		/// </summary>
		/// <param name="baseSurface">The base surface of the solid, cannot be null.</param>
		/// <param name="startPoint">The start (=extrusion start) point of the solid.</param>
		/// <param name="endPoint">The end (=extrusion end) point of the solid.</param>
		/// <returns>A new extruded solid, or null if the solid could not be constructed.</returns>
		/// <remarks>
		/// If start and end points are the same, the extruded solid has zero depth, but it is still a valid solid,
		/// which has both volume and surface area.
		/// </remarks>
		public static CcExtrudedSolid Create(CcSurface baseSurface,
											 CcPoint3d startPoint,
											 CcPoint3d endPoint)
		{
			if (CcMessageLog.Active)
			{
				CcMessageLog.Init(0, CcSolidType.Extruded, "Create");
				CcMessageLog.ValidateOtherObject("baseSurface", baseSurface);
				CcMessageLog.ValidateCcPoint3d("startPoint", startPoint);
				CcMessageLog.ValidateCcPoint3d("endPoint", endPoint);

				if (CcMessageLog.HasErrors)
				{
					return null;
				}
			}
			else
			{
				if (baseSurface == null ||
					!baseSurface.IsValid ||
					!startPoint.IsValid || !endPoint.IsValid)
				{
					return null;
				}
			}
			// The vector runs from start to end, so swapping the points reverses the extrusion
			// direction. Only the difference is used; the base surface is not moved to the start
			// point.
			return CreateSolid(baseSurface, endPoint - startPoint);
		}

		/// <summary>
		/// Constructs an extruded solid including its solid brep geometry.
		/// </summary>
		/// <param name="baseSurface">The base surface of the solid, cannot be null.</param>
		/// <param name="extrusionVector">Extrusion vector that defines the length and the extrusion direction of the solid.</param>
		/// <returns>A new extruded solid, or null if the solid could not be constructed.</returns>
		public static CcExtrudedSolid Create(CcSurface baseSurface, CcVector3d extrusionVector)
		{
			if (CcMessageLog.Active)
			{
				CcMessageLog.Init(0, CcSolidType.Extruded, "Create");
				CcMessageLog.ValidateOtherObject("baseSurface", baseSurface);
				CcMessageLog.ValidateCcVector3dLength("extrusionVector", extrusionVector);

				if (CcMessageLog.HasErrors)
				{
					return null;
				}
			}
			else
			{
				// Unlike the point overload, a vector shorter than the coordinate tolerance is
				// rejected here.
				if (baseSurface == null ||
					!baseSurface.IsValid ||
					!extrusionVector.IsValid || extrusionVector.Length < CcSettings.CoordinateTolerance)
				{
					return null;
				}
			}
			return CreateSolid(baseSurface, extrusionVector);
		}

		/// <summary>
		/// Constructs an extruded solid including its solid brep geometry.
		/// </summary>
		/// <param name="outerSurfaces">A list of boundary surfaces that define the outer boundary of the solid.</param>
		/// <param name="baseSurface">The base surface of the solid, cannot be null.</param>
		/// <param name="extrusionVector">Extrusion vector that defines the length and the extrusion direction of the solid.</param>
		/// <returns>A new extruded solid, or null if the solid could not be constructed.</returns>
		/// <remarks>
		/// <para>
		/// The outer boundary has to be valid patch that defines a closed volume.
		/// Additionally, the first outer boundary surface and the base surface has to be same.
		/// </para>
		/// <para>
		/// This method is given to the library user to create any possible closed extruded solid
		/// whose surfaces can be defined.
		/// </para>
		/// </remarks>
		public static CcExtrudedSolid Create(CcSurface[] outerSurfaces, CcSurface baseSurface, CcVector3d extrusionVector)
		{
			if (CcMessageLog.Active)
			{
				CcMessageLog.Init(0, CcSurfaceType.Extruded, "Create");
			}
			// Only null entries are checked here; outerSurfaces itself, baseSurface and the
			// extrusion vector are not validated before use below.
			if (outerSurfaces.Any(c => c == null))
			{
				if (CcMessageLog.Active)
				{
					CcMessageLog.AddError("Extruded solid cannot have null surface.");
				}
				return null;
			}

			// The brep is assembled directly from the given surfaces instead of through
			// CreateBrep, so no intersection check is run in this path.
			CcExtrudedSolid extrusionSolid = new CcExtrudedSolid();
			extrusionSolid.BaseSurface = baseSurface;
			extrusionSolid.ExtrusionVector = extrusionVector;
			CcSolidBrep solidBrep = new CcSolidBrep(extrusionSolid);

			solidBrep.SolidBrepType = CcSolidBrepType.Extruded;

			// Copy the bounding box
			solidBrep.BoundingBox = new CcBoundingBox(outerSurfaces.Select(s => s.BoundingBox));

			// The caller's order is kept, so outerSurfaces[0] is expected to be the base surface.
			solidBrep.OuterBoundary.Faces = outerSurfaces.ToList();

			// The centroid is estimated as the base centroid moved halfway along the extrusion.
			// For example, a base centroid of (0, 0, 0) and a vector of (0, 0, 4) give (0, 0, 2).
			solidBrep.Centroid = baseSurface.Centroid + extrusionVector * 0.5;

			// The solid and the brep must be linked before orientations and mesh data are
			// computed, because those steps work through the solid.
			CcGeometryBase.LinkGeometryWithBrep(extrusionSolid, solidBrep);

			// Load orientations
			solidBrep.OuterBoundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(solidBrep.OuterBoundary.Faces);
			// A null orientation list means the faces could not be oriented consistently, so no
			// closed solid can be formed.
			if (solidBrep.OuterBoundary.FacesOrientations == null)
			{
				return null;
			}

			
			if (!CcSolid.CreateMeshAndBOData(extrusionSolid, CcSolidType.Extruded, "Create"))
			{
				return null;
			}

			CcGeometryBase.FinishCreatingGeometryFromBrep(extrusionSolid, solidBrep);

			return extrusionSolid;
		}


		#endregion


		#region Internal Constructor


		/// <summary>
		/// Create extruded solid given validated brep and extrusion vector.
		/// </summary>
		/// <param name="brep">Validated brep solid brep.</param>
		/// <param name="extrusionVector">extrusion vector.</param>
		internal static CcExtrudedSolid Create(CcSolidBrep brep, CcVector3d extrusionVector)
		{
			// The brep must already hold the base surface as outer face 0, because it is read back
			// as BaseSurface.
			if (!CcSolid.ValidateBrep(brep, CcSolidType.Extruded, "Create"))
			{
				return null;
			}

			CcExtrudedSolid solid = new CcExtrudedSolid();

			solid.BaseSurface = brep.OuterBoundary.Faces[0];
			solid.ExtrusionVector = extrusionVector;

			CcGeometryBase.LinkGeometryWithBrep(solid, brep);

			// Create mesh and boundary orientations.
			if (!CcSolid.CreateMeshAndBOData(solid, CcSolidType.Extruded, "Create"))
			{
				return null;
			}

			CcGeometryBase.FinishCreatingGeometryFromBrep(solid, brep);

			return solid;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the base surface of the extruded solid.
		/// </summary>
		public CcSurface BaseSurface
		{
			get;
			internal set;
		}

		/// <summary>
		/// Gets the extrusion vector that defines the extrusion length and direction of the solid.
		/// </summary>
		public CcVector3d ExtrusionVector
		{
			get;
			internal set;
		}

		#endregion

		/// <summary>
		/// <para>
		/// Gets the type of the solid.
		/// </para>
		/// </summary>
		/// <remarks>
		/// Solid type is always <see cref="CcSolidType.Extruded"/>.
		/// </remarks>
		public override CcSolidType SolidType
		{
			get
			{
				return CcSolidType.Extruded;
			}
		}

		/// <summary>
		/// <para>
		/// Replaces outer boundary face with the given index and orientation with a new surface.
		/// If the replaced face is the base surface, the new surface becomes the base surface.
		/// </para>
		/// </summary>
		/// <param name="newSurface">New surface to be placed in to the outer boundary.</param>
		/// <param name="index">The index of the outer boundary surface.</param>
		/// <param name="newOrientation">Is the orientation of the new surface different from the outer boundary surface.</param>
		/// <returns>True if succeeeded, false if failed.</returns>
		public override bool ReplaceOuterBoundaryFace(CcSurface newSurface, int index, bool newOrientation)
		{
			// Capture whether the face is the base surface before the base class replaces it;
			// afterwards the list no longer holds the old face.
			bool isBaseSurface = BaseSurface == SolidBrep.OuterBoundary.Faces[index];

			// If the base replacement fails, BaseSurface is left unchanged.
			if (!base.ReplaceOuterBoundaryFace(newSurface, index, newOrientation))
			{
				return false;
			}

			if (isBaseSurface)
			{
				BaseSurface = newSurface;
			}
			return true;
		}

		/// <summary>
		/// Creates the solid brep from the base surface and the extrusion vector.
		/// </summary>
		/// <returns>New solid brep representing the geometry of the extruded solid, or null if it could not be created.</returns>
		internal override CcBrep CreateBrep()
		{
			CcSolidBrep brep = new CcSolidBrep(this);

			// Copy (duplicate) the base surface
			CcSurface topSurface = BaseSurface.DuplicateSurface(true);
			topSurface.Translate(ExtrusionVector);

			// Vertices are rebuilt from the edges of both boundaries, because the connectors below
			// index the boundary vertices by the same position as the edges.
			foreach (CcSurface surface in BaseSurface.GetAllSurfaces())
			{
				surface.SurfaceBrep.OuterBoundary.LoadVerticesFromEdges();
			}
			foreach (CcSurface surface in topSurface.GetAllSurfaces())
			{
				surface.SurfaceBrep.OuterBoundary.LoadVerticesFromEdges();
			}

			// Copy the z-page (if the surface has it)
			if (BaseSurface.Plane.IsValid)
			{
				// The top plane keeps the base axes and moves only its origin, so the base and top
				// planes stay parallel.
				topSurface.SurfaceBrep.Plane = new CcPlane(BaseSurface.Plane.Origin + ExtrusionVector,
														   BaseSurface.Plane.XAxis, BaseSurface.Plane.YAxis, BaseSurface.Plane.ZAxis);
			}

			// Update geometry
			topSurface.Brep.SetResolved();

			// Add the first surface
			brep.OuterBoundary.Faces.Add(BaseSurface);

			// Add the second surface
			brep.OuterBoundary.Faces.Add(topSurface);

			// Copy the bounding box
			brep.BoundingBox = CcBoundingBox.Union(BaseSurface.BoundingBox, topSurface.BoundingBox);

			// Create an action that undoes all changes made while creating the brep in case of a failure
			System.Action UndoBrepChanges = () =>
			{
				for (int i = 1; i < brep.OuterBoundary.Faces.Count; i++)
				{
					CcSurface face = brep.OuterBoundary.Faces[i];
					foreach (CcSimpleCurve edge in face.SurfaceBrep.OuterBoundary.Edges)
					{
						edge.RemoveParent(face);
						if (edge.Id < 0)
						{
							edge.VertexAtStart.RemoveParent(edge);
							edge.VertexAtEnd.RemoveParent(edge);
						}
					}
				}
			};

			// Create outer extruded faces
			List<CcSurface> newOuterExtrudedFaces;
			bool ok = TryCreateExtrudedFaces(BaseSurface.SurfaceBrep.OuterBoundary, topSurface.SurfaceBrep.OuterBoundary,
				out newOuterExtrudedFaces);

			// Add the new faces to the faces list
			brep.OuterBoundary.Faces.AddRange(newOuterExtrudedFaces);

			if (!ok)
			{
				UndoBrepChanges();
				return null;
			}

			// Create inner extruded faces
			if (BaseSurface.SurfaceBrep.HasHoleBoundaries)
			{
				// Hole surfaces of the base and top are paired by position, which relies on the
				// duplicate keeping the hole order.
				for (int i = 0; i < BaseSurface.HoleSurfaces.Count(); i++)
				{
					// Create inner extruded faces
					List<CcSurface> newInnerExtrudedFaces;
					bool ok2 = TryCreateExtrudedFaces(BaseSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary,
						topSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary,
						out newInnerExtrudedFaces);

					// Add the new faces to the faces list
					brep.OuterBoundary.Faces.AddRange(newInnerExtrudedFaces);

					if (!ok2)
					{
						UndoBrepChanges();
						return null;
					}
				}
			}

			// Validate result brep (check that no surfaces intersect each other)
			if (!CcSolidAnalyzer.ValidateIntersections(brep.GetAllSurfaces(CcBoundaryType.All).ToList()))
			{
				UndoBrepChanges();
				return null;
			}

			// Copy the centroid
			brep.Centroid = BaseSurface.Centroid + ExtrusionVector * 0.5;

			// Set the solid brep type
			brep.SolidBrepType = CcSolidBrepType.Extruded;

			CcGeometryBase.LinkGeometryWithBrep(this, brep);

			// Load orientations
			brep.OuterBoundary.FacesOrientations = CcSolidAnalyzer.GetOrientationsAccordingToT3d(brep.OuterBoundary.Faces);
			
			return brep;
		}

		private bool TryCreateExtrudedFaces(CcSurfaceBoundary baseBoundary, 
			CcSurfaceBoundary transBoundary, out List<CcSurface> faces)
		{
			faces = new List<CcSurface>();

			// Zero-length edges are dropped, but NaN lengths are kept, so curves whose length
			// cannot be measured still get a side face.
			CcSimpleCurve[] baseEdges = baseBoundary.Edges.Where(e => e.Length > 0 || double.IsNaN(e.Length)).ToArray();
			int edgeCount = baseEdges.Length;
			CcSimpleCurve[] transEdges = transBoundary.Edges.Where(e => e.Length > 0 || double.IsNaN(e.Length)).ToArray();

			// Create connectors
			List<CcLineCurve> connectors = new List<CcLineCurve>(edgeCount);
			for (int i = 0; i < edgeCount; i++)
			{
				// Connector i joins base vertex i to top vertex i, which assumes the vertex order
				// matches the filtered edge order.
				CcLineCurve connector = new CcLineCurve(baseBoundary.Vertices[i], transBoundary.Vertices[i]);

				if(connector == null)
				{
					// Undo changes
					foreach (var processedConnector in connectors)
					{
						processedConnector.VertexAtStart.RemoveParent(processedConnector.VertexAtStart.Parents.Last());
						if (processedConnector.VertexAtStart != processedConnector.VertexAtEnd)
						{
							processedConnector.VertexAtEnd.RemoveParent(processedConnector.VertexAtEnd.Parents.Last());
						}
					}
					return false;
				}

				connectors.Add(connector);
			}

			// Create faces
			for (int i = 0; i < edgeCount; i++)
			{
				// The index wraps around: edge i runs from connector i to connector j, and the
				// last edge closes back to connector 0.
				int j = i < edgeCount - 1 ? i + 1 : 0;
				// When the edge runs against the connector order, the loop order is swapped so the
				// four curves still form a continuous closed boundary.
				bool isReverseOrientation = baseEdges[i].VertexAtEnd != connectors[j].VertexAtStart;

				// Do not create a surface if the base edge and the translated edge are the same
				if (baseEdges[i] != transEdges[i])
				{
					CcExtrudedSurface extrudedSurface;
					if (isReverseOrientation)
					{
						extrudedSurface = CcExtrudedSurface.Create(
							new CcSimpleCurve[4]
							{
								baseEdges[i],
								connectors[i],
								transEdges[i],
								connectors[j],
							}, ExtrusionVector);
					}
					else
					{
						extrudedSurface = CcExtrudedSurface.Create(
							new CcSimpleCurve[4]
							{
								baseEdges[i],
								connectors[j],
								transEdges[i],
								connectors[i],
							}, ExtrusionVector);
					}

					if (extrudedSurface == null || !extrudedSurface.IsValid)
					{
						// Undo changes
						foreach (var processedConnector in connectors)
						{
							processedConnector.VertexAtStart.RemoveParent(processedConnector.VertexAtStart.Parents.Last());
							if (processedConnector.VertexAtStart != processedConnector.VertexAtEnd)
							{
								processedConnector.VertexAtEnd.RemoveParent(processedConnector.VertexAtEnd.Parents.Last());
							}
						}
						return false;
					}

					faces.Add(extrudedSurface);
				}
			}
			return true;
		}

		/// <summary>
		/// Duplicates a given solid as a new solid instance.
		/// </summary>
		/// <param name="copyHoles">If true the hole surrounds are also duplicated.
		/// If false the new hole surrounds are empty.</param>
		public override CcSolid DuplicateSolid(bool copyHoles)
		{
			// Invalid solids are not copied; the caller gets null.
			if (!IsValid)
			{
				return null;
			}

			return new CcExtrudedSolid(this, copyHoles);
		}

		/// <summary>
		/// Cuts the solid in to two parts defined by a given position of a intersection plane.
		/// </summary>
		/// <param name="cuttingPlane">The plane used to intersect the solid</param>
		/// <param name="lowerSolids">The solids that resulted from the cut between the base surface and the cutting plane.</param>
		/// <param name="upperSolids">The solids that resulted from the cut between the cutting plane and the top surface.</param>
		/// <remarks>
		/// This method cuts the given solid into two smaller parts where both parts are completelly enclosed surfaces and form a meshable solid
		/// even on the face where they were cut.
		/// </remarks>
		/// <returns>False if the base surface is not polygonal or the plane does not cross every vertex line, otherwise true.</returns>
		public override bool Cut(CcPlane cuttingPlane, out IEnumerable<CcSolid> lowerSolids, out IEnumerable<CcSolid> upperSolids)
		{
			lowerSolids = null;
			upperSolids = null;

			// The cut assumes straight sides between polygon vertices, so only polygonal bases are
			// supported.
			if(BaseSurface.SurfaceType != CcSurfaceType.Polygonal)
			{
				// Currently only solids derived from polygonal surfaces are supperted
				return false;
			}

			CcPolygon polygon = (BaseSurface as CcPolygonalSurface).Polygon;
			// The polygon repeats its first point at the end, so the number of distinct vertices
			// is one less than Count.
			int pointCount = polygon.Count - 1;
			
			// Create the base surface as a polygonal surface
			CcPolygonalSurface basePolygonSurface = CcPolygonalSurface.Create(polygon);

			// Translate copies of the base points into direction of the extrusion vector
			List<CcLineSegment> translateLines = new List<CcLineSegment>();
			for (int i = 0; i < pointCount; i++)
			{
				CcLineSegment line = new CcLineSegment(polygon[i], polygon[i] + ExtrusionVector);
				translateLines.Add(line);
			}

			// Collect the translated points
			CcPointList newTranslatedPolyPoints = new CcPointList();
			foreach (CcLineSegment translateLine in translateLines)
			{
				newTranslatedPolyPoints.Add(translateLine.EndPoint);
			}

			// Create a polygonal surface for the translated polygon
			CcPolygonalSurface translatedPolygonalSurface = CcPolygonalSurface.Create(newTranslatedPolyPoints);

			// Get the intersection points between the cut plane and the polygonal edges
			CcPointList intersectionPoints = new CcPointList();
			foreach (CcLineSegment translateLine in translateLines)
			{
				double intersectionFraction;
				// A vertex line that does not reach the plane adds no point; the intersection polygon
				// then has fewer vertices than the side loops below expect, so the cut is refused.
				if (CcIntersection.LinePlane(translateLine, cuttingPlane, false, out intersectionFraction))
				{
					intersectionPoints.Add(translateLine.PointAt(intersectionFraction));
				}
			}
			// Define a polygon using the new intersection points
			CcPolygonalSurface newIntersectionPolygonSurface = CcPolygonalSurface.Create(intersectionPoints);
			if (intersectionPoints.Count < pointCount || newIntersectionPolygonSurface == null)
			{
				return false;
			}

			// Create connectors between the base surface and the cutting plane
			List<CcLineCurve> connectorAbovePlane = new List<CcLineCurve>();
			for (int i = 0; i < pointCount; i++)
			{
				CcLineCurve connector = CcLineCurve.Create(basePolygonSurface.SurfaceBrep.OuterBoundary.Vertices[i], 
					newIntersectionPolygonSurface.SurfaceBrep.OuterBoundary.Vertices[i]);
				connectorAbovePlane.Add(connector);
			}

			// Create new side surfaces for lower solid
			List<CcSurface> newSlicedSurfaces = new List<CcSurface>();
			for (int i = 0; i < pointCount; i++)
			{
				CcSimpleCurve curve1 = basePolygonSurface.SurfaceBrep.OuterBoundary.Edges[i];
				CcLineCurve curve2 = null;
				// The connector index wraps the same way as in TryCreateExtrudedFaces, so the last
				// side face closes back to connector 0.
				if(i < pointCount - 1)
				{
					curve2 = connectorAbovePlane[i + 1];
				}
				else
				{
					curve2 = connectorAbovePlane[0];
				}
				CcSimpleCurve curve3 = newIntersectionPolygonSurface.SurfaceBrep.OuterBoundary.Edges[i];
				CcLineCurve curve4 = connectorAbovePlane[i];

				// Create a new side surface
				CcSurface surface = CcSurfaceCreator.Create(new CcSimpleCurve[4]
				{ curve1, curve2, curve3, curve4 });
				newSlicedSurfaces.Add(surface);
			}

			// Add the top and bottom surfaces to the list
			newSlicedSurfaces.Add(basePolygonSurface);
			newSlicedSurfaces.Add(newIntersectionPolygonSurface);

			// Create a new solid for the lower portion
			CcSolid newSlicedSolid = CcSolidCreator.CreateSolid(newSlicedSurfaces);

			// If one part cannot be built, its out list stays null while the method still returns
			// true, so callers have to check each list separately.
			if(newSlicedSolid != null)
			{
				lowerSolids = new List<CcSolid>() { newSlicedSolid };
			}
			

			// Create the base surface of the upper portion at the cutting plane
			CcPolygonalSurface lowerBasePolygonSurface = CcPolygonalSurface.Create(intersectionPoints);

			// Create connectors
			List<CcLineCurve> connectorBelowPlane = new List<CcLineCurve>();
			for (int i = 0; i < pointCount; i++)
			{
				CcLineCurve connector = CcLineCurve.Create(lowerBasePolygonSurface.SurfaceBrep.OuterBoundary.Vertices[i],
					translatedPolygonalSurface.SurfaceBrep.OuterBoundary.Vertices[i]);
				connectorBelowPlane.Add(connector);
			}

			// Create new side surfaces for upper solid
			List<CcSurface> newSlicedSurfaceBelow = new List<CcSurface>();
			for (int i = 0; i < pointCount; i++)
			{
				CcSimpleCurve curve1 = lowerBasePolygonSurface.SurfaceBrep.OuterBoundary.Edges[i];
				CcLineCurve curve2 = null;
				if (i < pointCount - 1)
				{
					curve2 = connectorBelowPlane[i + 1];
				}
				else
				{
					curve2 = connectorBelowPlane[0];
				}
				CcSimpleCurve curve3 = translatedPolygonalSurface.SurfaceBrep.OuterBoundary.Edges[i];
				CcLineCurve curve4 = connectorBelowPlane[i];

				// Create a new side surface
				CcSurface surface = CcSurfaceCreator.Create(new CcSimpleCurve[4] 
					{ curve1, curve2, curve3, curve4 });
				newSlicedSurfaceBelow.Add(surface);
			}

			// Add the top and bottom surfaces to the list
			newSlicedSurfaceBelow.Add(lowerBasePolygonSurface);
			newSlicedSurfaceBelow.Add(translatedPolygonalSurface);

			// Create a new solid for the upper portion
			CcSolid newSlicedSolidBelow = CcSolidCreator.CreateSolid(newSlicedSurfaceBelow);

			if(newSlicedSolidBelow != null)
			{
				upperSolids = new List<CcSolid>() { newSlicedSolidBelow };
			}

			// True here means only that the base was polygonal, not that either part was created.
			return true;
		}

		/// <summary>
		/// Not supperted.
		/// </summary>
		public override CcSolid Clip(CcPolygonalBoundedHalfSpace halfSpace)
		{
			// Clipping by a half-space is not implemented for extruded solids, so callers always
			// get null.
			return null;
		}

		/// <summary>
		/// Gets the value, which tells whether the solid is valid or not.
		/// Called only when solid geometry has been properly created.
		/// </summary>
		protected override bool GetIsValid()
		{
			// Only the definition is checked here; the brep was already validated when it was
			// built.
			return BaseSurface != null &&
				BaseSurface.IsValid &&
				ExtrusionVector.IsValid;
		}

		/// <summary>
		/// Empty method. Extruded solids are not corrected.
		/// </summary>
		protected override void ValidateObject()
		{
		}

		/// <summary>
		/// <para>
		/// Scales the geometry object (extruded solid).
		/// </para>
		/// </summary>
		/// <param name="scaleCenter">Scale center point.</param>
		/// <param name="scaleVector">Scale coefficient vector. Contains x, y and z scale coefficients.</param>
		protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
		{
			// The extrusion vector is scaled separately from the geometry. Scaling is done per
			// component, so a non-uniform scale changes its direction: (1, 0, 1) scaled by (2, 1,
			// 1) becomes (2, 0, 1).
			base.ScaleObject(scaleCenter, scaleVector);

			// Scale the extrusion vector
			CcVector3d extrusionVector = ExtrusionVector;
			extrusionVector.X *= scaleVector.X;
			extrusionVector.Y *= scaleVector.Y;
			extrusionVector.Z *= scaleVector.Z;

			// An invalid result leaves the old vector in place, even though the geometry has
			// already been scaled.
			if (!extrusionVector.IsValid)
			{
				return;
			}

			ExtrusionVector = extrusionVector;
		}

		/// <summary>
		/// <para>
		/// Method rotates the solid around the given rotation axis at the given rotation angle.
		/// </para>
		/// </summary>
		/// <param name="angleRadians">Rotation angle in radians.</param>
		/// <param name="rotationAxis">Axis around which the solid rotates.</param>
		/// <param name="rotationCenter">Rotation center through which the rotation axis is set.</param>
		protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
		{
			base.RotateObject(angleRadians, rotationAxis, rotationCenter);

			// Create a rotation matrix
			CcTMatrix tRotation = CcTMatrix.CreateRotation(Math.Sin(angleRadians), Math.Cos(angleRadians), rotationAxis, rotationCenter);

			if (!tRotation.IsValid)
			{
				return;
			}

			// Calculate the rotation
			CcVector3d extrusionVector = ExtrusionVector;
			extrusionVector.Transform(ref tRotation);

			if (!extrusionVector.IsValid)
			{
				return;
			}

			ExtrusionVector = extrusionVector;
		}

		/// <summary>
		/// <para>
		/// Transforms the solid using a given transformation (T-)matrix.
		/// </para>
		/// </summary>
		/// <param name="tMatrix">T-matrix describing the needed transformation.</param>
		protected override void TransformObject(ref CcTMatrix tMatrix)
		{
			base.TransformObject(ref tMatrix);

			// Transform the extrusion vector
			CcVector3d extrusionVector = ExtrusionVector;
			// If the transformed vector is invalid, the previous vector is kept while the geometry
			// is already transformed.
			extrusionVector.Transform(ref tMatrix);

			if (!extrusionVector.IsValid)
			{
				return;
			}

			ExtrusionVector = extrusionVector;
		}


		/// <summary>
		/// Return a human-readable string representation of the geometry.
		/// </summary>
		/// <returns>string that describes the geometry.</returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture,
				"Extruded solid ID={0} (base surface={1}, extrusion vector=({2}, {3}, {4}))",
				Id, BaseSurface.Id,
				ExtrusionVector.X, ExtrusionVector.Y, ExtrusionVector.Z);
		}
	}
}
