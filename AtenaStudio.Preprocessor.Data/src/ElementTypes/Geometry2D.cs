/*
 * Planar geometry that adds a thickness and its unit to the base idealisation data. Defaults
 * depend on the project space type and on whether the owning element is an REType, and the rules
 * come from Rules2D. Thickness is held in default units, converted to ThicknessUnit when written
 * to XML and converted back when read. For that reason the unit is loaded before the value. Inp
 * export adds a TYPE line and, except for axisymmetric non-RE elements, a THICKNESS line, then
 * closes the command with a semicolon.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using AtenaStudio.Localization;
using System.Linq.Expressions;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
   [ClassDisplayString("2D geometry")]
   [SerializeName("Geometry2D")]
   public sealed class Geometry2D : ElementGeometry
   {
      #region Fields

      double _thickness;
      string _thicknessUnit;

      #endregion

     #region Constructors

      public Geometry2D(ElementType elType)
         : base(ElementGeometryType.Geometry2D, elType)
      {
      }

      /// <summary>
      /// copy constructor
      /// </summary>
      public Geometry2D(Geometry2D geometry, CloneTypes type)
         : base(geometry, type)
      {
         // The field is copied directly, so the Thickness setter's notification is skipped;
         // ThicknessUnit goes through its setter and does raise it.
         _thickness = geometry._thickness;
         ThicknessUnit = geometry.ThicknessUnit;
      }

      #endregion

      #region Properties

      public double Thickness
      {
         get { return _thickness; }
         set
         {
            SetProperty(ref _thickness, value);
            // Listeners of the parent's BaseParameters are notified after every set.
            this.ElementType.RaisePropertyChanged(() => ElementType.BaseParameters);
         }
      }

      public string ThicknessUnit
      {
         get { return _thicknessUnit; }
         set
         {
            // The check only guards the assignment; the notification below is raised even when the
            // unit is unchanged.
            if (_thicknessUnit != value)
            {
               _thicknessUnit = value;
            }
            this.ElementType.RaisePropertyChanged(() => ElementType.BaseParameters);
         }
      }

      #endregion

      protected override void SetDefault()
      {
         // The general 2D defaults are applied first, followed by the set for the space type and
         // element kind.
         this.SetDefaultValues(ElementGeometryConstants.DefaultValues2D);

         if (PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
         {
            if (ElementType is REType)
            {
               this.SetDefaultValues(ElementGeometryConstants.DefaultValues2D_AxisymmetricReinf);
            }
            else
            {
               this.SetDefaultValues(ElementGeometryConstants.DefaultValues2D_Axisymmetric);
            }
         }
         else
         {
            this.SetDefaultValues(ElementGeometryConstants.DefaultValues2D_Space2D3D);
         }
      }

      protected override void SetRules()
      {
         base.SetRules();
         // The base creates an empty collection, and the 2D rules are appended to it.
         _rules.Append(ElementGeometryConstants.Rules2D);
      }

      protected override void SetLabels()
      {
         base.SetLabels();

         _propertyLabels["Thickness"] = Geometry.Thickness;
      }

      #region Serialize & deserialize

      public override void Serialize(XmlWriter writer)
      {
         // The element name comes from the SerializeName attribute on the class.
         SerializeNameAttribute att = AttributeHelper.GetAttribute<SerializeNameAttribute>(
            this.GetType(), true);

         writer.WriteStartElement(att.Name);

         // The base may add the IdealisationType attribute, so it must run while the start tag is
         // still open, before the Thickness child element.
         base.Serialize(writer);

         writer.WriteStartElement("Thickness");
         // The stored default-unit value is converted to ThicknessUnit for writing.
         writer.WriteAttributeString("Value",
            UnitsConverter.ConvertToUserUnits(ThicknessUnit, this.Thickness).ToInvariantString());
         writer.WriteAttributeString("Unit", ThicknessUnit);
         writer.WriteEndElement();

         writer.WriteEndElement();
      }

      public override void DeserializeFrom(XElement element)
      {
         base.DeserializeFrom(element);

         // thickness
         string thickUnit;
         // The unit is read first because the value conversion below uses it; if the Unit
         // attribute is missing, the current unit is kept.
         if (SerializeHelper.TryLoadProperty(element, "Thickness", "Unit", out thickUnit))
         {
            this.ThicknessUnit = thickUnit;
         }

         double thick;
         if (SerializeHelper.TryLoadProperty(element, "Thickness", "Value", out thick))
         {
            // The value is converted from ThicknessUnit back to default units before it is stored.
            this.Thickness = UnitsConverter.ConvertToDefaultUnits(ThicknessUnit, thick);
         }
      }

      #endregion

      public override ElementGeometry CreateClone(CloneTypes type)
      {
         return new Geometry2D(this, type);
      }

      public override string InpString(int id)
      {
         // The base text ends with the GEOMETRY line and no line break, so TYPE "2D" continues on
         // that same line.
         StringBuilder retVal = new StringBuilder(base.InpString(id));

         retVal.AppendLine("   TYPE \"2D\"");

         // sirka 2D elementu se nevypisuje pro OS, s vyjimkou RE
         if (PreProject.Instance.SpaceType != SpaceType.Axisymmetric || this.ElementType is REType)
         {
            // The thickness is converted from the default LENGTH unit to the project's base unit
            // system and formatted with InpValuesFormat.
            retVal.FormatInvariantAppendLine("   THICKNESS {0:" + ProjectSettings.Instance.InpValuesFormat + "}",
               UnitsConverter.Convert("LENGTH", UnitsConverter.GetDefaultUnitsFor("LENGTH"), this.Thickness,
                  PreProject.Instance.UnitsBaseSystem));
         }
         retVal.AppendLine("   ;");

         return retVal.ToString();
      }

      public override void CopyPropertiesTo(ElementGeometry elGeometry)
      {
         base.CopyPropertiesTo(elGeometry);

         // Targets that are not Geometry2D are left unchanged.
         if (elGeometry is Geometry2D)
         {
            (elGeometry as Geometry2D)._thickness = this._thickness;
            (elGeometry as Geometry2D).ThicknessUnit = this.ThicknessUnit;
         }
      }
   }
}
