/*
 * Holds the geometry of a surface spring element: three springs, each with an activation flag, a
 * material link id, a direction vector with a local flag, and a vector length, all kept in
 * inherited fields. The class adds no state of its own, so construction and cloning rely on the
 * base chain plus the surface-specific default values and rules. Serialize writes an element named
 * by the class's SerializeName attribute holding Spring1 to Spring3 children. DeserializeFrom
 * reads that layout back into the inherited fields and converts vector lengths between
 * VectorLengthUnit and default units.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
   /// <summary>
   /// Surface spring with three springs. Unlike the curve spring, it stores no thickness.
   /// </summary>
   [ClassDisplayString("Surface spring geometry")]
   [SerializeName("GeometrySurfaceSpring")]
   public sealed class GeometrySurfaceSpring : GeometrySpring
   {
      #region Constructors

      /// <summary>
      /// SetDefault is not repeated here, unlike in the curve spring, because this class declares
      /// no fields that would be uninitialised when the base constructor runs it.
      /// </summary>
      public GeometrySurfaceSpring(ElementType type)
         : base(ElementGeometryType.GeometrySurfaceSpring, type)
      {
      }

      /// <summary>
      /// copy constructor
      /// </summary>
      public GeometrySurfaceSpring(GeometrySurfaceSpring geometry, CloneTypes type)
         : base(geometry, type)
      {
      }

      #endregion

      /// <summary>
      /// This runs during base construction, before the rules and labels are built, so it must not
      /// rely on them.
      /// </summary>
      protected override void SetDefault()
      {
         // Spring base defaults are applied first, then the surface-specific values, which may
         // override them.
         base.SetDefault();
         this.SetDefaultValues(ElementGeometryConstants.DefaultValuesSurfaceSpring);
      }

      /// <summary>
      /// The base chain creates a fresh collection first and the surface spring rules are appended
      /// after it, so a later call from Link or SetNewParent rebuilds the full set.
      /// </summary>
      protected override void SetRules()
      {
         base.SetRules();
         _rules.Append(ElementGeometryConstants.RulesSurfaceSpring);
      }

      #region Serialize & deserialize

      public override void Serialize(XmlWriter writer)
      {
         // The element name is read from the SerializeName attribute on the runtime type.
         SerializeNameAttribute att = AttributeHelper.GetAttribute<SerializeNameAttribute>(
            this.GetType(), true);

         writer.WriteStartElement(att.Name);

         // Base attributes are written before the Spring child elements, because XmlWriter does
         // not allow attributes after a child element.
         base.Serialize(writer);

         // Each Spring element carries the same attributes as in the curve spring except
         // Thickness, which this geometry does not store.
         writer.WriteStartElement("Spring1");
         writer.WriteAttributeString("Activate", ActivateSpring1.ToString());
         // A missing material is saved as id 0.
         writer.WriteAttributeString("Material", (Material1 == null ? "0" : Material1.Id.ToString()));
         writer.WriteAttributeString("IsVectorLocal", IsVectorLocal1.ToString());
         // The components are joined with commas, and DeserializeFrom accepts them back only as
         // exactly three values.
         writer.WriteAttributeString("DirectionVector",
            ConvertHelper.ToStringSeparatedByComma(new[] { DirectionVector1[0], DirectionVector1[1], DirectionVector1[2] }));
         // The default-unit length is converted into VectorLengthUnit; for example, if the default
         // unit is metres and VectorLengthUnit is millimetres, 0.5 is written as 500.
         writer.WriteAttributeString("VectorLength",
            UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength1).ToInvariantString());
         writer.WriteEndElement();

         writer.WriteStartElement("Spring2");
         writer.WriteAttributeString("Activate", ActivateSpring2.ToString());
         writer.WriteAttributeString("Material", (Material2 == null ? "0" : Material2.Id.ToString()));
         writer.WriteAttributeString("IsVectorLocal", IsVectorLocal2.ToString());
         writer.WriteAttributeString("DirectionVector",
            ConvertHelper.ToStringSeparatedByComma(new[] { DirectionVector2[0], DirectionVector2[1], DirectionVector2[2] }));
         writer.WriteAttributeString("VectorLength",
            UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength2).ToInvariantString());
         writer.WriteEndElement();

         writer.WriteStartElement("Spring3");
         writer.WriteAttributeString("Activate", ActivateSpring3.ToString());
         writer.WriteAttributeString("Material", (Material3 == null ? "0" : Material3.Id.ToString()));
         writer.WriteAttributeString("IsVectorLocal", IsVectorLocal3.ToString());
         writer.WriteAttributeString("DirectionVector",
            ConvertHelper.ToStringSeparatedByComma(new[] { DirectionVector3[0], DirectionVector3[1], DirectionVector3[2] }));
         writer.WriteAttributeString("VectorLength",
         UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength3).ToInvariantString());
         writer.WriteEndElement();

         // Closes the outer element opened with the SerializeName.
         writer.WriteEndElement();
      }

      /// <summary>
      /// No ThicknessUnit is read here because the surface spring stores no thickness, so an
      /// attribute of that name would be ignored.
      /// </summary>
      public override void DeserializeFrom(XElement element)
      {
         base.DeserializeFrom(element);

         #region Spring-1
         // The backing fields are filled directly, so no change notifications are raised while
         // loading.
         deserializeSpringSection(element, "Spring1",
            ref _activateSpring1, ref _material1LinkId, ref _isVectorLocal1,
            ref _directionVector1, ref _vectorLength1);

         #endregion

         #region Spring-2
         deserializeSpringSection(element, "Spring2",
            ref _activateSpring2, ref _material2LinkId, ref _isVectorLocal2,
            ref _directionVector2, ref _vectorLength2);

         #endregion

         #region Spring-3
         deserializeSpringSection(element, "Spring3",
            ref _activateSpring3, ref _material3LinkId, ref _isVectorLocal3,
            ref _directionVector3, ref _vectorLength3);

         #endregion
      }

      /// <summary>
      /// Each missing or unparsable attribute leaves the matching field unchanged. A missing spring
      /// element leaves all of them unchanged.
      /// </summary>
      private void deserializeSpringSection(XElement element, string springElementName,
         ref bool activate, ref int materialId, ref bool isVectorLocal,
         ref CcVector3d directionVector, ref double vectorLength)
      {
         // The spring child element; each attribute below looks the same child up again by name.
         var attribute = element.Element(springElementName);

         if (attribute != null)
         {
            // Activate
            var attribute1 = element.Element(springElementName).Attribute("Activate");
            if (attribute1 != null)
            {
               bool activ = false;
               if (ParserHelper.TryParse(attribute1.Value, out activ))
               {
                  activate = activ;
               }
            }

            // Material
            attribute1 = element.Element(springElementName).Attribute("Material");
            if (attribute1 != null)
            {
               var mat = 0;
               // Only the material link id is stored; 0 is what Serialize writes when no material
               // is set.
               if (ParserHelper.TryParse(attribute1.Value, out mat))
               {
                  materialId = mat;
               }
            }

            // IsVectorLocal
            attribute1 = element.Element(springElementName).Attribute("IsVectorLocal");
            if (attribute1 != null)
            {
               var local = false;
               if (ParserHelper.TryParse(attribute1.Value, out local))
               {
                  isVectorLocal = local;
               }
            }

            // DirectionVector
            attribute1 = element.Element(springElementName).Attribute("DirectionVector");
            if (attribute1 != null)
            {
               double[] values;
               // Text that does not parse as a comma-separated list is skipped silently, with no
               // message.
               if (ParserHelper.TryParseArraySeparatedByComma(attribute1.Value, out values))
               {
                  // A wrong component count reports an error and keeps the previous vector.
                  if (values.Length != 3)
                  {
                     RegularMessages.ErrorWrongNumberOfValues(values.Length, 3, MessageDisplayType.MLCenter);
                  }
                  else
                  {
                     directionVector = new CcVector3d(values[0], values[1], values[2]);
                  }
               }
            }

            // VectorLength
            attribute1 = element.Element(springElementName).Attribute("VectorLength");
            if (attribute1 != null)
            {
               double vleng;
               if (ParserHelper.TryParse(attribute1.Value, out vleng))
               {
                  // VectorLength is stored in default units after conversion from
                  // VectorLengthUnit.
                  vectorLength = UnitsConverter.ConvertToDefaultUnits(VectorLengthUnit, vleng);
               }
            }
         }
      }

      #endregion

      /// <summary>
      /// The copy constructor copies nothing itself, so every value comes from the base copy
      /// constructors.
      /// </summary>
      public override ElementGeometry CreateClone(CloneTypes type)
      {
         return new GeometrySurfaceSpring(this, type);
      }
   }
}
