// Stands in for Xbim Essentials 6: the unit entities of the IFC 2x3, 4 and 4.3 schemas (MeasureResource)
// that the unit readers of the IFC importer use.
using Xbim.Common;

namespace Xbim.Ifc2x3.MeasureResource
{
    public enum IfcUnitEnum
    {
        ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT,
        ELECTRICCHARGEUNIT, ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT,
        ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT, FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT,
        LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT, MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT,
        MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT, SOLIDANGLEUNIT,
        THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT, USERDEFINED
    }

    public abstract class IfcNamedUnit : IPersistEntity
    {
        /// <summary>
        /// EntityLabel and Model have no setter and are never assigned, so here every entity reads
        /// label 0 and a null model, whereas in Xbim the model that creates an entity sets both.
        /// </summary>
        public int EntityLabel { get; }
        public IModel Model { get; }
        public IfcUnitEnum UnitType { get; set; }
        /// <summary>
        /// FullName and Symbol are never assigned, so they always read null here, whereas Xbim
        /// derives them from the unit itself.
        /// </summary>
        public string FullName { get; }
        public string Symbol { get; }
    }

    public class IfcSIUnit : IfcNamedUnit
    {
    }

    public class IfcMeasureWithUnit : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        public IExpressValueType ValueComponent { get; set; }
    }

    public class IfcConversionBasedUnit : IfcNamedUnit
    {
        public IfcMeasureWithUnit ConversionFactor { get; set; }
    }

    public class IfcConversionBasedUnitWithOffset : IfcConversionBasedUnit
    {
        public IExpressValueType ConversionOffset { get; set; }
    }

    public class IfcUnitAssignment : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        /// <summary>
        /// Units is never assigned and reads null in this stub, whereas Xbim gives it an item set
        /// that starts empty.
        /// </summary>
        public IItemSet<IPersistEntity> Units { get; }
    }
}

namespace Xbim.Ifc4.MeasureResource
{
    public abstract class IfcNamedUnit : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        public Xbim.Ifc4.Interfaces.IfcUnitEnum UnitType { get; set; }
        public string FullName { get; }
        public string Symbol { get; }
    }

    public class IfcSIUnit : IfcNamedUnit
    {
    }

    public class IfcMeasureWithUnit : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        public IExpressValueType ValueComponent { get; set; }
    }

    public class IfcConversionBasedUnit : IfcNamedUnit
    {
        public IfcMeasureWithUnit ConversionFactor { get; set; }
    }

    public class IfcConversionBasedUnitWithOffset : IfcConversionBasedUnit
    {
        public IExpressValueType ConversionOffset { get; set; }
    }

    public class IfcUnitAssignment : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        public IItemSet<IPersistEntity> Units { get; }
    }
}

namespace Xbim.Ifc4x3.MeasureResource
{
    public enum IfcUnitEnum
    {
        ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT,
        ELECTRICCHARGEUNIT, ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT,
        ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT, FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT,
        LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT, MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT,
        MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT, SOLIDANGLEUNIT,
        THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT, USERDEFINED
    }

    public abstract class IfcNamedUnit : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        public IfcUnitEnum UnitType { get; set; }
        public string FullName { get; }
        public string Symbol { get; }
    }

    public class IfcSIUnit : IfcNamedUnit
    {
    }

    public class IfcMeasureWithUnit : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        public IExpressValueType ValueComponent { get; set; }
    }

    public class IfcConversionBasedUnit : IfcNamedUnit
    {
        public IfcMeasureWithUnit ConversionFactor { get; set; }
    }

    public class IfcConversionBasedUnitWithOffset : IfcConversionBasedUnit
    {
        public IExpressValueType ConversionOffset { get; set; }
    }

    public class IfcUnitAssignment : IPersistEntity
    {
        public int EntityLabel { get; }
        public IModel Model { get; }
        public IItemSet<IPersistEntity> Units { get; }
    }
}

namespace Xbim.Ifc4.Interfaces
{
    public enum IfcUnitEnum
    {
        ABSORBEDDOSEUNIT, AMOUNTOFSUBSTANCEUNIT, AREAUNIT, DOSEEQUIVALENTUNIT, ELECTRICCAPACITANCEUNIT,
        ELECTRICCHARGEUNIT, ELECTRICCONDUCTANCEUNIT, ELECTRICCURRENTUNIT, ELECTRICRESISTANCEUNIT,
        ELECTRICVOLTAGEUNIT, ENERGYUNIT, FORCEUNIT, FREQUENCYUNIT, ILLUMINANCEUNIT, INDUCTANCEUNIT,
        LENGTHUNIT, LUMINOUSFLUXUNIT, LUMINOUSINTENSITYUNIT, MAGNETICFLUXDENSITYUNIT, MAGNETICFLUXUNIT,
        MASSUNIT, PLANEANGLEUNIT, POWERUNIT, PRESSUREUNIT, RADIOACTIVITYUNIT, SOLIDANGLEUNIT,
        THERMODYNAMICTEMPERATUREUNIT, TIMEUNIT, VOLUMEUNIT, USERDEFINED
    }
}
