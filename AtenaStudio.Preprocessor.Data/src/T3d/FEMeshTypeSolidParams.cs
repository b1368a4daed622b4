/*
 * Holds the mesh-type settings for solids on top of the structured-mesh and iso flags kept by
 * FEMeshTypeParams: a hexa switch, a selected element geometry type and two iso direction vectors.
 * T3dString turns them into the option text of a mesh command. Serialize and DeserializeFrom
 * round-trip them as attributes of one XML element, and CreateClone copies through the copy
 * constructor. Setters go through SetProperty, while the copy constructor and DeserializeFrom
 * write the backing fields directly.
 */
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.T3d
{
	[SerializeName("FEMeshTypeSolidParams")]
	[ClassDisplayString("FE mesh type parameters for solids")]
	public sealed class FEMeshTypeSolidParams : FEMeshTypeParams
	{
		#region Fields
		/// <summary>
		/// Serialized and restored, but not read when the command text is built.
		/// </summary>
		private ElementGeometryType _selectedGeometryType;
		/// <summary>
		/// When set, the command text starts with " hexa".
		/// </summary>
		private bool _hexa;
		/// <summary>
		/// First iso direction vector; its components are output only when both IsUsedIso and
		/// IsUsedIsoDir are set.
		/// </summary>
		private double _isoDir1X;
		private double _isoDir1Y;
		private double _isoDir1Z;
		/// <summary>
		/// Second iso direction vector, output under the same conditions as the first.
		/// </summary>
		private double _isoDir2X;
		private double _isoDir2Y;
		private double _isoDir2Z;
		#endregion

		#region Constructors
		/// <summary>
		/// konstruktor za kreiranje FEMeshTypeSolidParams iz editora za kreiranje T3dFEMesh3DParams definicije
		/// </summary>
		public FEMeshTypeSolidParams(string name = null) : base(GmObjectType.Solid, name)
		{
		}

		/// <summary>
		/// Konstruktor koji pravi presek originala i onog sto se deserijalizuje
		/// </summary>
		public FEMeshTypeSolidParams(FEMeshTypeSolidParams solidParams, CloneTypes cloneType) : base(solidParams, cloneType)
		{
			// ne koristiti pristup preko svojstava
			_selectedGeometryType = solidParams.SelectedGeometryType;
			_hexa = solidParams.Hexa;
			_isoDir1X = solidParams.IsoDir1X;
			_isoDir1Y = solidParams.IsoDir1Y;
			_isoDir1Z = solidParams.IsoDir1Z;
			_isoDir2X = solidParams.IsoDir2X;
			_isoDir2Y = solidParams.IsoDir2Y;
			_isoDir2Z = solidParams.IsoDir2Z;
		}
		#endregion

		#region Public properties
		public ElementGeometryType SelectedGeometryType
		{
			get => _selectedGeometryType;
			set => SetProperty(ref _selectedGeometryType, value);
		}

		public bool Hexa
		{
			get => _hexa;
			set =>SetProperty(ref _hexa, value);
		}

		public double IsoDir1X
		{
			get => _isoDir1X;
			set => SetProperty(ref _isoDir1X, value);
		}

		public double IsoDir1Y
		{
			get => _isoDir1Y;
			set => SetProperty(ref _isoDir1Y, value);
		}

		public double IsoDir1Z
		{
			get => _isoDir1Z;
			set => SetProperty(ref _isoDir1Z, value);
		}

		public double IsoDir2X
		{
			get => _isoDir2X;
			set => SetProperty(ref _isoDir2X, value);
		}

		public double IsoDir2Y
		{
			get => _isoDir2Y;
			set => SetProperty(ref _isoDir2Y, value);
		}

		public double IsoDir2Z
		{
			get => _isoDir2Z;
			set => SetProperty(ref _isoDir2Z, value);
		}
		#endregion

		#region Public method
		/// <summary>
		/// Builds the whole option text itself from an empty builder, in the order hexa, map, iso,
		/// and every clause begins with a space.
		/// </summary>
		public override string T3dString(FeMeshFilter filter)
		{
			StringBuilder ret = new StringBuilder();

			// Project-wide numeric format spliced into each placeholder below.
			string format = ProjectSettings.Instance.InpValuesFormat;

			if (Hexa)
			{
				ret.Append(" hexa");
			}
			// StructuredMesh values other than Yes and No add no map clause.
			if (StructuredMesh == FEMeshYesNoNotUsedDefinition.Yes)
			{
				ret.Append(" map yes");
			}
			else if (StructuredMesh == FEMeshYesNoNotUsedDefinition.No)
			{
				ret.Append(" map no");
			}

			// The iso clause is " iso", then optionally yes or no, then the directions; for
			// example, Yes without directions gives " iso yes".
			if (IsUsedIso)
			{
				ret.Append(" iso");
				if (IsoYesNo == FEMeshYesNoDefinition.Yes)
				{
					ret.Append(" yes");
				}
				else if (IsoYesNo == FEMeshYesNoDefinition.No)
				{
					ret.Append(" no");
				}
				if (IsUsedIsoDir)
				{
					// The invariant culture keeps a decimal point in any locale. With format "F1"
					// and directions (1,0,0) and (0,1,0) this appends " dir1 1.0 0.0 0.0 dir2 0.0
					// 1.0 0.0".
					ret.AppendFormat(CultureInfo.InvariantCulture, " dir1 {0:" + format + "} {1:" + format + "} {2:" + format + "} " +
						"dir2 {3:" + format + "} {4:" + format + "} {5:" + format + "}", IsoDir1X, IsoDir1Y, IsoDir1Z,
						IsoDir2X, IsoDir2Y, IsoDir2Z);
				}
			}

			return ret.ToString();
		}
		#endregion

		#region Serialization
		/// <summary>
		/// The base attributes go first, then the geometry type and Hexa. The six direction
		/// components are written only when iso and its directions are both in use.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute attr = GetType().GetAttribute<SerializeNameAttribute>(true);

			writer.WriteStartElement(attr.Name);

			base.Serialize(writer);

			writer.WriteAttributeString("SelectedGeometryType", SelectedGeometryType.ToString());

			writer.WriteAttributeString("Hexa", Hexa.ToString());

			if (IsUsedIso && IsUsedIsoDir)
			{
				writer.WriteAttributeString("IsoDir1X", IsoDir1X.ToInvariantString());
				writer.WriteAttributeString("IsoDir1Y", IsoDir1Y.ToInvariantString());
				writer.WriteAttributeString("IsoDir1Z", IsoDir1Z.ToInvariantString());

				writer.WriteAttributeString("IsoDir2X", IsoDir2X.ToInvariantString());
				writer.WriteAttributeString("IsoDir2Y", IsoDir2Y.ToInvariantString());
				writer.WriteAttributeString("IsoDir2Z", IsoDir2Z.ToInvariantString());
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// A missing attribute or a failed parse keeps the field's current value, so directions
		/// left out by Serialize stay as they were. Fields are assigned directly, bypassing
		/// SetProperty.
		/// </summary>
		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			var xAttribute = element.Attribute("SelectedGeometryType");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out ElementGeometryType geometryType, MessageDisplayType.MLCenter, true))
			{
				_selectedGeometryType = geometryType;
			}

			xAttribute = element.Attribute("Hexa");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out bool hexa, MessageDisplayType.MLCenter, true))
			{
				_hexa = hexa;
			}

			xAttribute = element.Attribute("IsoDir1X");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDir1X, MessageDisplayType.MLCenter, true))
			{
				_isoDir1X = isoDir1X;
			}

			xAttribute = element.Attribute("IsoDir1Y");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDir1Y, MessageDisplayType.MLCenter, true))
			{
				_isoDir1Y = isoDir1Y;
			}

			xAttribute = element.Attribute("IsoDir1Z");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDir1Z, MessageDisplayType.MLCenter, true))
			{
				_isoDir1Z = isoDir1Z;
			}

			xAttribute = element.Attribute("IsoDir2X");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDir2X, MessageDisplayType.MLCenter, true))
			{
				_isoDir2X = isoDir2X;
			}

			xAttribute = element.Attribute("IsoDir2Y");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDir2Y, MessageDisplayType.MLCenter, true))
			{
				_isoDir2Y = isoDir2Y;
			}

			xAttribute = element.Attribute("IsoDir2Z");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDir2Z, MessageDisplayType.MLCenter, true))
			{
				_isoDir2Z = isoDir2Z;
			}
		}
		
		/// <summary>
		/// The base copies the inherited state according to cloneType; the copy constructor copies
		/// the solid fields.
		/// </summary>
		public override FEMeshTypeParams CreateClone(CloneTypes cloneType)
		{
			return new FEMeshTypeSolidParams(this, cloneType);
		}
		#endregion
	}
}
