/*
 * Base class for geometry attached to an element type. The constructor stores the parent element
 * type and then fills in defaults, validation rules and property labels, in that order. The copy
 * constructor copies the geometry type, parent and idealisation but does not apply defaults.
 * Validation runs with ActiveState.ValidatedObject pointing at the owning element type and clears
 * it afterwards. Serialization and Inp export are virtual hooks that subclasses extend by calling
 * the base first. Functions for parameters are looked up in AvailableFunctions and assigned by
 * reflection to the property of the same name.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Text;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
   [ClassDisplayString("Element Geometry")]
   public abstract class ElementGeometry : ValidatedObject, ISerializableObject, ICreateClone<ElementGeometry>, ILinked
   {
      private IdealisationType _idealisation;

      protected ElementType _elementType;

      protected ElementGeometry(ElementGeometryType geometryType, ElementType elType)
      {
         // The parent must be stored before SetDefault runs, because overrides such as
         // Geometry2D.SetDefault inspect ElementType.
         _elementType = elType;
         GeometryType = geometryType;
         SetDefault();
         SetRules();
         SetLabels();
      }

      /// <summary>
      /// copy constructor
      /// </summary>
      protected ElementGeometry(ElementGeometry geometry, CloneTypes cloneType)
      {
         GeometryType = geometry.GeometryType;
         _elementType = geometry.ElementType;
         // The field is assigned directly, bypassing SetProperty. Subclass copy constructors copy
         // their own fields, since SetDefault is not called here.
         _idealisation = geometry.Idealisation;
         SetRules();
         this.SetLabels();
      }

      #region properties

      public IdealisationType Idealisation
      {
         get { return _idealisation; }
         set { SetProperty(ref _idealisation, value); }
      }

      public ElementGeometryType GeometryType { get; protected set; }

      public ElementType ElementType
      {
         get { return _elementType; }
      }

      public virtual bool IsValid
      {
         // Full validation runs again on every read.
         get { return ValidateAll(); }
      }

      public virtual Dictionary<string, AmFunction> AvailableFunctions
      {
         // Null means the geometry has no functions, and GetFunctionAccordingToParamName returns
         // null for every name.
         get { return null; }
      }

      #endregion

      #region abstract methods

      protected abstract void SetDefault();

      #endregion

      #region public methods

      public override bool ValidateAll()
      {
         // Prechud ElementType do SettingsProject je nastaven na mnou predany ElementType, aby se hodnoty
         // neverili podle defaultniho tridniho parametru ElementType

         ActiveState.ValidatedObject = _elementType;
         // The rules evaluate while ValidatedObject is this geometry's element type, and it is
         // reset to null right after.
         bool retVal = base.ValidateAll();
         ActiveState.ValidatedObject = null;
         return retVal;
      }

      public abstract ElementGeometry CreateClone(CloneTypes type);

      public virtual void CopyPropertiesTo(ElementGeometry elGeometry) { }

      #region serialize & deserialize

      public virtual void Serialize(XmlWriter writer)
      {
         // pro 2D Geometrii u plosneho prvku ulozim typ idealizace do XML
         if (GeometryType == ElementGeometryType.Geometry2D &&
            ElementType.ElementMainType == ElementMainType.BEType)
         {
            // Only an attribute is written, so the caller must already have an element open;
            // Geometry2D opens its own element before calling this.
            writer.WriteAttributeString("IdealisationType", Idealisation.ToString());
         }
      }

      public virtual void DeserializeFrom(XElement element)
      {
         // pro 2D Geometrii u plosneho prvku ziskame typ idealizace
         if (this.GeometryType == ElementGeometryType.Geometry2D &&
             this.ElementType.ElementMainType == ElementMainType.BEType)
         {
            XAttribute att = element.Attribute("IdealisationType");
            IdealisationType idealType;
            // A missing or unparsable attribute leaves Idealisation at its current value.
            if (att != null &&
               ParserHelper.TryParse(att.Value, out idealType))
            {
               Idealisation = idealType;
            }
         }
      }

      #endregion

      #region Inp export

      /// <summary>
      /// creates an Inp ELEMENT GEOMETRY string 
      /// </summary>
      /// <param name="id"> id in the Inp file </param>
      public virtual string InpString(int id)
      {
         StringBuilder retVal = new StringBuilder();

         // The base InpStringBefore returns null, and AppendLine(null) adds just a line break, so
         // by default the text starts with an empty line.
         retVal.AppendLine(InpStringBefore(id)); 
         // Truss and cable geometries are labelled RE and all others BE. For example, with id 3
         // and element type Id 5 named Wall, the text is GEOMETRY ID 3 NAME "BE #5 Wall", with no
         // line break after it.
         string elementType = this is GeometryTruss || this is GeometryCable ? "RE" : "BE";
         retVal.FormatAppend("GEOMETRY ID {0} NAME \"{1} #{2} {3}\"", id, elementType, ElementType.Id, ElementType.Name);

         return retVal.ToString();
      }
      /// <summary>
      /// Creates inp content before "GEOMETRY" command
      /// </summary>
      public virtual string InpStringBefore(int id)
      {
         return null;
      }

      #endregion

      /// <summary>
      /// Vraci funkci pro dany paramereter
      /// </summary>
      public AmFunction GetFunctionAccordingToParamName(string paramName)
      {
         // A missing dictionary and an unknown key both give null.
         if (AvailableFunctions == null || !AvailableFunctions.ContainsKey(paramName))
         {
            return null;
         }

         return AvailableFunctions[paramName];
      }

      /// <summary>
      /// Nastavi funkci u daneho parametru
      /// </summary>
      public void SetFunctionAccordingToParamName(string paramName, AmFunction newFunction)
      {
         // The name must match a public property of the concrete type; unknown names are ignored.
         var pinfo = this.GetType().GetProperty(paramName);
         if (pinfo != null)
         {
            pinfo.SetValue(this, newFunction);
         }
      }

      #endregion

      /// <summary>
      /// Provedu linkovani Id
      /// </summary>
      public virtual void Link()
      {
         // Linking here only rebuilds the validation rules.
         SetRules();
      }

      /// <summary>
      /// Updatuje informace o linkovanych Id
      /// </summary>
      public virtual void UpdateLinkIds()
      {
      }

      /// <summary>
      /// nastavi novy nadrazeny typ prvku
      /// </summary>
      public void SetNewParent(ElementType elType)
      {
         _elementType = elType;
         // Rules are rebuilt after the parent changes.
         this.SetRules();
      }

      protected override void SetRules()
      {
         // Each call starts a new empty collection, so overrides append after calling the base and
         // repeated calls do not accumulate rules.
         _rules = new AtenaStudio.Common.Validation.RulesCollection();
      }
   }
}
