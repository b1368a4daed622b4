/*
 * Maps the IFC subtype enumerations of beams, columns, building-element proxies, slabs and walls
 * onto the preprocessor's own subtype enums, and resolves the material of an IFC building element
 * type or element to an already imported Material. Import drives the whole run with one of two
 * fixed sequences: geometry only, when no element types were counted and the settings allow it, or
 * the full sequence. The full sequence imports layers, profiles, materials, reinforcement and
 * building elements before linking and fixing them. A material lookup that finds nothing records
 * the preprocessor id in BETypesWithoutMaterial. SolveUnassignedMaterials reads that set and
 * RETypesWithoutMaterial, so only ids recorded before it runs receive the generated proxy
 * materials.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;
using Xbim.Common;
using Xbim.Common.Enumerations;
using Xbim.Common.ExpressValidation;
using Xbim.Ifc;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    /// <summary>
    /// Class of IFC data loader and converter.
    /// </summary>
    public sealed partial class IfcSharedImporter : IfcMainImporter
    {
        #region Fileds

        /// <summary>
        /// The default bar diameter unit.
        /// </summary>
        private readonly string DefaultBarDiameterUnit = "mm";
        private readonly double DefaultBarDiameterValue = 12.0;

        #endregion

        #region Metods

        /// <summary>
        /// Maps every named beam subtype one to one. Any other value, such as an integer cast to
        /// the enum, falls to Unknown, which stays distinct from NOTDEFINED.
        /// </summary>
        private BEBeamSubtype GetSubtype(IfcBeamTypeEnum subtype)
        {
            switch (subtype)
            {
                case IfcBeamTypeEnum.BEAM: return BEBeamSubtype.Beam;
                case IfcBeamTypeEnum.HOLLOWCORE: return BEBeamSubtype.HollowCore;
                case IfcBeamTypeEnum.JOIST: return BEBeamSubtype.Joist;
                case IfcBeamTypeEnum.LINTEL: return BEBeamSubtype.Lintel;
                case IfcBeamTypeEnum.SPANDREL: return BEBeamSubtype.Spandrel;
                case IfcBeamTypeEnum.T_BEAM: return BEBeamSubtype.T_Beam;
                case IfcBeamTypeEnum.USERDEFINED: return BEBeamSubtype.UserDefined;
                case IfcBeamTypeEnum.NOTDEFINED: return BEBeamSubtype.NotDefined;
                default: return BEBeamSubtype.Unknown;
            }
        }

        /// <summary>
        /// A missing value gives NotDefined, the same result as an explicit NOTDEFINED and not
        /// Unknown. Any present value is passed to the non-nullable overload, which a caller
        /// holding a plain enum reaches directly.
        /// </summary>
        private BEColumnSubtype GetSubtype(IfcColumnTypeEnum? subtype)
        {
            if (!subtype.HasValue)
            {
                return BEColumnSubtype.NotDefined;
            }

            return GetSubtype(subtype.Value);
        }

        /// <summary>
        /// Maps the named column subtypes one to one. An unnamed value gives Unknown.
        /// </summary>
        private BEColumnSubtype GetSubtype(IfcColumnTypeEnum subtype)
        {
            switch (subtype)
            {
                case IfcColumnTypeEnum.COLUMN: return BEColumnSubtype.Column;
                case IfcColumnTypeEnum.PILASTER: return BEColumnSubtype.Pilaster;
                case IfcColumnTypeEnum.USERDEFINED: return BEColumnSubtype.UserDefined;
                case IfcColumnTypeEnum.NOTDEFINED: return BEColumnSubtype.NotDefined;
                default: return BEColumnSubtype.Unknown;
            }
        }

        /// <summary>
        /// Null gives NotDefined; any other value goes to the non-nullable proxy overload.
        /// </summary>
        private BEProxySubtype GetSubtype(IfcBuildingElementProxyTypeEnum? subtype)
        {
            if (!subtype.HasValue)
            {
                return BEProxySubtype.NotDefined;
            }

            return GetSubtype(subtype.Value);
        }

        /// <summary>
        /// Maps the named proxy subtypes one to one, with Unknown for any other value.
        /// </summary>
        private BEProxySubtype GetSubtype(IfcBuildingElementProxyTypeEnum subtype)
        {
            switch (subtype)
            {
                case IfcBuildingElementProxyTypeEnum.COMPLEX: return BEProxySubtype.Complex;
                case IfcBuildingElementProxyTypeEnum.ELEMENT: return BEProxySubtype.Element;
                case IfcBuildingElementProxyTypeEnum.PARTIAL: return BEProxySubtype.Partial;
                case IfcBuildingElementProxyTypeEnum.PROVISIONFORSPACE: return BEProxySubtype.ProvisionForSpace;
                case IfcBuildingElementProxyTypeEnum.PROVISIONFORVOID: return BEProxySubtype.ProvisionForVoid;
                case IfcBuildingElementProxyTypeEnum.USERDEFINED: return BEProxySubtype.UserDefined;
                case IfcBuildingElementProxyTypeEnum.NOTDEFINED: return BEProxySubtype.NotDefined;
                default: return BEProxySubtype.Unknown;
            }
        }

        /// <summary>
        /// Null gives NotDefined; any other value goes to the non-nullable slab overload.
        /// </summary>
        private BESlabSubtype GetSubtype(IfcSlabTypeEnum? subtype)
        {
            if (!subtype.HasValue)
            {
                return BESlabSubtype.NotDefined;
            }

            return GetSubtype(subtype.Value);
        }

        /// <summary>
        /// Maps the named slab subtypes one to one, with Unknown for any other value.
        /// </summary>
        private BESlabSubtype GetSubtype(IfcSlabTypeEnum subtype)
        {
            switch (subtype)
            {
                case IfcSlabTypeEnum.BASESLAB: return BESlabSubtype.BaseSlab;
                case IfcSlabTypeEnum.FLOOR: return BESlabSubtype.Floor;
                case IfcSlabTypeEnum.LANDING: return BESlabSubtype.Landing;
                case IfcSlabTypeEnum.ROOF: return BESlabSubtype.Roof;
                case IfcSlabTypeEnum.USERDEFINED: return BESlabSubtype.UserDefined;
                case IfcSlabTypeEnum.NOTDEFINED: return BESlabSubtype.NotDefined;
                default: return BESlabSubtype.Unknown;
            }
        }

        /// <summary>
        /// Null gives NotDefined; any other value goes to the non-nullable wall overload.
        /// </summary>
        private BEWallSubtype GetSubtype(IfcWallTypeEnum? subtype)
        {
            if (!subtype.HasValue)
            {
                return BEWallSubtype.NotDefined;
            }

            return GetSubtype(subtype.Value);
        }

        /// <summary>
        /// Maps the named wall subtypes one to one, with Unknown for any other value.
        /// </summary>
        private BEWallSubtype GetSubtype(IfcWallTypeEnum subtype)
        {
            switch (subtype)
            {
                case IfcWallTypeEnum.ELEMENTEDWALL: return BEWallSubtype.ElementedWall;
                case IfcWallTypeEnum.MOVABLE: return BEWallSubtype.Moveable;
                case IfcWallTypeEnum.PARAPET: return BEWallSubtype.Parapet;
                case IfcWallTypeEnum.PARTITIONING: return BEWallSubtype.Partitioning;
                case IfcWallTypeEnum.PLUMBINGWALL: return BEWallSubtype.PlumbingWall;
                case IfcWallTypeEnum.POLYGONAL: return BEWallSubtype.Polygonal;
                case IfcWallTypeEnum.SHEAR: return BEWallSubtype.Shear;
                case IfcWallTypeEnum.SOLIDWALL: return BEWallSubtype.SolidWall;
                case IfcWallTypeEnum.USERDEFINED: return BEWallSubtype.UserDefined;
                case IfcWallTypeEnum.NOTDEFINED: return BEWallSubtype.NotDefined;
                default: return BEWallSubtype.Unknown;
            }
        }

        /// <summary>
        /// Reduces the type's material association to one entity label. A single material gives its
        /// own label; a profile set, layer set or layer set usage gives the label of its first
        /// entry's material. That label is then matched against ImportedId in PreMaterials. For
        /// example, a layer set of three layers whose first material has label 57 logs a warning
        /// and returns the imported material with ImportedId 57.
        /// </summary>
        private Material GetMaterial(IIfcBuildingElementType ifcType, Int32 preId)
        {
            // 0 is the "nothing found" marker checked after the branches. Every branch that fails
            // to reach a material leaves it unchanged.
            Int32 ifcId = 0;

            // A type with no material at all is recorded and returns null at once, the same
            // outcome as a label left at 0.
            if (ifcType.Material is null)
            {
                BETypesWithoutMaterial.Add(preId);
                return null;
            }

            if (ifcType.Material is IIfcMaterial material)
            {
                ifcId = ((IPersistEntity)(ifcType.Material as IIfcMaterial)).EntityLabel;
            }
            else if (ifcType.Material is IIfcMaterialProfileSet materialProfileSet)
            {
                // Only the first profile counts. Later profiles are reported but never looked up.
                var materialProfiles = materialProfileSet.MaterialProfiles;
                if (materialProfiles != null)
                {
                    var firstMaterialProfile = materialProfiles.FirstOrDefault();
                    if (firstMaterialProfile != null && firstMaterialProfile.Material != null)
                    {
                        // Like the layer branches, a profile without a material leaves ifcId at 0.
                        ifcId = ((IPersistEntity)(firstMaterialProfile.Material)).EntityLabel;
                    }

                    // This depends only on the count, so it is logged even when the first profile
                    // had no material and the message shows ID 0.
                    if (materialProfiles.Count > 1)
                    {
                        ActiveState.Log.Warning("Material profile sets are not supported", $"Only first material (IFC ID={ifcId}) of set (IFC ID={((IPersistEntity)(ifcType.Material)).EntityLabel}) was assigned to building element type ID={preId}.");
                    }
                }
            }
            else if (ifcType.Material is IIfcMaterialLayerSet materialLayerSet)
            {
                // In this overload the multi-layer warning is logged only when the first layer has
                // a material.
                var materialLayers = materialLayerSet.MaterialLayers;
                if (materialLayers != null)
                {
                    var firstMaterialLayer = materialLayers.FirstOrDefault();
                    // If the first layer has no material and is not a layer with offsets, no
                    // warning is logged here, and the type is still recorded as lacking a
                    // material.
                    if (firstMaterialLayer != null)
                    {
                        if (!(firstMaterialLayer.Material is null))
                        {
                            ifcId = ((IPersistEntity)(firstMaterialLayer.Material)).EntityLabel;

                            if (materialLayers.Count > 1)
                            {
                                ActiveState.Log.Warning("Material layer sets are not supported", $"Only first material (IFC ID={ifcId}) of set (IFC ID={((IPersistEntity)(ifcType.Material)).EntityLabel}) was assigned to building element type ID={preId}.");
                            }
                        }
                        else if (firstMaterialLayer is IIfcMaterialLayerWithOffsets) // materialLayer has no Material and it is with offset
                        {
                            // ifcId is still 0 at this point, so the type is recorded as lacking a
                            // material after the branches.
                            ActiveState.Log.Warning("Material layers with offset are not supported", $"No material layers with offset (IFC ID={ifcId}) of set (IFC ID={((IPersistEntity)(ifcType.Material)).EntityLabel}) was assigned to building element type ID={preId}.");
                        }
                    }
                }
            }
            else if (ifcType.Material is IIfcMaterialLayerSetUsage materialLayerSetUsage)
            {
                // A usage reaches its layers through ForLayerSet and is otherwise handled like a
                // plain layer set.
                var materialLayers = materialLayerSetUsage.ForLayerSet.MaterialLayers;
                if (materialLayers != null)
                {
                    var firstMaterialLayer = materialLayers.FirstOrDefault();
                    if (firstMaterialLayer != null && firstMaterialLayer.Material != null)
                    {
                        ifcId = ((IPersistEntity)(firstMaterialLayer.Material)).EntityLabel;
                    }

                    if (materialLayers.Count > 1)
                    {
                        ActiveState.Log.Warning("Material layers sets are not supported", $"Only first material (IFC ID={ifcId}) of set (IFC ID={((IPersistEntity)(ifcType.Material)).EntityLabel}) was assigned to building element type ID={preId}.");
                    }
                }
            }

            // Covers null collections, empty collections, first entries without a material and
            // association kinds matched by no branch.
            if (ifcId == 0)
            {
                BETypesWithoutMaterial.Add(preId);
                return null;
            }

            // Linear scan over PreMaterials; if several share the label, the first in enumeration
            // order wins. If nothing matches, null is returned without recording preId.
            return PreMaterials.Values.Where((m) => m.ImportedId == ifcId).FirstOrDefault();
        }

        /// <summary>
        /// Same resolution as the type overload, reading the element's own material association.
        /// Unlike that overload, its layer-set branch warns about several layers whether or not the
        /// first layer has a material, and it has no offsets warning. Failures still add preId to
        /// BETypesWithoutMaterial, the set later read by FixUnassignedMaterialsBE.
        /// </summary>
        private Material GetMaterial(IIfcBuildingElement ifcElm, Int32 preId)
        {
            // 0 again marks "no material found".
            Int32 ifcId = 0;

            // A missing association records preId and returns null immediately.
            if(ifcElm.Material is null)
            {
                BETypesWithoutMaterial.Add(preId);
                return null;
            }

            if (ifcElm.Material is IIfcMaterial material)
            {
                ifcId = ((IPersistEntity)(ifcElm.Material as IIfcMaterial)).EntityLabel;
            }
            else if (ifcElm.Material is IIfcMaterialProfileSet materialProfileSet)
            {
                // Only the first profile's material is used; the count check below reports any
                // others.
                var materialProfiles = materialProfileSet.MaterialProfiles;
                if (materialProfiles != null)
                {
                    var firstMaterialProfile = materialProfiles.FirstOrDefault();
                    if (firstMaterialProfile != null && firstMaterialProfile.Material != null)
                    {
                        ifcId = ((IPersistEntity)(firstMaterialProfile.Material)).EntityLabel;
                    }

                    if (materialProfiles.Count > 1)
                    {
                        ActiveState.Log.Warning("Material profile sets are not supported", $"Only first material (IFC ID={ifcId}) of set (IFC ID={((IPersistEntity)(ifcElm.Material)).EntityLabel}) was assigned to building element type ID={preId}.");
                    }
                }
            }
            else if (ifcElm.Material is IIfcMaterialLayerSet materialLayerSet)
            {
                // A first layer without a material leaves ifcId at 0, so preId is recorded below.
                var materialLayers = materialLayerSet.MaterialLayers;
                if (materialLayers != null)
                {
                    var firstMaterialLayer = materialLayers.FirstOrDefault();
                    if (firstMaterialLayer != null && firstMaterialLayer.Material != null)
                    {
                        ifcId = ((IPersistEntity)(firstMaterialLayer.Material)).EntityLabel;
                    }

                    if (materialLayers.Count > 1)
                    {
                        ActiveState.Log.Warning("Material layers sets are not supported", $"Only first material (IFC ID={ifcId}) of set (IFC ID={((IPersistEntity)(ifcElm.Material)).EntityLabel}) was assigned to building element type ID={preId}.");
                    }
                }
            }
            else if (ifcElm.Material is IIfcMaterialLayerSetUsage materialLayerSetUsage)
            {
                // Layers are reached through the usage's ForLayerSet.
                var materialLayers = materialLayerSetUsage.ForLayerSet.MaterialLayers;
                if (materialLayers != null)
                {
                    var firstMaterialLayer = materialLayers.FirstOrDefault();
                    if (firstMaterialLayer != null && firstMaterialLayer.Material != null)
                    {
                        ifcId = ((IPersistEntity)(firstMaterialLayer.Material)).EntityLabel;
                    }

                    if (materialLayers.Count > 1)
                    {
                        ActiveState.Log.Warning("Material layers sets are not supported", $"Only first material (IFC ID={ifcId}) of set (IFC ID={((IPersistEntity)(ifcElm.Material)).EntityLabel}) was assigned to building element type ID={preId}.");
                    }
                }
            }

            // Any branch that found no material label ends here and returns null.
            if (ifcId == 0)
            {
                BETypesWithoutMaterial.Add(preId);
                return null;
            }

            // First PreMaterials entry with a matching ImportedId, or null when none matches.
            return PreMaterials.Values.Where((m) => m.ImportedId == ifcId).FirstOrDefault();
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IfcSharedImporter"/> class.
        /// </summary>
        /// <param name="ifcStore">The IFC store.</param>
        /// <param name="log">The log.</param>
        public IfcSharedImporter(IfcStore ifcStore, Log log)
            : base(ifcStore, log)
        {
        }

        #endregion

        #region ISharedData implementation

        /// <summary>
        /// Imports data from whole model.
        /// </summary>
        public override ActionResult Import()
        {
            // With no element types counted, nothing in the full sequence runs, including the
            // material fix-ups.
            if (IfcElementTypesCount == 0)
            {
                // This is the only path that returns Error; the import stops here without touching
                // any data.
                if (!IfcImportSettings.ImportGeometryIfNoElems)
                {
                    ActiveState.Log.Error("IFC file contains none of building or reinforcing element types. Import is broken off!");
                    return ActionResult.Error;
                }

                // Only the wording of the warning depends on whether any IIfcElement instances
                // exist; the steps that follow are the same.
                if (Store.Instances.OfType<IIfcElement>().Any())
                {
                    ActiveState.Log.Warning("IFC file doesn't contain building or reinforcing element types.", "Building or reinforcing element types are missing, but there are some unsupported element types.\nTrying to import only geometric objects, but note that they may not be placed correctly.");
                }
                else
                {
                    ActiveState.Log.Warning("IFC file doesn't contain any element types.", "Trying to import only geometric objects.");
                }

                // only geometry conversion
                GenerateGlobalPlacements();
                // The geometry-only path skips layers, materials, reinforcement and building
                // elements, so no material sets are filled or fixed.
                ImportHeader();
                ImportProfiles();
                ImportSolids();
            }
            else
            {
                // GenerateGlobalPlacements runs first in both paths, ahead of every import step.
                GenerateGlobalPlacements();
                ImportHeader();
                // Reinforcement runs as types, then geometries, then links, so linking sees what
                // both earlier steps produced.
                ImportLayers();
                ImportProfiles();
                ImportMaterials();
                ImportReinforcingElementTypes();
                ImportReinforcingGeometries();
                LinkReinforcements();

                // Openings are loaded before building elements are imported, but imported only
                // after building element geometries, and links follow both.
                LoadOpeningElements();
                ImportBuildingElements();
                ImportBuildingElementGeometries();
                ImportOpeningElements();
                LinkBuildingElements();

                // The fix-ups run last. SolveUnassignedMaterials consumes the missing-material
                // sets, so it must follow every step that can fill them.
                FixNames();
                SolveUnassignedBuildingElements();
                SolveUnassignedMaterials();
            }

            // Both paths reach this progress text and return Success.
            ProgressReporter.Text("Validating imported IFC data ...");

            return ActionResult.Success;
        }

        /// <summary>
        /// Runs the xbim Validator over the store's model with every validation flag set, capping
        /// the number of results at 100.
        /// </summary>
        private void ValidateModel()
        {
            var validator = new Validator();
            validator.ResultCountLimit = 100;
            validator.ValidateLevel = ValidationFlags.All;
            validator.Validate(Store.Model);
        }

        /// <summary>
        /// Sets the project name from the import file name, fixes the space type to 3D and copies
        /// the import precision into the coordinate tolerance.
        /// </summary>
        private void ImportHeader()
        {
            ProjectSettings.Instance.ProjectName = IfcImportParams.FileName;
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
            ProjectSettings.Instance.CoordinateTolerance = IfcImportParams.Precision;
        }

        /// <summary>
        /// Imports the material.
        /// </summary>
        private void ImportMaterials()
        {
            // A null IfcMaterials skips the import and also the warning below.
            if (IfcMaterials != null)
            {
                ProgressReporter.Text("Importing IFC materials ...");
                foreach (var material in IfcMaterials.Values)
                {
                    ImportIfcMaterial(material);
                }

                // Logged once with the dictionary's count, including a count of 0 for an empty but
                // non-null dictionary.
                ActiveState.Log.Warning($"All {IfcMaterials.Count} imported materials are incomplete", "Every single imported material must be completed by user!");
            }
        }

        /// <summary>
        /// Each fix-up runs only when its set is non-empty, so no proxy material is created when
        /// every type has one.
        /// </summary>
        private void SolveUnassignedMaterials()
        {
            if (BETypesWithoutMaterial.Count > 0)
            {
                FixUnassignedMaterialsBE();
            }

            if (RETypesWithoutMaterial.Count > 0)
            {
                FixUnassignedMaterialsRE();
            }
        }
        
        /// <summary>
        /// Creates one "Elastic" material named PROXY_Elastic, registers it in DataCenter and
        /// assigns it to every recorded id found among the 3D and 2D building element types. It
        /// then logs one warning listing the ids; with ids 4 and 9 the text ends "ID= 4, 9, with
        /// unassigned material.".
        /// </summary>
        private void FixUnassignedMaterialsBE()
        {
            string name = "PROXY_Elastic";
            Material newDefaultMaterial = GenerateMaterial("Elastic", name);
            DataCenter.Instance.Materials.Add(newDefaultMaterial, true, null);
            var msgText = $"New material ID={newDefaultMaterial.Id} name={name} was created and assigned to building element types ID=";
            // Every recorded id is listed in the message, even one that matches no type in either
            // dictionary.
            foreach (var beT in BETypesWithoutMaterial)
            {
                msgText += $" {beT},";
                // Linear search by ElementType.Id; only the first match in each dictionary
                // receives the material.
                var beTypeWithoutMat = PreBuildingElementTypes3d.Values.Where((v) => (v as ElementType).Id == beT).FirstOrDefault();
                if (beTypeWithoutMat != null)
                {
                    (beTypeWithoutMat as ElementType).Material = newDefaultMaterial;
                }
                // The 2D dictionary is searched as well, so an id found in both gets the material
                // in both.
                var beTypeWithoutMat2 = PreBuildingElementTypes2d.Values.Where((v) => (v as ElementType).Id == beT).FirstOrDefault();
                if (beTypeWithoutMat2 != null)
                {
                    (beTypeWithoutMat2 as ElementType).Material = newDefaultMaterial;
                }
            }
            msgText += " with unassigned material.";
            ActiveState.Log.Warning("Added missing material", msgText);
        }

        /// <summary>
        /// Works like the building-element fix-up, but creates a "CCReinforcement" material named
        /// PROXY_Reinforcement and searches only the reinforcing bar types.
        /// </summary>
        private void FixUnassignedMaterialsRE()
        {
            string name = "PROXY_Reinforcement";
            Material newDefaultMaterial = GenerateMaterial("CCReinforcement", name);
            DataCenter.Instance.Materials.Add(newDefaultMaterial, true, null);
            var msgText = $"New material ID={newDefaultMaterial.Id} name={name} was created and assigned to reinforcing element types ID=";
            foreach (var reT in RETypesWithoutMaterial)
            {
                msgText += $" {reT},";
                // Only the first bar type with a matching Id is assigned; ids with no match stay
                // listed in the message.
                var reTypeWithoutMat = PreReinforcingBarTypes.Values.Where((v) => (v as ElementType).Id == reT).FirstOrDefault();
                if (reTypeWithoutMat != null)
                {
                    (reTypeWithoutMat as ElementType).Material = newDefaultMaterial;
                }
            }
            msgText += " with unassigned material.";
            ActiveState.Log.Warning("Added missing material", msgText);
        }
        #endregion
    }
}
