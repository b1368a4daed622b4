/*
 * Wraps a polygonal surface geometry whose outer boundary consists of line curves. Saving writes
 * the base content plus hole surfaces, and the private constructor with DeserializeFromProject
 * creates an empty instance for loading. Link rebuilds the geometry from the linked boundary
 * curves, but only while ActiveState.Deserializing is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
	#region class GmPolygonalSurface

	[ SerializeName("PolygonalSurface") ]
	[ ClassDisplayString("Polygonal surface") ]
	public sealed class GmPolygonalSurface : GmSurface
	{
		#region Constructors

		private GmPolygonalSurface()
		{
		}

		public GmPolygonalSurface( CcPolygonalSurface surface, string name=null, CommandStamp stamp=null, bool convertBrep=false )
			: base( surface, name, stamp, convertBrep )
		{
			// UpdateLinkIds runs before CreateRBO.
			UpdateLinkIds();
			CreateRBO( false );
		}

		/// <summary>
		/// Adds nothing to the base clone, and no lists need rebuilding here.
		/// </summary>
		public GmPolygonalSurface( GmPolygonalSurface surface, CloneTypes cloneType ) : base( surface, cloneType )
		{
		}

		#endregion

		#region Properties

		public CcPolygonalSurface CcPolygonalSurface
		{
			get
			{
				return CcGeometry as CcPolygonalSurface;
			}
		}

		public override bool IsValid
		{
			get
			{
				return base.IsValid && CcSurfaceType == CcSurfaceType.Polygonal;
			}
		}

		#endregion

		#region Methods

		#region Serialization and deserialization methods

		public override void Serialize( XmlWriter writer )
		{
			if ( !CanSerialize() )
			{
				return;
			}

			string serializeName = AttributeHelper.GetSerializeName( GetType() );
			writer.WriteStartElement( serializeName );
			base.Serialize( writer );
			SerializeHoleSurfaces( writer );
			writer.WriteEndElement(); //serializeName
		}

		public static GmPolygonalSurface DeserializeFromProject( XElement element )
		{
			var surface = new GmPolygonalSurface();
			surface.DeserializeFrom( element );
			return surface;
		}

		#endregion

		#region Cloning

		public override GmSurface CreateClone( CloneTypes cloneType )
		{
			return new GmPolygonalSurface( this, cloneType );
		}

		#endregion

		/// <summary>
		/// A single non-line boundary curve aborts the rebuild with an error and clears the
		/// geometry. That path returns before UpdateProperties and base.Link.
		/// </summary>
		public override void Link()
		{
			if ( ActiveState.Deserializing && CanDeserializeLink() &&
					 FindHelper.TryFindEntities( _outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves,
																			 out List< GmCurve > outerBoundary ) )
			{
				GmCurve curveNotLine = outerBoundary.FirstOrDefault( cur => !( cur is GmLineCurve ) );
				if ( curveNotLine != null )
				{
					RegularMessages.ErrorNotTypeOf( $"{AttributeHelper.GetClassDisplayString( curveNotLine.GetType(), false )} id={curveNotLine.Id}",
																					AttributeHelper.GetClassDisplayString( typeof( GmLineCurve ), false ) );
					CcGeometry = null;
					return;
				}

				CcMessageLog.Init( Id, CcSurfaceType.Polygonal, "Link" );
				CcPolygonalSurface cSurface =
						CcPolygonalSurface.Create( outerBoundary.OfType< GmLineCurve >().Select( e => e.CcLineCurve ) );
				if ( CcMessageLog.HasErrors )
				{
					MessageLoggingCenter.Instance.ErrorMessage( $"Failed creating geometry of the polygonal surface {Id}.", CcMessageLog.ErrorDetails() );
				}

				// The geometry is kept only if its mesh lies in space, otherwise it is cleared.
				if ( cSurface != null && GmObjectConstants.IsMeshInSpace( cSurface.Mesh ) )
				{
					CcGeometry = cSurface;
					// The second boundary curve is passed on.
					DeserializePostLink( outerBoundary[ 1 ].CcSimpleCurve );
				}
				else
				{
					CcGeometry = null;
				}
			}

			// Runs even when not deserializing. It passes true when no RBO exists yet.
			UpdateProperties( RBO == null );
			base.Link();
		}
		#endregion
	}
	#endregion
}
