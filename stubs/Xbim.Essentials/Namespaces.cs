// Stands in for Xbim Essentials 6: namespaces the IFC importer imports without using their types; each
// holds one entity class of the real namespace, empty here.
namespace Xbim.Common.Federation { public interface IFederatedModel { } }
namespace Xbim.Common.Enumerations { public enum ValidationFlags { None, Properties, TypeWhereClauses, EntityWhereClauses, Inverses, All } }
namespace Xbim.IO { public enum XbimDBAccess { Read, ReadWrite, Exclusive } }
namespace Xbim.IO.Esent { public class EsentModel { } }
namespace Xbim.Ifc.Extensions { public static class IfcProductExtensions { } }
namespace Xbim.Ifc2x3 { public class EntityFactoryIfc2x3 { } }
namespace Xbim.Ifc2x3.Extensions { public static class IfcObjectPlacementExtensions { } }
namespace Xbim.Ifc2x3.GeometricModelResource { public class IfcFacetedBrep { } }
namespace Xbim.Ifc4 { public class EntityFactoryIfc4 { } }
namespace Xbim.Ifc4.ExternalReferenceResource { public class IfcClassificationReference { } }
namespace Xbim.Ifc4.GeometricConstraintResource { public class IfcLocalPlacement { } }
namespace Xbim.Ifc4.GeometricModelResource { public class IfcFacetedBrep { } }
namespace Xbim.Ifc4.MaterialResource { public class IfcMaterial { } }
namespace Xbim.Ifc4.ProductExtension { public class IfcOpeningElement { } }
namespace Xbim.Ifc4.ProfileResource { public class IfcArbitraryClosedProfileDef { } }
namespace Xbim.Ifc4.PropertyResource { public class IfcPropertySingleValue { } }
namespace Xbim.Ifc4.QuantityResource { public class IfcQuantityLength { } }
namespace Xbim.Ifc4.RepresentationResource { public class IfcShapeRepresentation { } }
namespace Xbim.Ifc4.SharedBldgElements { public class IfcWall { } }
namespace Xbim.Ifc4.SharedComponentElements { public class IfcFastener { } }
namespace Xbim.Ifc4.SharedFacilitiesElements { public class IfcFurniture { } }
namespace Xbim.Ifc4.StructuralElementsDomain { public class IfcReinforcingBar { } }
namespace Xbim.Ifc4.Tessellation { public class IfcTriangulatedFaceSet { } }
namespace Xbim.Ifc4.TopologyResource { public class IfcClosedShell { } }

namespace Xbim.Ifc4x3.GeometricModelResource
{
    /// <summary>IFC 4.3 swept solid along a directrix with a derived reference; the importer reports it as not supported.</summary>
    public class IfcDirectrixDerivedReferenceSweptAreaSolid : Xbim.Common.IPersistEntity
    {
        /// <summary>
        /// EntityLabel stays 0 and Model stays null here because nothing sets them; in Xbim, an
        /// entity carries the label and model it was created in.
        /// </summary>
        public int EntityLabel { get; }
        public Xbim.Common.IModel Model { get; }
    }
}
namespace Xbim.Common.ExpressValidation
{
    using System.Collections.Generic;
    using Xbim.Common.Enumerations;

    public class ValidationResult { }

    /// <summary>Checks a model against its schema rules; here it reports nothing.</summary>
    public class Validator
    {
        public int ResultCountLimit { get; set; }
        public ValidationFlags ValidateLevel { get; set; }
        public IEnumerable<ValidationResult> Validate(IModel model) => new ValidationResult[0];
    }
}
