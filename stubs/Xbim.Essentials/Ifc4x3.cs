// Stands in for Xbim Essentials 6: IFC 4.3 and IFC4 entity classes the IFC importer tests for or casts to
// (indexed poly curves and the IFC 4.3 curve kinds it reports as not supported).
using System.Collections.Generic;
using Xbim.Common;

namespace Xbim.Ifc4.GeometryResource
{
    using Xbim.Ifc4.Interfaces;

    /// <summary>
    /// Plain class with only a settable Segments list; the Xbim entity derives from IfcBoundedCurve
    /// and also has Points and SelfIntersect.
    /// </summary>
    public class IfcIndexedPolyCurve
    {
        public IItemSet<IIfcSegmentIndexSelect> Segments { get; set; }
    }
}

namespace Xbim.Ifc4x3.MeasureResource
{
    /// <summary>
    /// Converts implicitly only to its value, as do the two measures below; Xbim measure structs
    /// also convert implicitly from it.
    /// </summary>
    public struct IfcPositiveInteger : IExpressValueType
    {
        private readonly long _value;
        public IfcPositiveInteger(long value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(long);
        public static implicit operator long(IfcPositiveInteger m) => m._value;
    }

    public struct IfcLengthMeasure : IExpressValueType
    {
        private readonly double _value;
        public IfcLengthMeasure(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcLengthMeasure m) => m._value;
    }

    public struct IfcPlaneAngleMeasure : IExpressValueType
    {
        private readonly double _value;
        public IfcPlaneAngleMeasure(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcPlaneAngleMeasure m) => m._value;
    }
}

namespace Xbim.Ifc4x3.GeometryResource
{
    using Xbim.Ifc4x3.MeasureResource;

    public interface IIfcSegmentIndexSelect : IExpressValueType { }

    public class IfcLineIndex : List<IfcPositiveInteger>, IIfcSegmentIndexSelect
    {
        public object Value => this;
        public System.Type UnderlyingSystemType => typeof(List<IfcPositiveInteger>);
    }

    public class IfcArcIndex : List<IfcPositiveInteger>, IIfcSegmentIndexSelect
    {
        public object Value => this;
        public System.Type UnderlyingSystemType => typeof(List<IfcPositiveInteger>);
    }

    public class IfcIndexedPolyCurve
    {
        public IItemSet<IIfcSegmentIndexSelect> Segments { get; set; }
    }

    public class IfcGradientCurve { }
    public class IfcSegmentedReferenceCurve { }
    public class IfcPolynomialCurve { }
    public class IfcSpiral { }
    public class IfcClothoid : IfcSpiral { }
    public class IfcCosineSpiral : IfcSpiral { }
    public class IfcSecondOrderPolynomialSpiral : IfcSpiral { }
    public class IfcSeventhOrderPolynomialSpiral : IfcSpiral { }
    public class IfcSineSpiral : IfcSpiral { }
    public class IfcThirdOrderPolynomialSpiral : IfcSpiral { }
}
