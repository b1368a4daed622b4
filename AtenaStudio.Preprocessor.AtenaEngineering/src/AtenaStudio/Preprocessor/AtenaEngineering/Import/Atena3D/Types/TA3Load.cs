/*
 * Reads load attribute records from a binary stream and turns force, support and prescribed
 * displacement records into analytic-model conditions stored in DataCenter. Every Read calls its
 * base Read first, so the stream holds each ancestor's fields, outermost first, before a
 * subclass's own version and values. Each Add finds the load case whose ImportedId matches the
 * given id and builds the condition. It names the condition from the given name, geometry id and
 * load case id, attaches the geometry when one is given, and adds it to AmConditions. Force
 * subclasses scale their stored value and pass it to the shared force Add, which sets one
 * component from FDirection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;

/// <summary>
/// Root of the load attributes: after the TBsObject fields it reads one variable-length version
/// number.
/// </summary>
internal class TA3LoadAttr : TBsObject
{
  protected uint ver_TA3LoadAttr;

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.ver_TA3LoadAttr = ar.ReadVLI();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATConstructionState :\nLVersion = {this.ver_TA3LoadAttr.ToString()}\n";
  }
}

internal class TA3LoadAttrContraction : TA3LoadAttr
{
  protected uint LVersion;
  private TA3LoadAttrContraction.TA3LoadContractionType FTemperatureType;
  private double FValue;

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    // The uint32 is cast without a range check, so values other than the single named member are
    // kept as unnamed enum values.
    this.FTemperatureType = (TA3LoadAttrContraction.TA3LoadContractionType) ar.ReadUInt32();
    this.FValue = ar.ReadDouble();
    return true;
  }

  private enum TA3LoadContractionType
  {
    ltt_Constant,
  }
}

internal class TA3LoadAttrForce : TA3LoadAttr
{
  protected uint ver_TA3LoadAttrForce;
  private TA3CoordinateSystemType FCoordSystemType;
  private int FUserCoordSystem;
  public TA3LoadAttrForce.TA3LoadForceDirection FDirection;
  private TXYZPt FOrientation = new TXYZPt(0.0, 0.0, 0.0);

  /// <summary>
  /// Global maps to Projection here, unlike the support mapping, which maps it to Global; user
  /// and other values fall back to Global.
  /// </summary>
  public BcCoordinateSystem GetCoordSystemType()
  {
    switch (this.FCoordSystemType)
    {
      case TA3CoordinateSystemType.cst_Global:
        return BcCoordinateSystem.Projection;
      case TA3CoordinateSystemType.cst_Local:
        return BcCoordinateSystem.Local;
      default:
        return BcCoordinateSystem.Global;
    }
  }

  public bool Add(
    ConditionSubject subjectType,
    int LoadCaseId,
    Data.GeometricModel.GmObject Geometry,
    string Name,
    double force)
  {
    AmLoadForce amLoadForce = new AmLoadForce(subjectType);
    // Last throws InvalidOperationException when no load case has this imported id. With several
    // matches, the last one is used.
    AmLoadCase amLoadCase = DataCenter.Instance.AmLoadCases.Where<AmLoadCase>(p => p.ImportedId == LoadCaseId).Last<AmLoadCase>();
    amLoadForce.SetLoadCase(amLoadCase, false, true, null);
    // All three components are reset first so that only the one chosen by FDirection ends up
    // active. lfd_Other or any unnamed direction leaves all three off and zero.
    amLoadForce.ActivateForceX = false;
    amLoadForce.ActivateForceY = false;
    amLoadForce.ActivateForceZ = false;
    amLoadForce.ForceX = 0.0;
    amLoadForce.ForceY = 0.0;
    amLoadForce.ForceZ = 0.0;
    switch (this.FDirection)
    {
      case TA3LoadAttrForce.TA3LoadForceDirection.lfd_X:
        amLoadForce.ActivateForceX = true;
        amLoadForce.ForceX = force;
        break;
      case TA3LoadAttrForce.TA3LoadForceDirection.lfd_Y:
        amLoadForce.ActivateForceY = true;
        amLoadForce.ForceY = force;
        break;
      case TA3LoadAttrForce.TA3LoadForceDirection.lfd_Z:
        amLoadForce.ActivateForceZ = true;
        amLoadForce.ForceZ = force;
        break;
    }
    amLoadForce.CoordinateSystem = this.GetCoordSystemType();
    // For Name "Slab", geometry id 7 and load case 3 this yields "Slab 7 Force LC3". With no
    // geometry the id part is empty and two spaces remain between the name and "Force".
    amLoadForce.Name = $"{Name} {Geometry?.Id.ToString()} Force LC{LoadCaseId.ToString()}";
    if (amLoadForce.Name == null)
      return false;
    // Without geometry the condition is still stored, just with no geometric subject attached.
    if (Geometry != null)
      amLoadForce.AddGeometrySubject(Geometry, true, null);
    DataCenter.Instance.AmConditions.Add(amLoadForce, true, null);
    return true;
  }

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.ver_TA3LoadAttrForce = ar.ReadVLI();
    this.FCoordSystemType = (TA3CoordinateSystemType) ar.ReadUInt32();
    // The user coordinate system id is present in the stream only for cst_User. For other types
    // nothing is read and the field is set to zero.
    if (this.FCoordSystemType == TA3CoordinateSystemType.cst_User)
      this.FUserCoordSystem = ar.ReadInt32();
    else
      this.FUserCoordSystem = 0;
    // Direction and orientation follow; the orientation point reads its own coordinates from the
    // stream.
    this.FDirection = (TA3LoadAttrForce.TA3LoadForceDirection) ar.ReadUInt32();
    this.FOrientation.Read(ar);
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATConstructionState :\nLVersion = {this.ver_TA3LoadAttrForce.ToString()}\n";
  }

  public enum TA3LoadForceDirection
  {
    lfd_X,
    lfd_Y,
    lfd_Z,
    lfd_Other,
  }
}

internal class TA3LoadAttrForceJoint : TA3LoadAttrForce
{
  protected uint LVersion;
  private double FValue;

  public bool Add(
    ConditionSubject subjectType,
    int LoadCaseId,
    Data.GeometricModel.GmObject Geometry,
    string Name)
  {
    // The stored value is multiplied by 1000000.0 before use. For example, 0.25 becomes a force of
    // 250000.0 on the axis chosen by FDirection.
    return this.Add(subjectType, LoadCaseId, Geometry, Name, this.FValue * 1000000.0);
  }

  public override bool Read(FineBinaryReader ar)
  {
    // Base force fields (coordinate system, optional user id, direction and orientation) come
    // before this record's version and value.
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    this.FValue = ar.ReadDouble();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATConstructionState :\nLVersion = {this.LVersion.ToString()}\n";
  }
}

internal class TA3LoadAttrForceLine : TA3LoadAttrForce
{
  protected uint LVersion;
  private TA3LoadAttrForceLine.TA3LoadForceLineType FForceType;
  private TA3LoadAttrForceLine.TA3LoadForceLineContinuousKind FForceContinuousKind;
  private double FValueContinuous1;

  public bool Add(
    ConditionSubject subjectType,
    int LoadCaseId,
    Data.GeometricModel.GmObject Geometry,
    string Name)
  {
    // Only the first continuous value reaches the condition, scaled the same way as joint forces.
    // The force type and continuous kind read with it do not change the result.
    return this.Add(subjectType, LoadCaseId, Geometry, Name, this.FValueContinuous1 * 1000000.0);
  }

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    // Type and kind are uint32 values cast to single-member enums, followed by the continuous
    // value as a double.
    this.FForceType = (TA3LoadAttrForceLine.TA3LoadForceLineType) ar.ReadUInt32();
    this.FForceContinuousKind = (TA3LoadAttrForceLine.TA3LoadForceLineContinuousKind) ar.ReadUInt32();
    this.FValueContinuous1 = ar.ReadDouble();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATConstructionState :\nLVersion = {this.LVersion.ToString()}\n";
  }

  private enum TA3LoadForceLineContinuousKind
  {
    lflck_Longitude,
  }

  private enum TA3LoadForceLineType
  {
    lflt_ContinuousWhole,
  }
}

internal class TA3LoadAttrForceSurface : TA3LoadAttrForce
{
  protected uint LVersion;
  private TA3LoadAttrForceSurface.TA3LoadForceSurfaceType FForceType;
  private TA3LoadAttrForceSurface.TA3LoadForceSurfaceContinuousKind FForceContinuousKind;
  private double FValueContinuous1;

  public bool Add(
    ConditionSubject subjectType,
    int LoadCaseId,
    Data.GeometricModel.GmObject Geometry,
    string Name)
  {
    // Same scaling as the line force: an FValueContinuous1 of 2.0 gives 2000000.0.
    return this.Add(subjectType, LoadCaseId, Geometry, Name, this.FValueContinuous1 * 1000000.0);
  }

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    // Same field order as the line force: type, kind, then the continuous value.
    this.FForceType = (TA3LoadAttrForceSurface.TA3LoadForceSurfaceType) ar.ReadUInt32();
    this.FForceContinuousKind = (TA3LoadAttrForceSurface.TA3LoadForceSurfaceContinuousKind) ar.ReadUInt32();
    this.FValueContinuous1 = ar.ReadDouble();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATConstructionState :\nLVersion = {this.LVersion.ToString()}\n";
  }

  private enum TA3LoadForceSurfaceContinuousKind
  {
    lflck_Longitude,
  }

  private enum TA3LoadForceSurfaceType
  {
    lflt_ContinuousWhole,
  }
}

internal class TA3LoadAttrPrestressing : TA3LoadAttr
{
  protected uint LVersion;
  private double FValue;

  public bool Add(ConditionSubject subjectType) => true;

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    this.FValue = ar.ReadDouble();
    return true;
  }
}

/// <summary>
/// Prescribed displacement built on the support record. Its support flags choose which axes are
/// displaced, and the support coordinate system mapping applies.
/// </summary>
internal class TA3LoadAttrDeformation : TA3LoadAttrSupport
{
  protected uint LVersion;
  private double FDeformationX;
  private double FDeformationY;
  private double FDeformationZ;

  public override bool Add(
    ConditionSubject subjectType,
    int LoadCaseId,
    Data.GeometricModel.GmObject Geometry,
    string Name)
  {
    AmDisplacement amDisplacement = new AmDisplacement(subjectType);
    AmLoadCase amLoadCase = DataCenter.Instance.AmLoadCases.Where<AmLoadCase>(p => p.ImportedId == LoadCaseId).Last<AmLoadCase>();
    amDisplacement.SetLoadCase(amLoadCase, false, true, null);
    // Each component is active only where the matching support flag is set. For example, flags
    // true, false, true with deformations 1, 2, 3 activate X = 1 and Z = 3, while Y holds 2 but
    // stays inactive.
    amDisplacement.ActivateDisplacementX = this.FSupportX;
    amDisplacement.DisplacementX = this.FDeformationX;
    amDisplacement.ActivateDisplacementY = this.FSupportY;
    amDisplacement.DisplacementY = this.FDeformationY;
    amDisplacement.ActivateDisplacementZ = this.FSupportZ;
    amDisplacement.DisplacementZ = this.FDeformationZ;
    amDisplacement.CoordinateSystem = this.GetCoordSystemType();
    amDisplacement.Name = $"{Name} {Geometry?.Id.ToString()} Displacement LC{LoadCaseId.ToString()}";
    if (amDisplacement.Name == null)
      return false;
    if (Geometry != null)
      amDisplacement.AddGeometrySubject(Geometry, true, null);
    DataCenter.Instance.AmConditions.Add(amDisplacement, true, null);
    // Unlike forces, the displacement is removed from and then added back to its load case after
    // it is stored in AmConditions.
    amLoadCase.RemoveCondition(amDisplacement, false, null);
    amLoadCase.AddCondition(amDisplacement, false, null);
    return true;
  }

  public override bool Read(FineBinaryReader ar)
  {
    // The support part comes first: coordinate system, optional user system id and three flags.
    // This record's version and the three deformation values follow it.
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    this.FDeformationX = ar.ReadDouble();
    this.FDeformationY = ar.ReadDouble();
    this.FDeformationZ = ar.ReadDouble();
    return true;
  }
}

internal class TA3LoadAttrSupport : TA3LoadAttr
{
  protected uint ver_TA3LoadAttrSupport;
  private TA3CoordinateSystemType FCoordSystemType;
  private int FUserCoordSystem;
  public bool FSupportX;
  public bool FSupportY;
  public bool FSupportZ;

  /// <summary>
  /// cst_Global maps to plain Global here, not Projection as for forces; user systems also
  /// fall back to Global.
  /// </summary>
  public BcCoordinateSystem GetCoordSystemType()
  {
    switch (this.FCoordSystemType)
    {
      case TA3CoordinateSystemType.cst_Global:
        return BcCoordinateSystem.Global;
      case TA3CoordinateSystemType.cst_Local:
        return BcCoordinateSystem.Local;
      default:
        return BcCoordinateSystem.Global;
    }
  }

  public virtual bool Add(
    ConditionSubject subjectType,
    int LoadCaseId,
    Data.GeometricModel.GmObject Geometry,
    string Name)
  {
    // A support carries no values; it only sets which axes are constrained.
    AmConstraint amConstraint = new AmConstraint(subjectType);
    AmLoadCase amLoadCase = DataCenter.Instance.AmLoadCases.Where<AmLoadCase>(p => p.ImportedId == LoadCaseId).Last<AmLoadCase>();
    amConstraint.SetLoadCase(amLoadCase, false, true, null);
    amConstraint.ActivateConstraintX = this.FSupportX;
    amConstraint.ActivateConstraintY = this.FSupportY;
    amConstraint.ActivateConstraintZ = this.FSupportZ;
    amConstraint.CoordinateSystem = this.GetCoordSystemType();
    amConstraint.Name = $"{Name} {Geometry?.Id.ToString()} Support LC{LoadCaseId.ToString()}";
    if (amConstraint.Name == null)
      return false;
    if (Geometry != null)
      amConstraint.AddGeometrySubject(Geometry, true, null);
    DataCenter.Instance.AmConditions.Add(amConstraint, true, null);
    // Same remove-and-add step on the load case as for displacements.
    amLoadCase.RemoveCondition(amConstraint, false, null);
    amLoadCase.AddCondition(amConstraint, false, null);
    return true;
  }

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.ver_TA3LoadAttrSupport = ar.ReadVLI();
    this.FCoordSystemType = (TA3CoordinateSystemType) ar.ReadUInt32();
    // As for forces, the user coordinate system id is read only for cst_User, otherwise the field
    // is zero.
    if (this.FCoordSystemType == TA3CoordinateSystemType.cst_User)
      this.FUserCoordSystem = ar.ReadInt32();
    else
      this.FUserCoordSystem = 0;
    // Three booleans in X, Y, Z order mark the constrained axes. Derived displacement records
    // reuse them as activation flags.
    this.FSupportX = ar.ReadBoolean();
    this.FSupportY = ar.ReadBoolean();
    this.FSupportZ = ar.ReadBoolean();
    return true;
  }
}

internal class TA3LoadAttrTemperature : TA3LoadAttr
{
  protected uint LVersion;
  private TA3LoadAttrTemperature.TA3LoadTemperatureType FTemperatureType;
  private double FValue;

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    // The type is read as a uint32 and cast without a check, then the value is read as a double.
    this.FTemperatureType = (TA3LoadAttrTemperature.TA3LoadTemperatureType) ar.ReadUInt32();
    this.FValue = ar.ReadDouble();
    return true;
  }

  private enum TA3LoadTemperatureType
  {
    ltt_Constant,
  }
}
