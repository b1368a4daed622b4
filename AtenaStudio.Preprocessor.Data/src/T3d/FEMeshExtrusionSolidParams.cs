using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    /// <summary>
    /// Parameters for FE mesh extrusion solid creation.
    /// </summary>
    [SerializeName("FEMeshExtrusionSolidParams")]
    [ClassDisplayString("FE mesh extrusion parameters for solids")]
    public sealed class FEMeshExtrusionSolidParams : FEMeshExtrusionParams
    {
        #region Fields

        private FEMeshExtrusionDefinition _extrusionDefinition;
        private int _extrudeSurfaceId;
        private int _extrudeSurfaceNumber;
        private FEMeshWeakSimpleDefinition _extrudeWeakSimple;
        private FEMeshYesNoNotUsedDefinition _extrudeOctree;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for FEMeshExtrusionSolidParams.
        /// </summary>
        /// <param name="name">Name of the parameters.</param>
        public FEMeshExtrusionSolidParams(string name = null) : base(GmObjectType.Solid, name)
        {
        }

        /// <summary>
        /// Constructor for FEMeshExtrusionSolidParams which copy the existing parameter object.
        /// </summary>
        /// <param name="solidParams">Parameters of FE mesh extrusion solid.</param>
        /// <param name="cloneType">Type of a clone - copy objects.</param>
        public FEMeshExtrusionSolidParams(FEMeshExtrusionSolidParams solidParams, CloneTypes cloneType)
            : base(solidParams, cloneType)
        {
            // These five fields are copied by plain assignment whatever cloneType says; only the
            // base constructor receives it.
            this._extrusionDefinition = solidParams.ExtrusionDefinition;
            this._extrudeSurfaceId = solidParams.ExtrudeSurfaceId;
            this._extrudeSurfaceNumber = solidParams.ExtrudeSurfaceNumber;
            this._extrudeWeakSimple = solidParams.ExtrudeWeakSimple;
            this._extrudeOctree = solidParams.ExtrudeOctree;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets extrusion definition for a solid.
        /// </summary>
        public FEMeshExtrusionDefinition ExtrusionDefinition
        {
            get { return _extrusionDefinition; }
            set { SetProperty(ref _extrusionDefinition, value); }
        }

        /// <summary>
        /// Gets or sets FE surface Id.
        /// </summary>
        public int ExtrudeSurfaceId
        {
            get { return _extrudeSurfaceId; }
            set { SetProperty(ref _extrudeSurfaceId, value); }
        }

        /// <summary>
        /// Gets or sets FE surface number.
        /// </summary>
        public int ExtrudeSurfaceNumber
        {
            get { return _extrudeSurfaceNumber; }
            set { SetProperty(ref _extrudeSurfaceNumber, value); }
        }

        /// <summary>
        /// Gets or sets weak/simple definition of the extrusion.
        /// </summary>
        public FEMeshWeakSimpleDefinition ExtrudeWeakSimple
        {
            get { return _extrudeWeakSimple; }
            set { SetProperty(ref _extrudeWeakSimple, value); }
        }

        /// <summary>
        /// Gets or sets solid extrude octree definition.
        /// </summary>
        public FEMeshYesNoNotUsedDefinition ExtrudeOctree
        {
            get { return _extrudeOctree; }
            set { SetProperty(ref _extrudeOctree, value); }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Return string with the extrusion params as a part of Geometric Model definition.
        /// </summary>
        /// <param name="filter">T3D string filter.</param>
        /// <returns>A part of Geometric Model definition with extrusion params.</returns>
        public override string T3dString(FeMeshFilter filter)
        {
            StringBuilder sb = new StringBuilder();
            // Each option is written with a leading space, so the result can be appended straight
            // after earlier definition text. When neither option applies, the result is an empty
            // string.
            if (ExtrudeWeakSimple == FEMeshWeakSimpleDefinition.Weak) { sb.Append(" weak"); }
            else if (ExtrudeWeakSimple == FEMeshWeakSimpleDefinition.Simple) { sb.Append(" simple"); }

            // Unknown leaves out the octree keyword altogether. Any other value writes " octree",
            // followed by " yes" or " no" only for those two values, so a third non-Unknown value
            // writes the bare keyword.
            if (ExtrudeOctree != FEMeshYesNoNotUsedDefinition.NotUsed)
            {
                sb.Append(" octree");
                if (ExtrudeOctree == FEMeshYesNoNotUsedDefinition.Yes) { sb.Append(" yes"); }
                else if (ExtrudeOctree == FEMeshYesNoNotUsedDefinition.No) { sb.Append(" no"); }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Serialize extrusion parameters into Xml writer.
        /// </summary>
        /// <param name="writer">Xml writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            // Serialize root element.
            SerializeNameAttribute serAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            // The element name comes from the SerializeName attribute on the runtime type.
            // Renaming that attribute changes the saved element name.
            writer.WriteStartElement(serAttr.Name);

            // Serialize base class data.
            base.Serialize(writer);

            // Serialization.
            writer.WriteAttributeString("ExtrusionDef", ExtrusionDefinition.ToString());

            // Only the surface field that matches the extrusion definition is written. The other
            // one is dropped on save, and after a reload it keeps whatever value the object
            // already had.
            if (ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceId)
            {
                writer.WriteAttributeString("SurfaceId", ExtrudeSurfaceId.ToString());
            }
            else if (ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceNumber)
            {
                writer.WriteAttributeString("SurfaceNumber", ExtrudeSurfaceNumber.ToString());
            }

            // The enum names are written as text and read back by name through ParserHelper, so
            // renaming an enum member changes saved files.
            writer.WriteAttributeString("WeakSimple", ExtrudeWeakSimple.ToString());
            writer.WriteAttributeString("Octree", ExtrudeOctree.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Method to de-serialize Xml element into the solid params.
        /// </summary>
        /// <param name="element">Xml element.</param>
        public override void DeserializeFrom(XElement element)
        {
            // Deserialize base class data.
            base.DeserializeFrom(element);

            // De-serialization.
            XAttribute attr = element.Attribute("ExtrusionDef");
            // Every attribute is optional. A missing or unparsable value leaves the current field
            // as it is rather than resetting it, so loading onto an existing object can keep
            // earlier values.
            if (attr != null && ParserHelper.TryParse<FEMeshExtrusionDefinition>(attr.Value, out FEMeshExtrusionDefinition sParam))
            {
                // The backing fields are assigned directly, so SetProperty is bypassed and loading
                // does not raise the change notifications that the property setters do.
                _extrusionDefinition = sParam;
            }

            attr = element.Attribute("SurfaceId");
            if (attr != null && ParserHelper.TryParse<int>(attr.Value, out int iParam))
            {
                _extrudeSurfaceId = iParam;
            }

            attr = element.Attribute("SurfaceNumber");
            if (attr != null && ParserHelper.TryParse<int>(attr.Value, out int nParam))
            {
                _extrudeSurfaceNumber = nParam;
            }

            attr = element.Attribute("WeakSimple");
            if (attr != null && ParserHelper.TryParse<FEMeshWeakSimpleDefinition>(attr.Value, out FEMeshWeakSimpleDefinition wsParam))
            {
                _extrudeWeakSimple = wsParam;
            }

            attr = element.Attribute("Octree");
            if (attr != null && ParserHelper.TryParse<FEMeshYesNoNotUsedDefinition>(attr.Value, out FEMeshYesNoNotUsedDefinition oParam))
            {
                _extrudeOctree = oParam;
            }
        }

        protected override void SetRules()
        {
            // The base rules are added first and the solid-specific rules are appended after them.
            base.SetRules();

            _rules.Append(FEMeshParamsConstants.RulesFEMeshExtrusionSolidParams);
        }

        /// <summary>
        /// Create a clone of the extrusion params.
        /// </summary>
        /// <param name="cloneType">Type of a clone - copy objects.</param>
        /// <returns>A clone of the extrusion params.</returns>
        public override FEMeshExtrusionParams CreateClone(CloneTypes cloneType)
        {
            // Goes through the copy constructor so the clone gets both the base data and the
            // solid-only fields.
            return new FEMeshExtrusionSolidParams(this, cloneType);
        }

        #endregion
    }
}
