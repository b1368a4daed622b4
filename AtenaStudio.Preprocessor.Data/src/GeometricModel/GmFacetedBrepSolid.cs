using CALMENO.GeometryLibrary;

using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.GeometricModel;

/// <summary>
/// Geometric data model of a solid defined by a faceted brep
/// </summary>
[SerializeName("FacetedBrep")]
[ClassDisplayString("Faceted brep solid")]
public sealed class GmFacetedBrepSolid: GmSolid
{
	private GmFacetedBrepSolid() 
	{
	}

	/// <summary>
	/// Constructor of a faceted brep solid from the CC geometry
	/// </summary>
	/// <param name="solid">CC faceted brep solid to encapsulate</param>
	/// <param name="name">Additional object name, can be empty string or null</param>
	/// <param name="stamp">Command stamp of the associated main command</param>
	/// <param name="convertBrep">If true, convert the CC geometry of the original surface to a faceted brep solid</param>
	public GmFacetedBrepSolid(CcFacetedBrepSolid solid, string? name = null, CommandStamp? stamp = null, bool convertBrep = false): 
		base(solid, name, stamp, convertBrep)
	{
		UpdateLinkIds();
		CreateRBO(false);
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="solid">Object to fully copy</param>
	/// <param name="cloneType">Clone type - deep, deep new id, shallow</param>
	public GmFacetedBrepSolid(GmFacetedBrepSolid solid, CloneTypes cloneType): 
		base(solid, cloneType)
	{
	}

	/// <summary>
	/// CC faceted brep solid
	/// </summary>
	public CcFacetedBrepSolid? CcFacetedBrepSolid =>
		CcGeometry as CcFacetedBrepSolid;

	#region Override methods
	#region CreateClone
	/// <summary>
	/// Create clone of this object
	/// </summary>
	/// <param name="cloneType">Clone type - deep, deep new id, shallow</param>
	/// <returns>New instance with given clone method</returns>
	public override GmSolid CreateClone(CloneTypes cloneType) =>
		new GmFacetedBrepSolid(this, cloneType);
	#endregion

	#region Serialize
	/// <summary>
	/// Serialize object to XML
	/// </summary>
	/// <param name="writer">XML writer</param>
	public override void Serialize(XmlWriter writer)
	{
		if (!CanSerialize())
			return;
		string xmlName = AttributeHelper.GetSerializeName(GetType())!;
		writer.WriteStartElement(xmlName);

		base.Serialize(writer);
		SerializeHoleSolids(writer);

		writer.WriteEndElement();
	}
	#endregion
	#region DeserializeFrom
	/// <summary>
	/// Create new instance of this class with deserialization from XML element
	/// </summary>
	/// <param name="element">XML element with data</param>
	public static GmFacetedBrepSolid DeserializeFromProject(XElement element)
	{
		GmFacetedBrepSolid solid = new ();
		solid.DeserializeFrom(element);

		return solid;
	}
	#endregion
	#region Link
	/// <summary>
	/// Link CC geometry or other geometric properties if they are dependent on a different objects
	/// </summary>
	public override void Link()
	{
		if (CanDeserializeLink())
		{
			// The old geometry is cleared up front, so any early return below leaves the solid
			// with no geometry.
			CcGeometry = null;

			if (!FindHelper.TryFindEntities(_outerSurfacesLinkIds, DataCenter.Instance.GmSurfaces, out List<GmSurface>? outerSurfaces))
				return;

			// A faceted brep accepts only polygonal surfaces; the first surface of any other type
			// is reported by display name and id, and linking stops.
			GmSurface? invalidSurface = outerSurfaces.FirstOrDefault(surf => surf is not GmPolygonalSurface);
			if (invalidSurface != null)
			{
				RegularMessages.ErrorNotTypeOf($"{AttributeHelper.GetClassDisplayString(invalidSurface.GetType(), false)} id={invalidSurface.Id}",
					AttributeHelper.GetClassDisplayString(typeof(GmPolygonalSurface), false));
				return;
			}

			CcMessageLog.Init(Id, CcSolidType.FacetedBrep, nameof(Link));
			var ccSolid = CcSolidCreator.CreateSolid(outerSurfaces.Select(s => s.CcSurface));
			if (CcMessageLog.HasErrors)
				MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the faceted brep solid {Id}.", CcMessageLog.ErrorDetails());

			// A null result or a mesh that is not in space leaves the geometry null; the
			// properties are still updated without it.
			if (ccSolid is object && GmObjectConstants.IsMeshInSpace(ccSolid.Mesh))
			{
				CcGeometry = ccSolid;
				DeserializePostLink();
			}
		}

		UpdateProperties(RBO == null);
		// As for the general brep, the base Link runs after the geometry and properties are set.
		base.Link();
	}
	#endregion
	#endregion
}
