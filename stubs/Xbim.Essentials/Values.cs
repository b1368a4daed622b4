// Stands in for Xbim Essentials 6: the IFC4 measure and index value types, the enumerations the IFC
// importer reads, and the placeholders of the schema namespaces it imports.
using System.Collections.Generic;
using Xbim.Common;

namespace Xbim.Ifc4.MeasureResource
{
    /// <summary>
    /// These measure structs keep only the wrapped value and the implicit conversions both ways;
    /// ToString is not overridden, so it gives the struct's type name rather than the number Xbim
    /// prints.
    /// </summary>
    public struct IfcLengthMeasure : IExpressValueType
    {
        private readonly double _value;
        public IfcLengthMeasure(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcLengthMeasure m) => m._value;
        public static implicit operator IfcLengthMeasure(double d) => new IfcLengthMeasure(d);
    }

    public struct IfcPositiveLengthMeasure : IExpressValueType
    {
        private readonly double _value;
        public IfcPositiveLengthMeasure(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcPositiveLengthMeasure m) => m._value;
        public static implicit operator IfcPositiveLengthMeasure(double d) => new IfcPositiveLengthMeasure(d);
    }

    public struct IfcPlaneAngleMeasure : IExpressValueType
    {
        private readonly double _value;
        public IfcPlaneAngleMeasure(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcPlaneAngleMeasure m) => m._value;
        public static implicit operator IfcPlaneAngleMeasure(double d) => new IfcPlaneAngleMeasure(d);
    }

    public struct IfcReal : IExpressValueType
    {
        private readonly double _value;
        public IfcReal(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcReal m) => m._value;
        public static implicit operator IfcReal(double d) => new IfcReal(d);
    }

    public struct IfcParameterValue : IExpressValueType
    {
        private readonly double _value;
        public IfcParameterValue(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcParameterValue m) => m._value;
        public static implicit operator IfcParameterValue(double d) => new IfcParameterValue(d);
    }

    public struct IfcPositiveInteger : IExpressValueType
    {
        private readonly long _value;
        public IfcPositiveInteger(long value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(long);
        public static implicit operator long(IfcPositiveInteger m) => m._value;
        public static implicit operator IfcPositiveInteger(long d) => new IfcPositiveInteger(d);
    }

    public struct IfcLabel : IExpressValueType
    {
        private readonly string _value;
        public IfcLabel(string value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(string);
        public static implicit operator string(IfcLabel m) => m._value;
        public static implicit operator IfcLabel(string s) => new IfcLabel(s);
        public override string ToString() => _value;
    }
}

namespace Xbim.Ifc4.GeometryResource
{
    using Xbim.Ifc4.Interfaces;
    using Xbim.Ifc4.MeasureResource;

    /// <summary>Segment of an indexed poly curve through two point indices.</summary>
    public class IfcLineIndex : List<IfcPositiveInteger>, IIfcSegmentIndexSelect
    {
        /// <summary>
        /// IfcLineIndex and IfcArcIndex are classes deriving from List here, so they can be null
        /// and Value hands back the list itself, whereas in Xbim they are structs wrapping such a
        /// list.
        /// </summary>
        public object Value => this;
        public System.Type UnderlyingSystemType => typeof(List<IfcPositiveInteger>);
    }

    /// <summary>Circular arc segment of an indexed poly curve through three point indices.</summary>
    public class IfcArcIndex : List<IfcPositiveInteger>, IIfcSegmentIndexSelect
    {
        public object Value => this;
        public System.Type UnderlyingSystemType => typeof(List<IfcPositiveInteger>);
    }
}

namespace Xbim.Ifc4.MeasureResource
{
    public struct IfcAreaMeasure : IExpressValueType
    {
        private readonly double _value;
        public IfcAreaMeasure(double value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(double);
        public static implicit operator double(IfcAreaMeasure m) => m._value;
        public static implicit operator IfcAreaMeasure(double d) => new IfcAreaMeasure(d);
    }

    public struct IfcText : IExpressValueType
    {
        private readonly string _value;
        public IfcText(string value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(string);
        public static implicit operator string(IfcText m) => m._value;
        public static implicit operator IfcText(string s) => new IfcText(s);
        public override string ToString() => _value;
    }

    public struct IfcIdentifier : IExpressValueType
    {
        private readonly string _value;
        public IfcIdentifier(string value) { _value = value; }
        public object Value => _value;
        public System.Type UnderlyingSystemType => typeof(string);
        public static implicit operator string(IfcIdentifier m) => m._value;
        public static implicit operator IfcIdentifier(string s) => new IfcIdentifier(s);
        public override string ToString() => _value;
    }
}
