/*
 * Describes a mesh of reinforcing wires on cable geometry: the nominal wire diameter, a
 * cross-section area, a bar surface, a mesh subtype, and a bar spacing and cross-section area
 * (each with a unit string) for the local x and y axes. Saving writes one element named by the
 * class's SerializeName attribute, holding the base data followed by the geometry. Loading builds
 * a default instance and fills it through the inherited DeserializeFrom. Clones come from the copy
 * constructor, which copies the subtype and bar surface itself.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Reinforcing wire mesh element type.
    /// </summary>
    [SerializeName("ReinforcingMeshType")]
    [ClassDisplayString("Reinforcing mesh type")]
    public sealed class REMeshType : REType, ISerializableObject
    {
        #region Fields
        /// <summary>
        /// Backing value for NominalDiameter; Radius is derived from it on every read.
        /// </summary>
        private double _nominalDiameter;

        private double _crossSectionArea;
        private REBarSurface _barSurface;
        private REMeshSubtype _subtype;
        #endregion

        #region Ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="REType"/> class.
        /// </summary>
        public REMeshType()
            : base(REMainType.MeshType, ElementGeometryType.GeometryCable)
        { }

        /// <summary>
        /// The subtype is stored only after the base constructor has run, straight into the field
        /// and not through the Subtype setter.
        /// </summary>
        public REMeshType(REMeshSubtype subtype, string name = null)
            : base(REMainType.MeshType, ElementGeometryType.GeometryCable, name)
        {
            _subtype = subtype;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="REType"/> class.
        /// </summary>
        /// <param name="reMeshType">The mesh element type.</param>
        /// <param name="cloneType">Type of the clone.</param>
        public REMeshType(REMeshType reMeshType, CloneTypes cloneType) : base(reMeshType, cloneType)
        {
            // The subtype and bar surface are copied here; the rest comes through the base copy.
            _subtype=reMeshType._subtype;
            _barSurface = reMeshType._barSurface;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Local x axis reinforcement (bars) spacing.
        /// </summary>
        public double BarSpacingLocalX { get; set; }
        public string BarSpacingLocalXUnit { get; set; }

        public double CrossSectionAreaLocalX { get; set; }
        public string CrossSectionAreaLocalXUnit { get; set; }

        public double BarSpacingLocalY { get; set; }
        public string BarSpacingLocalYUnit { get; set; }

        public double CrossSectionAreaLocalY { get; set; }
        public string CrossSectionAreaLocalYUnit { get; set; }

        /// <summary>
        /// Gets or sets the profile diameter.
        /// </summary>
        public double NominalDiameter
        {
            get
            {
                return _nominalDiameter;
            }
            set
            {
                SetProperty(ref _nominalDiameter, value);
            }
        }

        public double Radius
        {
            // Has no stored value of its own: a nominal diameter of 8 gives a radius of 4.
            get { return _nominalDiameter / 2; }
        }
        
        public double CrossSectionArea
        {
            get
            {
                return _crossSectionArea;
            }
            set
            {
                SetProperty(ref _crossSectionArea, value);
            }
        }

        public REBarSurface BarSurface
        {
            get
            {
                return _barSurface;
            }
            set
            {
                SetProperty(ref _barSurface, value);
            }
        }

        public override bool ValidMaterials
        {
            get
            {
                // Needs both a ReinforcementMaterial and a material that reports IsValid. A null
                // Material fails the type test, so the result is false.
                return Material is ReinforcementMaterial && Material.IsValid;
            }
        }

        public REMeshSubtype Subtype
        {
            get
            {
                return _subtype;
            }

            set
            {
                SetProperty(ref _subtype, value);
            }
        }
        /// <summary>
        /// Gets int subtype of element type.
        /// </summary>
        public override int SubtypeInt
        {
            get
            {
                // Gives the numeric value of the subtype enum member.
                return (int)Subtype;
            }
        }
        /// <summary>
        /// Gets string subtype of element type.
        /// </summary>
        public override string SubtypeString
        {
            get
            {
                // Looks up the display string declared on the enum field whose name matches the
                // current subtype.
                return AttributeHelper.GetFieldDisplayString(_subtype.GetType(), _subtype.ToString());
            }
        }
        #endregion

        #region Methods (public)
        protected override void SetRules()
        {
            base.SetRules();
            // Mesh rules are added after the rules the base class collects.
            _rules.Append(RETypeConstants.RulesMesh);
        }
        protected override void SetDefault()
        {
            base.SetDefault();
            // Mesh default values are applied after the base defaults have been set.
            this.SetDefaultValues(RETypeConstants.DefaultValuesMesh);
        }
        public override void Serialize(XmlWriter writer)
        {
            // The class is sealed, so this always reads the attribute on REMeshType, and the
            // element is named ReinforcingMeshType.
            var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType());
            writer.WriteStartElement(attr.Name);
            base.Serialize(writer);
            // The geometry is written after the base data, inside the same wrapping element.
            Geometry.Serialize(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialize this type from element
        /// </summary>
        /// <param name="element">Element to deserialize</param>
        public static REMeshType DeserializeFromProject(XElement element)
        {          
            // The parameterless constructor leaves the subtype at its default value;
            // DeserializeFrom then loads the saved data over it.
            var reMeshType = new REMeshType();
            reMeshType.DeserializeFrom(element);
            return reMeshType;
        }

        public override ElementType CreateClone(CloneTypes type)
        {
            // The copy constructor copies the subtype and bar surface; the base copy supplies
            // everything else.
            return new REMeshType(this, type);
        }
        #endregion
    }
}
