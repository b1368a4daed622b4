/*
 * Defines the abstract base for spring element types: it keeps the spring's main kind, checks the
 * materials on its spring geometry and turns its geometry entities into input-file text.
 * InpStringGeneration finds, for each assigned point, curve or surface, the nearest owning
 * geometry that carries an element type. It then emits one macro-element block for each spring the
 * GeometrySpring has activated, up to three. Macro numbers come from a counter shared across all
 * entities, and group numbers from fixed offsets above BaseInpGroupId. Defaults are applied in the
 * protected constructor, and serialization writes the base content followed by the geometry.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    [ClassDisplayString("Spring type")]
    public abstract class SpringType : ElementType
    {
        protected SpringMainType _springMainType;

        protected SpringType(SpringMainType mainType, ElementGeometryType geometryType, string name = null) : base(ElementMainType.SpringType, geometryType)
        {
            _springMainType = mainType;
            _name = name;
            // Defaults are applied after the name is stored, so spring types built through this
            // constructor start from the spring default-value table.
            SetDefault();
        }

        public SpringType(SpringType type, CloneTypes cloneType) : base(type, cloneType)
        {
            _springMainType = type._springMainType;
        }

        public SpringMainType SpringMainType => _springMainType;

        /// <summary>
        /// Force of the spring; the default-value and rule tables name its parts by path.
        /// </summary>
        public SpringForce Force { get; set; }

        public override string SubtypeString => "";

        public override int SubtypeInt => 0;

        public GraphicsSymbolType SymbolType => GraphicsSymbolType.Spiral;

        public GraphicsSymbol GraphicsSymbol => GraphicsSymbolsManager.Instance.GetSymbol(this.SymbolType);

        public override bool ValidMaterials
        {
            get
            {
                // Assumes Geometry is a GeometrySpring. The result is false when none of the three
                // material slots is set, or when any set slot is invalid; empty slots are allowed
                // as long as one is filled. Example: Material1 valid, Material2 null and Material3
                // invalid gives false.
                if ((Geometry as GeometrySpring).Material1 == null && (Geometry as GeometrySpring).Material2 == null && (Geometry as GeometrySpring).Material3 == null)
                {
                    return false;
                }

                if ((Geometry as GeometrySpring).Material1 != null && !(Geometry as GeometrySpring).Material1.IsValid)
                {
                    return false;
                }

                if ((Geometry as GeometrySpring).Material2 != null && !(Geometry as GeometrySpring).Material2.IsValid)
                {
                    return false;
                }

                if ((Geometry as GeometrySpring).Material3 != null && !(Geometry as GeometrySpring).Material3.IsValid)
                {
                    return false;
                }

                return true;
            }
        }

        protected override void SetDefault()
        {
            base.SetDefault();
            this.SetDefaultValues(SpringTypeConstants.DefaultValuesSpring);
        }

        public override void CopyPropertiesTo(ElementType elType, CommandStamp stamp)
        {
            base.CopyPropertiesTo(elType, stamp);
        }

        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);
            // The geometry is written after the base content, inside whatever element a derived
            // Serialize has opened.
            Geometry.Serialize(writer);
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
        }

        public string InpStringGeneration()
        {
            string macroType = null;
            string elementType = null;
            string nodeType = null;
            // Maps the spring kind to three values: the label used in the header and group name,
            // the element-property prefix and the suffix added to node selections. A point spring
            // gets an empty suffix, and any other kind leaves all three null.
            switch (this.SpringMainType)
            {
                case SpringMainType.SpringPointType:
                    macroType = "Point";
                    elementType = "JS";
                    nodeType = string.Empty;
                    break;
                case SpringMainType.SpringCurveType:
                    macroType = "Curve";
                    elementType = "CS";
                    nodeType = "_&T";
                    break;
                case SpringMainType.SpringSurfaceType:
                    macroType = "Surface";
                    elementType = "SS";
                    nodeType = "_&T";
                    break;
            }

            // The counter is shared across all entities and advances only when a spring is
            // generated. Example: with springs 1 and 3 active and two entities, the first entity
            // takes 1 and 2 and the second takes 3 and 4, each passed through MacroElementId.
            int macroId = 1;
            StringBuilder sb = new StringBuilder();
            // Declared outside the loop and reset for each entity; it stays null when the entity
            // finds no parent with an element type.
            GmObject parentGeometry = null;
            foreach (var geometry in this.GeometryEntities)
            {
                parentGeometry = null;

                // A point looks first for a parent curve with an element type, then for such a
                // surface above its simple curves, then for such a solid above those surfaces,
                // stopping at the first level with a match. The first check considers every parent
                // curve, but the deeper levels consider only GmSimpleCurve parents.
                if (geometry.GmObjectType == GmObjectType.Point)
                {
                    GmPoint point = geometry as GmPoint;
                    IEnumerable<GmSimpleCurve> parentCurves = (geometry as GmPoint).ParentCurves.OfType<GmSimpleCurve>();
                    if (point.ParentCurves.Any(s => s.ElementType != null))
                    {
                        parentGeometry = point.ParentCurves.FirstOrDefault(s => s.ElementType != null);
                    }
                    else if (parentCurves.Any(s => s.ParentSurfaces.Any(m => m.ElementType != null)))
                    {
                        parentGeometry = parentCurves.Select(s => s.ParentSurfaces.FirstOrDefault(m => m.ElementType != null)).FirstOrDefault(s => s != null);
                    }
                    else if (parentCurves.Any(s => s.ParentSurfaces.Any(m => m.ParentSolids.Any(n => n.ElementType != null))))
                    {
                        parentGeometry = parentCurves.Select(s => s.ParentSurfaces.Select(m => m.ParentSolids.FirstOrDefault(n => n.ElementType != null)).FirstOrDefault(m => m != null)).FirstOrDefault(s => s != null);
                    }
                }
                else if (geometry.GmObjectType == GmObjectType.Curve)
                {
                    // A curve uses itself when it has an element type, otherwise the first parent
                    // surface with one, otherwise the first such solid above its surfaces.
                    GmSimpleCurve crv = geometry as GmSimpleCurve;
                    if (crv.ElementType != null)
                    {
                        parentGeometry = crv;
                    }
                    else if (crv.ParentSurfaces.Any(s => s.ElementType != null))
                    {
                        parentGeometry = crv.ParentSurfaces.FirstOrDefault(s => s.ElementType != null);
                    }
                    else if (crv.ParentSurfaces.Any(s => s.ParentSolids.Any(m => m.ElementType != null)))
                    {
                        parentGeometry = crv.ParentSurfaces.Select(s => s.ParentSolids.FirstOrDefault(m => m.ElementType != null)).FirstOrDefault(s => s != null);
                    }
                }
                else if (geometry.GmObjectType == GmObjectType.Surface)
                {
                    // A surface can climb only one level, to a parent solid; entities of any other
                    // object type leave parentGeometry null.
                    GmSurface surf = geometry as GmSurface;
                    if (surf.ElementType != null)
                    {
                        parentGeometry = surf;
                    }
                    else if (surf.ParentSolids.Any(s => s.ElementType != null))
                    {
                        parentGeometry = surf.ParentSolids.FirstOrDefault(s => s.ElementType != null);
                    }
                }

                var geometrySpring = (this.Geometry as GeometrySpring);
                // The header is written before the parent check, so an entity without a parent
                // still appears, followed only by a blank line.
                sb.FormatAppendLine("// {0} spring (id: {1})", macroType, geometry.Id);
                if (parentGeometry == null)
                {
                    sb.AppendLine("");
                    continue;
                }
                //Generate Spring 1
                if (geometrySpring.ActivateSpring1)
                {
                    // Each block generates the spring macro element from the parent's element and
                    // group selections and the entity's node selection. Spring 1 always goes to
                    // group BaseInpGroupId + 1.
                    int macroIdCalc = (this.Geometry as GeometrySpring).MacroElementId(macroId++);
                    sb.FormatAppendLine("\nMACRO_ELEMENT {0} ", macroIdCalc);
                    sb.FormatAppendLine("GENERATE TYPE \"CCExtrudeSpringSelection\" ");
                    sb.FormatAppendLine("GROUP {0} NAME \"{1}Spring_{2}\"", this.BaseInpGroupId + 1, macroType, macroIdCalc);
                    sb.FormatAppendLine("ELEMPROP \"$E${0}{1}\" ", elementType, macroIdCalc);
                    sb.FormatAppendLine("SOURCE_ELEMPROP \"{0}\" ", parentGeometry.T3dSelectionName(false, false));
                    sb.FormatAppendLine("SOURCE_NODEPROP \"{0}{1}\" ", geometry.T3dSelectionName(true, false), nodeType);
                    sb.FormatAppendLine("SOURCE_GROUPPROP \"{0}_&G\" ", parentGeometry.T3dSelectionName(false, false));
                    sb.FormatAppendLine("EXECUTE; ");
                    sb.FormatAppendLine("SELECTION \"$N${0}{1}\" RENAME \"$E${0}{1}_{2}{3}<-\" ", elementType, macroIdCalc, geometry.T3dSelectionName(true, false), nodeType);
                }
                // Generate Spring 2
                if (geometrySpring.ActivateSpring2)
                {
                    // Spring 2 uses group offset 2 even when spring 1 is inactive, so group
                    // numbers identify the spring slot while macro numbers only count generated
                    // springs.
                    int macroIdCalc = (this.Geometry as GeometrySpring).MacroElementId(macroId++);
                    sb.FormatAppendLine("\nMACRO_ELEMENT {0} ", macroIdCalc);
                    sb.FormatAppendLine("GENERATE TYPE \"CCExtrudeSpringSelection\" ");
                    sb.FormatAppendLine("GROUP {0} NAME \"{1}Spring_{2}\"", this.BaseInpGroupId + 2, macroType, macroIdCalc);
                    sb.FormatAppendLine("ELEMPROP \"$E${0}{1}\" ", elementType, macroIdCalc);
                    sb.FormatAppendLine("SOURCE_ELEMPROP \"{0}\" ", parentGeometry.T3dSelectionName(false, false));
                    sb.FormatAppendLine("SOURCE_NODEPROP \"{0}{1}\" ", geometry.T3dSelectionName(true, false), nodeType);
                    sb.FormatAppendLine("SOURCE_GROUPPROP \"{0}_&G\" ", parentGeometry.T3dSelectionName(false, false));
                    sb.FormatAppendLine("EXECUTE; ");
                    sb.FormatAppendLine("SELECTION \"$N${0}{1}\" RENAME \"$E${0}{1}_{2}{3}<-\" ", elementType, macroIdCalc, geometry.T3dSelectionName(true, false), nodeType);
                }
                //Generate Spring 3
                if (geometrySpring.ActivateSpring3)
                {
                    // Spring 3 uses group offset 3; its block text otherwise matches the other
                    // two.
                    int macroIdCalc = (this.Geometry as GeometrySpring).MacroElementId(macroId++);
                    sb.FormatAppendLine("\nMACRO_ELEMENT {0} ", macroIdCalc);
                    sb.FormatAppendLine("GENERATE TYPE \"CCExtrudeSpringSelection\" ");
                    sb.FormatAppendLine("GROUP {0} NAME \"{1}Spring_{2}\"", this.BaseInpGroupId + 3, macroType, macroIdCalc);
                    sb.FormatAppendLine("ELEMPROP \"$E${0}{1}\" ", elementType, macroIdCalc);
                    sb.FormatAppendLine("SOURCE_ELEMPROP \"{0}\" ", parentGeometry.T3dSelectionName(false, false));
                    sb.FormatAppendLine("SOURCE_NODEPROP \"{0}{1}\" ", geometry.T3dSelectionName(true, false), nodeType);
                    sb.FormatAppendLine("SOURCE_GROUPPROP \"{0}_&G\" ", parentGeometry.T3dSelectionName(false, false));
                    sb.FormatAppendLine("EXECUTE; ");
                    sb.FormatAppendLine("SELECTION \"$N${0}{1}\" RENAME \"$E${0}{1}_{2}{3}<-\" ", elementType, macroIdCalc, geometry.T3dSelectionName(true, false), nodeType);
                }
                // A blank line separates each entity's blocks from the next header.
                sb.AppendLine("");
            }

            return sb.ToString();

        }
    }
}
