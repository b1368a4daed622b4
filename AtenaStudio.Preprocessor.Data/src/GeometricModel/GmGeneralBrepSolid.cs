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

using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel;

/// <summary>
/// Geometric data model of a solid defined by a general brep
/// </summary>
[SerializeName("GeneralBrep")]
[ClassDisplayString("General brep solid")]
public sealed class GmGeneralBrepSolid: GmSolid
{
	private GmGeneralBrepSolid()
	{
	}

	/// <summary>
	/// Constructor of a general brep solid from the CC geometry
	/// </summary>
	/// <param name="solid">CC general brep solid to encapsulate</param>
	/// <param name="name">Additional object name, can be empty string or null</param>
	/// <param name="stamp">Command stamp of the associated main command</param>
	/// <param name="convertBrep">If true, convert the CC geometry of the original surface to a faceted brep solid</param>
	public GmGeneralBrepSolid(CcGeneralBrepSolid solid, string? name = null, CommandStamp? stamp = null, bool convertBrep = false): 
		base(solid, name, stamp, convertBrep)
	{
		// Link ids are refreshed from the encapsulated geometry before the render object is
		// created.
		UpdateLinkIds();
		CreateRBO(false);
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="solid">Object to fully copy</param>
	/// <param name="cloneType">Clone type - deep, deep new id, shallow</param>
	public GmGeneralBrepSolid(GmGeneralBrepSolid solid, CloneTypes cloneType): 
		base(solid, cloneType)
	{
	}

	/// <summary>
	/// CC general brep solid
	/// </summary>
	public CcGeneralBrepSolid? CcGeneralBrepSolid =>
		CcGeometry as CcGeneralBrepSolid;

	#region Override methods
	protected override void UpdateProperties(bool createRBO = true)
	{
		base.UpdateProperties(createRBO);
	}
	#endregion

	#region CreateClone
	/// <summary>
	/// Create clone of this object
	/// </summary>
	/// <param name="cloneType">Clone type - deep, deep new id, shallow</param>
	/// <returns>New instance with given clone method</returns>
	public override GmSolid CreateClone(CloneTypes cloneType) =>
		new GmGeneralBrepSolid(this, cloneType);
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
	public static GmGeneralBrepSolid DeserializeFromProject(XElement element)
	{
		GmGeneralBrepSolid solid = new ();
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
			// The old geometry is dropped first, so if the surfaces cannot be found or the build
			// fails, the solid has no geometry and is not left with a stale one.
			CcGeometry = null;

			// Any missing referenced surface ends linking early, without UpdateProperties or the
			// base Link.
			if (!FindHelper.TryFindEntities(_outerSurfacesLinkIds, DataCenter.Instance.GmSurfaces, out List<GmSurface>? outerSurfaces))
				return;

			CcMessageLog.Init(Id, CcSolidType.GeneralBrep, nameof(Link));
			// All outer surfaces are passed together; the solid is assembled from the closed set
			// they form.
			var ccSolid = CcSolidCreator.CreateSolid(outerSurfaces.Select(s => s.CcSurface));
			if (CcMessageLog.HasErrors)
				MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the general brep solid {Id}.", CcMessageLog.ErrorDetails());

			// The geometry is accepted only when a solid was built and its mesh lies in space;
			// otherwise it stays null and only UpdateProperties runs.
			if (ccSolid is object && GmObjectConstants.IsMeshInSpace(ccSolid.Mesh))
			{
				CcGeometry = ccSolid;
				DeserializePostLink();
			}
		}

		UpdateProperties(RBO == null);
		// The base Link runs last here, after the geometry exists, unlike the block solid, which
		// links the base first.
		base.Link();
	}
	#endregion
}
