/*
 * Wraps a NURBS surface geometry in the geometric model and keeps two lists of control point
 * wrappers, built from the geometry's flat control point list. Building from geometry creates
 * those lists first. It can then rewire model points and curves so that each original outer
 * boundary curve gives way to its replacement, and it finishes with CreateRBO and UpdateLinkIds.
 * Loading is two-phase: DeserializeFrom only stores raw values in the _d fields. Link later
 * rebuilds the geometry from those values once the boundary curves exist in DataCenter. It then
 * applies the stored knots, swaps in the model's boundary curves and rebuilds the control point
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{

	#region class GmNurbsSurface
	[ SerializeName("NurbsSurface") ]
	[ ClassDisplayString("NURBS surface") ]
	public sealed class GmNurbsSurface : GmSurface, IHasInteractiveParts
	{
		#region Constructors

		/// <summary>
		/// Used only by DeserializeFromProject. ControlPoints and InnerControlPoints stay null
		/// until Link succeeds and calls UpdateControlPoints.
		/// </summary>
		private GmNurbsSurface()
		{
		}

		public GmNurbsSurface( CcNurbsSurface surface, string name=null, CommandStamp stamp=null, bool convertBrep=false,
													bool canReplaceOriginOuterBoundary=true )
			: base( surface, name, stamp, convertBrep )
		{
			UpdateControlPoints();
			// ReplaceOuterEdgesByOrigin edits DataCenter points, curves and surfaces, and it calls
			// UpdateLinkIds once per replaced curve.
			if ( canReplaceOriginOuterBoundary )
				ReplaceOuterEdgesByOrigin( stamp );
			// Runs after the boundary replacement, so CreateRBO and the final UpdateLinkIds see
			// the final edges.
			CreateRBO( false );
			UpdateLinkIds();
		}

		/// <summary>
		/// The clone constructor rebuilds the control point lists from the copied geometry, so the
		/// clone shares no control point with the source.
		/// </summary>
		public GmNurbsSurface( GmNurbsSurface surface, CloneTypes cloneType ) : base( surface, cloneType )
		{
			UpdateControlPoints();
		}

		#endregion

		#region Properties

		public CcNurbsSurface CcNurbsSurface
		{
			get
			{
				return CcGeometry as CcNurbsSurface;
			}
		}

		/// <summary>
		/// Holds every control point, with v as the outer loop and u as the inner loop, numbered by
		/// id from 1.
		/// </summary>
		public List< GmControlPoint > ControlPoints { get; private set; }

		/// <summary>
		/// Holds the subset of ControlPoints that is not on the first or last row or column of the
		/// grid.
		/// </summary>
		public List< GmControlPoint > InnerControlPoints { get; private set; }

		public override bool IsValid
		{
			get
			{
				return base.IsValid && CcSurfaceType == CcSurfaceType.Nurbs;
			}
		}

		public IEnumerable< IInteractivePart > InteractiveParts
		{
			get
			{
				// Only inner control points are offered as interactive parts, so the border ones
				// are never returned here.
				return InnerControlPoints.OfType< IInteractivePart >();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// When the geometry's list is null, both lists keep their previous values. Otherwise both
		/// are replaced with new wrapper objects. Example: with ControlPointsCountU 4 and
		/// ControlPointsCountV 3, index = i + j*4, ids run 1 to 12, and only (i=1,j=1) and
		/// (i=2,j=1) are inner, with ids 6 and 7. If either count is 2 or less, InnerControlPoints
		/// ends up empty.
		/// </summary>
		public void UpdateControlPoints()
		{
			List< CcControlPoint > controlPoints = CcNurbsSurface.ControlPoints;
			if ( controlPoints != null )
			{
				ControlPoints = new List< GmControlPoint >( controlPoints.Count );
				InnerControlPoints = new List< GmControlPoint >();

				int id = 1;
				for ( int j = 0; j < CcNurbsSurface.ControlPointsCountV; ++j )
				{
					for ( int i = 0; i < CcNurbsSurface.ControlPointsCountU; ++i )
					{
						int index = i + j * CcNurbsSurface.ControlPointsCountU;
						GmControlPoint c = new GmControlPoint( controlPoints[ index ], id, i, j );
						ControlPoints.Add( c );
						++id;
						if ( j != 0 && i != 0 && j != CcNurbsSurface.ControlPointsCountV - 1 &&
								 i != CcNurbsSurface.ControlPointsCountU - 1 )
						{
							InnerControlPoints.Add( c );
						}
					}
				}
			}
		}

		public void UnselectUnfocusControlPoints()
		{
			foreach ( GmControlPoint cp in ControlPoints )
			{
				cp.UnselectUnfocus();
			}
		}

		public void UnfocusControlPoints()
		{
			foreach ( GmControlPoint cp in ControlPoints )
			{
				cp.Unfocus();
			}
		}

		public void UnselectControlPoints()
		{
			foreach ( GmControlPoint cp in ControlPoints )
			{
				cp.Unselect();
			}
		}

		public bool HasSelectedControlPoint()
		{
			// True as soon as any control point reports IsSelected.
			return ControlPoints.FirstOrDefault( c => c.IsSelected ) != null;
		}

		public bool HasFocusedControlPoint()
		{
			return ControlPoints.FirstOrDefault( c => c.IsFocused ) != null;
		}

		/// <summary>
		/// Each map entry pairs an original boundary curve with its NURBS replacement. The
		/// original's end points are removed from the model, curves touching the replacement's end
		/// vertices take the model point at that vertex id, and surfaces using the original reload
		/// their links. Then the original curve is removed. When a stamp is given, the removals are
		/// recorded with it.
		/// </summary>
		public void ReplaceOuterEdgesByOrigin( CommandStamp stamp )
		{
			if ( CcNurbsSurface.OriginOuterBoundaryMap == null )
			{
				return;
			}

			foreach ( KeyValuePair< CcSimpleCurve, CcNurbsCurve > pair in CcNurbsSurface.OriginOuterBoundaryMap )
			{
				CcSimpleCurve originCurve = pair.Key;
				CcNurbsCurve curve = pair.Value;

				if ( DataCenter.Instance.GmPoints.ContainsKey( originCurve.VertexAtStart.Id ) )
					DataCenter.Instance.GmPoints.Remove( originCurve.VertexAtStart.Id, stamp != null, stamp );
				if ( DataCenter.Instance.GmPoints.ContainsKey( originCurve.VertexAtEnd.Id ) )
					DataCenter.Instance.GmPoints.Remove( originCurve.VertexAtEnd.Id, stamp != null, stamp );

				// Iterates a copy of the parent list, so the loop is unaffected if replacing a
				// point changes that list.
				foreach ( CcGeometryBase parent in curve.VertexAtStart.Parents.ToArray() )
				{
					// Indexes directly, so a model point must exist for the replacement's start
					// vertex id.
					GmPoint gmPoint = DataCenter.Instance.GmPoints[ curve.VertexAtStart.Id ];
					if ( DataCenter.Instance.GmCurves.ContainsKey( parent.Id ) )
					{
						GmCurve gmCurve = DataCenter.Instance.GmCurves[ parent.Id ];
						// The ReferenceEquals guard prevents making both ends of one curve the
						// same point object. Only one end is replaced per curve.
						if ( gmCurve.StartPoint.IsGeometricallySameAs( gmPoint ) && !ReferenceEquals( gmCurve.EndPoint, gmPoint ) )
						{
							gmCurve.ReplaceStartPoint( gmPoint );
							gmCurve.CreateRBO( false );
						}
						else if ( gmCurve.EndPoint.IsGeometricallySameAs( gmPoint ) && !ReferenceEquals( gmCurve.StartPoint, gmPoint ) )
						{
							gmCurve.ReplaceEndPoint( gmPoint );
							gmCurve.CreateRBO( false );
						}
					}
				}

				// Same rewiring as above, for the replacement curve's end vertex.
				foreach ( CcGeometryBase parent in curve.VertexAtEnd.Parents.ToArray() )
				{
					GmPoint gmPoint = DataCenter.Instance.GmPoints[ curve.VertexAtEnd.Id ];
					if ( DataCenter.Instance.GmCurves.ContainsKey( parent.Id ) )
					{
						GmCurve gmCurve = DataCenter.Instance.GmCurves[ parent.Id ];
						if ( gmCurve.StartPoint.IsGeometricallySameAs( gmPoint ) && !ReferenceEquals( gmCurve.EndPoint, gmPoint ) )
						{
							gmCurve.ReplaceStartPoint( gmPoint );
							gmCurve.CreateRBO( false );
						}
						else if ( gmCurve.EndPoint.IsGeometricallySameAs( gmPoint ) && !ReferenceEquals( gmCurve.StartPoint, gmPoint ) )
						{
							gmCurve.ReplaceEndPoint( gmPoint );
							gmCurve.CreateRBO( false );
						}
					}
				}

				// These surfaces reload their links while the original curve still exists in the
				// model.
				if ( originCurve.Parents != null )
				{
					foreach ( CcGeometryBase parent in originCurve.Parents )
					{
						if ( DataCenter.Instance.GmSurfaces.ContainsKey( parent.Id ) )
						{
							GmSurface gmSurface = DataCenter.Instance.GmSurfaces[ parent.Id ];
							gmSurface.LoadLinksFromCcGeometry();
							gmSurface.CreateRBO( false );
						}
					}
				}

				DataCenter.Instance.GmCurves.Remove( originCurve.Id, stamp != null, stamp );
				// Runs once per replaced curve, so the link ids follow each removal.
				UpdateLinkIds();
			}
		}

		#region Serialization and deserialization methods

		/// <summary>
		/// Writes the element named by the class's SerializeName, the base content, the orders and
		/// counts as attributes, then the control points, the knot vectors and the shell or hole
		/// surfaces as child elements. Doubles use invariant strings, so decimal separators do not
		/// depend on locale.
		/// </summary>
		public override void Serialize( XmlWriter writer )
		{
			if ( !CanSerialize() )
			{
				return;
			}

			string serializeName = AttributeHelper.GetSerializeName( GetType() );
			writer.WriteStartElement( serializeName );

			base.Serialize( writer );

			writer.WriteAttributeString( "IsRational", CcNurbsSurface.IsRational.ToString() );
			writer.WriteAttributeString( "OrderU", CcNurbsSurface.OrderU.ToString() );
			writer.WriteAttributeString( "OrderV", CcNurbsSurface.OrderV.ToString() );
			writer.WriteAttributeString( "ControlPointsCountU", CcNurbsSurface.ControlPointsCountU.ToString() );
			writer.WriteAttributeString( "ControlPointsCountV", CcNurbsSurface.ControlPointsCountV.ToString() );

			writer.WriteStartElement( "ControlPoints" );
			{
				// Written in the geometry's flat order, which DeserializeFrom reads back in the
				// same order.
				foreach ( CcControlPoint controlPoint in CcNurbsSurface.ControlPoints )
				{
					writer.WriteStartElement( "ControlPoint" );

					writer.WriteAttributeString( "X", controlPoint.X.ToInvariantString() );
					writer.WriteAttributeString( "Y", controlPoint.Y.ToInvariantString() );
					writer.WriteAttributeString( "Z", controlPoint.Z.ToInvariantString() );
					writer.WriteAttributeString( "Weight", controlPoint.Weight.ToInvariantString() );

					writer.WriteEndElement();
				}
			}
			writer.WriteEndElement();

			writer.WriteStartElement( "KnotsU" );
			// Each knot vector is stored as a single comma-separated attribute value.
			writer.WriteAttributeString( "Values", ConvertHelper.ToStringSeparatedByComma( CcNurbsSurface.KnotsU.ToArray() ) );
			writer.WriteEndElement();

			writer.WriteStartElement( "KnotsV" );
			writer.WriteAttributeString( "Values", ConvertHelper.ToStringSeparatedByComma( CcNurbsSurface.KnotsV.ToArray() ) );
			writer.WriteEndElement();

			SerializeShellOrHoleSurfaces( writer );

			writer.WriteEndElement(); //serializeName
		}

		/// <summary>
		/// Reads values in file order and stops at the first one that is missing or fails to parse.
		/// Later _d fields then keep their sentinel values, and Link rejects them. Example: if
		/// OrderV is missing, _dOrderV stays -1 and Link does not rebuild the geometry. Only
		/// missing child elements are reported from here.
		/// </summary>
		public override void DeserializeFrom( XElement element )
		{
			base.DeserializeFrom( element );
			if ( !SerializeHelper.TryLoadAttribProperty( element, "IsRational", out bool dIsRational ) )
			{
				return;
			}
			_dIsRational = dIsRational;
			if ( !SerializeHelper.TryLoadAttribProperty( element, "OrderU", out int dOrderU ) )
			{
				return;
			}
			_dOrderU = dOrderU;
			if ( !SerializeHelper.TryLoadAttribProperty( element, "OrderV", out int dOrderV ) )
			{
				return;
			}
			_dOrderV = dOrderV;
			if ( !SerializeHelper.TryLoadAttribProperty( element, "ControlPointsCountU", out int dControlPointsCountU ) )
			{
				return;
			}
			_dControlPointsCountU = dControlPointsCountU;
			if ( !SerializeHelper.TryLoadAttribProperty( element, "ControlPointsCountV", out int dControlPointsCountV ) )
			{
				return;
			}
			_dControlPointsCountV = dControlPointsCountV;
			XElement xControlPoints = element.Element( "ControlPoints" );
			if ( xControlPoints == null )
			{
				RegularMessages.ErrorNotFoundSerializeElementName( element.Name.LocalName, "ControlPoints" );
				return;
			}
			List< CcControlPoint > dControlPoints = new List< CcControlPoint >();
			foreach ( XElement xControlPoint in xControlPoints.Elements( "ControlPoint" ) )
			{
				// All four attributes must parse. One bad control point discards the whole list,
				// because _dControlPoints is assigned only after the loop.
				if ( SerializeHelper.TryLoadAttribProperty( xControlPoint, "X", out double dX ) && SerializeHelper.TryLoadAttribProperty( xControlPoint, "Y", out double dY ) &&
						 SerializeHelper.TryLoadAttribProperty( xControlPoint, "Z", out double dZ ) && SerializeHelper.TryLoadAttribProperty( xControlPoint, "Weight", out double dWeight ) )
				{
					dControlPoints.Add( new CcControlPoint( dX, dY, dZ, dWeight ) );
				}
				else
				{
					return;
				}
			}

			_dControlPoints = dControlPoints;
			XElement xKnotsU = element.Element( "KnotsU" );
			if ( xKnotsU == null )
			{
				RegularMessages.ErrorNotFoundSerializeElementName( element.Name.LocalName, "KnotsU" );
				return;
			}
			if ( !SerializeHelper.TryLoadArrayAttribProperty( xKnotsU, "Values", out double[] dTempKnotsU ) )
			{
				return;
			}
			_dKnotsVectorU = dTempKnotsU.ToList();

			XElement xKnotsV = element.Element( "KnotsV" );
			if ( xKnotsV == null )
			{
				RegularMessages.ErrorNotFoundSerializeElementName( element.Name.LocalName, "KnotsV" );
				return;
			}
			if ( !SerializeHelper.TryLoadArrayAttribProperty( xKnotsV, "Values", out double[] dTempKnotsV ) )
			{
				return;
			}
			_dKnotsVectorV = dTempKnotsV.ToList();
		}

		/// <summary>
		/// Pairs the private constructor with DeserializeFrom. The geometry is built later, in
		/// Link.
		/// </summary>
		public static GmNurbsSurface DeserializeFromProject( XElement element )
		{
			var surface = new GmNurbsSurface();
			surface.DeserializeFrom( element );
			return surface;
		}

		#endregion

		#region Cloning

		public override GmSurface CreateClone( CloneTypes cloneType )
		{
			return new GmNurbsSurface( this, cloneType );
		}

		#endregion

		#endregion

		#region Deserialization

		/// <summary>
		/// The -1 and null values are sentinels meaning "not loaded", which Link checks before
		/// rebuilding.
		/// </summary>
		private bool _dIsRational = false;
		private List< CcControlPoint > _dControlPoints = null;
		private List< double > _dKnotsVectorU = null;
		private List< double > _dKnotsVectorV = null;
		private int _dOrderU = -1;
		private int _dOrderV = -1;
		private int _dControlPointsCountU = -1;
		private int _dControlPointsCountV = -1;

		public override void Link()
		{
			// Rebuilding needs every stored value loaded and every outer boundary link id resolved
			// to a model curve. In every case base.Link runs at the end.
			if ( CanDeserializeLink() && _dOrderU > 0 && _dOrderV > 0 && _dControlPointsCountU > 0 && _dControlPointsCountV > 0 &&
					 _dControlPoints != null && _dKnotsVectorU != null && _dKnotsVectorV != null &&
					 FindHelper.TryFindEntities( _outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves,
																			 out List< GmCurve > outerBoundary ) )
			{
				CcMessageLog.Init( Id, CcSurfaceType.Nurbs, "Link" );
				// Created with null for the remaining arguments, so the stored knots are applied
				// afterwards.
				CcNurbsSurface cSurface = CcNurbsSurface.Create( _dIsRational, _dOrderU, _dOrderV, _dControlPointsCountU, _dControlPointsCountV,
																				 _dControlPoints, null, null, null );
				if ( CcMessageLog.HasErrors )
				{
					MessageLoggingCenter.Instance.ErrorMessage( $"Failed creating geometry of the NURBS surface {Id}.", CcMessageLog.ErrorDetails() );
				}

				// The geometry is kept only if its mesh lies in space and it has exactly as many
				// outer edges as the model supplies. Example: a surface with 4 edges needs 4
				// linked curves.
				if ( cSurface != null && GmObjectConstants.IsMeshInSpace( cSurface.SurfaceMesh ) &&
						 outerBoundary.Count == cSurface.SurfaceBrep.OuterBoundary.Edges.Count )
				{
					List< CcSimpleCurve > sortedCurves =
							CcCurvesHelper.SortCurves( outerBoundary.Select( e => e.CcSimpleCurve ), out List< bool > curveOrients, out _ );
					// SortCurves returns null when the curves cannot be ordered, and the geometry
					// is then cleared.
					if ( sortedCurves == null )
					{
						CcGeometry = null;
					}
					else
					{
						// CcGeometry must be set first, because the CcNurbsSurface property reads
						// it.
						CcGeometry = cSurface;
						for ( int i = 0; i < _dKnotsVectorU.Count; ++i )
						{
							CcNurbsSurface.SetKnotU( i, _dKnotsVectorU[ i ] );
						}

						for ( int i = 0; i < _dKnotsVectorV.Count; ++i )
						{
							CcNurbsSurface.SetKnotV( i, _dKnotsVectorV[ i ] );
						}

						// Each geometry boundary edge is swapped for the model curve that matches
						// it geometrically, so the surface shares curves with the model.
						for ( int i = 0; i < CcNurbsSurface.SurfaceBrep.OuterBoundary.Edges.Count; ++i )
						{
							CcSimpleCurve boundaryCurve = CcNurbsSurface.SurfaceBrep.OuterBoundary.Edges[ i ];
							bool boundaryCurveOrientation = CcNurbsSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[ i ];
							bool found = false;
							for ( int j = 0; j < sortedCurves.Count; ++j )
							{
								CcSimpleCurve curve = sortedCurves[ j ];
								_ = curveOrients[ j ];
								// A match in the edge's own direction keeps the edge's orientation. A
								// match found only when orientation is ignored runs the other way and
								// gets the opposite flag.
								if ( curve.IsGeometricallySameAs( boundaryCurve, ignoreOrientation: false ) )
								{
									CcNurbsSurface.ReplaceOuterBoundaryEdge( curve, i, boundaryCurveOrientation );
									found = true;
									break;
								}

								if ( curve.IsGeometricallySameAs( boundaryCurve, ignoreOrientation: true ) )
								{
									CcNurbsSurface.ReplaceOuterBoundaryEdge( curve, i, !boundaryCurveOrientation );
									found = true;
									break;
								}
							}

							if ( !found )
							{
								Debugger.Break();
							}
						}

						// The control points are read from the rebuilt geometry.
						UpdateControlPoints();

						// The second sorted curve is passed on, or null if there is only one.
						CcSimpleCurve sizeLine = sortedCurves.Count > 1 ? sortedCurves[ 1 ] : null;
						DeserializePostLink( sizeLine );
					}
				}
				else
				{
					CcGeometry = null;
				}
			}
			base.Link();
		}

		#endregion
	}
	#endregion
}
