/*
 * Reads macroelement and spring attribute records from a binary stream, and for macroelements
 * registers an element type in the model. Each Read calls its base Read first, so the stream holds
 * the inherited fields before a subclass's own version number and fields. The three spring kinds
 * share TA3AttrSpring's material index and legacy flag, which come before their own version. After
 * a macroelement record is read, Add builds a proxy element type for the solid with the same
 * imported id. It then gives that type a material found through the record's material index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;

internal class TA3AttrMacroelement : TA3Attr, IBsFastObject
{
  /// <summary>
  /// Record version read from the stream. Below 2 the counted lists are absent, and the three
  /// vectors and arrays stay null.
  /// </summary>
  protected uint LVersion;
  /// <summary>
  /// Index of the standard basic material. A negative value makes Add take the material of the
  /// first plate basic layer instead.
  /// </summary>
  protected int FStandardBasicMaterial;
  protected TBsFastVector FStandardOtherMaterials;
  protected TBsFastVector FPlateBasicLayers;
  protected TBsFastVector FPlateReinforcementLayers;
  /// <summary>
  /// Each array holds as many entries as the Count of the matching vector, filled in stream order
  /// by Read.
  /// </summary>
  private TA3MacroelementStandardMaterial[] PA3MacroelementStandardMaterial;
  private TA3MacroelementPlateBasicLayer[] PA3MacroelementPlateBasicLayer;
  private TA3MacroelementPlateReinforcementLayer[] PA3MacroelementPlateReinforcementLayer;

  /// <summary>
  /// Returns false only when no material with the imported id of the standard basic material, or
  /// else of the first plate basic layer, exists; the element type has already been added and
  /// assigned to the solid by then.
  /// </summary>
  public override bool Add(int MacroelementId)
  {
    Data.ElementTypes.BEProxyType beProxyType = new Data.ElementTypes.BEProxyType();
    beProxyType.ImportedId = MacroelementId;
    // Last throws InvalidOperationException when no solid has this imported id. The cast fails if
    // the last match is not a faceted brep solid. With several matches, the last one in the
    // collection is used.
    Data.GeometricModel.GmFacetedBrepSolid solid = (Data.GeometricModel.GmFacetedBrepSolid) Data.Storage.DataCenter.Instance.GmSolids.Where<Data.GeometricModel.GmSolid>(p => p.ImportedId == MacroelementId).Last<Data.GeometricModel.GmSolid>();
    beProxyType.Name = solid.Name;
    Data.Storage.DataCenter.Instance.ElementTypes.Add(beProxyType, true, null);
    solid.SetElementType(beProxyType, false, true, null);
    if (this.FStandardBasicMaterial >= 0)
    {
      // Material ids are matched with a +1 offset: an FStandardBasicMaterial of 0 selects the
      // material with ImportedId 1. Counting first turns a missing material into a false return
      // instead of the exception Last would throw.
      if (Data.Storage.DataCenter.Instance.Materials.Where<Data.Materials.Material>(m => m.ImportedId == this.FStandardBasicMaterial + 1).Count<Data.Materials.Material>() < 1)
        return false;
      // Among several materials with the same imported id, the last one is assigned.
      Data.Materials.Material material = Data.Storage.DataCenter.Instance.Materials.Where<Data.Materials.Material>(m => m.ImportedId == this.FStandardBasicMaterial + 1).Last<Data.Materials.Material>();
      beProxyType.SetMaterial(material, null);
    }
    else if (this.FPlateBasicLayers != null && this.FPlateBasicLayers.Count > 0L && this.PA3MacroelementPlateBasicLayer[0] != null)
    {
      // This branch also matches on ImportedId with the +1 offset, and returns false when nothing
      // matches.
      if (Data.Storage.DataCenter.Instance.Materials.Where<Data.Materials.Material>(m => m.ImportedId == this.PA3MacroelementPlateBasicLayer[0].Material + 1).Count<Data.Materials.Material>() < 1)
        return false;
      Data.Materials.Material material = Data.Storage.DataCenter.Instance.Materials.Where<Data.Materials.Material>(m => m.ImportedId == this.PA3MacroelementPlateBasicLayer[0].Material + 1).Last<Data.Materials.Material>();
      beProxyType.SetMaterial(material, null);
    }
    return true;
  }

  public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
  {
    // Base attribute fields come first in the stream; reading them after the version would
    // misalign every later field.
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    this.FStandardBasicMaterial = ar.ReadInt32();
    // Records before version 2 store one boolean here, which is read and discarded to keep the
    // stream position right. Such records carry no lists, so only the standard material path of
    // Add can apply.
    if (this.LVersion < 2U)
    {
      ar.ReadBoolean();
    }
    else
    {
      // Each list is a uint32 count followed by that many entries, each read by its own Read. For
      // example, a count of 2 consumes two standard material records before the plate basic layer
      // count is read.
      this.FStandardOtherMaterials = new TBsFastVector()
      {
        Count = ar.ReadUInt32()
      };
      List<TA3MacroelementStandardMaterial> standardMaterials = new List<TA3MacroelementStandardMaterial>();
      for (long index = 0; index < this.FStandardOtherMaterials.Count; ++index)
      {
        TA3MacroelementStandardMaterial standardMaterial = new TA3MacroelementStandardMaterial();
        standardMaterial.Read(ar, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
        standardMaterials.Add(standardMaterial);
      }
      this.PA3MacroelementStandardMaterial = standardMaterials.ToArray();
      this.FPlateBasicLayers = new TBsFastVector()
      {
        Count = ar.ReadUInt32()
      };
      List<TA3MacroelementPlateBasicLayer> plateBasicLayers = new List<TA3MacroelementPlateBasicLayer>();
      for (long index = 0; index < this.FPlateBasicLayers.Count; ++index)
      {
        TA3MacroelementPlateBasicLayer plateBasicLayer = new TA3MacroelementPlateBasicLayer();
        plateBasicLayer.Read(ar, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
        plateBasicLayers.Add(plateBasicLayer);
      }
      this.PA3MacroelementPlateBasicLayer = plateBasicLayers.ToArray();
      // Reinforcement layers are read last, so a short stream fails here only after the earlier
      // lists are filled.
      this.FPlateReinforcementLayers = new TBsFastVector()
      {
        Count = ar.ReadUInt32()
      };
      List<TA3MacroelementPlateReinforcementLayer> plateReinforcementLayers = new List<TA3MacroelementPlateReinforcementLayer>();
      for (long index = 0; index < this.FPlateReinforcementLayers.Count; ++index)
      {
        TA3MacroelementPlateReinforcementLayer plateReinforcementLayer = new TA3MacroelementPlateReinforcementLayer();
        plateReinforcementLayer.Read(ar, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
        plateReinforcementLayers.Add(plateReinforcementLayer);
      }
      this.PA3MacroelementPlateReinforcementLayer = plateReinforcementLayers.ToArray();
    }
    return true;
  }

  public override string ToString()
  {
    string str = base.ToString();
    // Appends the version and FUsed values after the base description.
    return $"{str}TATBase :\nVersion = {this.LVersion.ToString()}\nFUsed = {this.FUsed.ToString()}\n";
  }
}

internal class TA3AttrPlaneReinforcement : TA3Attr
{
  protected uint LVersion;

  /// <summary>
  /// Plane reinforcement records add only a version number after the base attribute fields.
  /// </summary>
  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATBase :\nVersion = {this.Version.ToString()}\n";
  }
}

internal class TA3AttrJointSpring : TA3AttrSpring
{
  protected uint LVersion;

  /// <summary>
  /// The spring fields are read through TA3AttrSpring before this record's own version number.
  /// </summary>
  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATBase :\nVersion = {this.Version.ToString()}\n";
  }
}

internal class TA3AttrLineSpring : TA3AttrSpring
{
  protected uint LVersion;

  /// <summary>
  /// Same layout as the joint spring: shared spring fields, then one version number.
  /// </summary>
  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.LVersion = ar.ReadVLI();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATBase :\nVersion = {this.Version.ToString()}\n";
  }
}

/// <summary>
/// Shared base for joint, line and surface springs. After the base attribute it reads its own
/// version and the material index. For versions below 2 it also reads a discarded boolean, all
/// before a subclass reads its version.
/// </summary>
internal class TA3AttrSpring : TA3Attr
{
  protected uint ver_TA3AttrSpring;
  protected int FMaterial;

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    this.ver_TA3AttrSpring = ar.ReadVLI();
    this.FMaterial = ar.ReadInt32();
    if (this.ver_TA3AttrSpring < 2U)
      ar.ReadBoolean();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATBase :\nVersion = {this.Version.ToString()}\n";
  }
}

internal class TA3AttrSurfaceSpring : TA3AttrSpring
{
  protected uint LVersion;

  public override bool Read(FineBinaryReader ar)
  {
    base.Read(ar);
    // Same layout as the other springs: shared spring fields, then one version number.
    this.LVersion = ar.ReadVLI();
    return true;
  }

  public override string ToString()
  {
    return $"{base.ToString()}TATBase :\nVersion = {this.Version.ToString()}\n";
  }
}
