/*
 * Abstract base for spring element geometry that keeps three parallel springs and turns them into
 * solver input. Each spring's material is held both as a Material object and as an integer link
 * id. UpdateLinkIds writes ids from the objects, Link turns ids back into objects from DataCenter,
 * and a WithLinkIds clone or a derived reader fills only the ids, so Link has to follow before the
 * materials are usable. Serialize and DeserializeFrom handle only the shared length unit, inside
 * an element that a derived class opens. InpString writes one GEOMETRY line per active spring and
 * relies on DirectionInpString for the scaled direction.
 */
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Base class for spring element geometry: up to three springs, each with an activation flag, a
    /// material, a direction vector and a vector length that share one length unit.
    /// </summary>
    [ClassDisplayString("Spring geometry")]
    [SerializeName("GeometrySpring")]
    public abstract class GeometrySpring : ElementGeometry, ILinked
    {
        #region Private members

        /// <summary>
        /// These fields are protected so that derived readers can pass them by ref;
        /// GeometryPointSpring fills the activation flag, direction and length of each spring this
        /// way.
        /// </summary>
        protected bool _activateSpring1;
        protected Material _material1;
        /// <summary>
        /// Only the base getter of IsVectorLocal1 returns this field, so in a subclass that
        /// overrides the getter it is stored but never read.
        /// </summary>
        protected bool _isVectorLocal1;
        protected CcVector3d _directionVector1;
        protected double _vectorLength1;
        
        protected bool _activateSpring2;
        protected Material _material2;
        protected bool _isVectorLocal2;
        protected CcVector3d _directionVector2;
        protected double _vectorLength2;
        
        protected bool _activateSpring3;
        protected Material _material3;
        protected bool _isVectorLocal3;
        protected CcVector3d _directionVector3;
        protected double _vectorLength3;
        
        /// <summary>
        /// Ids stand in for the materials when cloning with link ids and when loading. 0 means no
        /// material. Link is the only method here that reads them.
        /// </summary>
        protected int _material1LinkId;
        protected int _material2LinkId;
        protected int _material3LinkId;

        #endregion

        #region Constructors
        
        protected GeometrySpring(ElementGeometryType geometryType, ElementType elType) : base(geometryType, elType)
        {
            
        }

        /// <summary>
        /// With a Linked or WithoutLinks clone, the Material objects are shared. With a WithLinkIds
        /// clone, only their ids are kept (0 when there is no material), and Link must run later to
        /// resolve them.
        /// </summary>
        protected GeometrySpring(GeometrySpring geometry, CloneTypes cloneType) : base(geometry, cloneType)
        {
            // Values are read through the public getters, so a subclass override of IsVectorLocalN
            // decides what is copied; a GeometryPointSpring source always copies false.
            _activateSpring1 = geometry.ActivateSpring1;
            _directionVector1 = geometry.DirectionVector1;
            _vectorLength1 = geometry.VectorLength1;
            IsVectorLocal1 = geometry.IsVectorLocal1;
            _activateSpring2 = geometry.ActivateSpring2;
            _directionVector2 = geometry.DirectionVector2;
            _vectorLength2 = geometry.VectorLength2;
            IsVectorLocal2 = geometry.IsVectorLocal2;
            _activateSpring3 = geometry.ActivateSpring3;
            _directionVector3 = geometry.DirectionVector3;
            _vectorLength3 = geometry.VectorLength3;
            IsVectorLocal3 = geometry.IsVectorLocal3;
            VectorLengthUnit = geometry.VectorLengthUnit;
            // A clone type not listed in this switch copies neither the materials nor their ids.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    _material1 = geometry.Material1;
                    _material2 = geometry.Material2;
                    _material3 = geometry.Material3;
                    break;
                // Only the ids are set here, so Material1 to Material3 stay null on the clone
                // until Link resolves them.
                case CloneTypes.WithLinkIds:
                    _material1LinkId = geometry.Material1 != null ? geometry.Material1.Id : 0;
                    _material2LinkId = geometry.Material2 != null ? geometry.Material2.Id : 0;
                    _material3LinkId = geometry.Material3 != null ? geometry.Material3.Id : 0;
                    break;
            }
        }        

        #endregion
        
        #region Public properties

        /// <summary>
        /// The three spring groups run in parallel and are addressed by index 1 to 3 in InpString,
        /// DirectionInpString and ThicknessAreaInpString.
        /// </summary>
        public bool ActivateSpring1
        {
            get => _activateSpring1;
            set => SetProperty(ref _activateSpring1, value);
        }

        public Material Material1
        {
            get => _material1;
            set => SetProperty(ref _material1, value);
        }

        /// <summary>
        /// Virtual so that a spring kind can pin the direction frame; InpString reads this getter
        /// to choose between LOCAL and GLOBAL.
        /// </summary>
        public virtual bool IsVectorLocal1
        {
            get => _isVectorLocal1;
            set => SetProperty(ref _isVectorLocal1, value);
        }

        public CcVector3d DirectionVector1
        {
            get => _directionVector1;
            set => SetProperty(ref _directionVector1, value);
        }

        /// <summary>
        /// Lengths are held in default units: the point spring reader converts loaded values to
        /// default units, and DirectionInpString converts them to solver units.
        /// </summary>
        public double VectorLength1
        {
            get => _vectorLength1;
            set => SetProperty(ref _vectorLength1, value);
        }

        public bool ActivateSpring2
        {
            get => _activateSpring2;
            set => SetProperty(ref _activateSpring2, value);
        }

        public Material Material2
        {
            get => _material2;
            set => SetProperty(ref _material2, value);
        }

        public virtual bool IsVectorLocal2
        {
            get => _isVectorLocal2;
            set => SetProperty(ref _isVectorLocal2, value);
        }

        public CcVector3d DirectionVector2
        {
            get => _directionVector2;
            set => SetProperty(ref _directionVector2, value);
        }

        public double VectorLength2
        {
            get => _vectorLength2;
            set => SetProperty(ref _vectorLength2, value);
        }

        public bool ActivateSpring3
        {
            get => _activateSpring3;
            set => SetProperty(ref _activateSpring3, value);
        }

        public Material Material3
        {
            get => _material3;
            set => SetProperty(ref _material3, value);
        }

        public virtual bool IsVectorLocal3
        {
            get => _isVectorLocal3;
            set => SetProperty(ref _isVectorLocal3, value);
        }

        public CcVector3d DirectionVector3
        {
            get => _directionVector3;
            set => SetProperty(ref _directionVector3, value);
        }

        public double VectorLength3
        {
            get => _vectorLength3;
            set => SetProperty(ref _vectorLength3, value);
        }

        /// <summary>
        /// One unit string serves all three vector lengths. Derived serialization uses it to
        /// convert between default and user units.
        /// </summary>
        public string VectorLengthUnit { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns each non-null material once, even when several springs share the same material.
        /// </summary>
        public IEnumerable<Material> GetAllMaterials()
        {
            // Returns an empty sequence when all three materials are null.
            var materials = new List<Material>();
            if (Material1 != null) materials.Add(Material1);
            if (Material2 != null) materials.Add(Material2);
            if (Material3 != null) materials.Add(Material3);
            return materials.Distinct();
        }
        
        public override void CopyPropertiesTo(ElementGeometry elGeometry)
        {
            base.CopyPropertiesTo(elGeometry);
            var geometry = elGeometry as GeometrySpring;
            // When the target is not a spring geometry, only the base properties are copied.
            if (geometry == null) return;
            geometry.ActivateSpring1 = ActivateSpring1;
            geometry.ActivateSpring2 = ActivateSpring2;
            geometry.ActivateSpring3 = ActivateSpring3;
            // Materials are assigned directly, so the target's link ids are left as they were
            // until its UpdateLinkIds runs.
            geometry.Material1 = Material1;
            geometry.Material2 = Material2;
            geometry.Material3 = Material3;
            geometry.IsVectorLocal1 = IsVectorLocal1;
            geometry.IsVectorLocal2 = IsVectorLocal2;
            geometry.IsVectorLocal3 = IsVectorLocal3;
            geometry.VectorLength1 = VectorLength1;
            geometry.VectorLength2 = VectorLength2;
            geometry.VectorLength3 = VectorLength3;
            geometry.VectorLengthUnit = VectorLengthUnit;
            geometry.DirectionVector1 = DirectionVector1;
            geometry.DirectionVector2 = DirectionVector2;
            geometry.DirectionVector3 = DirectionVector3;
        }
        
        #endregion
        
        #region Protected methods

        protected override void SetLabels()
        {
            base.SetLabels();
            // Keys must match the property names exactly, so renaming a property also means
            // renaming its key here.
            _propertyLabels["ActivateSpring1"] = "Activate Spring 1";
            _propertyLabels["ActivateSpring2"] = "Activate Spring 2";
            _propertyLabels["ActivateSpring3"] = "Activate Spring 3";
        }

        protected override void SetDefault()
        {
            // This does not call base.SetDefault, so defaults set by ElementGeometry are not
            // applied here.
            AtenaStudio.Common.PropertiesExtensions.SetDefaultValues(this, ElementGeometryConstants.DefaultValuesSpring);
        }
        
        protected override void SetRules()
        {
            base.SetRules();
            // Spring rules are appended after the rules from the base, and GeometryPointSpring
            // appends its own after these.
            _rules.Append(ElementGeometryConstants.RulesSpring);
        }

        #endregion
        
        #region Links

        /// <summary>
        /// Resolves the stored ids into materials from DataCenter. When an id is not found (for
        /// example 0), the current material is kept rather than cleared.
        /// </summary>
        public override void Link()
        {
            // The base links its own references first. Each material is looked up on its own, so a
            // missing id for one spring does not stop the others.
            base.Link();
            Material linkedEntity;
            if (FindHelper.TryFindEntity(_material1LinkId, DataCenter.Instance.Materials, out linkedEntity))
            {
                Material1 = linkedEntity;
            }
            if (FindHelper.TryFindEntity(_material2LinkId, DataCenter.Instance.Materials, out Material linkedEntity2))
            {
                Material2 = linkedEntity2;
            }
            if (FindHelper.TryFindEntity(_material3LinkId, DataCenter.Instance.Materials, out Material linkedEntity3))
            {
                Material3 = linkedEntity3;
            }
        }

        /// <summary>
        /// Must run before serialization or cloning that relies on ids, so the ids match the
        /// current materials. 0 means no material.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();
            _material1LinkId = Material1 != null ? Material1.Id : 0;
            _material2LinkId = Material2 != null ? Material2.Id : 0;
            _material3LinkId = Material3 != null ? Material3.Id : 0;
        }
        
        #endregion
        
        #region Serialization

        public override void Serialize(XmlWriter writer)
        {
            // This must run while the element that the derived Serialize opened is still open and
            // before any child element starts, because it only adds attributes to that element.
            base.Serialize(writer);
            writer.WriteAttributeString("VectorLengthUnit", VectorLengthUnit);
        }
        
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            // When the attribute is missing, the unit keeps its current value, and derived readers
            // then convert lengths with that value.
            var attribute = element.Attribute("VectorLengthUnit");
            if (attribute!= null)
                VectorLengthUnit = attribute.Value;
        }

        #endregion

        #region Gettings preprocessor data

        /// <summary>
        /// Solver geometry id is the element type id times 10000 plus the spring index; for
        /// example, type 7 spring 2 gives 70002. This stays unique only while there are fewer than
        /// 10000 ids per type.
        /// </summary>
        public int InpStringId(int i)
        {
            return ElementType.Id * 10000 + i;
        }
        
        public int MacroElementId(int id)
        {
            // Same scheme as InpStringId, but it uses the spring macro-element multiplier in place
            // of 10000.
            return ElementType.Id * ElementTypes.ElementType.MacroElementIdMultiplierSpring + id;
        }

        public virtual string ThicknessAreaInpString(int i)
        {
            // Geometry kinds that do not override this add no area or thickness line.
            // GeometryPointSpring overrides it to return an AREA line for spring i.
            return ""; //DO not remove - geometry area or thickness is needed
        }
        
        //Returns part of preprocessor input string [GEOMETRY]
        public override string InpString(int id)
        {
            // The id parameter plays no part in the result; ids come from InpStringId of the
            // element type's geometry.
            var sb = new StringBuilder();
            // GeometryPointSpring is sealed and derives straight from this class, so at most one
            // of these two casts is non-null. For any other subclass, neither AREA nor THICKNESS
            // is written.
            var geoPoint = this as GeometryPointSpring;
            var geoCurve = this as GeometryCurveSpring;

            // The activation flags and ids come from ElementType.Geometry, while the local flag,
            // area and direction come from this instance. The cast throws InvalidCastException
            // when the element type's geometry is not a spring.
            if (((GeometrySpring)ElementType.Geometry).ActivateSpring1)
            {
                var geoId = ((GeometrySpring)ElementType.Geometry).InpStringId(1);
                // For a GeometryPointSpring this is always GLOBAL, because its override returns
                // false.
                var local = IsVectorLocal1 ? "LOCAL" : "GLOBAL";
                // FormatAppend keeps spring 1 on a single line. For springs 2 and 3,
                // FormatAppendLine puts a line break after TYPE.
                sb.FormatAppend("GEOMETRY ID {0} NAME \"SE #{1} {2} 1\" TYPE \"Spring\" ", 
                    geoId, ElementType.Id, ElementType.Name);
                if (geoPoint != null)
                {
                    // Here the area goes through ConvertToInp, unlike ThicknessAreaInpString,
                    // which converts into the project's base unit system.
                    sb.FormatAppend("AREA {0} ", UnitsConverter.ConvertToInp("AREA", geoPoint.CrossSectionArea1));    
                }
                else if(geoCurve != null)
                {
                    sb.FormatAppend("THICKNESS {0} ", UnitsConverter.ConvertToInp("LENGTH", geoCurve.Thickness1));
                }
                // This closes the spring 1 line. For example, point spring type 7 named X gives
                // GEOMETRY ID 70001 NAME "SE #7 X 1" TYPE "Spring" AREA a GLOBAL DIRECTION x y;
                // with the area and direction in solver units.
                sb.FormatAppendLine("{0} {1};", local, DirectionInpString(1));
            }

            if (((GeometrySpring)ElementType.Geometry).ActivateSpring2)
            {
                var geoId = ((GeometrySpring)ElementType.Geometry).InpStringId(2);
                var local = IsVectorLocal2 ? "LOCAL" : "GLOBAL";
                sb.FormatAppendLine("GEOMETRY ID {0} NAME \"SE #{1} {2} 2\" TYPE \"Spring\" ", 
                        geoId, ElementType.Id, ElementType.Name);
                if (geoPoint != null)
                {
                    sb.FormatAppend("AREA {0} ", UnitsConverter.ConvertToInp("AREA", geoPoint.CrossSectionArea2));    
                }
                else if(geoCurve != null)
                {
                    sb.FormatAppend("THICKNESS {0} ", UnitsConverter.ConvertToInp("LENGTH", geoCurve.Thickness2));
                }
                // Each spring entry ends with a semicolon and a line break, so consecutive active
                // springs never share a line.
                sb.FormatAppendLine("{0} {1};", local, DirectionInpString(2));
            }
            
            if (((GeometrySpring)ElementType.Geometry).ActivateSpring3)
            {
                var geoId = ((GeometrySpring)ElementType.Geometry).InpStringId(3);
                var local = IsVectorLocal3 ? "LOCAL" : "GLOBAL";
                sb.FormatAppendLine("GEOMETRY ID {0} NAME \"SE #{1} {2} 3\" TYPE \"Spring\"  ", 
                    geoId, ElementType.Id, ElementType.Name);
                if (geoPoint != null)
                {
                    sb.FormatAppend("AREA {0} ", UnitsConverter.ConvertToInp("AREA", geoPoint.CrossSectionArea3));    
                }
                else if(geoCurve != null)
                {
                    sb.FormatAppend("THICKNESS {0} ", UnitsConverter.ConvertToInp("LENGTH", geoCurve.Thickness3));
                }
                // As for springs 1 and 2, the frame and the scaled direction end the entry.
                sb.FormatAppendLine("{0} {1};", local, DirectionInpString(3));
            }
            
            // The result is an empty string when no spring of the element type's geometry is
            // active.
            return sb.ToString();
        }

        /// <summary>
        /// Scales the unit direction by the vector length in solver units; for example, direction
        /// (0, 3, 4) with length 10 gives 0 6 8. The Z component is written only for Solid space.
        /// Any i other than 1 to 3 leaves the direction Unset.
        /// </summary>
        protected string DirectionInpString(int i)
        {
            // With an i outside 1 to 3, the length stays 0, so the written components come from
            // Unset scaled by 0.
            var direction = CcVector3d.Unset;
            var vectorLength = 0.0;
            switch (i)
            {
                case 1:
                    direction = DirectionVector1.ToUnitVector();
                    vectorLength = VectorLength1;
                    break;
                case 2:
                    direction = DirectionVector2.ToUnitVector();
                    vectorLength = VectorLength2;
                    break;
                case 3:
                    direction = DirectionVector3.ToUnitVector();
                    vectorLength = VectorLength3;
                    break;
            }

            // The project's format string is spliced into every placeholder, so all the components
            // use the same numeric format.
            var inpValuesFormat = ProjectSettings.Instance.InpValuesFormat;
            // Only the length is converted to solver units, because the unit direction carries
            // none; the vector's magnitude therefore equals the converted length.
            var vec = direction * UnitsConverter.ConvertToInp("LENGTH", vectorLength);
            var sb = new StringBuilder();
            sb.FormatInvariantAppend("DIRECTION {0:" + inpValuesFormat + "} {1:" + inpValuesFormat + "}", vec.X, vec.Y);
            // For any other space type, only the X and Y components are written.
            if (Settings.PreProject.Instance.SpaceType == SpaceType.Atena3D)
            {
                sb.FormatInvariantAppend(" {0:" + inpValuesFormat + "}", vec.Z);
            }
            return sb.ToString();
        }
        
        #endregion
    }
}
