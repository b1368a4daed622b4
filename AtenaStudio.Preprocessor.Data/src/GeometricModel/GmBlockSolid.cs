using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel;

/// <summary>
/// Geometry data model of a block solid defined by a base plane and dimensions
/// </summary>
[SerializeName("Block")]
[ClassDisplayString("Block solid")]
public sealed class GmBlockSolid: GmSolid
{
	/// <summary>
	/// Used only by DeserializeFromProject; the geometry stays unset until Link builds it from the
	/// loaded fields.
	/// </summary>
	private GmBlockSolid()
	{
	}

	/// <summary>
	/// Constructor of a block solid from the CC geometry
	/// </summary>
	/// <param name="solid">CC block solid to encapsulate</param>
	/// <param name="name">Additional object name, can be empty string or null</param>
	/// <param name="stamp">Command stamp of the associated main command</param>
	/// <param name="convertBrep">If true, convert the CC geometry of the original surface to a faceted brep solid</param>
	public GmBlockSolid(CcBlockSolid solid, string? name = null, CommandStamp? stamp = null, bool convertBrep = false): 
		base(solid, name, stamp, convertBrep)
	{
		CreateRBO(false);
		UpdateLinkIds();
	}

	/// <summary>
	/// Copy constructor
	/// </summary>
	/// <param name="solid">Object to fully copy</param>
	/// <param name="cloneType">Clone type - deep, deep new id, shallow</param>
	public GmBlockSolid(GmBlockSolid solid, CloneTypes cloneType): 
		base(solid, cloneType)
	{
	}

	/// <summary>
	/// Base plane of the block solid
	/// </summary>
	public CcPlane BasePlane =>
		CcBlockSolid?.BasePlane ?? CcPlane.Unset;

	/// <summary>
	/// Dimension of the block solid in the direction of unit u
	/// </summary>
	public double DimU =>
		CcBlockSolid?.DimU ?? 0;

	/// <summary>
	/// Dimension of the block solid in the direction of unit v
	/// </summary>
	public double DimV =>
		CcBlockSolid?.DimV ?? 0;

	/// <summary>
	/// Dimension of the block solid in the direction of unit w
	/// </summary>
	public double DimW =>
		CcBlockSolid?.DimW ?? 0;

	/// <summary>
	/// CC block solid
	/// </summary>
	public CcBlockSolid? CcBlockSolid =>
		CcGeometry as CcBlockSolid;

	#region Override methods
	#region CreateClone
	/// <summary>
	/// Create clone of this object
	/// </summary>
	/// <param name="cloneType">Clone type - deep, deep new id, shallow</param>
	/// <returns>New instance with given clone method</returns>
	public override GmSolid CreateClone(CloneTypes cloneType) =>
		new GmBlockSolid(this, cloneType);
	#endregion

	#region Link
	/// <summary>
	/// Link CC geometry or other geometric properties if they are dependent on a different objects
	/// </summary>
	public override void Link()
	{
		base.Link();

		// The CC block is rebuilt here from the fields read by DeserializeFrom, so a failed or
		// partial load leaves the plane unset and the sizes at zero.
		if (CanDeserializeLink())
		{
			CcMessageLog.Init(Id, CcSolidType.Block, nameof(Link));
			CcGeometry = CcBlockSolid.Create(_dPlane, _dDimU, _dDimV, _dDimW);
			// A failed build is only reported, not thrown, so DeserializePostLink and
			// UpdateProperties still run.
			if (CcMessageLog.HasErrors)
				MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the block solid {Id}.", CcMessageLog.ErrorDetails());

			DeserializePostLink();
		}

		// A render object is created only when none exists yet, for instance after
		// deserialization; the constructor already made one.
		UpdateProperties(RBO == null);
	}
	#endregion

	#region UpdateProperties
	protected override void UpdateProperties(bool createRBO = true)
	{
		base.UpdateProperties(createRBO);
	}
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

		// The element name comes from the SerializeName attribute ("Block"), which
		// DeserializeFromProject callers must match.
		string xmlName = AttributeHelper.GetSerializeName(GetType())!;
		writer.WriteStartElement(xmlName);

		base.Serialize(writer);

		// Sizes are written in invariant culture so a project saved under a comma-decimal locale
		// reads back the same.
		writer.WriteAttributeString("DimU", DimU.ToInvariantString());
		writer.WriteAttributeString("DimV", DimV.ToInvariantString());
		writer.WriteAttributeString("DimW", DimW.ToInvariantString());
		writer.WriteStartElement("BasePlane");
		// Each vector is written as three comma-separated numbers; the loader requires exactly
		// three values per attribute.
		writer.WriteAttributeString("Origin", new [] { BasePlane.Origin.X, BasePlane.Origin.Y, BasePlane.Origin.Z }.ToStringSeparatedByComma());
		writer.WriteAttributeString("XAxis", new[] { BasePlane.XAxis.X, BasePlane.XAxis.Y, BasePlane.XAxis.Z }.ToStringSeparatedByComma());
		writer.WriteAttributeString("YAxis", new[] { BasePlane.YAxis.X, BasePlane.YAxis.Y, BasePlane.YAxis.Z }.ToStringSeparatedByComma());
		writer.WriteEndElement();
		
		// Hole solids are written inside the block element, after BasePlane, so they stay nested
		// in this solid.
		SerializeHoleSolids(writer);

		writer.WriteEndElement();
	}
	#endregion
	#region DeserializeFrom
	/// <summary>
	/// Deserialize data from XML into an empty object
	/// </summary>
	/// <param name="element">XML element with data</param>
	public override void DeserializeFrom(XElement element)
	{
		base.DeserializeFrom(element);

		// Loading stops at the first missing or unreadable value; fields read before that keep
		// their loaded values and later ones keep their defaults.
		if (!SerializeHelper.TryLoadAttribProperty(element, "DimU", out double dDimU))
			return;

		_dDimU = dDimU;

		if (!SerializeHelper.TryLoadAttribProperty(element, "DimV", out double dDimV))
			return;

		_dDimV = dDimV;

		if (!SerializeHelper.TryLoadAttribProperty(element, "DimW", out double dDimW))
			return;

		_dDimW = dDimW;

		XElement? elementBasePlane = element.Element("BasePlane");
		if (elementBasePlane == null)
		{
			RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "BasePlane");
			return;
		}

		if (!SerializeHelper.TryLoadArrayAttribProperty(elementBasePlane, "Origin", out double[] origin, true, 3))
			return;

		if (!SerializeHelper.TryLoadArrayAttribProperty(elementBasePlane, "XAxis", out double[] xAxis, true, 3))
			return;

		if (!SerializeHelper.TryLoadArrayAttribProperty(elementBasePlane, "YAxis", out double[] yAxis, true, 3))
			return;

		CcPoint3d ccOrigin = new (origin[0], origin[1], origin[2]);
		CcVector3d ccXAxis = new (xAxis[0], xAxis[1], xAxis[2]);
		CcVector3d ccYAxis = new (yAxis[0], yAxis[1], yAxis[2]);
		// The plane is built from the origin and the two stored axes only; no normal is saved.
		CcPlane ccPlane = new(ccOrigin, ccXAxis, ccYAxis);
		// An invalid plane, for example one with parallel axes, is reported and not stored, so
		// _dPlane stays Unset.
		if (!ccPlane.IsValid)
		{
			RegularMessages.ErrorInvalidObject("plane", ccPlane.ToString());
			return;
		}

		_dPlane = ccPlane;
	}

	/// <summary>
	/// Create new instance of this class with deserialization from XML element
	/// </summary>
	/// <param name="element">XML element with data</param>
	public static GmBlockSolid DeserializeFromProject(XElement element)
	{
		GmBlockSolid solid = new ();
		solid.DeserializeFrom(element);

		return solid;
	}
	#endregion
	#endregion

	#region Private fields
	private double _dDimU;

	private double _dDimV;

	private double _dDimW;

	/// <summary>
	/// Stays Unset until a valid base plane is loaded.
	/// </summary>
	private CcPlane _dPlane = CcPlane.Unset;
	#endregion
}
