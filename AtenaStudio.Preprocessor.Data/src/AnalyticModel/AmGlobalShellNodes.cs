/*
 * Marks assigned points, curves and surfaces that lie on 2D shell elements by writing a LOCAL DOFS
 * line with mask 0 into the solver input. InpString goes through the geometries sorted by Id and
 * checks each one against the element type of the surfaces it belongs to. When a geometry fails
 * the check, the error is logged and a warning comment line goes into the output in its place, so
 * the rest of the input is still produced. The class adds no serialized data of its own: Serialize
 * and DeserializeFrom only wrap the base content.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	using System.ComponentModel.DataAnnotations;
	using System.Text;
	using System.Xml;
	using System.Xml.Linq;
	using Attributes;
	using Collections;
	using CALMENO.GeometryLibrary;
	using Settings;
	using Extensions;
	using Common;
	using Base;
	using Helpers;
	using Settings;
	using GeometricModel;
	using GraphicsSymbols;
	using ElementTypes;
	using Messaging;
	using AtenaStudio.Preprocessor;
	using System.Linq;
	using Localization;

	/// <summary>
	/// Global shell nodes condition.
	/// </summary>
	[SerializeName("AmGlobalShellNodes")]
	[ClassDisplayString("Global shell nodes condition")]
	public sealed class AmGlobalShellNodes : AmCondition
	{
		#region Constructors

		public AmGlobalShellNodes(ConditionSubject subjectType) : base(subjectType, ConditionType.GlobalShellNodes)
		{
			// Sets the graphics symbol used to draw this condition.
			SymbolType = GraphicsSymbolType.GlobalShellNodes;
		}

		public AmGlobalShellNodes(AmGlobalShellNodes nodes, CloneTypes cloneType) : base(nodes, cloneType) { }

		#endregion

		#region Methods

		public string GlobalShellNodesText { get; set; }

		protected override void SetRules()
		{
			base.SetRules();
		}

		protected override void SetLabels()
		{
			base.SetLabels();
			// Keyed by nameof, so the label stays matched if the property is renamed.
			this._propertyLabels[nameof(GlobalShellNodesText)] = Localization.Analysis.GlobalShellNodesText;
		}

		public override AmCondition CreateClone(CloneTypes cloneType)
		{
			return new AmGlobalShellNodes(this, cloneType);
		}

		public override string InpString()
		{
			StringBuilder sb = new StringBuilder();
			this.InpStringHeader(this.ConditionType, sb);

			// Sorting by Id makes the line order depend on geometry Ids rather than on the order
			// in which geometry was assigned.
			foreach (GmObject geometry in this.AssignedGeometry.OrderBy(g => g.Id))
			{
				if (geometry is GmPoint)
				{
					// A point passes when any of its parent curves that is a GmSimpleCurve has a
					// parent surface whose element type geometry is Shell2D. A surface with no
					// element type yields null and does not match.
					if ((geometry as GmPoint).ParentCurves.OfType<GmSimpleCurve>().Any(c => c.ParentSurfaces.Any(s => s.ElementType?.Geometry.GeometryType == ElementGeometryType.GeometryShell2D)))
					{
						sb.FormatInvariantAppendLine("   LOCAL DOFS SELECTION \"{0}\" MASK 0", geometry.SelectionName(this.CanAssignOnlyToSelection, true, false));
					}
					else
					{
						// The error is logged and the Id is written into the output as a comment,
						// so one failing point does not stop the other lines.
						MessageLoggingCenter.Instance.ErrorMessage(Localization.Analysis.GlobalShellNodesTitle, string.Format(Localization.Analysis.GlobalShellNodesPointMessage, geometry.Id), false);
						sb.FormatInvariantAppendLine("   // Warning!: Missing building element type on the parent surface of the point (id={0})", geometry.Id);
					}
				}
				else if (geometry is GmCurve)
				{
					// This checks GmCurve but casts to GmSimpleCurve, so any other curve type
					// gives null here and falls through to the warning branch.
					if ((geometry as GmSimpleCurve)?.ParentSurfaces.Any(s => s.ElementType?.Geometry.GeometryType == ElementGeometryType.GeometryShell2D) == true)
					{
						// Curves and surfaces name their selection with SelectionNameT, while
						// points use SelectionName.
						sb.FormatInvariantAppendLine("   LOCAL DOFS SELECTION \"{0}\" MASK 0", geometry.SelectionNameT(this.CanAssignOnlyToSelection, true, false));
					}
					else
					{
						MessageLoggingCenter.Instance.ErrorMessage(Localization.Analysis.GlobalShellNodesTitle, string.Format(Localization.Analysis.GlobalShellNodesCurveMessage, geometry.Id), false);
						sb.FormatInvariantAppendLine("   // Warning!: Missing building element type on the parent surface of the curve (id={0}).", geometry.Id);
					}
				}
				else if (geometry is GmSurface)
				{
					// A surface passes only through its own element type. Geometry that is neither
					// a point, a curve nor a surface adds nothing to the output.
					if ((geometry as GmSurface).ElementType?.Geometry.GeometryType == ElementGeometryType.GeometryShell2D)
					{
						sb.FormatInvariantAppendLine("   LOCAL DOFS SELECTION \"{0}\" MASK 0", geometry.SelectionNameT(this.CanAssignOnlyToSelection, true, false));
					}
					else
					{
						MessageLoggingCenter.Instance.ErrorMessage(Localization.Analysis.GlobalShellNodesTitle, string.Format(Localization.Analysis.GlobalShellNodesSurfaceMessage, geometry.Id), false);
						sb.FormatInvariantAppendLine("   // Warning!: Missing building element type Shell2D on surface (id={0})", geometry.Id);
					}
				}
			}
			return sb.ToString();
		}

		private void WriteInpString(GmObject targetGeometry, StringBuilder sb)
		{
			string additionalSurfaceName = targetGeometry is GmPoint ? string.Empty : "_&T";
			sb.FormatInvariantAppendLine("   LOCAL DOFS SELECTION \"{0}{1}\" MASK 0", targetGeometry.T3dSelectionName(true, false), additionalSurfaceName);
		}

		#region Setters - Resetters

		/// <summary>
		/// No default values are applied for this condition.
		/// </summary>
		protected override void SetDefault()
		{
		}

		public override void Serialize(XmlWriter writer)
		{
			SerializeNameAttribute serializeElementNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), inherit: true);
			// The element is named from the SerializeName attribute and holds only the base
			// content.
			writer.WriteStartElement(serializeElementNameAttribute.Name);
			base.Serialize(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes an instance from project.
		/// </summary>
		/// <param name="element">The element.</param>
		public static AmGlobalShellNodes DeserializeFromProject(XElement element)
		{
			// Returns null when the subject type cannot be read, so callers must handle a missing
			// instance.
			if (!TryDeserializeConstructorParameters(element, out var subjectType))
			{
				return null;
			}

			var clone = new AmGlobalShellNodes(subjectType);
			clone.DeserializeFrom(element);
			return clone;
		}

		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);
		}

		#endregion
	}
	#endregion
}
