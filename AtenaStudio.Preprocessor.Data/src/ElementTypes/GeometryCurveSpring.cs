/*
 * Holds the geometry of a curve spring element: three springs, each with an activation flag, a
 * material, a direction vector with a local flag, a vector length and a thickness. All per-spring
 * settings except the thickness live in inherited fields. Thicknesses are kept in default length
 * units, and ThicknessUnit and VectorLengthUnit are used only to convert values to user units when
 * saving and back when loading. Serialize writes one element, named by the class's SerializeName
 * attribute, with Spring1 to Spring3 children. DeserializeFrom reads the same layout and sets
 * ThicknessUnit before the children so that their thicknesses convert correctly.
 * ThicknessAreaInpString writes the thickness of one selected spring as an Inp THICKNESS line.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
   /// <summary>
   /// Curve spring with up to three springs, each with its own thickness. All three thicknesses
   /// share one ThicknessUnit.
   /// </summary>
   [ClassDisplayString("Curve spring geometry")]
   [SerializeName("GeometryCurveSpring")]
   public sealed class GeometryCurveSpring : GeometrySpring
   {
      #region Fields

      /// <summary>
      /// Spring thicknesses in default length units; the number matches the Spring1 to Spring3
      /// elements and the i argument of ThicknessAreaInpString.
      /// </summary>
      double _thickness1;
      double _thickness2;
      double _thickness3;

      #endregion

      #region Constructors

      /// <summary>
      /// The base constructor builds the rules and labels after its own SetDefault call, so this
      /// second SetDefault runs after they already exist.
      /// </summary>
      public GeometryCurveSpring(ElementType type)
         : base(ElementGeometryType.GeometryCurveSpring, type)
      {
         // SetDefault already ran in the base constructor. Calling it again here applies the
         // defaults once the derived fields exist.
         SetDefault();
      }

      /// <summary>
      /// copy constructor
      /// </summary>
      public GeometryCurveSpring(GeometryCurveSpring geometry, CloneTypes type)
         : base(geometry, type)
      {
         // The fields are copied directly, so the clone raises no change notifications; the base
         // copy constructor does not run SetDefault, so these copies are the only source of the
         // values.
         _thickness1 = geometry._thickness1;
         _thickness2 = geometry._thickness2;
         _thickness3 = geometry._thickness3;
         // Unlike the thicknesses, ThicknessUnit has no change notification, so setting it never
         // raises one.
         ThicknessUnit = geometry.ThicknessUnit;
      }

      #endregion

      #region Properties

      /// <summary>
      /// CopyPropertiesTo goes through these setters, while loading and cloning write the backing
      /// fields directly.
      /// </summary>
      public double Thickness1
      {
         get { return _thickness1; }
         set { SetProperty(ref _thickness1, value); }
      }
      
      public double Thickness2
      {
         get { return _thickness2; }
         set { SetProperty(ref _thickness2, value); }
      }
      
      public double Thickness3
      {
         get { return _thickness3; }
         set { SetProperty(ref _thickness3, value); }
      }

      /// <summary>
      /// Only a unit name for converting thicknesses to and from the saved file; changing it does
      /// not rescale Thickness1 to Thickness3, which stay in default units.
      /// </summary>
      public string ThicknessUnit { get; set; }

      #endregion

      /// <summary>
      /// Copies the three thicknesses and the unit onto another curve spring after the base copy; a
      /// target of any other geometry type receives only the base copy.
      /// </summary>
      public override void CopyPropertiesTo(ElementGeometry elGeometry)
      {
         base.CopyPropertiesTo(elGeometry);

         if (!(elGeometry is GeometryCurveSpring)) { return; }

         var geom = elGeometry as GeometryCurveSpring;
         geom.Thickness1 = this.Thickness1;
         geom.Thickness2 = this.Thickness2;
         geom.Thickness3 = this.Thickness3;
         geom.ThicknessUnit = this.ThicknessUnit;
      }

      /// <summary>
      /// For a new instance this runs twice, once during base construction and once from this
      /// class's constructor, so it must give the same result both times.
      /// </summary>
      protected override void SetDefault()
      {
         base.SetDefault();
         this.SetDefaultValues(ElementGeometryConstants.DefaultValuesCurveSpring);
      }

      /// <summary>
      /// Calling base first lets the inherited chain create a fresh collection, to which the curve
      /// spring rules are then appended.
      /// </summary>
      protected override void SetRules()
      {
         base.SetRules();
         _rules.Append(ElementGeometryConstants.RulesCurveSpring);
      }

      #region Serialize & deserialize

      public override void Serialize(XmlWriter writer)
      {
         // The element name comes from the SerializeName attribute on the runtime type, which for
         // this class is GeometryCurveSpring.
         SerializeNameAttribute att =
            AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);

         writer.WriteStartElement(att.Name);

         base.Serialize(writer);

         // The unit is written as an attribute before the spring children appear, as XmlWriter
         // requires. It is read back first on load.
         writer.WriteAttributeString("ThicknessUnit", ThicknessUnit);

         writer.WriteStartElement("Spring1");
         writer.WriteAttributeString("Activate", ActivateSpring1.ToString());
         // A missing material is saved as id 0.
         writer.WriteAttributeString("Material", (Material1 == null ? "0" : Material1.Id.ToString()));
         writer.WriteAttributeString("IsVectorLocal", IsVectorLocal1.ToString());
         // The stored default-unit thickness is converted into ThicknessUnit; for example, if the
         // default unit is metres and ThicknessUnit is millimetres, 0.2 is written as 200.
         writer.WriteAttributeString("Thickness",
            UnitsConverter.ConvertToUserUnits(ThicknessUnit, Thickness1).ToInvariantString());
         // The three components are joined with commas, which is the form the loader splits back
         // into exactly three values.
         writer.WriteAttributeString("DirectionVector",
            ConvertHelper.ToStringSeparatedByComma(new[] { DirectionVector1[0], DirectionVector1[1], DirectionVector1[2] }));
         writer.WriteAttributeString("VectorLength",
            UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength1).ToInvariantString());
         writer.WriteEndElement();

         writer.WriteStartElement("Spring2");
         writer.WriteAttributeString("Activate", ActivateSpring2.ToString());
         writer.WriteAttributeString("Material", (Material2 == null ? "0" : Material2.Id.ToString()));
         writer.WriteAttributeString("IsVectorLocal", IsVectorLocal2.ToString());
         writer.WriteAttributeString("Thickness",
            UnitsConverter.ConvertToUserUnits(ThicknessUnit, Thickness2).ToInvariantString());
         writer.WriteAttributeString("DirectionVector",
            ConvertHelper.ToStringSeparatedByComma(new[] { DirectionVector2[0], DirectionVector2[1], DirectionVector2[2] }));
         writer.WriteAttributeString("VectorLength",
            UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength2).ToInvariantString());
         writer.WriteEndElement();

         writer.WriteStartElement("Spring3");
         writer.WriteAttributeString("Activate", ActivateSpring3.ToString());
         writer.WriteAttributeString("Material", (Material3 == null ? "0" : Material3.Id.ToString()));
         writer.WriteAttributeString("IsVectorLocal", IsVectorLocal3.ToString());
         writer.WriteAttributeString("Thickness",
            UnitsConverter.ConvertToUserUnits(ThicknessUnit, Thickness3).ToInvariantString());
         writer.WriteAttributeString("DirectionVector",
            ConvertHelper.ToStringSeparatedByComma(new[] { DirectionVector3[0], DirectionVector3[1], DirectionVector3[2] }));
         writer.WriteAttributeString("VectorLength",
          UnitsConverter.ConvertToUserUnits(VectorLengthUnit, VectorLength3).ToInvariantString());
         writer.WriteEndElement();

         // Closes the outer element opened with the SerializeName.
         writer.WriteEndElement();
      }

      public override void DeserializeFrom(XElement element)
      {
         // The base restores its own attributes first, before the unit and spring sections are
         // read.
         base.DeserializeFrom(element);

         // ThicknessUnit must be set before the spring sections are read, because their
         // thicknesses are converted with it.
         var attThick = element.Attribute("ThicknessUnit");
         // Without the attribute the current unit is kept, and the thicknesses below are converted
         // with it.
         if (attThick != null)
         {
            ThicknessUnit = attThick.Value;
         }

         #region Spring-1
         // The backing fields are filled directly, so no change notifications are raised while
         // loading.
         deserializeSpringSection(element, "Spring1",
            ref _activateSpring1, ref _material1LinkId, ref _isVectorLocal1, ref _thickness1,
            ref _directionVector1, ref _vectorLength1);

         #endregion

         #region Spring-2
         deserializeSpringSection(element, "Spring2",
            ref _activateSpring2, ref _material2LinkId, ref _isVectorLocal2, ref _thickness2,
            ref _directionVector2, ref _vectorLength2);

         #endregion 

         #region Spring-3
         deserializeSpringSection(element, "Spring3",
            ref _activateSpring3, ref _material3LinkId, ref _isVectorLocal3, ref _thickness3,
            ref _directionVector3, ref _vectorLength3);

         #endregion
      }

      /// <summary>
      /// Each missing or unparsable attribute leaves the matching field unchanged. A missing spring
      /// element leaves all of them unchanged.
      /// </summary>
      private void deserializeSpringSection(XElement element, string springElementName,
         ref bool activate, ref int materialId, ref bool isVectorLocal, ref double thickness,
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
               // Only the material link id is stored here; 0 is the value Serialize writes when no
               // material is set.
               var mat = 0;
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

            // Thickness
            attribute1 = element.Element(springElementName).Attribute("Thickness");
            if (attribute1 != null)
            {
               double thick;
               // Failing to parse leaves the thickness unchanged, so it keeps its default or
               // earlier value.
               if (ParserHelper.TryParse(attribute1.Value, out thick))
               {
                  // The stored value is converted back from the user unit into default units.
                  thickness = UnitsConverter.ConvertToDefaultUnits(ThicknessUnit, thick);
               }
            }

            // DirectionVector
            attribute1 = element.Element(springElementName).Attribute("DirectionVector");
            if (attribute1 != null)
            {
               double[] values;
               // Text that does not parse as a comma-separated list leaves the vector unchanged
               // without any message.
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
                  // The vector length converts with VectorLengthUnit, not ThicknessUnit, matching
                  // how Serialize wrote it.
                  vectorLength = UnitsConverter.ConvertToDefaultUnits(VectorLengthUnit, vleng);
               }
            }
         }
      }

      #endregion

      /// <summary>
      /// The CloneTypes value is passed on unchanged to the base copy constructors.
      /// </summary>
      public override ElementGeometry CreateClone(CloneTypes type)
      {
         return new GeometryCurveSpring(this, type);
      }

      /// <summary>
      /// Any i other than 1, 2 or 3 writes a thickness of 0.
      /// </summary>
      public override string ThicknessAreaInpString(int i)
      {
         StringBuilder retVal = new StringBuilder();

         double thick = 0;

         // For example, i = 2 selects Thickness2, the value that was read from the Spring2
         // element.
         switch (i)
         {
            case 1:
               thick = Thickness1;
               break;
            case 2:
               thick = Thickness2;
               break;
            case 3:
               thick = Thickness3;
               break;
         }

         // The value goes from default length units to the project base system. For example, 0.2
         // stays 0.2 when both systems use metres.
         retVal.FormatInvariantAppendLine(
            "   THICKNESS {0:" + ProjectSettings.Instance.InpValuesFormat + "}",
            UnitsConverter.Convert("LENGTH", UnitsConverter.GetDefaultUnitsFor("LENGTH"),
               thick, PreProject.Instance.UnitsBaseSystem));

         // The result is a single line indented by three spaces and ending in a newline, with the
         // number format taken from ProjectSettings.
         return retVal.ToString();
      }
   }
}
