/*
 * Holds the section data of a layered shell: parallel per-layer lists of solid thickness,
 * user-edit flag and material id, plus reinforcement layers, local axis vectors and a reference
 * thickness with its unit. Serialize and DeserializeFrom move this data to and from XML, writing
 * lengths in the user unit named by ReferenceUnit and storing them in default units. For the
 * solver input, InpStringBefore writes one smeared-reinforcement material per enabled
 * reinforcement layer, and InpString writes the LayeredShell geometry block that refers to those
 * materials by the same computed ids. UpdateLayers resizes the solid layers and spreads the
 * reference thickness over the layers the user has not edited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Extensions;

using CALMENO.GeometryLibrary;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Templating;

using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Geometry of 2D and 3D shell elements
    /// </summary>
    [ClassDisplayString("Shell geometry")]
    [SerializeName("GeometryShell")]
    public abstract class GeometryShell : ElementGeometry
    {
        /// <summary>
        /// Backing fields for properties that notify through SetProperty; the copy constructor and
        /// CopyPropertiesTo write these fields directly.
        /// </summary>
        protected CcVector3d _localAxisZ;
        protected CcVector3d _localAxisX;
        protected double _referenceThickness;

        /// <summary>
        /// Shell solid layers thicknesses
        /// </summary>
        public List<double> SolidThickness { get; set; } = new List<double>();

        /// <summary>
        /// Shell solid layers material ids
        /// </summary>
        public List<int> SolidMaterialIds { get; set; } = new List<int>();

        /// <summary>
        /// Shell reinforcement layers
        /// </summary>
        public ObservableCollection<ShellReinfLayer> ReinforcementLayers { get; set; } = new ObservableCollection<ShellReinfLayer>();

        /// <summary>
        /// Constructor for class without values for properties
        /// </summary>
        /// <param name="geometryType"> Geometry type </param>
        protected GeometryShell(ElementGeometryType geometryType, ElementType elType) : base(geometryType, elType)
        {

        }

        /// <summary>
        /// Copy all properties values from geometry
        /// </summary>
        /// <param name="geometry">geometry form </param>
        /// <param name="type">Clone type</param>
        protected GeometryShell(GeometryShell geometry, CloneTypes type) : base(geometry, type)
        {
            // The lists and reinforcement layers are copied into new instances so the clone and
            // the source can be edited independently.
            _localAxisZ = geometry._localAxisZ;
            LocalAxisXDefinition = geometry.LocalAxisXDefinition;
            _localAxisX = geometry._localAxisX;
            _referenceThickness = geometry.ReferenceThickness;
            // SolidThickness, SolidThicknessUserEdited and SolidMaterialIds are indexed by solid
            // layer, so all three are copied together to keep their positions aligned.
            SolidThickness = new List<double>(geometry.SolidThickness);
            SolidThicknessUserEdited = geometry.SolidThicknessUserEdited == null ? null : new List<bool>(geometry.SolidThicknessUserEdited);
            SolidMaterialIds = new List<int>(geometry.SolidMaterialIds);
            ReduceTau_XY = geometry.ReduceTau_XY;
            ReduceTau_XZ_YZ = geometry.ReduceTau_XZ_YZ;
            // Each layer is rebuilt with the ShellReinfLayer copy constructor rather than shared,
            // so editing a layer on the clone leaves the source unchanged.
            ReinforcementLayers = new ObservableCollection<ShellReinfLayer>();
            foreach (ShellReinfLayer r in geometry.ReinforcementLayers)
                ReinforcementLayers.Add(new ShellReinfLayer(r));

            if (geometry.SolidThicknessUserEdited != null) SolidThicknessUserEdited = new List<bool>(geometry.SolidThicknessUserEdited);
            ReferenceUnit = geometry.ReferenceUnit;

        }

        #region Properties

        /// <summary>
        /// Third local axis; InpString takes its own v3 argument instead of reading this property.
        /// </summary>
        public CcVector3d LocalAxisZ
        {
            get => _localAxisZ;
            set => SetProperty(ref _localAxisZ, value);
        }

        public AxisDefinition LocalAxisXDefinition { get; set; }

        public CcVector3d LocalAxisX
        {
            get => _localAxisX;
            set => SetProperty(ref _localAxisX, value);
        }

        /// <summary>
        /// Target total thickness in default units; UpdateLayers reads it to share out thickness
        /// and then resets it to the sum of the layers.
        /// </summary>
        public double ReferenceThickness
        {
            get => _referenceThickness;
            set => SetProperty(ref _referenceThickness, value);
        }

        /// <summary>
        /// User edit flag for solid thickness
        /// </summary>
        public List<bool> SolidThicknessUserEdited { get; set; }

        /// <summary>
        /// Additional shear reduction factor XY plane
        /// </summary>
        public bool ReduceTau_XY { get; set; } = false;

        /// <summary>
        /// Additional shear reduction factor XZ and YZ plane
        /// </summary>
        public bool ReduceTau_XZ_YZ { get; set; } = false;

        /// <summary>
        /// Solid layer number
        /// </summary>
        public int SolidThicknessNumber => SolidThickness.Count();

        /// <summary>
        /// String presentation of Reference unit
        /// </summary>
        public string ReferenceUnit { get; set; }

        #endregion

        #region Constructor helpers

        /// <summary>
        /// Set default properties values
        /// </summary>
        protected override void SetDefault()
        {
            // Fills properties from the shell default-value table in ElementGeometryConstants.
            AtenaStudio.Common.PropertiesExtensions.SetDefaultValues(this, ElementGeometryConstants.DefaultValuesShell);
        }

        /// <summary>
        /// Set rules  
        /// </summary>
        protected override void SetRules()
        {
            // Base rules are set first, and the shell rules are appended after them.
            base.SetRules();

            _rules.Append(ElementGeometryConstants.RulesShell);
        }

        /// <summary>
        /// Set labels
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();

            // Keys are property names, so a renamed property needs its key changed here too.
            _propertyLabels["ReferenceThickness"] = "Shell thicknes";
            _propertyLabels["SolidThicknessNumber"] = "Shell number of rows";
            _propertyLabels["LocalAxisX"] = "Vector V1";
            _propertyLabels["LocalAxisZ"] = "Vector V3";
            _propertyLabels["ReinforcementLayers"] = "Reinforcement layers";
            // These two labels come from Geometry instead of literal strings.
            _propertyLabels["ReduceTau_XY"] = Geometry.ReduceTau_XY;
            _propertyLabels["ReduceTau_XZ_YZ"] = Geometry.ReduceTau_XZ_YZ;
        }

        #endregion

        #region Serialize

        /// <summary>
        /// Each value is written as its own element with a Value attribute, and DeserializeFrom
        /// finds them by name, so their order in the file does not matter.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            writer.WriteStartElement("ReferenceThickness");
            // Stored in default units but written in the user unit, e.g. 0.25 in default units is
            // written as 250 if ReferenceUnit converts to millimetres.
            writer.WriteAttributeString("Value", UnitsConverter.ConvertToUserUnits(ReferenceUnit, ReferenceThickness).ToInvariantString());
            writer.WriteEndElement();

            writer.WriteStartElement("ReferenceUnit");
            writer.WriteAttributeString("Value", ReferenceUnit);
            writer.WriteEndElement();

            writer.WriteStartElement("ReduceTau_XY");
            writer.WriteAttributeString("Value", ReduceTau_XY.ToString());
            writer.WriteEndElement();
            writer.WriteStartElement("ReduceTau_XZ_YZ");
            writer.WriteAttributeString("Value", ReduceTau_XZ_YZ.ToString());
            writer.WriteEndElement();

            // Vectors are written as three comma-separated components, and reading them back
            // requires exactly three.
            writer.WriteStartElement("LocalAxisZ");
            writer.WriteAttributeString("Value", new double[] { LocalAxisZ[0], LocalAxisZ[1], LocalAxisZ[2] }.ToStringSeparatedByComma(null, null, true));
            writer.WriteEndElement();

            writer.WriteStartElement("LocalAxisXDefinition");
            writer.WriteAttributeString("Value", LocalAxisXDefinition.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("LocalAxisX");
            writer.WriteAttributeString("Value", new double[] { LocalAxisX[0], LocalAxisX[1], LocalAxisX[2] }.ToStringSeparatedByComma(null, null, true));
            writer.WriteEndElement();

            // Layers (solid and reinforcement)
            SerializeLayers(writer);
        }

        /// <summary>
        /// Writes a SolidLayers element with thicknesses and material ids, then a
        /// ReinforcementLayers element with one child per reinforcement layer.
        /// </summary>
        protected void SerializeLayers(XmlWriter writer)
        {
            writer.WriteStartElement("SolidLayers");

            List<string> strList = new List<string>();
            writer.WriteStartElement("SolidThickness");
            // Each entry is the thickness in user units with 15 significant digits, a hyphen and
            // the edit flag, e.g. 100 and edited gives "100-1". SolidThicknessUserEdited must have
            // at least as many entries as SolidThickness.
            for (int i = 0; i < SolidThickness.Count(); i++)
            {
                string value = UnitsConverter.ConvertToUserUnits(ReferenceUnit, SolidThickness[i]).ToInvariantString("G15");
                strList.Add($"{value}-{(SolidThicknessUserEdited[i] ? "1" : "0")}");
            }
            // Entries are joined by commas; the unit goes in its own attribute.
            writer.WriteAttributeString("Value", strList.ToArray().ToStringSeparatedByComma(null, null, false));
            writer.WriteAttributeString("Unit", ReferenceUnit.ToString());
            writer.WriteEndElement();

            writer.WriteStartElement("SolidMaterialIds");
            // Material ids are written in solid layer order, matching the thickness entries by
            // position.
            writer.WriteAttributeString("Value", SolidMaterialIds.ToArray().ToStringSeparatedByComma(null, null, true));
            writer.WriteEndElement();
            writer.WriteEndElement(); // SolidLayers

            // Every reinforcement layer is written, enabled or not.
            writer.WriteStartElement("ReinforcementLayers");

            foreach (var r in ReinforcementLayers)
                r.Serialize(writer);
            writer.WriteEndElement(); // ReinforcementLayers
        }
        #endregion

        #region Deserialize
        /// <summary>
        /// ReferenceUnit is read first because the thickness values below are converted from that
        /// unit. Values missing from the element leave their properties unchanged.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            string tempString;
            if (SerializeHelper.TryLoadProperty(element, "ReferenceUnit", "Value", out tempString))
            {
                ReferenceUnit = tempString;
            }

            double tempDouble;
            // Converts from the stored user unit back to default units, reversing the conversion
            // in Serialize.
            if (SerializeHelper.TryLoadProperty(element, "ReferenceThickness", "Value", out tempDouble))
            {
                ReferenceThickness = UnitsConverter.ConvertToDefaultUnits(ReferenceUnit, tempDouble);
            }

            bool tempBool;
            if (SerializeHelper.TryLoadProperty(element, "ReduceTau_XY", "Value", out tempBool))
            {
                ReduceTau_XY = tempBool;
            }
            if (SerializeHelper.TryLoadProperty(element, "ReduceTau_XZ_YZ", "Value", out tempBool))
            {
                ReduceTau_XZ_YZ = tempBool;
            }

            double[] doubleArray;
            // An array of a length other than three raises a message and keeps the current vector.
            if (SerializeHelper.TryLoadArrayAttribProperty(element, "LocalAxisZ", "Value", out doubleArray))
            {
                if (doubleArray.Length == 3)
                {
                    LocalAxisZ = new CcVector3d(doubleArray[0], doubleArray[1], doubleArray[2]);
                }
                else
                {
                    RegularMessages.ErrorWrongNumberOfValues(doubleArray.Length, 3, MessageDisplayType.MLCenter);
                }
            }
            AxisDefinition tempAxisDef;
            if (SerializeHelper.TryLoadProperty(element, "LocalAxisXDefinition", "Value", out tempAxisDef))
            {
                LocalAxisXDefinition = tempAxisDef;
            }
            if (SerializeHelper.TryLoadArrayAttribProperty(element, "LocalAxisX", "Value", out doubleArray))
            {
                if (doubleArray.Length == 3)
                {
                    LocalAxisX = new CcVector3d(doubleArray[0], doubleArray[1], doubleArray[2]);
                }
                else
                {
                    RegularMessages.ErrorWrongNumberOfValues(doubleArray.Length, 3, MessageDisplayType.MLCenter);
                }
            }

            // Layers (solid and reinforcement)
            DeserializeSolidLayersFrom(element);
            // Reinforcement layers read here are appended to those already present, not
            // substituted for them.
            DeserializeReinforcementLayersFrom(element);
        }

        /// <summary>
        /// Rebuilds the solid layer lists from the "value-flag" entries written by SerializeLayers.
        /// </summary>
        protected void DeserializeSolidLayersFrom(XElement element)
        {
            XElement solidLayers = element.Element("SolidLayers");
            // When SolidLayers or SolidThickness is absent, the method returns with no message and
            // the current lists are kept.
            if (solidLayers == null)
                return;

            XElement solidThickness = solidLayers.Element("SolidThickness");
            if (solidThickness == null)
                return;

            XAttribute valueAttrib = solidThickness.Attribute("Value");
            // A missing or unparsable Value attribute reports an error and returns before the
            // lists are cleared, so the existing layers survive.
            if (valueAttrib == null || !ParserHelper.TryParseArraySeparatedByComma(valueAttrib.Value, out string[] stringArray, MessageDisplayType.MLCenter))
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("Value", solidThickness.Name.LocalName, MessageDisplayType.MLCenter);
                return;
            }

            // Both lists are cleared and refilled together so their indexes stay aligned.
            SolidThickness.Clear();
            SolidThicknessUserEdited.Clear();
            foreach (var item in stringArray)
            {
                // "100-1" splits into "100" and "1". An entry whose thickness or flag fails to
                // parse is skipped in both lists at once.
                var strParams = item.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                if (ParserHelper.TryParse(strParams[0], out double t) && ParserHelper.TryParse(strParams[1], out bool isEdited))
                {
                    SolidThickness.Add(UnitsConverter.ConvertToDefaultUnits(ReferenceUnit, t));
                    SolidThicknessUserEdited.Add(isEdited);
                }
            }

            // Material ids are replaced only when the attribute loads; otherwise the earlier list
            // stays.
            if (SerializeHelper.TryLoadArrayAttribProperty(solidLayers, "SolidMaterialIds", "Value", out int[] materialIdArray))
            {
                SolidMaterialIds = new List<int>(materialIdArray);
            }
        }

        /// <summary>
        /// Each child named by ShellReinfLayer's serialize name becomes a new layer owned by this
        /// geometry.
        /// </summary>
        protected void DeserializeReinforcementLayersFrom(XElement element)
        {
            XElement reinforcementLayers = element.Element("ReinforcementLayers");
            // The child element name comes from the SerializeName attribute on ShellReinfLayer, so
            // it matches what ShellReinfLayer.Serialize writes.
            SerializeNameAttribute name = typeof(ShellReinfLayer).GetAttribute<SerializeNameAttribute>(true);
            IEnumerable<XElement> reinfLayers = reinforcementLayers.Elements(name.Name);
            if (reinfLayers != null)
            {
                foreach (XElement layer in reinfLayers)
                {
                    // The new layer is created with this geometry as its owner before it reads its
                    // own values.
                    ShellReinfLayer newLayer = new ShellReinfLayer(this);
                    newLayer.DeserializeFrom(layer);
                    ReinforcementLayers.Add(newLayer);
                }
            }
        }
        #endregion

        #region Convert to Inp
        /// <summary>
        /// Writes one CCSmearedReinf material block per enabled reinforcement layer, to go before
        /// the geometry block; the id argument is the geometry id that InpString later gets as
        /// geometryId.
        /// </summary>
        public override string InpStringBefore(int id)
        {
            StringBuilder inpString = new StringBuilder();
            string format = ProjectSettings.Instance.InpValuesFormat;
            int matPostfix = 1;
            // matPostfix counts only enabled layers, which is how InpString counts them too.
            foreach (ShellReinfLayer layer in ReinforcementLayers.Where(l => l.Enabled))
            {
                // The steel material's one-dimensional inp id, used below to name its
                // stress-strain function.
                int rebarMatId = layer.Material.GetInpId(IdealisationType.ONE_D);
                string name = $"R{layer.Id}";

                // The material id is 1000 times the geometry id plus the 1-based position of the
                // layer, so each shell geometry writes its own. InpString builds the same id, so
                // both loops must walk ReinforcementLayers in the same order. Example: the second
                // layer of geometry 3001 gets 3001002.
                inpString.FormatInvariantAppendLine("\nMATERIAL ID {0} NAME \"{1}\" TYPE \"CCSmearedReinf\"", 1000 * id + matPostfix, name);

                // Parameters are looked up by name, and any that are missing are left out of the
                // block.
                if (layer.Material.Parameters.TryGetValue("Young's modulus", out var tempPar))
                {
                    inpString.FormatInvariantAppendLine($"   E {{0:{format}}}", (tempPar as RealTemplateParameter<Material>).GetValueInInpUnit());
                }
                if (layer.Material.Parameters.TryGetValue("Rho density", out tempPar))
                {
                    inpString.FormatInvariantAppendLine($"   RHO {{0:{format}}}", (tempPar as RealTemplateParameter<Material>).GetValueInInpUnit());
                }
                if (layer.Material.Parameters.TryGetValue("Thermal expansion", out tempPar))
                {
                    inpString.FormatInvariantAppendLine($"   ALPHA {{0:{format}}}", (tempPar as RealTemplateParameter<Material>).GetValueInInpUnit());
                }

                // The reinforcement ratio is always written as 1.
                inpString.FormatInvariantAppendLine("   RATIO 1");
                if (layer.Material.Parameters.TryGetValue("Active in compresion", out tempPar))
                {
                    inpString.FormatInvariantAppendLine("   COMPRESSION {0}", (tempPar as BoolTemplateParameter<Material>).Value ? "1" : "0");
                }
                // The steel's stress-strain law, which its 1D material block writes under 10000
                // times that inp id plus 1; every layer of the same steel names the same one.
                inpString.FormatInvariantAppendLine("   FUNCTION {0}", 10000 * rebarMatId + 1);
                // The layer direction vector is written with invariant formatting.
                inpString.FormatInvariantAppendLine("   DIRECTION {0} {1} {2}", layer.Vector.X, layer.Vector.Y, layer.Vector.Z);
                matPostfix++;
            }
            return inpString.ToString();
        }
        /// <summary>
        /// Writes the LayeredShell geometry block: numbered solid layers, enabled reinforcement
        /// layers, thickness lines and the reference vectors. paramsSwitch means reversed depth for
        /// 2D shells and a named top-node selection for 3D shells.
        /// </summary>
        public string InpString(int geometryId, ref CcVector3d v1, ref CcVector3d v3, bool paramsSwitch, string selectionName)
        {
            // Starts from the base geometry text and appends the shell-specific lines after it.
            StringBuilder inpString = new StringBuilder(base.InpString(geometryId));
            string format = ProjectSettings.Instance.InpValuesFormat;
            inpString.AppendLine(" TYPE \"LayeredShell\"");

            // Solid layers
            inpString.AppendLine("   SOLID");
            int layerId = 1;
            foreach (var t in SolidThickness)
            {
                // The material for layer n is found through SolidMaterialIds[n-1], so the id list
                // must have an entry for every thickness, and the material is written with the inp
                // id for this element type's idealisation.
                int matId = DataCenter.Instance.Materials.Where(m => m.Id == SolidMaterialIds[layerId - 1]).FirstOrDefault().GetInpId(this.ElementType.Geometry.Idealisation);
                // Single-digit layer numbers get an extra space so the columns line up, e.g.
                // "LAYER 9 " and "LAYER 10".
                string space1 = layerId < 10 ? " " : "";
                inpString.FormatInvariantAppendLine($"      LAYER {{0}}{{1}} MATERIAL {{2}} THICKNESS {{3:{format}}}", layerId, space1, matId, UnitsConverter.ConvertToInp("LENGHT", t));
                layerId++;
            }

            // Reinforcement layers
            // Only enabled layers are written, as validation and drawing take them.
            var layers = ReinforcementLayers.Where(l => l.Enabled).ToList();
            // The REINFORCEMENT section is written only when at least one layer is enabled.
            if (layers.Count > 0)
            {
                inpString.AppendLine("   REINFORCEMENT");

                // Conver to inp and find max lenght of strings for layers
                int lenA = 0, lenP = 0, lenD = 0;
                // The first pass finds the widest area, position and diameter strings so the
                // second pass can pad every column to that width.
                foreach (ShellReinfLayer r in layers)
                {
                    int tempLen = UnitsConverter.ConvertToInp("AREA", r.CrossSectionArea).ToString(format).Length;
                    lenA = tempLen > lenA ? tempLen : lenA;

                    tempLen = UnitsConverter.ConvertToInp("LENGHT", r.Position(_referenceThickness)).ToString(format).Length;
                    lenP = tempLen > lenP ? tempLen : lenP;

                    tempLen = UnitsConverter.ConvertToInp("LENGHT", r.Diameter).ToString(format).Length;
                    lenD = tempLen > lenD ? tempLen : lenD;
                }
                layerId = 1;
                int matPostfix = 1;
                foreach (ShellReinfLayer r in layers)
                {
                    // Same id formula as InpStringBefore, e.g. with geometryId 12 the first
                    // enabled layer uses material 12001.
                    int matId = 1000 * geometryId + matPostfix;
                    string areaStr = UnitsConverter.ConvertToInp("AREA", r.CrossSectionArea).ToInvariantString(format).PadRight(lenA);
                    string posStr = UnitsConverter.ConvertToInp("LENGHT", r.Position(_referenceThickness)).ToInvariantString(format).PadRight(lenP);
                    string diamStr = UnitsConverter.ConvertToInp("LENGHT", r.Diameter).ToInvariantString(format).PadRight(lenD);

                    string space1 = layerId < 10 ? " " : "";
                    inpString.FormatInvariantAppendLine($"      LAYER {layerId}{space1} MATERIAL {matId} THICKNESS {areaStr} POSITION  {posStr} DIAMETER {diamStr}");
                    layerId++;
                    // A layer on both faces writes a second line with the position negated and the
                    // same material, taking the next layer number. For example, a two-sided first
                    // layer becomes layers 1 and 2 at +p and -p, and the next enabled layer
                    // becomes layer 3.
                    if (r.Location == ReinforcementLocation.Both)
                    {
                        space1 = layerId < 10 ? " " : "";
                        inpString.FormatInvariantAppendLine($"      LAYER {layerId}{space1} MATERIAL {matId} THICKNESS {areaStr} POSITION -{posStr} DIAMETER {diamStr}");
                        layerId++;
                    }
                    matPostfix++;
                }
            }

            // Thickness
            if (this is GeometryShell2D)
            {
                // 2D shells get a thickness equation equal to the sum of the solid layers.
                // REF_THICK below also uses that sum, not ReferenceThickness.
                inpString.FormatInvariantAppendLine("   THICKNESS_EQN \"{0}\"", UnitsConverter.ConvertToInp("LENGHT", SolidThickness.Sum()));
            }

            // Vector V1
            inpString.FormatInvariantAppendLine("   REF_V1_VECTOR {0} {1} {2}", v1.X, v1.Y, v1.Z);

            // Vector V3
            if (this is GeometryShell2D)
            {
                // For 2D shells the switch only adds REVERSE_DEPTH; v3 is not written.
                if (paramsSwitch)
                    inpString.AppendLine($"   REVERSE_DEPTH");
            }
            else if (this is GeometryShell3D)
            {
                // For 3D shells, depth comes either from the named top-node selection or from
                // detection along v3.
                if (paramsSwitch)
                    inpString.FormatAppendLine("   TOP_NODES_SELECTION \"{0}\"", selectionName);
                else
                    inpString.FormatInvariantAppendLine("   DETECT_DEPTH DETECT_VECTOR {0} {1} {2}", v3.X, v3.Y, v3.Z);
            }

            // Reference Thickness
            inpString.FormatInvariantAppendLine("   REF_THICK {0}", UnitsConverter.ConvertToInp("LENGHT", SolidThickness.Sum()));
            // The semicolon ends the geometry block.
            inpString.AppendLine("   ;");
            return inpString.ToString();
        }
        #endregion
        #region Get/Set

        /// <summary>
        /// Makes the solid layer count equal solidThicknessNumber, then gives each unedited layer
        /// an equal share of whatever ReferenceThickness the edited layers leave over.
        /// SolidMaterialIds is not resized here; FillRasterByMaterial builds it to the layer count.
        /// </summary>
        public void UpdateLayers(int solidThicknessNumber)
        {
            // New layers are added with thickness 0 and marked unedited so the sharing step below
            // gives them a thickness.
            int diffNum = solidThicknessNumber - SolidThickness.Count();
            if (diffNum > 0)
            {
                for (int i = 0; i < diffNum; i++)
                {
                    SolidThickness.Add(0);
                    SolidThicknessUserEdited.Add(false);
                }
            }
            else if (diffNum < 0)
            {
                // Removes from the end, e.g. going from 5 to 3 layers removes index 4 and then
                // index 3.
                int lastIndex = SolidThickness.Count() - 1;
                for (int i = 0; i > diffNum; i--)
                {
                    SolidThickness.RemoveAt(lastIndex + i);
                    SolidThicknessUserEdited.RemoveAt(lastIndex + i);
                }
            }

            // The edited thicknesses are summed with rounding to 15 decimals to limit
            // floating-point drift.
            int notEditedCount = 0;
            double usedSum = 0;
            for (int i = 0; i < solidThicknessNumber; i++)
            {
                if (SolidThicknessUserEdited[i])
                {
                    usedSum += SolidThickness[i];
                    usedSum = Math.Round(usedSum, 15);
                }
                else notEditedCount++;
            }
            // Example: ReferenceThickness 0.3 with one edited layer of 0.1 and two unedited layers
            // gives 0.1 each. When every layer is edited, the count is 0 and the result is
            // infinite or NaN, but no unedited layer exists to receive it.
            double newThickness1 = (ReferenceThickness - usedSum) / notEditedCount;
            newThickness1 = Math.Round(newThickness1, 15);
            // When the edited layers already use up the reference thickness, the share is zero or
            // negative and the unedited layers keep their old values.
            if (newThickness1 > 1E-10)
            {
                for (int i = 0; i < solidThicknessNumber; i++)
                {
                    if (!SolidThicknessUserEdited[i])
                        SolidThickness[i] = newThickness1;
                }
            }

            // ReferenceThickness is reset to the actual total, so edited layers that exceed it
            // make it grow.
            ReferenceThickness = SolidThickness.Sum();
        }

        /// <summary>
        /// Collects the distinct materials used by the solid layers and the reinforcement layers,
        /// looked up in the DataCenter material list.
        /// </summary>
        public List<Material> GetAllMaterials()
        {
            List<Material> materials = new List<Material>();
            // Ids of 0 or less are skipped, and a failed lookup adds nothing from that group.
            if (FindHelper.TryFindEntities<Material>(SolidMaterialIds.Where(id => id > 0).Distinct().ToArray(), DataCenter.Instance.Materials, out List<Material> materials1, MessageDisplayType.MLCenter))
            {
                materials.AddRange(materials1);
            }
            if (FindHelper.TryFindEntities<Material>(ReinforcementLayers.Where(r => r.Material != null).Select(r => r.Material.Id).Distinct().ToArray(), DataCenter.Instance.Materials, out List<Material> materials2, MessageDisplayType.MLCenter))
            {
                materials.AddRange(materials2);
            }
            // Distinct drops a material that appears in both groups, according to Material
            // equality.
            return materials.Distinct().ToList();
        }

        /// <summary>
        /// Replaces SolidMaterialIds with one entry per solid layer, all set to the given
        /// material's id.
        /// </summary>
        public void FillRasterByMaterial(Material material)
        {
            SolidMaterialIds = new List<int>();
            for (int i = 0; i < SolidThicknessNumber; i++)
            {
                SolidMaterialIds.Add(material.Id);
            }
        }
        #endregion

        #region Update
        /// <summary>
        /// Copies shell data into another geometry after the base copy; a target that is not a
        /// GeometryShell gets only the base properties.
        /// </summary>
        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
            // Reinforcement layers replace those already in the target geometry.
            if (elGeometry is GeometryShell)
            {
                GeometryShell g = elGeometry as GeometryShell;
                // Backing fields are written directly, so the SetProperty setters are not called
                // for these values.
                g._localAxisZ = _localAxisZ;
                g.LocalAxisXDefinition = LocalAxisXDefinition;
                g._localAxisX = _localAxisX;
                g._referenceThickness = _referenceThickness;
                g.SolidThickness = new List<double>(SolidThickness);
                g.SolidMaterialIds = new List<int>(SolidMaterialIds);
                g.ReduceTau_XY = ReduceTau_XY;
                g.ReduceTau_XZ_YZ = ReduceTau_XZ_YZ;
                // The target's reinforcement layers are cleared and refilled with copies of these,
                // so the two geometries do not share layer objects.
                g.ReinforcementLayers.Clear();
                foreach (var layer in ReinforcementLayers)
                {
                    g.ReinforcementLayers.Add(new ShellReinfLayer(layer));
                }
                g.SolidThicknessUserEdited = this.SolidThicknessUserEdited == null ? null : new List<bool>(this.SolidThicknessUserEdited);
                g.ReferenceUnit = this.ReferenceUnit;
            }
        }

        /// <summary>
        /// The base links first, then each reinforcement layer links its own references.
        /// </summary>
        public override void Link()
        {
            base.Link();
            foreach (var layer in ReinforcementLayers)
            {
                layer.Link();
            }
        }
        /// <summary>
        /// The base updates its link ids first, then each reinforcement layer updates its own.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            foreach (var layer in ReinforcementLayers)
            {
                layer.UpdateLinkIds();
            }
        }
        #endregion
    }
}
