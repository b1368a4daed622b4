/*
 * Builds the preprocessor's building-element types from IFC data read through the Xbim interfaces.
 * ImportAllBuildingElementTypes turns IFC building element types into matching BEType objects.
 * ImportAllBuildingElements does the same for IFC building elements that have no type relation, so
 * each such element gets a type of its own. Both choose the BEType class by testing IFC interfaces
 * in a fixed order, skip doors and windows with a warning, and fall back to a proxy type. Each
 * created type is registered in DataCenter, given a material and recorded in
 * PreBuildingElementTypes3d under the IFC entity label. The remaining helpers map IFC enums to
 * subtypes, look up imported materials and import one surface from a geometric set.
 */
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Diagnostics;
using System.Linq;
using Xbim.Ifc2x3.Extensions;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public sealed partial class IfcSharedImporter : IfcMainImporter
    {
        /// <summary>
        /// Finds the already imported material whose ImportedId equals the entity label of the
        /// bar's IFC material. It returns null when the bar has no material or when no entry in
        /// PreMaterials matches, so materials have to be imported before this is called for a match
        /// to be found. For example, a bar whose material has label 57 gets the first PreMaterials
        /// value with ImportedId 57.
        /// </summary>
        Material GetMaterial(IIfcReinforcingBar ifcBar)
        {
            if (ifcBar.Material == null) return null;
            int ifcId = ifcBar.Material.EntityLabel;
            // The query runs only when FirstOrDefault enumerates it; if several materials share
            // the id, the first in PreMaterials enumeration order wins.
            var query = PreMaterials.Values.Where(m => m.ImportedId == ifcId);
            Material founded = query.FirstOrDefault();
            return founded;
        }

        /// <summary>
        /// Maps each listed IFC reinforcing-bar type one-to-one onto REBarSubtype; a value outside
        /// the switch falls through to Unknown instead of throwing.
        /// </summary>
        REBarSubtype GetSubtype(IfcReinforcingBarTypeEnum ifcSubtype)
        {
            switch (ifcSubtype)
            {
                case IfcReinforcingBarTypeEnum.ANCHORING:
                    return REBarSubtype.Anchoring;
                case IfcReinforcingBarTypeEnum.EDGE:
                    return REBarSubtype.Edge;
                case IfcReinforcingBarTypeEnum.LIGATURE:
                    return REBarSubtype.Ligature;
                case IfcReinforcingBarTypeEnum.MAIN:
                    return REBarSubtype.Main;
                case IfcReinforcingBarTypeEnum.PUNCHING:
                    return REBarSubtype.Punching;
                case IfcReinforcingBarTypeEnum.RING:
                    return REBarSubtype.Ring;
                case IfcReinforcingBarTypeEnum.SHEAR:
                    return REBarSubtype.Shear;
                case IfcReinforcingBarTypeEnum.STUD:
                    return REBarSubtype.Stud;
                case IfcReinforcingBarTypeEnum.USERDEFINED:
                    return REBarSubtype.UserDefined;
                // NOTDEFINED maps to NotDefined, which is kept apart from Unknown, the result
                // reserved for values the switch does not list.
                case IfcReinforcingBarTypeEnum.NOTDEFINED:
                    return REBarSubtype.NotDefined;
            }
            return REBarSubtype.Unknown;
        }

        /// <summary>
        /// Imports the first element of the set that is a surface of linear extrusion or a surface
        /// of revolution and ignores every element after it. It returns null when the set is empty
        /// or holds neither kind. The transformation matrix is passed by reference straight to the
        /// surface importer, so any change that importer makes reaches the caller.
        /// </summary>
        private GmObject ImportIfcGeometricSet(IIfcGeometricSet geomSet, ref CcTMatrix tMatrix)
        {
            // Built once before the loop, so the same text, naming the set rather than the
            // element, is logged for every unsupported element.
            string msg = String.Format("IFC geometric set ID={0} cannot be imported.", geomSet.EntityLabel);
            foreach (IIfcGeometricSetSelect shape in geomSet.Elements)
            {
                // Unsupported elements ahead of a supported one are logged and the
                // loop moves on to the next element.
                if ((shape as IIfcSurfaceOfLinearExtrusion) != null) return ImportIfcSurfaceOfLinearExtrusion(shape as IIfcSurfaceOfLinearExtrusion, ref tMatrix);
                else if ((shape as IIfcSurfaceOfRevolution) != null) return ImportIfcSurfaceOfRevolution(shape as IIfcSurfaceOfRevolution, ref tMatrix);
                else ActiveState.Log.Error(msg);
            }
            return null;
        }

        /// <summary>
        /// Returns without work when the type collection is null. Otherwise each IFC type is tested
        /// against the interfaces below in order, and the first match decides the BEType class.
        /// Types created here are registered in DataCenter and stored in PreBuildingElementTypes3d
        /// keyed by the IFC type's entity label.
        /// </summary>
        private void ImportAllBuildingElementTypes()
        {
            if (IfcBuildingElementTypes == null) return;
            foreach (IIfcBuildingElementType ifcType in IfcBuildingElementTypes.Values)
            {
                BEType preType = null;
                if (ifcType is IIfcBeamType)
                {
                    // Beam, proxy, column, slab and wall types read their PredefinedType through a
                    // GetSubtype overload; the other kinds handled here are given NotDefined
                    // without reading the IFC value.
                    BEBeamSubtype subtype = GetSubtype((ifcType as IIfcBeamType).PredefinedType);
                    preType = new BEBeamType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcBuildingElementProxyType)
                {
                    BEProxySubtype subtype = GetSubtype((ifcType as IIfcBuildingElementProxyType).PredefinedType);
                    preType = new BEProxyType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcChimneyType)
                {
                    BEChimneySubtype subtype = BEChimneySubtype.NotDefined;
                    preType = new BEChimneyType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcColumnType)
                {
                    BEColumnSubtype subtype = GetSubtype((ifcType as IIfcColumnType).PredefinedType);
                    preType = new BEColumnType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcCoveringType)
                {
                    BECoveringSubtype subtype = BECoveringSubtype.NotDefined;
                    preType = new BECoveringType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcCurtainWallType)
                {
                    BECurtainWallSubtype subtype = BECurtainWallSubtype.NotDefined;
                    preType = new BECurtainWallType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcPileType)
                {
                    BEPileSubtype subtype = BEPileSubtype.NotDefined;
                    preType = new BEPileType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcDoorType)
                {
                    // A door type is only logged and skipped, so it is neither registered in
                    // DataCenter nor added to PreBuildingElementTypes3d.
                    ActiveState.Log.Warning("Door types are not supported", String.Format("IFC door type ID={0} name='{1}' was left out.", ifcType.EntityLabel, ifcType.Name));
                    continue;
                }
                else if (ifcType is IIfcFootingType)
                {
                    BEFootingSubtype subtype = BEFootingSubtype.NotDefined;
                    preType = new BEFootingType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcMemberType)
                {
                    BEMemberSubtype subtype = BEMemberSubtype.NotDefined;
                    preType = new BEMemberType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcPlateType)
                {
                    BEPlateSubtype subtype = BEPlateSubtype.NotDefined;
                    preType = new BEPlateType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcRailingType)
                {
                    BERailingSubtype subtype = BERailingSubtype.NotDefined;
                    preType = new BERailingType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcRampFlightType)
                {
                    BERampFlightSubtype subtype = BERampFlightSubtype.NotDefined;
                    preType = new BERampFlightType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcSlabType)
                {
                    BESlabSubtype subtype = GetSubtype((ifcType as IIfcSlabType).PredefinedType);
                    preType = new BESlabType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcStairFlightType)
                {
                    BEStairFlightSubtype subtype = BEStairFlightSubtype.NotDefined;
                    preType = new BEStairFlightType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcWallType)
                {
                    BEWallSubtype subtype = GetSubtype((ifcType as IIfcWallType).PredefinedType);
                    preType = new BEWallType(subtype, ifcType.Name);
                }
                else if (ifcType is IIfcWindowType)
                {
                    ActiveState.Log.Warning("Window types are not supported", String.Format("IFC window type ID={0} name='{1}' was left out.", ifcType.EntityLabel, ifcType.Name));
                    continue;
                }
                else
                {
                    // An IFC type matching none of the interfaces above becomes a proxy type with
                    // a NotDefined subtype, so it is kept instead of dropped.
                    BEProxySubtype subtype = BEProxySubtype.NotDefined;
                    preType = new BEProxyType(subtype, ifcType.Name);
                }
                if (preType != null)
                {
                    String userDefinedStr = null;
                    // The predefined-type text is compared with "USERDEFINED"; only in that case
                    // is ElementType appended to the description as the user-defined detail.
                    if (ifcType.GetPredefinedTypeValue() == "USERDEFINED")
                    {
                        userDefinedStr = ifcType.ElementType;
                    }
                    // Description is reset to an empty string only when there is something to
                    // write; otherwise it keeps whatever value the constructor left.
                    if (ifcType.Description.HasValue || ifcType.Tag.HasValue || userDefinedStr != null)
                    {
                        preType.Description = "";
                    }
                    if (ifcType.Description.HasValue) preType.Description += ifcType.Description;
                    // The separator is written only when a tag or a user-defined detail follows.
                    // For example, Description "Precast" with Tag "T1" gives
                    // "Precast\n----------\nTag = T1". Description alone gives "Precast" without a
                    // separator, and Tag alone gives "\n----------\nTag = T1".
                    if (ifcType.Tag.HasValue || userDefinedStr != null)
                    {
                        preType.Description += "\n----------";
                    }
                    if (ifcType.Tag.HasValue) preType.Description += "\nTag = " + ifcType.Tag.ToString();
                    if (userDefinedStr != null) preType.Description += "\nUser defined type detail = " + userDefinedStr;
                    preType.ImportedId = ifcType.EntityLabel;
                    // ElementType is stored whether or not the predefined type is USERDEFINED; "$"
                    // is stored when the attribute has no value.
                    preType.UserDefinedSubtype = ifcType.ElementType.HasValue ? ifcType.ElementType.Value.ToString() : "$";
                    // Registration comes before the material lookup: GetMaterial receives
                    // preType.Id as read after this Add call, so swapping the two lines would pass
                    // the Id the type had before registration.
                    DataCenter.Instance.ElementTypes.Add(preType, true, null);
                    preType.Material = GetMaterial(ifcType, preType.Id);
                    // Keyed by the entity label of the IFC type, not by the preprocessor Id
                    // assigned to preType.
                    PreBuildingElementTypes3d.Add(ifcType.EntityLabel, preType);
                }
                else
                {
                    ActiveState.Log.Error(String.Format("IFC building element type ID={0} name={1} cannot be imported.",
                        ifcType.EntityLabel, ifcType.Name));
                    continue;
                }
            }
        }

        /// <summary>
        /// Creates a type for each IFC building element whose IsTypedBy relation is null or empty;
        /// elements typed by an IFC type are passed over here. The branch order, skipped doors and
        /// windows, proxy fallback and description layout repeat ImportAllBuildingElementTypes. The
        /// values come from the element itself, using its Name and PredefinedType, with ObjectType
        /// in place of ElementType.
        /// </summary>
        private void ImportAllBuildingElements()
        {
            if (IfcBuildingElements == null) return;
            foreach (IIfcBuildingElement ifcElement in IfcBuildingElements.Values)
            {
                // Count() from LINQ enumerates the relation; a null relation and an empty one are
                // both treated as untyped.
                if (ifcElement.IsTypedBy == null || ifcElement.IsTypedBy.Count() == 0)
                {
                    BEType preType = null;
                    if (ifcElement is IIfcBeam)
                    {
                        // The element's own PredefinedType is read here, matching how the type
                        // importer reads it from beam types.
                        BEBeamSubtype subtype = GetSubtype((ifcElement as IIfcBeam).PredefinedType);
                        preType = new BEBeamType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcBuildingElementProxy)
                    {
                        BEProxySubtype subtype = GetSubtype((ifcElement as IIfcBuildingElementProxy).PredefinedType);
                        preType = new BEProxyType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcChimney)
                    {
                        BEChimneySubtype subtype = BEChimneySubtype.NotDefined;
                        preType = new BEChimneyType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcColumn)
                    {
                        BEColumnSubtype subtype = GetSubtype((ifcElement as IIfcColumn).PredefinedType);
                        preType = new BEColumnType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcCovering)
                    {
                        BECoveringSubtype subtype = BECoveringSubtype.NotDefined;
                        preType = new BECoveringType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcCurtainWall)
                    {
                        BECurtainWallSubtype subtype = BECurtainWallSubtype.NotDefined;
                        preType = new BECurtainWallType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcPile)
                    {
                        BEPileSubtype subtype = BEPileSubtype.NotDefined;
                        preType = new BEPileType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcDoor)
                    {
                        ActiveState.Log.Warning("Door types are not supported", String.Format("IFC door type ID={0} name='{1}' was left out.", ifcElement.EntityLabel, ifcElement.Name));
                        continue;
                    }
                    else if (ifcElement is IIfcFooting)
                    {
                        BEFootingSubtype subtype = BEFootingSubtype.NotDefined;
                        preType = new BEFootingType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcMember)
                    {
                        BEMemberSubtype subtype = BEMemberSubtype.NotDefined;
                        preType = new BEMemberType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcPlate)
                    {
                        BEPlateSubtype subtype = BEPlateSubtype.NotDefined;
                        preType = new BEPlateType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcRailing)
                    {
                        BERailingSubtype subtype = BERailingSubtype.NotDefined;
                        preType = new BERailingType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcRampFlight)
                    {
                        BERampFlightSubtype subtype = BERampFlightSubtype.NotDefined;
                        preType = new BERampFlightType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcSlab)
                    {
                        BESlabSubtype subtype = GetSubtype((ifcElement as IIfcSlab).PredefinedType);
                        preType = new BESlabType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcStairFlight)
                    {
                        BEStairFlightSubtype subtype = BEStairFlightSubtype.NotDefined;
                        preType = new BEStairFlightType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcWall)
                    {
                        BEWallSubtype subtype = GetSubtype((ifcElement as IIfcWall).PredefinedType);
                        preType = new BEWallType(subtype, ifcElement.Name);
                    }
                    else if (ifcElement is IIfcWindow)
                    {
                        ActiveState.Log.Warning("Window types are not supported", String.Format("IFC window type ID={0} name='{1}' was left out.", ifcElement.EntityLabel, ifcElement.Name));
                        continue;
                    }
                    else
                    {
                        // An unmatched element becomes a proxy type with a NotDefined subtype, as
                        // in the type importer.
                        BEProxySubtype subtype = BEProxySubtype.NotDefined;
                        preType = new BEProxyType(subtype, ifcElement.Name);
                    }
                    if (preType != null)
                    {
                        String userDefinedStr = null;
                        if (ifcElement.GetPredefinedTypeValue() == "USERDEFINED")
                        {
                            // For elements the user-defined detail is taken from ObjectType, the
                            // element's counterpart of ElementType on types.
                            userDefinedStr = ifcElement.ObjectType;
                        }
                        // As for types, Description is reset only when a description, tag or
                        // user-defined detail will be written.
                        if (ifcElement.Description.HasValue || ifcElement.Tag.HasValue || userDefinedStr != null)
                        {
                            preType.Description = "";
                        }
                        if (ifcElement.Description.HasValue) preType.Description += ifcElement.Description;
                        if (ifcElement.Tag.HasValue || userDefinedStr != null)
                        {
                            preType.Description += "\n----------";
                        }
                        if (ifcElement.Tag.HasValue) preType.Description += "\nTag = " + ifcElement.Tag.ToString();
                        if (userDefinedStr != null) preType.Description += "\nUser defined type detail = " + userDefinedStr;
                        preType.ImportedId = ifcElement.EntityLabel;
                        // ObjectType is stored whether or not the predefined type is USERDEFINED,
                        // with "$" when it has no value.
                        preType.UserDefinedSubtype = ifcElement.ObjectType.HasValue ? ifcElement.ObjectType.Value.ToString() : "$";
                        // As in the type importer, the Add must come before GetMaterial so that
                        // the Id passed is the one read after registration.
                        DataCenter.Instance.ElementTypes.Add(preType, true, null);
                        preType.Material = GetMaterial(ifcElement, preType.Id);
                        // The key here is the element's entity label, so PreBuildingElementTypes3d
                        // holds types keyed by IFC type labels and types keyed by IFC element
                        // labels side by side.
                        PreBuildingElementTypes3d.Add(ifcElement.EntityLabel, preType);
                    }
                    else
                    {
                        ActiveState.Log.Error(String.Format("IFC building element ID={0} name={1} cannot be imported.",
                            ifcElement.EntityLabel, ifcElement.Name));
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// A missing PredefinedType yields NotDefined; a present value is handed to the
        /// non-nullable GetSubtype overload for beams.
        /// </summary>
        private BEBeamSubtype GetSubtype(IfcBeamTypeEnum? subtype)
        {
            if (subtype == null) return BEBeamSubtype.NotDefined;
            return GetSubtype(subtype.Value);
        }

    }
}
