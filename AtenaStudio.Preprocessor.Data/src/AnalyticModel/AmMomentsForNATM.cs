/*
 * Models a condition with three on/off components, X, Y and Z, and turns them into solver input
 * text using dof numbers 4 to 6. Each flag sets the direction vectors shown for the condition and
 * decides which lines InpString and InpString2 write for each assigned geometry. Serialize writes
 * the flags as XML attributes after the base content. DeserializeFromProject builds an instance
 * from the subject type, then DeserializeFrom reads the same attributes back, so the attribute
 * names must match in both methods.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	#region Using directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel.DataAnnotations;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Text;
	using System.Xml;
	using System.Xml.Linq;
	using Attributes;
	using Collections;
	using CALMENO.GeometryLibrary;
	using Common;
	using AtenaStudio.Common;
	using Base;
	using Settings;
	using Extensions;
	using GeometricModel;
	using Helpers;
	using Settings;
	using Messaging;
	using GraphicsSymbols;

	#endregion

	/// <summary>
	/// Class AmMomentsForNATM.
	/// </summary>
	[SerializeName("AmMomentsForNATM")]
	[ClassDisplayString("Moments for NATM condition")]
	public sealed class AmMomentsForNATM : AmCondition
	{
		#region Properties, indexers, fields

		/// <summary>
		/// The flags are false by language default; outside the setters, only the clone constructor
		/// writes these fields.
		/// </summary>
		bool _activateMomentX;
		bool _activateMomentY;
		bool _activateMomentZ;

		public bool ActivateMomentX
		{
			get { return _activateMomentX; }
			// The setter passes the field by reference to the base SetProperty instead of
			// assigning it, so whatever the base does on a change also happens here.
			set { base.SetProperty(ref _activateMomentX, value); }
		}

		public bool ActivateMomentY
		{
			get { return _activateMomentY; }
			set { base.SetProperty(ref _activateMomentY, value); }
		}

		public bool ActivateMomentZ
		{
			get { return _activateMomentZ; }
			set { base.SetProperty(ref _activateMomentZ, value); }
		}

		public override List<CcVector3d> VectorDirections
		{
			// Rebuilt from the three flags on every read, so nothing cached has to be refreshed
			// when a flag changes.
			get { return SetupVectorDirections(this.ActivateMomentX, this.ActivateMomentY, this.ActivateMomentZ); }
		}

		public override bool RepresentVectorDirectionWithMoreSymbols { get { return true; } }
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="AmMomentsForNATM"/> class.
		/// </summary>
		public AmMomentsForNATM(ConditionSubject subjectType) : base(subjectType, ConditionType.MomentsForNATM) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="AmMomentsForNATM"/> class.
		/// </summary>
		/// <param name="moment">The moment.</param>
		/// <param name="cloneType">Type of the clone.</param>
		public AmMomentsForNATM(AmMomentsForNATM moment, CloneTypes cloneType) : base(moment, cloneType)
		{
			// Writes the fields directly, bypassing SetProperty; the base constructor has already
			// copied the shared condition state.
			this._activateMomentX = moment.ActivateMomentX;
			this._activateMomentY = moment.ActivateMomentY;
			this._activateMomentZ = moment.ActivateMomentZ;
		}

		#endregion

		#region Methods

		protected override void SetRules()
		{
			base.SetRules();

			// The base rules are set first, so the rules for this condition are appended after
			// them.
			this._rules.Append(AmConditionConstants.RulesMomentsForNATM);
		}

		protected override void SetLabels()
		{
			base.SetLabels();
			// Keys come from nameof, so renaming a property keeps its label entry matched.
			this._propertyLabels[nameof(ActivateMomentX)] = Localization.Analysis.MomentX;
			this._propertyLabels[nameof(ActivateMomentY)] = Localization.Analysis.MomentY;
			this._propertyLabels[nameof(ActivateMomentZ)] = Localization.Analysis.MomentZ;
		}

		#region Setters - Resetters

		protected override void SetDefault()
		{
			this.SetDefaultValues(AmConditionConstants.DefaultValuesMomentsForNATM);
		}

		public override AmCondition CreateClone(CloneTypes cloneType)
		{
			return new AmMomentsForNATM(this, cloneType);
		}

		public override string InpString()
		{
			StringBuilder sb = new StringBuilder();
			this.InpStringHeader(this.ConditionType, sb);

			// Read once so that no blank line follows the final geometry: for geometries A and B
			// the output is the header, A's lines, one blank line, then B's lines. With no
			// geometry this is null, the loop does not run and only the header is returned.
			var lastGeometry = this.AssignedGeometry.LastOrDefault();
			foreach (var geometry in this.AssignedGeometry)
			{
				// Each enabled flag adds one line per geometry, mapping X, Y and Z to dof 4, 5 and
				// 6 with constant 0.00; with all flags off, a geometry that is not last adds only
				// the blank separator.
				if (this.ActivateMomentX)
				{
					sb.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}\" dof 4 const 0.00", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (this.ActivateMomentY)
				{
					sb.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}\" dof 5 const 0.00", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (this.ActivateMomentZ)
				{
					sb.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}\" dof 6 const 0.00", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (geometry != lastGeometry)
				{
					sb.AppendLine();
				}
			}
			return sb.ToString();
		}

		public string InpString2()
		{
			StringBuilder sb = new StringBuilder();
			this.InpStringHeader(this.ConditionType, sb);
			// Geometries are sorted by Id with no blank separators; X, Y and Z map to dof -4, -5
			// and -6 with SAVE_LOAD, and names come from SelectionName with the same arguments as
			// in InpString.
			foreach (var geometry in this.AssignedGeometry.OrderBy(g => g.Id))
			{
				if (this.ActivateMomentX)
				{
					sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof -4 const 0.00 SAVE_LOAD", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (this.ActivateMomentY)
				{
					sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof -5 const 0.00 SAVE_LOAD", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
				if (this.ActivateMomentZ)
				{
					sb.FormatInvariantAppendLine("   LOAD SIMPLE SELECTION \"{0}\" dof -6 const 0.00 SAVE_LOAD", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
				}
			}
			return sb.ToString();
		}

		public override void Serialize(XmlWriter writer)
		{
			// The element name is read from the SerializeName attribute on the runtime type, and
			// the base content is written inside that element before the flags.
			SerializeNameAttribute serializeElementNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), inherit: true);
			writer.WriteStartElement(serializeElementNameAttribute.Name);
			base.Serialize(writer);
			// The attribute names ActivateX, ActivateY and ActivateZ are shared with the forces
			// condition; bool.ToString writes True or False.
			writer.WriteAttributeString("ActivateX", this.ActivateMomentX.ToString());
			writer.WriteAttributeString("ActivateY", this.ActivateMomentY.ToString());
			writer.WriteAttributeString("ActivateZ", this.ActivateMomentZ.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes an instance from project.
		/// </summary>
		/// <param name="element">The element.</param>
		public static AmMomentsForNATM DeserializeFromProject(XElement element)
		{
			// Returns null when the subject type cannot be read, so callers must handle a missing
			// instance.
			if (!TryDeserializeConstructorParameters(element, out var subjectType))
			{
				return null;
			}

			var clone = new AmMomentsForNATM(subjectType);
			clone.DeserializeFrom(element);
			return clone;
		}

		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			// Each attribute is optional: if it is absent or fails to parse, the flag keeps its
			// current value. Values found are assigned through the properties, so SetProperty runs
			// for each.
			XAttribute attributeX = element.Attribute("ActivateX");
			if (attributeX != null && ParserHelper.TryParse(attributeX.Value, out bool activateX))
			{
				this.ActivateMomentX = activateX;
			}
			attributeX = element.Attribute("ActivateY");
			if (attributeX != null && ParserHelper.TryParse(attributeX.Value, out bool activateY))
			{
				this.ActivateMomentY = activateY;
			}
			attributeX = element.Attribute("ActivateZ");
			if (attributeX != null && ParserHelper.TryParse(attributeX.Value, out bool activateZ))
			{
				this.ActivateMomentZ = activateZ;
			}
		}

		#endregion

		#endregion
	}
}
