/*
 * Converts IFC profile definitions and reinforcing bars into the preprocessor's own profile and
 * bar-type objects. Each converted profile is keyed by its IFC entity label in PreProfiles.
 * Profiles that are built from others are converted only after their inputs, because they are
 * resolved by looking up those labels. Reinforcing bars and bar types become REBarType entries
 * that are added to the global element-type collection and to PreReinforcingBarTypes. A bar's
 * diameter is scaled by the import length factor, and its material is matched against the
 * materials already held in PreMaterials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;
using Xbim.Common;
using Xbim.IO;
using Xbim.Ifc;
using Xbim.Ifc2x3;
using Xbim.Ifc4;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ProfileResource;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
  public sealed partial class IfcSharedImporter : IfcMainImporter
  {

    /// <summary>
    /// Converts every IFC profile definition into PreProfiles. Derived profiles are imported after
    /// the plain ones and composite profiles last, because both look up their parent or member
    /// profiles in PreProfiles. A profile that is not converted is reported as unsupported.
    /// </summary>
    private void ImportProfiles()
    {
      // Materialised once so that the three filtered passes below enumerate the same snapshot
      // instead of re-querying the store.
      var ifcProfileDefs = Store.Instances.OfType<IIfcProfileDef>().ToList();
      // A model with no profiles returns here, so no progress text is shown for it.
      if (!ifcProfileDefs.Any()) { return; }
      ProgressReporter.Text("Importing IFC profiles ...");

      // Excludes both composed kinds so that each profile is converted in exactly one of the three
      // passes.
      foreach (IIfcProfileDef ifcProfileDef in ifcProfileDefs.Where(p => !(p is IIfcDerivedProfileDef) && !(p is IIfcCompositeProfileDef)))
      {
        ImportProfileDef(ifcProfileDef);
      }
      // Runs in store order, so a derived profile whose parent is itself derived finds that parent
      // only if the parent came earlier in this loop.
      foreach (IIfcDerivedProfileDef ifcProfileDef in ifcProfileDefs.OfType<IIfcDerivedProfileDef>())
      {
        if (!ImportDerivedProfileDef(ifcProfileDef)) { ReportUnsupportedProfile("Derived", ifcProfileDef.EntityLabel); }
      }
      // Composites run last so that members of every other kind are already in PreProfiles; a
      // composite nested in another composite is found only if it appears earlier in this loop.
      foreach (IIfcCompositeProfileDef ifcProfileDef in ifcProfileDefs.OfType<IIfcCompositeProfileDef>())
      {
        if (!ImportCompositeProfileDef(ifcProfileDef)) { ReportUnsupportedProfile("Composite", ifcProfileDef.EntityLabel); }
      }
    }


    /// <summary>
    /// Imports one plain profile with the importer of its kind; subtypes are tested before their
    /// base types.
    /// </summary>
    private void ImportProfileDef(IIfcProfileDef ifcProfileDef)
    {
      // The entity label is both the key stored in PreProfiles and the ID shown in the
      // unsupported-profile report.
      Int32 id = ifcProfileDef.EntityLabel;
      switch (ifcProfileDef)
      {
        // A profile with voids also matches the closed-profile case below, so it must be caught
        // first; otherwise its inner curves would be dropped.
        case IIfcArbitraryProfileDefWithVoids profileDef:
          if (!ImportArbitraryProfileDefWithVoids(profileDef)) { ReportUnsupportedProfile("Arbitrary", "WithVoids", id); }
          break;
        case IIfcArbitraryClosedProfileDef profileDef:
          if (!ImportArbitraryClosedProfileDef(profileDef)) { ReportUnsupportedProfile("ArbitraryClosed", id); }
          break;
        // Placed before the open-profile case for the same reason: a centre-line profile also
        // matches the open case.
        case IIfcCenterLineProfileDef profileDef:
          if (!ImportCenterLineProfileDef(profileDef)) { ReportUnsupportedProfile("CenterLine", id); }
          break;
        case IIfcArbitraryOpenProfileDef profileDef:
          if (!ImportArbitraryOpenProfileDef(profileDef)) { ReportUnsupportedProfile("ArbitraryOpen", id); }
          break;
        case IIfcAsymmetricIShapeProfileDef profileDef:
          if (!ImportIfcAsymmetricIShapeProfileDef(profileDef)) { ReportUnsupportedProfile("AsymmetricIShape", id); }
          break;
        case IIfcCircleHollowProfileDef profileDef:
          if (!ImportIfcCircleHollowProfileDef(profileDef)) { ReportUnsupportedProfile("CircleHollow", id); }
          break;
        // Hollow circles were matched above, so only solid circles reach this case; the two
        // rectangle subtypes are likewise ordered before the plain rectangle.
        case IIfcCircleProfileDef profileDef:
          if (!ImportIfcCircleProfileDef(profileDef)) { ReportUnsupportedProfile("Circle", id); }
          break;
        case IIfcCShapeProfileDef profileDef:
          if (!ImportIfcCShapeProfileDef(profileDef)) { ReportUnsupportedProfile("CShape", id); }
          break;
        case IIfcEllipseProfileDef profileDef:
          if (!ImportIfcEllipseProfileDef(profileDef)) { ReportUnsupportedProfile("Ellipse", id); }
          break;
        case IIfcIShapeProfileDef profileDef:
          if (!ImportIfcIShapeProfileDef(profileDef)) { ReportUnsupportedProfile("IShape", id); }
          break;
        case IIfcLShapeProfileDef profileDef:
          if (!ImportIfcLShapeProfileDef(profileDef)) { ReportUnsupportedProfile("LShape", id); }
          break;
        case IIfcRectangleHollowProfileDef profileDef:
          if (!ImportIfcRectangleHollowProfileDef(profileDef)) { ReportUnsupportedProfile("RectangleHollow", id); }
          break;
        // Reached only for profiles that are not hollow rectangles, because that case is tested
        // first.
        case IIfcRoundedRectangleProfileDef profileDef:
          if (!ImportIfcRoundedRectangleProfileDef(profileDef)) { ReportUnsupportedProfile("RoundedRectangle", id); }
          break;
        case IIfcRectangleProfileDef profileDef:
          if (!ImportIfcRectangleProfileDef(profileDef)) { ReportUnsupportedProfile("Rectangle", id); }
          break;
        case IIfcTShapeProfileDef profileDef:
          if (!ImportIfcTShapeProfileDef(profileDef)) { ReportUnsupportedProfile("TShape", id); }
          break;
        case IIfcUShapeProfileDef profileDef:
          if (!ImportIfcUShapeProfileDef(profileDef)) { ReportUnsupportedProfile("UShape", id); }
          break;
        case IIfcZShapeProfileDef profileDef:
          if (!ImportIfcZShapeProfileDef(profileDef)) { ReportUnsupportedProfile("ZShape", id); }
          break;
        default:
          // The runtime class is named Ifc<Kind>ProfileDef, e.g. IfcTrapeziumProfileDef gives "Trapezium".
          ReportUnsupportedProfile(ifcProfileDef.GetType().Name.Replace("Ifc", "").Replace("ProfileDef", ""), id);
          break;
      }
    }


    /// <summary>
    /// Each per-kind importer below uses the same pattern: convert with the matching ToCcProfile
    /// extension, reject a null or invalid result by returning false, and otherwise store it under
    /// the entity label.
    /// </summary>
    private Boolean ImportArbitraryOpenProfileDef(IIfcArbitraryOpenProfileDef ifcProfileDef)
    {
      // Returning false without storing anything also means that later derived or composite
      // profiles referring to this label fail their lookup.
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportCenterLineProfileDef(IIfcCenterLineProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcAsymmetricIShapeProfileDef(IIfcAsymmetricIShapeProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcCircleHollowProfileDef(IIfcCircleHollowProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcCircleProfileDef(IIfcCircleProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcCShapeProfileDef(IIfcCShapeProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcEllipseProfileDef(IIfcEllipseProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcIShapeProfileDef(IIfcIShapeProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcLShapeProfileDef(IIfcLShapeProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcRectangleHollowProfileDef(IIfcRectangleHollowProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcRectangleProfileDef(IIfcRectangleProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcRoundedRectangleProfileDef(IIfcRoundedRectangleProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcTShapeProfileDef(IIfcTShapeProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcUShapeProfileDef(IIfcUShapeProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    private Boolean ImportIfcZShapeProfileDef(IIfcZShapeProfileDef ifcProfileDef)
    {
      CcProfile ccProfile = ifcProfileDef.ToCcProfile();
      if (ccProfile == null || !ccProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccProfile);
        return true;
      }
    }


    /// <summary>
    /// Wraps an already imported parent profile with the operator's plane and scale. Its profile
    /// name stays null when the IFC name is unset.
    /// </summary>
    private Boolean ImportDerivedProfileDef(IIfcDerivedProfileDef ifcProfileDef)
    {
      // Only the parent's label is needed, because the parent must already have been converted and
      // stored by one of the earlier passes.
      Int32 parentInt = ifcProfileDef.ParentProfile.EntityLabel;
      if (!PreProfiles.ContainsKey(parentInt)) { return false; }

      CcProfile preProfile = PreProfiles[parentInt];
      CcPlane ccplane = ifcProfileDef.Operator.GetCcPlane();
      // Scl is the uniform scale factor of the IFC Cartesian transformation operator, passed
      // through unchanged, so a value of 2 doubles the parent's size.
      Double scale = (Double)ifcProfileDef.Operator.Scl;
      String profileName = ifcProfileDef.ProfileName.HasValue ? (String)ifcProfileDef.ProfileName.Value : null;
      CcDerivedProfile ccDerivedProfile = new CcDerivedProfile(preProfile, ccplane, scale, profileName);
      // An invalid derived result is not stored and is reported as an unsupported derived profile
      // by the caller.
      if (ccDerivedProfile == null || !ccDerivedProfile.IsValid) { return false; }
      else
      {
        PreProfiles.Add(ifcProfileDef.EntityLabel, ccDerivedProfile);
        return true;
      }
    }


    /// <summary>
    /// Collects the converted member profiles in IFC order and stores them as one
    /// CcCompositeProfile under the composite's label.
    /// </summary>
    private Boolean ImportCompositeProfileDef(IIfcCompositeProfileDef ifcProfileDef)
    {
      // A composite with no members is rejected rather than stored as an empty profile.
      if (ifcProfileDef.Profiles == null || !ifcProfileDef.Profiles.Any()) { return false; }

      List<CcProfile> elemProfiles = new List<CcProfile>();

      // One member that has not been converted makes the whole composite fail; partial composites
      // are never stored.
      foreach (IIfcProfileDef ifcProf in ifcProfileDef.Profiles)
      {
        if (!PreProfiles.ContainsKey(ifcProf.EntityLabel))
        {
          // Pauses in an attached debugger at this point; the composite is then reported as
          // unsupported by the caller.
          System.Diagnostics.Debugger.Break();
          return false;
        }
        else
        {
          elemProfiles.Add(PreProfiles[ifcProf.EntityLabel]);
        }
      }

      String profileName = ifcProfileDef.ProfileName.HasValue ? (String)ifcProfileDef.ProfileName.Value : null;
      PreProfiles.Add(ifcProfileDef.EntityLabel, new CcCompositeProfile(elemProfiles, profileName));
      return true;
    }


    /// <summary>
    /// Fills bar properties from the bar's type object. Fields already taken from the bar instance
    /// win: text fields are filled only when null or empty, and numeric fields only when zero.
    /// </summary>
    private void UpdateREBarProperties(IIfcReinforcingBarType byType, REBarProperties barProps, REBarSubtype subType)
    {
      // A bar without its own predefined type falls back to the subtype of its type object.
      if (subType == REBarSubtype.NotDefined)
      {
        subType = GetSubtype(byType.PredefinedType);
      }
      if (String.IsNullOrEmpty(barProps.Description))
      {
        if (byType.Description.HasValue)
        {
          barProps.Description = byType.Description.Value.ToString();
        }
      }
      if (String.IsNullOrEmpty(barProps.Tag))
      {
        if (byType.Tag.HasValue)
        {
          barProps.Tag = byType.Tag.Value.ToString();
        }
      }
      // Zero means "not set" here, so a type's area also replaces an area of exactly 0 that was
      // given on the instance.
      if (barProps.CrossSectionArea == 0) 
      {
        if (byType.CrossSectionArea.HasValue)
        {
          barProps.CrossSectionArea = (Double)byType.CrossSectionArea.Value;
        }
      }
      if (barProps.BarLength == 0)
      {
        if (byType.BarLength.HasValue)
        {
          barProps.BarLength = (Double)byType.BarLength.Value;
        }
      }
      if (String.IsNullOrEmpty(barProps.BarSurface))
      {
        if (byType.BarSurface.HasValue)
        {
          barProps.BarSurface = byType.BarSurface.Value.ToString();
        }
      }
      // Unlike the fields above, the type's bending shape code always replaces any existing code.
      if (byType.BendingShapeCode.HasValue)
      {
        barProps.BendingShapeCode = byType.BendingShapeCode.Value.ToString();
      }
      if (byType.BendingParameters != null && byType.BendingParameters.Any())
      {
        // The bending parameter values are the dictionary keys, so two parameters with the same
        // numeric value share one entry.
        barProps.BendingParameters = new Dictionary<Double, String>(byType.BendingParameters.Count);
        foreach (var p in byType.BendingParameters)
        {
          // Each parameter is read as a plain number through its EXPRESS value, whether it is a
          // length or an angle.
          Double value = (Double)((IExpressValueType)p).Value;
          String units = "";

          // The unit is chosen by checking the concrete measure class of the schema in use. For
          // any other schema version the unit stays an empty string.
          if (IfcImportParams.IfcSchemaVersion == Xbim.Common.Step21.XbimSchemaVersion.Ifc4
               || IfcImportParams.IfcSchemaVersion == Xbim.Common.Step21.XbimSchemaVersion.Ifc4x1)
          {
            if (p is Xbim.Ifc4.MeasureResource.IfcLengthMeasure && IfcImportParams.LengthUnit != null)
            {
              units = IfcImportParams.LengthUnit.Symbol;
            }
            else if (p is Xbim.Ifc4.MeasureResource.IfcPlaneAngleMeasure && IfcImportParams.PlaneAngleUnit != null)
            {
              units = IfcImportParams.PlaneAngleUnit.Symbol;
            }
            else { System.Diagnostics.Debugger.Break(); }
          }
          else if (IfcImportParams.IfcSchemaVersion == Xbim.Common.Step21.XbimSchemaVersion.Ifc4x3)
          {
            if (p is Xbim.Ifc4x3.MeasureResource.IfcLengthMeasure && IfcImportParams.LengthUnit != null)
            {
              units = IfcImportParams.LengthUnit.Symbol;
            }
            else if (p is Xbim.Ifc4x3.MeasureResource.IfcPlaneAngleMeasure && IfcImportParams.PlaneAngleUnit != null)
            {
              units = IfcImportParams.PlaneAngleUnit.Symbol;
            }
            else { System.Diagnostics.Debugger.Break(); }
          }
          // The indexer is used instead of Add, so a repeated value overwrites the earlier unit
          // instead of throwing.
          barProps.BendingParameters[value] = units;
        }
      }
    }


    /// <summary>
    /// Builds a bar type from a single bar instance and completes it from the instance's type
    /// object when the schema allows. It returns null and registers nothing when the bar has no
    /// IsDefinedBy collection.
    /// </summary>
    private REBarType ImportReinforcingBarType(IIfcReinforcingBar ifcBar)
    {
      REBarType preType = new REBarType();
      REBarProperties barProps = new REBarProperties();
      // A blank or whitespace name falls back to the label, so a nameless bar with label 512
      // becomes "IFC_512".
      preType.Name = (ifcBar.Name != null && ifcBar.Name.ToString().Trim() != "") ? ifcBar.Name.ToString() : ("IFC_" + ifcBar.EntityLabel);
      preType.ImportedId = ifcBar.EntityLabel;
      // An instance without a predefined type is marked NotDefined, which lets
      // UpdateREBarProperties take the subtype from the type object.
      preType.Subtype = ifcBar.PredefinedType != null ? GetSubtype(ifcBar.PredefinedType.Value) : REBarSubtype.NotDefined;
      barProps.Description = ifcBar.Description != null ? ifcBar.Description.ToString() : null;
      barProps.Tag = ifcBar.Tag != null ? ifcBar.Tag.ToString() : null;
      barProps.SteelGrade = ifcBar.SteelGrade != null ? ifcBar.SteelGrade.ToString() : null;
      // Missing numeric values become 0, the marker that UpdateREBarProperties treats as unset.
      barProps.CrossSectionArea = ifcBar.CrossSectionArea != null ? (Double)ifcBar.CrossSectionArea : 0.0;
      barProps.BarLength = ifcBar.BarLength != null ? (Double)ifcBar.BarLength : 0.0;
      barProps.BarSurface = ifcBar.BarSurface != null ? ifcBar.BarSurface.ToString() : null;
      if (ifcBar.IsDefinedBy != null)
      {
        // On IFC2x3 the type-object lookup is skipped, so those bars keep only the values read
        // from the instance.
        if (IfcImportParams.IfcSchemaVersion != Xbim.Common.Step21.XbimSchemaVersion.Ifc2X3)
        {
          if (ifcBar.IsTypedBy != null)
          {
            // Only the first typing relation is used. A missing relation or a type object that is
            // not a reinforcing bar type leaves the properties unchanged.
            IIfcRelDefinesByType relDefinesByType = ifcBar.IsTypedBy.FirstOrDefault();
            IIfcTypeObject ifcTypeObject = relDefinesByType != null ? relDefinesByType.RelatingType : null;
            if (ifcTypeObject is IIfcReinforcingBarType)
            {
              UpdateREBarProperties(ifcTypeObject as IIfcReinforcingBarType, barProps, preType.Subtype);
            }
          }
        }
        // The description is built only after the type-object values have been merged in, so it
        // includes them.
        preType.Description = barProps.CreateDescription();
        
        // The type is registered in both collections before its diameter and material are set. The
        // log message and the missing-material list read preType.Id only after this call.
        DataCenter.Instance.ElementTypes.Add(preType, true);
        PreReinforcingBarTypes.Add(ifcBar.EntityLabel, preType);

        if (ifcBar.NominalDiameter != null)
        {
          // The nominal diameter is converted with the import length factor, e.g. 16 with a factor
          // of 0.001 gives 0.016, and is labelled with the length unit's symbol, or an empty
          // string if there is none.
          preType.ProfileDiameter = (Double)ifcBar.NominalDiameter * IfcImportParams.LengthFactor;
          preType.ProfileDiameterUnit = IfcImportParams.LengthUnit != null ? IfcImportParams.LengthUnit.Symbol : "";
        }
        else
        {
          // The default diameter is scaled by the same factor but keeps its own default unit
          // label, and a warning records which bar received it.
          preType.ProfileDiameter = DefaultBarDiameterValue * IfcImportParams.LengthFactor;
          preType.ProfileDiameterUnit = DefaultBarDiameterUnit;
          ActiveState.Log.Warning("Reinforcing bar diameter is missing", $"Reinforcing bar diameter of ID={preType.Id} '{ifcBar.Name}' (IFC ID={ifcBar.EntityLabel}) was set to default value {DefaultBarDiameterValue}{DefaultBarDiameterUnit} .");
        }
        
        // A null material does not stop the import; the type's ID is recorded in
        // RETypesWithoutMaterial instead.
        preType.Material = GetMaterial(ifcBar);
        if (preType.Material == null)
        {
          // REType does not have Material.
          RETypesWithoutMaterial.Add(preType.Id);
        }
        return preType;
      }
      return null;
    }


    /// <summary>
    /// Builds a bar type straight from an IFC bar type object. It reads the same fields as the
    /// instance overload except steel grade, and it does not read bending data.
    /// </summary>
    private REBarType ImportReinforcingBarType(IIfcReinforcingBarType ifcBarType)
    {
      REBarType preType = new REBarType();
      REBarProperties barProps = new REBarProperties();
      preType.Name = (ifcBarType.Name != null && ifcBarType.Name.ToString().Trim() != "") ? ifcBarType.Name.ToString() : ("IFC_" + ifcBarType.EntityLabel);
      preType.ImportedId = ifcBarType.EntityLabel;
      // A type object always carries a predefined type, so no NotDefined fallback is needed here.
      preType.Subtype = GetSubtype(ifcBarType.PredefinedType);
      barProps.Description = ifcBarType.Description != null ? ifcBarType.Description.ToString() : null;
      barProps.Tag = ifcBarType.Tag != null ? ifcBarType.Tag.ToString() : null;
      barProps.CrossSectionArea = ifcBarType.CrossSectionArea != null ? (Double)ifcBarType.CrossSectionArea : 0.0;
      barProps.BarLength = ifcBarType.BarLength != null ? (Double)ifcBarType.BarLength : 0.0;
      barProps.BarSurface = ifcBarType.BarSurface != null ? ifcBarType.BarSurface.ToString() : null;
      // Unlike the instance overload, this one never returns null: every bar type passed in is
      // registered and returned.
      preType.Description = barProps.CreateDescription();
      
      DataCenter.Instance.ElementTypes.Add(preType, true);
      PreReinforcingBarTypes.Add(ifcBarType.EntityLabel, preType);

      // The diameter follows the same rules as in the instance overload: the nominal value is
      // scaled by the length factor, and a missing value gets the default and a warning.
      if (ifcBarType.NominalDiameter != null)
      {
        preType.ProfileDiameter = (Double)ifcBarType.NominalDiameter * IfcImportParams.LengthFactor;
        preType.ProfileDiameterUnit = IfcImportParams.LengthUnit != null ? IfcImportParams.LengthUnit.Symbol : "";
      }
      else
      {
        preType.ProfileDiameter = DefaultBarDiameterValue * IfcImportParams.LengthFactor;
        preType.ProfileDiameterUnit = DefaultBarDiameterUnit;
        ActiveState.Log.Warning("Reinforcing bar diameter is missing", $"Reinforcing bar diameter of ID={preType.Id} '{ifcBarType.Name}' (IFC ID={ifcBarType.EntityLabel}) was set to default value {DefaultBarDiameterValue}{DefaultBarDiameterUnit} .");
      }
      
      preType.Material = GetMaterial(ifcBarType);
      if (preType.Material == null)
      {
        // REType does not have Material.
        RETypesWithoutMaterial.Add(preType.Id);
      }
      return preType;
    }


    /// <summary>
    /// Finds the already imported material whose ImportedId equals the entity label of the bar
    /// type's IFC material.
    /// </summary>
    private Material GetMaterial(IIfcReinforcingBarType ifcBarType)
    {
      if (ifcBarType.Material == null) { return null; }
      // The material is cast to IPersistEntity only to read its entity label, which is the key
      // used when materials were imported.
      Int32 ifcId = ((IPersistEntity)ifcBarType.Material).EntityLabel;
      // If no imported material matches, the result is null, as it is when the type has no
      // material; when several match, the first one in enumeration order wins.
      return PreMaterials.Values.Where(m => m.ImportedId == ifcId).FirstOrDefault();
    }

  }
}
