/*
 * Builds a lookup table of building-element subtype enums and defines the abstract base for
 * building-element types. At construction the base reads the project's space type: 3D gives
 * beam-1D geometry and a solid target, any other space type gives shell-2D geometry and a surface
 * target. Construction then applies defaults, clones the matching sub-generator templates into
 * SubGenerators, and finally creates three generator parameters that look up those clones. Because
 * the parameters search SubGenerators, that order is required. Serialize writes the target type,
 * then each named sub-generator (beam geometries only), then the geometry. DeserializeFrom reads
 * these back and replaces the sub-generators by key.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public static class BESubtypes
    {
        /// <summary>
        /// Outer key is the enum type name, e.g. "BEWallSubtype". The inner dictionary maps each
        /// upper-cased member name to its integer value. The property stays null until
        /// CreateDictionary has run.
        /// </summary>
        public static Dictionary<string, Dictionary<string, int>> Subtypes { get; private set; }

        public static void CreateDictionary()
        {
            // Only the first call builds the table; once Subtypes is set, later calls do nothing.
            if (Subtypes == null)
            {
                // The table is filled in a local and published at the end, so Subtypes is never
                // seen half-filled if an AddItem call throws part way.
                Dictionary<string, Dictionary<string, int>> subtypes = new();

                AddItem(subtypes, typeof(BEBeamSubtype).Name, Enum.GetValues(typeof(BEBeamSubtype)));
                AddItem(subtypes, typeof(BEBearingSubtype).Name, Enum.GetValues(typeof(BEBearingSubtype)));
                AddItem(subtypes, typeof(BECaissonFoundationSubtype).Name, Enum.GetValues(typeof(BECaissonFoundationSubtype)));
                AddItem(subtypes, typeof(BEColumnSubtype).Name, Enum.GetValues(typeof(BEColumnSubtype)));
                AddItem(subtypes, typeof(BECourseSubtype).Name, Enum.GetValues(typeof(BECourseSubtype)));
                AddItem(subtypes, typeof(BECoveringSubtype).Name, Enum.GetValues(typeof(BECoveringSubtype)));
                AddItem(subtypes, typeof(BECurtainWallSubtype).Name, Enum.GetValues(typeof(BECurtainWallSubtype)));
                AddItem(subtypes, typeof(BEDoorSubtype).Name, Enum.GetValues(typeof(BEDoorSubtype)));
                AddItem(subtypes, typeof(BEFootingSubtype).Name, Enum.GetValues(typeof(BEFootingSubtype)));
                AddItem(subtypes, typeof(BEChimneySubtype).Name, Enum.GetValues(typeof(BEChimneySubtype)));
                AddItem(subtypes, typeof(BEKerbSubtype).Name, Enum.GetValues(typeof(BEKerbSubtype)));
                AddItem(subtypes, typeof(BEMemberSubtype).Name, Enum.GetValues(typeof(BEMemberSubtype)));
                AddItem(subtypes, typeof(BEMooringDeviceSubtype).Name, Enum.GetValues(typeof(BEMooringDeviceSubtype)));
                AddItem(subtypes, typeof(BENavigationElementSubtype).Name, Enum.GetValues(typeof(BENavigationElementSubtype)));
                AddItem(subtypes, typeof(BEPavementSubtype).Name, Enum.GetValues(typeof(BEPavementSubtype)));
                AddItem(subtypes, typeof(BEPileSubtype).Name, Enum.GetValues(typeof(BEPileSubtype)));
                AddItem(subtypes, typeof(BEPlateSubtype).Name, Enum.GetValues(typeof(BEPlateSubtype)));
                AddItem(subtypes, typeof(BEProxySubtype).Name, Enum.GetValues(typeof(BEProxySubtype)));
                AddItem(subtypes, typeof(BERailingSubtype).Name, Enum.GetValues(typeof(BERailingSubtype)));
                AddItem(subtypes, typeof(BERailSubtype).Name, Enum.GetValues(typeof(BERailSubtype)));
                AddItem(subtypes, typeof(BERampFlightSubtype).Name, Enum.GetValues(typeof(BERampFlightSubtype)));
                AddItem(subtypes, typeof(BERampSubtype).Name, Enum.GetValues(typeof(BERampSubtype)));
                AddItem(subtypes, typeof(BERoofSubtype).Name, Enum.GetValues(typeof(BERoofSubtype)));
                AddItem(subtypes, typeof(BEShadingDeviceSubtype).Name, Enum.GetValues(typeof(BEShadingDeviceSubtype)));
                AddItem(subtypes, typeof(BESlabSubtype).Name, Enum.GetValues(typeof(BESlabSubtype)));
                AddItem(subtypes, typeof(BEStairFlightSubtype).Name, Enum.GetValues(typeof(BEStairFlightSubtype)));
                AddItem(subtypes, typeof(BEStairSubtype).Name, Enum.GetValues(typeof(BEStairSubtype)));
                AddItem(subtypes, typeof(BETrackElementSubtype).Name, Enum.GetValues(typeof(BETrackElementSubtype)));
                AddItem(subtypes, typeof(BEWallSubtype).Name, Enum.GetValues(typeof(BEWallSubtype)));
                AddItem(subtypes, typeof(BEWindowSubtype).Name, Enum.GetValues(typeof(BEWindowSubtype)));

                Subtypes = subtypes;
            }
        }
        
        /// <summary>
        /// For each enum value, the key is its upper-cased ToString and the value is its integer
        /// cast. For example, a member named Shear with value 2 becomes "SHEAR" → 2. The unboxing
        /// cast needs an int-backed enum, otherwise it throws InvalidCastException.
        /// </summary>
        static void AddItem(Dictionary<string, Dictionary<string, int>> dict, string name, Array values)
        {
            Dictionary<string, int> newDict = new ();
            foreach (object item in values)
            {
                // Add throws ArgumentException on a repeated key. That happens with two members
                // whose names differ only by case, or with two members sharing a value, since
                // ToString gives both the same name.
                newDict.Add(item.ToString().ToUpper(), (int)item);
            }
            // Throws if the same enum type name is registered twice.
            dict.Add(name, newDict);
        }
    }

    [ClassDisplayString("Building element type")]
    public abstract class BEType : ElementType
    {
        /// <summary>
        /// Set once by either constructor and exposed read-only through BEMainType.
        /// </summary>
        protected BEMainType _beMainType;

        /// <summary>
        /// The base ElementType receives its geometry type from the space type before this body
        /// runs, and TargetGmType below follows the same test.
        /// </summary>
        protected BEType(BEMainType mainType, string name = null)
            : base(ElementMainType.BEType, PreProject.Instance.SpaceType == SpaceType.Atena3D ? ElementGeometryType.GeometryBeam1D : ElementGeometryType.GeometryShell2D)
        {
            _beMainType = mainType;
            _name = name;
            TargetGmType = PreProject.Instance.SpaceType == SpaceType.Atena3D ? GmObjectType.Solid : GmObjectType.Surface;
            // SetDefault is virtual, so an override in a derived type runs here, before that
            // derived constructor's own body.
            SetDefault();

            // Sub-generators must be cloned first, because setupGenerateParameters looks them up
            // by sub-name.
            setupSubGenerators();

            setupGenerateParameters();
        }

        /// <summary>
        /// The clone shares the main type. Each generator parameter is cloned with this new
        /// instance as its owner, so it does not point back at the source type.
        /// </summary>
        protected BEType(BEType type, CloneTypes cloneType)
            : base(type, cloneType)
        {
            _beMainType = type._beMainType;

            GenerateShapeCoordsParameter = type.GenerateShapeCoordsParameter.Clone(type.GenerateShapeCoordsParameter.Name, this, null) as GeneratorTemplateParameter<ElementType>;
            GenerateRebarCoordsParameter = type.GenerateRebarCoordsParameter.Clone(type.GenerateRebarCoordsParameter.Name, this, null) as GeneratorTemplateParameter<ElementType>;
            GenerateShapeRasterParameter = type.GenerateShapeRasterParameter.Clone(type.GenerateShapeRasterParameter.Name, this, null) as GeneratorTemplateParameter<ElementType>;
        }

        public override string Prototype => "CcBEType";

        public BEMainType BEMainType => _beMainType;

        /// <summary>
        /// With beam or shell geometry, every material from the geometry must be valid. Other
        /// geometries fall back to the single Material, which must be non-null and valid.
        /// </summary>
        public override bool ValidMaterials
        {
            get
            {
                if (Geometry is GeometryBeam)
                {
                    // All returns true for an empty sequence, so a beam with no materials counts
                    // as valid.
                    return (Geometry as GeometryBeam).GetAllMaterials().All(m => m.IsValid);
                }

                if (Geometry is GeometryShell)
                {
                    return (Geometry as GeometryShell).GetAllMaterials().All(m => m.IsValid);
                }

                return Material is {IsValid: true};
            }
        }

        public GeneratorTemplateParameter<ElementType> GenerateShapeCoordsParameter { get; private set; }

        public GeneratorTemplateParameter<ElementType> GenerateShapeRasterParameter { get; private set; }

        public GeneratorTemplateParameter<ElementType> GenerateRebarCoordsParameter { get; private set; }

        /// <summary>
        /// These three sub-names select which templates get cloned and which parameter each clone
        /// feeds.
        /// </summary>
        public string GenerateShapeRasterSubName => "FiberRaster";
        public string GenerateShapeCoordsSubName => "FiberCoords";
        public string GenerateRebarCoordsSubName => "RebarCoords";

        protected override void SetRules()
        {
            base.SetRules();
            // BE rules are appended after the rules from the base class.
            _rules.Append(BETypeConstants.Rules);
        }

        protected override void SetDefault()
        {
            base.SetDefault();

            // Default values are applied first; the geometry set by the base is then replaced with
            // a 2D or 3D container owned by this type.
            this.SetDefaultValues(BETypeConstants.DefaultValues);
            
            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
            {
                Geometry = new Geometry3D(this);
            }
            else
            {
                Geometry = new Geometry2D(this);
            }
        }

        public override string CmdString()
        {
            return $"Be type {Id}";
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            base.CopyPropertiesTo(elType, stamp);

            // Target type is copied through the field only when the destination is also a BEType;
            // other element types get just the base properties.
            if (elType is BEType)
            {
                (elType as BEType)._targetGmType = TargetGmType;
            }
        }

        private void setupSubGenerators()
        {
            // Picks every element-type sub-generator template whose SubName matches one of the
            // three names.
            var innerSubgenerators = TemplatesManager.ElementTypeSubGeneratorTemplates.Values.Where(sg =>
                sg.SubName == GenerateShapeRasterSubName ||
                sg.SubName == GenerateShapeCoordsSubName ||
                sg.SubName == GenerateRebarCoordsSubName);

            foreach (var innerSubGenerator in innerSubgenerators)
            {
                // The key joins the prototype "CcBEType" with the template name. The indexer
                // assignment lets a later template with the same key overwrite an earlier one.
                string subKey = TemplatesManager.GetGenOrSubGenKey(Prototype, innerSubGenerator.Name);
                // Cloned with this as owner, so each element type edits its own copy and not the
                // shared template.
                SubGenerators[subKey] = innerSubGenerator.Clone(this);
            }
        }

        private void setupGenerateParameters()
        {
            // If no clone has this sub-name, GeneratorName is left as the constructor set it, and
            // Serialize then skips the element whenever that name is null or empty.
            GenerateShapeRasterParameter = new("Generate shape", "Generate shape", this, null, generatorSubName: GenerateShapeRasterSubName);
            // If several clones share a sub-name, the first in dictionary enumeration order
            // becomes the default.
            var defaultSc =
                SubGenerators.Values.FirstOrDefault(s => s.SubName == GenerateShapeRasterSubName);
            if (defaultSc != null)
            {
                GenerateShapeRasterParameter.GeneratorName = defaultSc.Name;
                defaultSc.ConnectLinkParametersWithItems();
            }

            GenerateShapeCoordsParameter = new("Generate fibers", "Generate fibers", this, null, generatorSubName: GenerateShapeCoordsSubName);
            var defaultFrc =
                SubGenerators.Values.FirstOrDefault(s => s.SubName == GenerateShapeCoordsSubName);
            if (defaultFrc != null)
            {
                GenerateShapeCoordsParameter.GeneratorName = defaultFrc.Name;
                defaultFrc.ConnectLinkParametersWithItems();
            }

            GenerateRebarCoordsParameter = new("Generate rebars", "Generate rebars", this, null, generatorSubName: GenerateRebarCoordsSubName);
            var defaultRcc =
                SubGenerators.Values.FirstOrDefault(s => s.SubName == GenerateRebarCoordsSubName);
            if (defaultRcc != null)
            {
                GenerateRebarCoordsParameter.GeneratorName = defaultRcc.Name;
                defaultRcc.ConnectLinkParametersWithItems();
            }
        }

        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            writer.WriteAttributeString("TargetGmType", TargetGmType.ToString());

            // Only beam geometries (1D or 3D) write sub-generator elements; shell and other
            // geometries write just the geometry.
            if (Geometry.GeometryType == ElementGeometryType.GeometryBeam1D || Geometry.GeometryType == ElementGeometryType.GeometryBeam3D)
            {
                foreach (var tpl in new Tuple<GeneratorTemplateParameter<ElementType>, string>[]
                         {
                             new (GenerateShapeRasterParameter, "ShapeRasterGenerator"),
                             new (GenerateShapeCoordsParameter, "ShapeCoordsGenerator"),
                             new (GenerateRebarCoordsParameter, "RebarCoordsGenerator")
                         })
                {
                    // A parameter with no generator name produces no element.
                    if (!string.IsNullOrEmpty(tpl.Item1.GeneratorName))
                    {
                        writer.WriteStartElement(tpl.Item2);
                        string key = TemplatesManager.GetGenOrSubGenKey(Prototype, tpl.Item1.GeneratorName);
                        // The indexer throws KeyNotFoundException if GeneratorName has no matching
                        // entry in SubGenerators.
                        SubGenerators[key].Serialize(writer);
                        writer.WriteEndElement();
                    }
                }
            }

            // Geometry is written after the sub-generator elements, whatever the geometry type.
            Geometry.Serialize(writer);
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            var attr = element.Attribute("TargetGmType");
            // A missing or unparseable attribute leaves the target type chosen by the constructor.
            if(attr!=null && ParserHelper.TryParse<GmObjectType>(attr.Value, out var targetGm))
            {
                _targetGmType = targetGm;
            }

            attr = element.Attribute("SubtypeInt");
            if (attr != null)
            {
                // The explicit XAttribute-to-int conversion throws FormatException when the value
                // is not an integer.
                BETypeHelper.SetBeSubtype(this, (int)attr);
            }

            // Unlike Serialize, this loop runs for any geometry type; an absent element leaves
            // that parameter's default generator in place.
            foreach (var tpl in new Tuple<GeneratorTemplateParameter<ElementType>, string>[]
                     {
                         new (GenerateShapeRasterParameter, "ShapeRasterGenerator"),
                         new (GenerateShapeCoordsParameter, "ShapeCoordsGenerator"),
                         new (GenerateRebarCoordsParameter, "RebarCoordsGenerator")
                     })
            {
                var subGenXml =element.Element(tpl.Item2);
                if (subGenXml != null)
                {
                    attr = subGenXml.Attribute("Name");
                    if (attr != null)
                    {
                        string genName = attr.Value;
                        string subKey = TemplatesManager.GetGenOrSubGenKey(Prototype, genName);
                        // The parameter name is set only when an entry exists under its key, which
                        // can hold the cloned default sub-generator rather than the saved one.
                        var subGen = TemplateGenerator<ElementType>.DeserializeFromProject(subGenXml, this);
						// A null result keeps whatever entry is already stored under the key.
						if(subGen != null)
                        {
							SubGenerators[subKey] = subGen;
						}
                        if (SubGenerators.ContainsKey(subKey))
                            tpl.Item1.GeneratorName = genName;
                    }
                }
            }
        }
    }
}
