/*
 * Holds the mesh-type settings for surfaces on top of the structured-mesh and iso flags kept by
 * FEMeshTypeParams: a quad switch, an optional diagonal choice with its point, and an iso element
 * shape with one direction vector. T3dString turns them into the option text of a mesh command.
 * Serialize writes only the values that the current flags make relevant, and DeserializeFrom reads
 * whatever attributes are present. Setters go through SetProperty, while the copy constructor and
 * DeserializeFrom write the backing fields directly.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.T3d
{
	[SerializeName("FEMeshTypeSurfaceParams")]
	[ClassDisplayString("FE mesh type parameters for surfaces")]
	public sealed class FEMeshTypeSurfaceParams : FEMeshTypeParams
	{
		#region Fields
		/// <summary>
		/// When set, the text gets " quad" unless the filter is QuadOverwrite.
		/// </summary>
		private bool _quad;
		/// <summary>
		/// Element shape added to the iso clause: Tria gives " tria", Quad gives " quad", any other
		/// value adds nothing.
		/// </summary>
		private FEMeshTriaQuadDefinition _isoTriaQuad;
		/// <summary>
		/// Iso direction vector; it is output only when both IsUsedIso and IsUsedIsoDir are set.
		/// </summary>
		private double _isoDirX;
		private double _isoDirY;
		private double _isoDirZ;

		/// <summary>
		/// Gates the whole diagonal clause and the serialization of the diagonal values.
		/// </summary>
		private bool _isUsedDiagonal;
		/// <summary>
		/// Chooses the diagonal keyword; only Point makes use of the point coordinates below.
		/// </summary>
		private FEMeshDiagonalDefinition _diagonalDefinition;
		/// <summary>
		/// Coordinates of the diagonal point; they are written only when the diagonal is in use and
		/// its definition is Point.
		/// </summary>
		private double _diagonalPointX;
		private double _diagonalPointY;
		private double _diagonalPointZ;

		#endregion

		#region Constructors
		/// <summary>
		/// konstruktor za kreiranje FEMeshTypeSurfaceParams iz editora za kreiranje T3dFEMesh2DParams definicije
		/// </summary>
		public FEMeshTypeSurfaceParams(string name = null)
			: base(GmObjectType.Surface, name)
		{
		}

		/// <summary>
		/// Konstruktor koji pravi presek originala i onog sto se deserijalizuje
		/// </summary>
		public FEMeshTypeSurfaceParams(FEMeshTypeSurfaceParams surfaceParams, CloneTypes cloneType)
			: base(surfaceParams, cloneType)
		{
			// ne koristiti pristup preko svojstava
			_quad = surfaceParams.Quad;
			_isoTriaQuad = surfaceParams.IsoTriaQuad;
			_isoDirX = surfaceParams.IsoDirX;
			_isoDirY = surfaceParams.IsoDirY;
			_isoDirZ = surfaceParams.IsoDirZ;

			_isUsedDiagonal = surfaceParams.IsUsedDiagonal;
			_diagonalDefinition = surfaceParams.DiagonalDefinition;
			_diagonalPointX = surfaceParams.DiagonalPointX;
			_diagonalPointY = surfaceParams.DiagonalPointY;
			_diagonalPointZ = surfaceParams.DiagonalPointZ;
		}
		#endregion

		#region Public properties
		public bool Quad { get => _quad; set => SetProperty(ref _quad, value); }

		public FEMeshTriaQuadDefinition IsoTriaQuad
		{
			get => _isoTriaQuad;
			set => SetProperty(ref _isoTriaQuad, value);
		}

		public double IsoDirX { get => _isoDirX; set => SetProperty(ref _isoDirX, value); }

		public double IsoDirY { get => _isoDirY; set => SetProperty(ref _isoDirY, value); }

		public double IsoDirZ { get => _isoDirZ; set => SetProperty(ref _isoDirZ, value); }

		public bool IsUsedDiagonal
		{
			get => _isUsedDiagonal;
			set => SetProperty(ref _isUsedDiagonal, value);
		}

		public FEMeshDiagonalDefinition DiagonalDefinition
		{
			get => _diagonalDefinition;
			set => SetProperty(ref _diagonalDefinition, value);
		}

		public double DiagonalPointX
		{
			get => _diagonalPointX;
			set => SetProperty(ref _diagonalPointX, value);
		}

		public double DiagonalPointY
		{
			get => _diagonalPointY;
			set => SetProperty(ref _diagonalPointY, value);
		}

		public double DiagonalPointZ
		{
			get => _diagonalPointZ;
			set => SetProperty(ref _diagonalPointZ, value);
		}
		#endregion

		#region Public method
		/// <summary>
		/// Builds the whole option text from an empty builder, in the order quad, map, diagonal,
		/// iso, and every clause begins with a space.
		/// </summary>
		public override string T3dString(FeMeshFilter filter)
		{
			StringBuilder ret = new StringBuilder();

			// Project-wide numeric format spliced into each coordinate placeholder below.
			string format = ProjectSettings.Instance.InpValuesFormat;

			if (Quad)
			{
				// QuadOverwrite drops only this keyword; every other clause is still written.
				if (filter != FeMeshFilter.QuadOverwrite)
				{
					ret.Append(" quad");
				}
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

			// Each separate test below matches at most one enum value, so at most one keyword
			// follows " diagonal"; any other value leaves " diagonal" alone.
			if (IsUsedDiagonal)
			{
				ret.Append(" diagonal");
				if (DiagonalDefinition == FEMeshDiagonalDefinition.None)
				{
					ret.Append(" none");
				}
				if (DiagonalDefinition == FEMeshDiagonalDefinition.Positive)
				{
					ret.Append(" positive");
				}
				if (DiagonalDefinition == FEMeshDiagonalDefinition.Negative)
				{
					ret.Append(" negative");
				}
				if (DiagonalDefinition == FEMeshDiagonalDefinition.Point)
				{
					// The invariant culture keeps a decimal point in any locale. With format "F2"
					// and point (1,2,0) this appends " point 1.00 2.00 0.00".
					ret.AppendFormat(CultureInfo.InvariantCulture, " point {0:" + format + "} {1:" +
						format + "} {2:" + format + "}", DiagonalPointX, DiagonalPointY, DiagonalPointZ);
				}
			}

			// The iso clause is " iso", then the shape, then yes or no, then the direction; for
			// example, Quad and Yes without a direction give " iso quad yes".
			if (IsUsedIso)
			{
				ret.Append(" iso");
				if (IsoTriaQuad == FEMeshTriaQuadDefinition.Tria)
				{
					ret.Append(" tria");
				}
				else if (IsoTriaQuad == FEMeshTriaQuadDefinition.Quad)
				{
					ret.Append(" quad");
				}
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
					// With format "F1" and direction (0,0,1) this appends " dir 0.0 0.0 1.0".
					ret.AppendFormat(CultureInfo.InvariantCulture, " dir {0:" + format + "} {1:" +
						format + "} {2:" + format + "}", IsoDirX, IsoDirY, IsoDirZ);
				}
			}

			return ret.ToString();
		}
		#endregion

		#region Serialization
		/// <summary>
		/// The base attributes go first. Quad and IsUsedDiagonal are always written, and the
		/// remaining values only under the flags that make them relevant.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute attr = GetType().GetAttribute<SerializeNameAttribute>(true);

			writer.WriteStartElement(attr.Name);

			base.Serialize(writer);

			writer.WriteAttributeString("Quad", Quad.ToString());

			writer.WriteAttributeString("IsUsedDiagonal", IsUsedDiagonal.ToString());

			// DiagonalDefinition is written only for a used diagonal, and the point coordinates
			// only when that definition is Point.
			if (IsUsedDiagonal)
			{
				writer.WriteAttributeString("DiagonalDefinition", DiagonalDefinition.ToString());

				if (DiagonalDefinition == FEMeshDiagonalDefinition.Point)
				{
					writer.WriteAttributeString("DiagonalPointX", DiagonalPointX.ToInvariantString());

					writer.WriteAttributeString("DiagonalPointY", DiagonalPointY.ToInvariantString());

					writer.WriteAttributeString("DiagonalPointZ", DiagonalPointZ.ToInvariantString());
				}
			}

			// The iso shape depends only on IsUsedIso; the direction also needs IsUsedIsoDir.
			if (IsUsedIso)
			{
				writer.WriteAttributeString("IsoTriaQuad", IsoTriaQuad.ToString());

				if (IsUsedIsoDir)
				{
					writer.WriteAttributeString("IsoDirX", IsoDirX.ToInvariantString());

					writer.WriteAttributeString("IsoDirY", IsoDirY.ToInvariantString());

					writer.WriteAttributeString("IsoDirZ", IsoDirZ.ToInvariantString());
				}
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// A missing attribute or a failed parse keeps the field's current value, so values that
		/// Serialize left out stay as they were. Fields are assigned directly, bypassing
		/// SetProperty.
		/// </summary>
		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			var xAttribute = element.Attribute("Quad");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out bool quad, MessageDisplayType.MLCenter, true))
			{
				_quad = quad;
			}

			xAttribute = element.Attribute("IsUsedDiagonal");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out bool isUsedDiagonal, MessageDisplayType.MLCenter, true))
			{
				_isUsedDiagonal = isUsedDiagonal;
			}

			// Read whenever present, without checking the IsUsedDiagonal value read above.
			xAttribute = element.Attribute("DiagonalDefinition");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out FEMeshDiagonalDefinition diagonalDefinition, MessageDisplayType.MLCenter, true))
			{
				_diagonalDefinition = diagonalDefinition;
			}

			xAttribute = element.Attribute("DiagonalPointX");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double diagonalPointX, MessageDisplayType.MLCenter, true))
			{
				_diagonalPointX = diagonalPointX;
			}

			xAttribute = element.Attribute("DiagonalPointY");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double diagonalPointY, MessageDisplayType.MLCenter, true))
			{
				_diagonalPointY = diagonalPointY;
			}

			xAttribute = element.Attribute("DiagonalPointZ");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double diagonalPointZ, MessageDisplayType.MLCenter, true))
			{
				_diagonalPointZ = diagonalPointZ;
			}

			// Read whenever present, without checking the inherited iso flags restored by the
			// base.
			xAttribute = element.Attribute("IsoTriaQuad");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out FEMeshTriaQuadDefinition isoTriaQuad, MessageDisplayType.MLCenter, true))
			{
				_isoTriaQuad = isoTriaQuad;
			}

			xAttribute = element.Attribute("IsoDirX");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDirX, MessageDisplayType.MLCenter, true))
			{
				_isoDirX = isoDirX;
			}

			xAttribute = element.Attribute("IsoDirY");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDirY, MessageDisplayType.MLCenter, true))
			{
				_isoDirY = isoDirY;
			}

			xAttribute = element.Attribute("IsoDirZ");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double isoDirZ, MessageDisplayType.MLCenter, true))
			{
				_isoDirZ = isoDirZ;
			}
		}

		/// <summary>
		/// The base copies the inherited state according to cloneType; the copy constructor copies
		/// the surface fields.
		/// </summary>
		public override FEMeshTypeParams CreateClone(CloneTypes cloneType)
		{
			return new FEMeshTypeSurfaceParams(this, cloneType);
		}
		#endregion
	}
}
