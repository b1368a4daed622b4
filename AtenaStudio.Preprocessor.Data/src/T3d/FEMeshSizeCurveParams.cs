/*
 * Holds the mesh-size settings for curves (a density definition, an explicit density and an
 * element count) on top of what FEMeshSizeParams keeps. T3dString adds a count or density clause
 * to the base command text, and the inherited _feMeshDefinition decides which one. Serialize and
 * DeserializeFrom round-trip the three values as attributes of one XML element. CreateClone goes
 * through the copy constructor.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.T3d
{
	/// <summary>
	/// Serialize reads the SerializeName value at run time to name the XML element.
	/// </summary>
	[SerializeName("FEMeshSizeCurveParams")]
	[ClassDisplayString("FE mesh size parameters for curves")]
	public sealed class FEMeshSizeCurveParams : FEMeshSizeParams
	{
		// Ovde nemoj da koristis svojstva nego polja, ne zato sto moze da dodje do zakljucavanja podataka, nego zbog overhead-a
		#region Fields
		private FEMeshDensityDefinition _densityDefinition;

		/// <summary>
		/// Explicit density, written to the command text only when the inherited definition is
		/// Density and DensityDefinition is not Default.
		/// </summary>
		private double _density;

		/// <summary>
		/// Element count, written to the command text only when the inherited definition is Count.
		/// </summary>
		private int _count;
		#endregion

		#region Constructors
		/// <summary>
		/// konstruktor za kreiranje FEMeshSizeCurveParams iz editora za kreiranje FEMeshSizeCurveParams definicije
		/// </summary>
		public FEMeshSizeCurveParams(string name = null)
			: base(GmObjectType.Curve, name)
		{
		}

		/// <summary>
		/// Konstruktor koji pravi presek originala i onog sto se deserijalizuje
		/// </summary>
		public FEMeshSizeCurveParams(FEMeshSizeCurveParams curveParams, CloneTypes cloneType)
			: base(curveParams, cloneType)
		{
			// ne koristiti pristup preko svojstava
			_densityDefinition = curveParams.DensityDefinition;
			_density = curveParams.Density;
			_count = curveParams.Count;
		}
		#endregion

		#region Public properties
		public FEMeshDensityDefinition DensityDefinition
		{
			get => _densityDefinition;
			set => SetProperty(ref _densityDefinition, value);
		}

		public double Density
		{
			get => _density;
			set => SetProperty(ref _density, value);
		}

		public int Count
		{
			get => _count;
			set => SetProperty(ref _count, value);
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// Adds the labels of the three curve properties after the base labels, keyed by property
		/// name.
		/// </summary>
		protected override void SetLabels()
		{
			base.SetLabels();

			_propertyLabels[nameof(DensityDefinition)] = FEMeshParameters.DensityDefinition;
			_propertyLabels[nameof(Count)] = FEMeshParameters.Count;
			_propertyLabels[nameof(Density)] = FEMeshParameters.Density;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Appends at most one clause to the base text; any _feMeshDefinition other than Count or
		/// Density adds nothing.
		/// </summary>
		public override string T3dString(FeMeshFilter filter)
		{
			string ret = base.T3dString(filter);

			if (_feMeshDefinition == FEMeshDefinition.Count)
			{
				// CountOverwrite suppresses the clause: with Count 10, any other filter gives the
				// base text plus " count 10".
				if (filter != FeMeshFilter.CountOverwrite)
				{
					ret += " count " + Count.ToString();
				}
			}
			else if (_feMeshDefinition == FEMeshDefinition.Density)
			{
				if (DensityDefinition == FEMeshDensityDefinition.Default)
				{
					// A Default definition writes "def" only when the global default curve density
					// is non-zero; at 0.0 no density clause is written at all.
					if (T3dGlobalOptions.Instance.DefaultCurveDensity.Value != 0.0)
					{
						ret += " density def";
					}
				}
				else
				{
					// Density uses the invariant form here, as in the XML.
					ret += " density " + Density.ToInvariantString();
				}
			}

			return ret;
		}

		/// <summary>
		/// Appends the general size-params rules and then the curve rules after the base rules.
		/// </summary>
		protected override void SetRules()
		{
			base.SetRules();

			_rules.Append(FEMeshParamsConstants.RulesFEMeshSizeParams);
			_rules.Append(FEMeshParamsConstants.RulesFEMeshSizeCurveParams);
		}
		#endregion

		#region Serialization
		/// <summary>
		/// The base attributes are written first, then the definition as its enum name, Density in
		/// invariant form, and Count.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute attr = GetType().GetAttribute<SerializeNameAttribute>(true);

			writer.WriteStartElement(attr.Name);

			base.Serialize(writer);

			writer.WriteAttributeString("DensityDefinition", DensityDefinition.ToString());

			writer.WriteAttributeString("Density", Density.ToInvariantString());

			writer.WriteAttributeString("Count", Count.ToString());

			writer.WriteEndElement();
		}

		/// <summary>
		/// Each attribute that is missing or fails to parse leaves the current value. Values found
		/// here are set through the properties, not the fields.
		/// </summary>
		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			if (element.Attribute("DensityDefinition") is XAttribute densityDefinitionAttribute
				&& densityDefinitionAttribute.Value.TryParse(out FEMeshDensityDefinition densityDefinition))
			{
				DensityDefinition = densityDefinition;
			}

			var xAttribute = element.Attribute("Density");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out double density, MessageDisplayType.MLCenter, true))
			{
				Density = density;
			}

			xAttribute = element.Attribute("Count");
			if (xAttribute is not null && ParserHelper.TryParse(xAttribute.Value, out int count, MessageDisplayType.MLCenter, true))
			{
				Count = count;
			}
		}

		/// <summary>
		/// The copy constructor passes cloneType on to the base and copies the three curve values
		/// itself.
		/// </summary>
		public override FEMeshSizeParams CreateClone(CloneTypes cloneType)
		{
			return new FEMeshSizeCurveParams(this, cloneType);
		}
		#endregion
    }
}
