using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Represents a macro element solid in the geometric model.
    /// </summary>
    [SerializeName("MacroElementSolid")]
    [ClassDisplayString("Macro element solid")]
    public sealed class GmMacroElementSolid : GmSolid
    {
        #region Data definition

        #region Fields

        /// <summary>
        /// The mark of the original interface type to which this solid is linked.
        /// </summary>
        private int _interfaceTypeLinkId;

        /// <summary>
        /// The interface type assigned to this solid.
        /// </summary>
        private Interface3DType _interfaceType;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Creates an instance of the macro element solid.
        /// </summary>
        public GmMacroElementSolid()
        {
        }

        /// <summary>
        /// Creates an instance of the macro element solid.
        /// </summary>
        /// <param name="solid">The internal macro element solid geometry for initialization of the new macro element solid.</param>
        /// <param name="name">The name for the new macro element solid.</param>
        /// <param name="stamp">The command stamp for the new macro element solid.</param>
        /// <param name="convertBrep">true - if the solids BREP needs to be converted to GLT; false - otherwise.</param>
        public GmMacroElementSolid(CcMacroElementSolid solid, string name = null, CommandStamp stamp = null, bool convertBrep = false)
            : base(solid, name, stamp, convertBrep)
        {
        }

        /// <summary>
        /// Creates an instance of the macro element solid as a clone of the given macro element solid.
        /// </summary>
        /// <param name="solid">The non-null macro element solid to clone.</param>
        /// <param name="cloneType">The type of the clone.</param>
        public GmMacroElementSolid(GmMacroElementSolid solid, CloneTypes cloneType)
            : base(solid, cloneType)
        {
            // Deep-copies the printer settings so that editing the clone never changes the source
            // solid's settings.
            Printer3dSettings = solid.Printer3dSettings != null ? new Printer3dSettings(solid.Printer3dSettings, null) : null;
            // A brief clone shares the same interface type instance. A deserialization clone keeps
            // only its id so that Link can resolve it later. Any other clone type leaves both the
            // interface type and its id unset.
            if (cloneType == CloneTypes.WithLinks)
            {
                _interfaceType = solid.InterfaceType;
            }
            else if (cloneType == CloneTypes.WithLinkIds)
            {
                _interfaceTypeLinkId = solid.InterfaceType != null ? solid.InterfaceType.Id : 0;
            }
        }

        #endregion Constructor

        #region Factory methods

        /// <summary>
        /// Creates a new macro element solid as a MELO solid by the provided surface items.
        /// </summary>
        /// <param name="surfaces">The collection of the surface items to be used to create the new macro element solid.</param>
        /// <returns>A non-null macro element solid or null value if a solid could not be created by the provided surfaces.</returns>
        public static GmMacroElementSolid Create(List<GmSurface> surfaces)
        {
            // The resulting solid will be combined from all surfaces.
            CcMacroElementSolid ccSolid = CcMacroElementSolid.Create(surfaces.Select(s => s.CcSurface));

            // Null means the given surfaces could not be combined into a solid. Callers must
            // handle this instead of expecting an exception.
            if (ccSolid == null)
            {
                return null;
            }

            return new GmMacroElementSolid(ccSolid);
        }

        #endregion Factory methods

        #endregion Data definition

        #region Properties

        #region Core Properties

        /// <summary>
        /// Gets a value indicating whether the instance holds a valid geometric representation.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                return CcGeometry != null && CcGeometry.IsValid;
            }
        }

        /// <summary>
        /// Gets or sets the printer 3d settings for the macro element solid.
        /// </summary>
        public Printer3dSettings Printer3dSettings { get; set; }

        /// <summary>
        /// Gets the internal macro element solid geometry or null.
        /// </summary>
        public CcMacroElementSolid CcMacroElementSolid
        {
            get { return CcGeometry as CcMacroElementSolid; }
        }

        /// <summary>
        /// Gets the interface type, or null if not set.
        /// </summary>
        public Interface3DType InterfaceType { get { return _interfaceType; } }

        #endregion Core Properties

        #region INP Properties

        /// <summary>
        /// Gets the unique identifier of the interface macroelement.
        /// </summary>
        public int InterfaceMacroElementId { get { return GetInterfaceMacroElementId(Id); } }

        /// <summary>
        /// Gets the unique identifier of the group where macro elements should be written.
        /// </summary>
        public int MacroElementGroupId { get { return ElementType == null ? 0 : ElementType.BaseInpGroupId + 4; } }

        /// <summary>
        /// Gets the unique identifier of the element type of the macro elements.
        /// </summary>
        public int MacroElementTypeId { get { return ElementType == null ? 0 : ElementType.BaseInpTypeId + 4; } }

        /// <summary>
        /// Gets the unique identifier of the group where interface type macroelements should be written.
        /// </summary>
        public int InterfaceMacroElementGroupId { get { return InterfaceType == null ? 0 : InterfaceType.BaseInpGroupId + 2; } }

        /// <summary>
        /// Gets a new name for the interface up element selection.
        /// </summary>
        public string InterfaceSelectionUpNewName { get { return GetInterfaceElementPropName(this.Id) + "_UP"; } }

        /// <summary>
        /// Gets a new name for the interface down element selection.
        /// </summary>
        public string InterfaceSelectionDownNewName { get { return GetInterfaceElementPropName(this.Id) + "_DOWN"; } }

        /// <summary>
        /// Gets an old name for the interface up element selection.
        /// </summary>
        public string InterfaceSelectionUpOldName
        {
            // For Id 7 this gives "NIFC7_7N17N27N37N4->". For Id 1 the selection prefix is
            // dropped, giving "NIFC1_N1N2N3N4->".
            get { return string.Format("{0}_{1}{2}{3}{4}->", GetInterfaceElementPropName(this.Id), GetSelectionName(this.Id, 1), GetSelectionName(this.Id, 2), GetSelectionName(this.Id, 3), GetSelectionName(this.Id, 4)); }
        }

        /// <summary>
        /// Gets an old name for the interface down element selection.
        /// </summary>
        public string InterfaceSelectionDownOldName
        {
            // Same as the up name but ends in "<-"; for Id 7 this gives "NIFC7_7N17N27N37N4<-".
            get { return string.Format("{0}_{1}{2}{3}{4}<-", GetInterfaceElementPropName(this.Id), GetSelectionName(this.Id, 1), GetSelectionName(this.Id, 2), GetSelectionName(this.Id, 3), GetSelectionName(this.Id, 4)); }
        }

        /// <summary>
        /// Gets the load case for which this macro element has been exported.
        /// </summary>
        public int InternalConnectionsLoadCaseId { get { return 100000 + Id; } }

        /// <summary>
        /// Gets the track m nodes ids export name.
        /// </summary>
        public string TrackMNodesIdsName { get { return GetTrackMNodesIdsName(Id); } }

        /// <summary>
        /// For id 7 this gives "TRACK_MNODES_IDS_NAME7". writeIsoMacroElement writes this name, so
        /// both must stay identical.
        /// </summary>
        public static string GetTrackMNodesIdsName(int macroElementId)
        {
            return string.Format("TRACK_MNODES_IDS_NAME{0}", macroElementId);
        }
        /// <summary>
        /// Gets the printed groupds ids export name.
        /// </summary>
        public string PrintedGroupdsIdsName { get { return "PRINTED_GROUPS_IDS_NAME" + this.Id.ToString(); } }

        #endregion INP Properties

        #endregion Properties

        #region Functions

        #region General Functions

        #region Data Management

        /// <summary>
        /// Builds a node selection name from a macro element id and a selection number.
        /// </summary>
        public static string GetSelectionName(int prefix, int selectionNumber)
        {
            // Prefixes below 2, including 0 and negative values, produce no numeric prefix. So (1,
            // 3) gives "N3" while (12, 3) gives "12N3".
            if (prefix < 2)
            {
                return string.Format("N{0}", selectionNumber);
            }
            return string.Format("{0}N{1}", prefix, selectionNumber);
        }

        /// <summary>
        /// Creates a clone of this macro element solid.
        /// </summary>
        /// <param name="cloneType">Type of the cloned macro element solid.</param>
        /// <returns>A non-null duplicated macro element solid.</returns>
        public override GmSolid CreateClone(CloneTypes cloneType)
        {
            return new GmMacroElementSolid(this, cloneType);
        }

        /// <summary>
        /// Sets an element type.
        /// </summary>
        /// <param name="elementType">Element type which should be set.</param>
        /// <param name="removePreviousCrossLink">true - if the cross link of the previously set
        /// type should be removed; false otherwise.</param>
        /// <param name="createNewCrossLink">true - if the cross link should be created; false - otherwise.</param>
        /// <param name="stamp">The command stamp for the set element type operation.</param>
        public override void SetElementType(ElementType elementType, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = default(CommandStamp))
        {
            // Only interface types are handled here; every other element type goes to the base
            // implementation.
            Interface3DType elem = elementType as Interface3DType;

            if (elem != null)
            {
                // The current state is saved under the stamp before any change, so that the
                // operation can be recorded against that stamp.
                if (stamp != null)
                {
                    DataCenter.Instance.SaveGmObject(this, stamp);
                }

                // The old cross link is removed before the field is replaced; afterwards the
                // previous type can no longer be reached.
                if (removePreviousCrossLink && _interfaceType != null)
                {
                    _interfaceType.RemoveGmObject(this, false, stamp, false);
                }
                _interfaceType = elem;

                if (createNewCrossLink && _interfaceType != null)
                {
                    _interfaceType.AddGmObject(this, false, stamp, false);
                }
                RaisePropertyChanged(() => InterfaceType);
                // Keeps the stored link id in step with the new interface type, so that
                // serialization writes the current id.
                UpdateLinkIds();
            }
            else
            {
                base.SetElementType(elementType, removePreviousCrossLink, createNewCrossLink, stamp);
            }
        }

        /// <summary>
        /// Removes the interface type and its cross link. Calling it when no interface type is set
        /// only raises the change notification and resets the link id.
        /// </summary>
        public void UnsetInterfaceType(CommandStamp stamp)
        {
            if (stamp != null)
            {
                DataCenter.Instance.SaveGmObject(this, stamp);
            }

            if (_interfaceType != null)
            {
                _interfaceType.RemoveGmObject(this, false, stamp, false);
            }

            _interfaceType = null;

            RaisePropertyChanged(() => InterfaceType);
            UpdateLinkIds();
        }

        #endregion
        #region INP Functions

        /// <summary>
        /// For id 7 this gives 701.
        /// </summary>
        public static int GetInterfaceMacroElementId(int macroElementId) { return 100 * macroElementId + 1; }

        /// <summary>
        /// Generates the string representing the macro element solid in INP format.
        /// </summary>
        /// <param name="isPreview">If true writes the solid in .t3d format for 3d preview.</param>
        /// <returns>The string representation of this solid.</returns>
        public override string T3dString(bool isPreview)
        {
            // Only solids with a BEType element type produce output; any other type, or none,
            // yields an empty string.
            if (ElementType == null || !(ElementType is BEType))
            {
                return string.Empty;
            }

            StringBuilder builder = new StringBuilder();

            string elemPropName;

            // The solid macro element must be written first because its elemPropName output is the
            // source for the interface extrusion.
            writeIsoMacroElement(builder, this.Id, MacroElementGroupId, Printer3dSettings, ElementType.FEMeshQuadratic, out elemPropName);

            // The interface layer is written only when both an interface type and a construction
            // process exist.
            if (InterfaceType != null && ConstructionProcess != null)
            {
                string iElemPropName;

                writeInterfaceMacroElement(builder, this.InterfaceMacroElementId, InterfaceMacroElementGroupId, this.Id, MacroElementGroupId, elemPropName, ConstructionProcess, Printer3dSettings, out iElemPropName);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Generates the selection name with nodes of the solid in INP format.
        /// </summary>
        /// <param name="isNode">true - for a node selection; false - for an element selection.</param>
        /// <param name="isReinf">true - for the reinforcement mesh selection; false - otherwise.</param>
        /// <returns>The string representation (INP construction) of selection for this solid.</returns>
        public override string T3dSelectionName(bool isNode, bool isReinf)
        {
            // Both flags are ignored; the all-nodes name is returned for every call, e.g.
            // "me7_AllNodes" for Id 7.
            return GmMacroElementSolid.ElementPropNameRoot + this.Id + GmMacroElementSolid.AllNodesKeyword;
        }

        public static string GetElementPropName(int macroElementId)
        {
            return ElementPropNameRoot + macroElementId.ToString();
        }

        public static string GetInterfaceElementPropName(int macroElementId)
        {
            return InterfaceElementPropNameRoot + macroElementId.ToString();
        }

        public static string GetElementPropName_AllNodes(int macroElementId)
        {
            return GetElementPropName(macroElementId) + AllNodesKeyword;
        }

        public static string GetInterfaceElementPropName_AllNodes(int macroElementId)
        {
            return GetInterfaceElementPropName(macroElementId) + AllNodesKeyword;
        }

        #region Export

        /// <summary>
        /// Prints the geometry in t3d file format.
        /// </summary>
        /// <param name="macroElementId">The macro element identifier.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="appendInterfaceMacroElement">if set to <c>true</c> [append interface macro element].</param>
        /// <returns>The t3d string of the macro element with dummy materials.</returns>
        public static string T3dStringPreviewWithDummyMaterials(int macroElementId, Printer3dSettings settings, bool appendInterfaceMacroElement)
        {
            StringBuilder builder = new StringBuilder();

            // The preview reuses the macro element id for the material, geometry, element type and
            // group ids.
            int materialId = macroElementId;
            int geometryId = macroElementId;
            int elementTypeId = macroElementId;
            int elementGroupId = macroElementId;

            // The element type is written as LINEAR unless the layer thickness is variable.
            writePreviewIsoMaterialAndElementGeometryTypeGroup(builder, materialId, geometryId, elementTypeId, !settings.CommonProperties.IsVariableThickness, elementGroupId);

            string elemPropName;

            // The preview always writes a non-quadratic mesh.
            writeIsoMacroElement(builder, macroElementId, elementGroupId, settings, false, out elemPropName);
            return builder.ToString();
        }

        /// <summary>
        /// Writes the preview interface material and element geometry type group.
        /// </summary>
        /// <param name="inpWriter">The input writer.</param>
        /// <param name="materialId">The material identifier.</param>
        /// <param name="geometryId">The geometry identifier.</param>
        /// <param name="elementTypeId">The element type identifier.</param>
        /// <param name="isLinearElementType">if set to <c>true</c> [is linear element type].</param>
        /// <param name="elementGroupId">The element group identifier.</param>
        private static void writePreviewInterfaceMaterialAndElementGeometryTypeGroup(StringBuilder inpWriter, int materialId, int geometryId, int elementTypeId, bool isLinearElementType, int elementGroupId)
        {
            inpWriter.FormatAppendLine("MATERIAL ID {0} NAME \"LayerInterface\" TYPE \"CCPlaneStressElastIsotropic\"", materialId);
            inpWriter.AppendLine();
            inpWriter.FormatAppendLine("GEOMETRY ID {0}", geometryId);
            inpWriter.FormatAppendLine("   NAME \"Geometry #{0} as name CCPlaneStressElastIsotropic\"", geometryId);
            inpWriter.AppendLine("   TYPE \"3D\"");
            inpWriter.AppendLine("   ;");
            inpWriter.AppendLine();
            inpWriter.FormatAppendLine("ELEMENT TYPE ID {0} NAME  \"Hexa, i.e. brick elements\" TYPE \"CCIsoGap<xxxxxxxx>\" {1} IGNORE_NEGATIVE_JACOBIAN ;", elementTypeId, isLinearElementType ? "LINEAR" : "NONLINEAR");
            inpWriter.AppendLine();
            inpWriter.FormatAppendLine("ELEMENT GROUP ID {0} TYPE {1} MATERIAL {2} GEOMETRY {3} ;", elementGroupId, elementTypeId, materialId, geometryId);
            inpWriter.AppendLine();
        }

        /// <summary>
        /// Writes the preview iso (for macro element) material and element geometry type group.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="materialId">The material identifier.</param>
        /// <param name="geometryId">The geometry identifier.</param>
        /// <param name="elementTypeId">The element type identifier.</param>
        /// <param name="isLinearElementType">if set to <c>true</c> [is linear element type].</param>
        /// <param name="elementGroupId">The element group identifier.</param>
        private static void writePreviewIsoMaterialAndElementGeometryTypeGroup(StringBuilder writer, int materialId, int geometryId, int elementTypeId, bool isLinearElementType, int elementGroupId)
        {
            writer.FormatAppendLine("MATERIAL ID {0} NAME \"Base Solid Nonlinear\"", materialId);
            writer.AppendLine("   TYPE \"CC3DNonLinCementitious2\"");
            writer.AppendLine("   E 3.2347e+04");
            writer.AppendLine("   MU 2.0000e-01");
            writer.AppendLine("   RHO 2.128e-03");
            writer.AppendLine("   ALPHA 1.200000e-05");
            writer.AppendLine("   FT 5.813999999");
            writer.AppendLine("   FC -46.512");
            writer.AppendLine("   GF 0.1457083911e-03");
            writer.AppendLine("   WD -5.0000e-04");
            writer.AppendLine("   FC0 -32.5584");
            writer.AppendLine("   EPS_CP -0.1437878857e-02");
            writer.AppendLine("   AGG_SIZE 8.0000e-03");
            writer.AppendLine("   IDEALISATION 3D");
            writer.AppendLine("   ;");
            writer.AppendLine();
            writer.FormatAppendLine("GEOMETRY ID {0}", geometryId);
            writer.FormatAppendLine("   NAME \"Geometry #{0} as name CC3DNonLinCementitious2\"", geometryId);
            writer.AppendLine("   TYPE \"3D\"");
            writer.AppendLine("   ;");
            writer.AppendLine();
            writer.FormatAppendLine("ELEMENT TYPE ID {0} NAME \"Hexa elements\" TYPE \"CCIsoBrick<xxxxxxxx>\" {1} IGNORE_NEGATIVE_JACOBIAN ;", elementTypeId, isLinearElementType ? "LINEAR" : "NONLINEAR");
            writer.AppendLine();
            writer.FormatAppendLine("ELEMENT GROUP ID {0} TYPE {1} MATERIAL {2} GEOMETRY {3} ;", elementGroupId, elementTypeId, materialId, geometryId);
            writer.AppendLine();
        }

        /// <summary>
        /// Writes the iso macro element common parameters.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="properties">The properties.</param>
        public static void WriteIsoMacroElementCommonParameters(StringBuilder writer, MacroElementCommonProperties properties, bool forceWriteGCodePath)
        {
            // -1 is written when simplification in that direction is disabled.
            writer.FormatAppendLine("   SIMPLIFY_VERT {0}", properties.CanSimplifyVerticalDirection ? properties.SimplifyVerticalDirection : -1d);
            writer.FormatAppendLine("   SIMPLIFY_HORIZ {0}", properties.CanSimplifyHorizontalDirection ? properties.SimplifyHorizontalDirection : -1d);

            CcVector3d vector = MacroElementCommonProperties.GetVectorFromPrintingDirection(properties.PrintingDirectionType, properties.PrintingDirection);
            writer.FormatAppendLine("   LAYER DIRECTION {0} {1} {2}", vector.X, vector.Y, vector.Z);
            writer.FormatAppendLine("   LAYER WIDTH {0}", properties.LayerWidth);

            // Regular trajectories write the relative height bounds and the G-code track import.
            if (properties.TrajectoryDefinition == TrajectoryDefinition.GCode)
            {
                writer.FormatAppendLine("   MIN_REL_HEIGHT {0}", properties.MinRelativeHeight);
                writer.FormatAppendLine("   MAX_REL_HEIGHT {0}", properties.MaxRelativeHeight);

                if (forceWriteGCodePath || properties.TrajectoryDefinition == TrajectoryDefinition.GCode)
                {
                    // On ATENA cloud only the file name is written, so the file must be supplied
                    // alongside the input. Locally the absolute path is used.
                    writer.FormatAppendLine("   IMPORT_TRACK_GCODE \"{0}\"", ActiveState.CalculatingOnATENACloud ? System.IO.Path.GetFileName(properties.TrajectoryPath) : properties.AbsoluteTrajectoryPath);
                }

                // An explicit layer thickness is written only when vertical simplification is
                // disabled.
                if (!properties.CanSimplifyVerticalDirection)
                {
                    writer.FormatAppend("   LAYER THICKNESS {0}", properties.LayerThickness);
                    if (properties.IsVariableThickness)
                    {
                        // "VOLUME " carries its own trailing space so that the keywords stay
                        // separated when it is omitted. The cosine is rounded to 6 decimals away
                        // from zero, e.g. 0.86602545 becomes 0.866025.
                        writer.FormatAppend(" VARIABLE {0}MIN_COS_ANGLE {1} THICK_MIN_COEFF {2} THICK_MAX_COEFF {3}",
                            properties.IsVariableThicknessConstantVolume ? "VOLUME " : string.Empty,
                            Math.Round(properties.VariableThicknessMinCosAngle, 6, MidpointRounding.AwayFromZero),
                            properties.VariableThicknessMinCoefficient, properties.VariableThicknessMaxCoefficient);
                    }

                    // Ends the line that FormatAppend left open, whether or not the variable part
                    // was added.
                    writer.AppendLine();
                }
            }
            else
            {
                // Non-regular trajectories always write the thickness, with fixed relative height
                // bounds of -9999 and 9999.
                writer.FormatAppendLine("   LAYER THICKNESS {0}", properties.LayerThickness);
                writer.FormatAppendLine("   MIN_REL_HEIGHT {0}", -9999);
                writer.FormatAppendLine("   MAX_REL_HEIGHT {0}", 9999);
            }
        }

        /// <summary>
        /// Writes the iso macro element.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="macroElementId">The macro element identifier.</param>
        /// <param name="elementGroupId">The element group identifier.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="isQuadratic">Type of the element.</param>
        /// <param name="elemPropName">Name of the element prop.</param>
        private static void writeIsoMacroElement(StringBuilder writer, int macroElementId, int elementGroupId, Printer3dSettings settings, bool isQuadratic, out string elemPropName)
        {
            writer.FormatAppendLine("MACRO_ELEMENT {0} GENERATE TYPE \"CCEnhancedIsoMacroElement3\"", macroElementId);
            
            // A full trajectory type tracks all macro nodes; any other type uses TRACK_MNODES.
            string trackMNodes = settings.CommonProperties.TrajectoryType == TrajectoryType.AllLayers ? "TRACK_MNODES_ALL" : "TRACK_MNODES";
            writer.FormatAppendLine("   {0} \"{1}\"", trackMNodes, GmMacroElementSolid.GetTrackMNodesIdsName(macroElementId));

            // Passes true so that the G-code path is requested for every export from this method.
            WriteIsoMacroElementCommonParameters(writer, settings.CommonProperties, true);

            writer.AppendLine("   SHAPE HEXA"); // isovol_type
            writer.AppendLine("   SUB_MELEMENT_COUNTER -1");
            writer.AppendLine("   EXECUTE");
            // For each direction, either an element size or a division count is written, never
            // both.
            if (settings.FEMeshProperties.UseRDirectionSize)
            {
                writer.FormatAppendLine("   DEFAULT_DX {0}", settings.FEMeshProperties.RDirectionSize);
            }
            else
            {
                writer.FormatAppendLine("   DIR 1 DIVISION {0}", settings.FEMeshProperties.RDirectionDivisions);
            }
            if (settings.FEMeshProperties.UseSDirectionSize)
            {
                writer.FormatAppendLine("   DEFAULT_DY {0}", settings.FEMeshProperties.SDirectionSize);
            }
            else
            {
                writer.FormatAppendLine("   DIR 2 DIVISION {0}", settings.FEMeshProperties.SDirectionDivisions);
            }
            if (settings.FEMeshProperties.UseTDirectionSize)
            {
                writer.FormatAppendLine("   DEFAULT_DZ {0}", settings.FEMeshProperties.TDirectionSize);
            }
            else
            {
                writer.FormatAppendLine("   DIR 3 DIVISION {0}", settings.FEMeshProperties.TDirectionDivisions);
            }
            writer.FormatAppendLine("   SHAPE HEXA");
            // The QUADRATIC keyword is written only when the element type requests a quadratic
            // mesh.
            if (isQuadratic)
            {
                writer.AppendLine("   QUADRATIC");
            }
            writer.FormatAppendLine("   SMOOTH_R {0}", settings.FEMeshProperties.RDirectionSmoothing ? "ON" : "OFF");
            writer.FormatAppendLine("   SMOOTH_S {0}", settings.FEMeshProperties.SDirectionSmoothing ? "ON" : "OFF");
            // Structure mapping is written as 1 when enabled and -1 when disabled.
            writer.FormatAppendLine("   STRUCT_EDGE_R {0}", settings.FEMeshProperties.RDirectionStructureMapping ? "1" : "-1");
            writer.FormatAppendLine("   STRUCT_EDGE_S {0}", settings.FEMeshProperties.SDirectionStructureMapping ? "1" : "-1");

            writer.FormatAppendLine("   GROUP {0} NAME \"ME_gen\"", elementGroupId);

            // The out value is set here and later used as the source element property for the
            // interface extrusion.
            elemPropName = GmMacroElementSolid.GetElementPropName(macroElementId);
            writer.FormatAppendLine("   ELEMPROP \"{0}\"", elemPropName);
            // Eight node selections with ids 1 to 8 are written. The interface extrusion reads
            // back the first four by the same names.
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 1", GetSelectionName(macroElementId, 1));
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 2", GetSelectionName(macroElementId, 2));
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 3", GetSelectionName(macroElementId, 3));
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 4", GetSelectionName(macroElementId, 4));
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 5", GetSelectionName(macroElementId, 5));
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 6", GetSelectionName(macroElementId, 6));
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 7", GetSelectionName(macroElementId, 7));
            writer.FormatAppendLine("   NODEPROP \"{0}\" ID 8", GetSelectionName(macroElementId, 8));
            writer.AppendLine("   EXECUTE");
            writer.AppendLine("   ; ");
            writer.AppendLine();
        }

        /// <summary>
        /// Writes the interface macro element.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="iMacroElementId">The i macro element identifier.</param>
        /// <param name="iElementGroupId">The i element group identifier.</param>
        /// <param name="sourceMacroElementId">The source macro element identifier.</param>
        /// <param name="sourceElementGroupId">The source element group identifier.</param>
        /// <param name="sourceElemPropName">Name of the source element prop.</param>
        /// <param name="process">The process.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="iElemPropName">Name of the i element prop.</param>
        private static void writeInterfaceMacroElement(StringBuilder writer, int iMacroElementId, int iElementGroupId, int sourceMacroElementId, int sourceElementGroupId, string sourceElemPropName, AmConstructionProcess process, Printer3dSettings settings, out string iElemPropName)
        {
            // Two new joint vertices are created. n2 lies InterfaceThickness above n1 along z, and
            // the extrusion goes through n2.
            int n1 = InpExport.NewVertexId();
            int n2 = InpExport.NewVertexId();

            writer.AppendLine("MACRO_JOINT COORDINATES");
            writer.FormatAppendLine("   {0} 0. 0. 0.", n1);
            writer.FormatAppendLine("   {0} 0. 0. {1}", n2, process.InterfaceThickness);
            writer.AppendLine("   ;");
            writer.AppendLine();

            // The first four selection names are concatenated; for id 7 this gives "7N17N27N37N4".
            string sourceSelectionName = GetSelectionName(sourceMacroElementId, 1) + GetSelectionName(sourceMacroElementId, 2) + GetSelectionName(sourceMacroElementId, 3) + GetSelectionName(sourceMacroElementId, 4);
            iElemPropName = GmMacroElementSolid.GetInterfaceElementPropName(sourceMacroElementId);

            writer.FormatAppendLine("MACRO_ELEMENT {0} GENERATE TYPE \"CCExtrudeElementSelection\" THROUGH NODE {1}", iMacroElementId, n2);
            writer.FormatAppendLine("   GROUP {0} NAME \"Interface\"", iElementGroupId);
            // The interface element property name is the one returned through iElemPropName.
            writer.FormatAppendLine("   ELEMPROP \"{0}\" DIRECT_FIX", iElemPropName);
            writer.FormatAppendLine("   SOURCE_NODE {0} SOURCE_ELEMPROP \"{1}\" SOURCE_NODEPROP \"{2}\" SOURCE_GROUP {3}", n1, sourceElemPropName, sourceSelectionName, sourceElementGroupId);
            writer.AppendLine("   EXECUTE");
            writer.AppendLine("   ;");
            writer.AppendLine();
        }

        #endregion

        #endregion INP Functions

        #region Deserialization

        #region Serialization

        /// <summary>
        /// Serializes the <see cref="GmMacroElementSolid" /> to the specified <see cref="XmlWriter" />.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter" /> to serialize to.</param>
        public override void Serialize(XmlWriter writer)
        {
            if (!CanSerialize())
            {
                return;
            }
            // XmlWriter accepts attributes only before child content, so base.Serialize must leave
            // the element open for attributes.
            string name = AttributeHelper.GetSerializeName(this.GetType());
            writer.WriteStartElement(name);
            base.Serialize(writer);
            if (this.InterfaceType != null)
            {
                // Only the interface type id is stored; Link resolves it back to an object after
                // loading.
                writer.WriteAttributeString("InterfaceType", this.InterfaceType.Id.ToString());
            }
            if (this.Printer3dSettings != null)
            {
                this.Printer3dSettings.Serialize(writer);
            }
            writer.WriteEndElement(); // name of the parent class element
        }

        /// <summary>
        /// Deserializes the content of this geometric object from the given xml element.
        /// </summary>
        /// <param name="element">The XElement containing serialized data for this geometric object.</param>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute interfaceType = element.Attribute("InterfaceType");
            int id;
            // A value that does not parse is only logged and leaves the link id unchanged.
            if (interfaceType != null && ParserHelper.TryParse<int>(interfaceType.Value, out id, MessageDisplayType.MLCenter))
            {
                _interfaceTypeLinkId = id;
            }

            XElement printer3dSettings = element.Element(AttributeHelper.GetSerializeName(typeof(Printer3dSettings)));

            // The printer settings are replaced only when the element contains them; otherwise the
            // current value is kept.
            if (printer3dSettings != null)
            {
                this.Printer3dSettings = new Printer3dSettings();
                this.Printer3dSettings.DeserializeFrom(printer3dSettings);
            }
        }

        /// <summary>
        /// Deserializes a new instance of GmMacroElementSolid from a given xml element.
        /// </summary>
        /// <param name="element">The xml element containing data about a new GmMacroElementSolid to deserialize.</param>
        /// <returns>A new instance of macro element solid prepared from a serialized data.</returns>
        public static GmMacroElementSolid DeserializeFromProject(XElement element)
        {
            GmMacroElementSolid macroElementSolid = new GmMacroElementSolid();
            macroElementSolid.DeserializeFrom(element);
            return macroElementSolid;
        }

        #endregion Serialization

        #region Resolving linked objects

        /// <summary>
        /// Resolves all links to objects within the preprocessor data by their marks (i.e. id's).
        /// </summary>
        public override void Link()
        {
            base.Link();

            ElementType interfaceType;
            // An id of 0 means no interface type. A found type that is not an Interface3DType
            // becomes null.
            if (_interfaceTypeLinkId > 0 && FindHelper.TryFindEntity(_interfaceTypeLinkId, DataCenter.Instance.ElementTypes, out interfaceType, MessageDisplayType.MLCenter))
            {
                _interfaceType = interfaceType as Interface3DType;
            }

            // During deserialization, geometry missing from the project is rebuilt from the linked
            // outer surfaces.
            if (ActiveState.Deserializing && this.CcGeometry == null)
            {
                this.CcGeometry = null; // in case the serialized solid is duplicated, we will not deserialize it

                List<GmSurface> linkedSurfaces;
                // If any linked surface cannot be found, this returns early and UpdateProperties
                // is skipped.
                if (!FindHelper.TryFindEntities(_outerSurfacesLinkIds, DataCenter.Instance.GmSurfaces, out linkedSurfaces, MessageDisplayType.MLCenter))
                {
                    return;
                }

                // The log is initialized before Create, so that HasErrors reflects only this
                // creation.
                CcMessageLog.Init(this.Id, CcSolidType.MacroElement, "Link", null);

                CcMacroElementSolid ccSolid = CcMacroElementSolid.Create(linkedSurfaces.Select(s => s.CcSurface));
                // Errors are reported, but a non-null solid whose mesh is in space is still
                // assigned.
                if (CcMessageLog.HasErrors)
                {
                    MessageLoggingCenter.Instance.ErrorMessage(
                        string.Format("Failed creating geometry of the macro element solid {0}.", Id),
                        CcMessageLog.ErrorDetails());
                }

                if (ccSolid != null && GmObjectConstants.IsMeshInSpace(ccSolid.Mesh))
                {
                    this.CcGeometry = ccSolid;
                    DeserializePostLink();
                }
            }

            // Properties are updated with true only when RBO is null.
            UpdateProperties(this.RBO == null);
        }

        /// <summary>
        /// Updates the internal type links id and load case assignment id during serialization.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            // 0 is stored when no interface type is set, matching the "no link" value checked in
            // Link.
            _interfaceTypeLinkId = InterfaceType != null ? InterfaceType.Id : 0;
        }

        #endregion Resolving linked objects

        #endregion Deserialization

        #endregion General Functions

        #endregion Functions

        /// <summary>
        /// These roots and keywords form exported names such as "me7", "NIFC7" and "me7_AllNodes".
        /// Changing them changes every name in the generated input.
        /// </summary>
        public static readonly string ElementPropNameRoot = "me";
        public static readonly string InterfaceElementPropNameRoot = "NIFC";

        public static readonly string AllNodesKeyword = "_AllNodes";
        public static readonly string SelectionGroundName = "ground";
    }
}
