/*
 * Reads the unit assignment of an IFC 2x3 model and stores supported units in static fields of
 * IfcImportParams. Import takes the first IfcUnitAssignment, or logs a warning and returns if
 * there is none. Each listed unit goes to the SI or the conversion-based handler by its entity
 * type. Each handler picks the target field from the unit type and passes it by reference, so a
 * new Unit replaces the field's previous value. Only area, length, mass, plane angle, temperature,
 * time and volume units are stored, and a later unit of the same type overwrites an earlier one.
 */
using AtenaStudio.Preprocessor.Logging;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc2x3.MeasureResource;

namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc2x3
{
    internal static class Units
    {
        public static void Import(IfcStore ifcStore, Log log)
        {
            // Only the first assignment is read; any further IfcUnitAssignment instances in the
            // model are ignored.
            var unitAssignment = ifcStore.Instances.OfType<IfcUnitAssignment>().FirstOrDefault();

            if (unitAssignment == null)
            {
                log.Warning("Imported IFC project contains no units.");
                return;
            }

            // Units that are neither conversion-based nor SI match neither test below and are
            // skipped without a log entry.
            foreach (var unit in unitAssignment.Units)
            {
                if (unit is IfcConversionBasedUnit) { ImportCBUnit(unit as IfcConversionBasedUnit); continue; }
                if (unit is IfcSIUnit) { ImportSIUnit(unit as IfcSIUnit); continue; }
            }
        }

        private static void ImportSIUnit(IfcSIUnit ifcUnit)
        {
            switch (ifcUnit.UnitType)
            {
                // The static field is passed by ref, so the assignment inside ImportSIUnitDetails
                // writes straight into IfcImportParams.
                case IfcUnitEnum.AREAUNIT: ImportSIUnitDetails(ref IfcImportParams.AreaUnit, ifcUnit); return;
                case IfcUnitEnum.LENGTHUNIT: ImportSIUnitDetails(ref IfcImportParams.LengthUnit, ifcUnit); return;
                case IfcUnitEnum.MASSUNIT: ImportSIUnitDetails(ref IfcImportParams.MassUnit, ifcUnit); return;
                case IfcUnitEnum.PLANEANGLEUNIT: ImportSIUnitDetails(ref IfcImportParams.PlaneAngleUnit, ifcUnit); return;
                case IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT: ImportSIUnitDetails(ref IfcImportParams.ThermodynamicTemperatureUnit, ifcUnit); return;
                case IfcUnitEnum.TIMEUNIT: ImportSIUnitDetails(ref IfcImportParams.TimeUnit, ifcUnit); return;
                case IfcUnitEnum.VOLUMEUNIT: ImportSIUnitDetails(ref IfcImportParams.VolumeUnit, ifcUnit); return;
                // These types and any unlisted value fall through to default, leaving the matching
                // IfcImportParams fields unchanged.
                case IfcUnitEnum.ABSORBEDDOSEUNIT:
                case IfcUnitEnum.AMOUNTOFSUBSTANCEUNIT:
                case IfcUnitEnum.DOSEEQUIVALENTUNIT:
                case IfcUnitEnum.ELECTRICCAPACITANCEUNIT:
                case IfcUnitEnum.ELECTRICCHARGEUNIT:
                case IfcUnitEnum.ELECTRICCONDUCTANCEUNIT:
                case IfcUnitEnum.ELECTRICCURRENTUNIT:
                case IfcUnitEnum.ELECTRICRESISTANCEUNIT:
                case IfcUnitEnum.ELECTRICVOLTAGEUNIT:
                case IfcUnitEnum.ENERGYUNIT:
                case IfcUnitEnum.FORCEUNIT:
                case IfcUnitEnum.FREQUENCYUNIT:
                case IfcUnitEnum.ILLUMINANCEUNIT:
                case IfcUnitEnum.INDUCTANCEUNIT:
                case IfcUnitEnum.LUMINOUSFLUXUNIT:
                case IfcUnitEnum.LUMINOUSINTENSITYUNIT:
                case IfcUnitEnum.MAGNETICFLUXDENSITYUNIT:
                case IfcUnitEnum.MAGNETICFLUXUNIT:
                case IfcUnitEnum.POWERUNIT:
                case IfcUnitEnum.PRESSUREUNIT:
                case IfcUnitEnum.RADIOACTIVITYUNIT:
                case IfcUnitEnum.SOLIDANGLEUNIT:
                case IfcUnitEnum.USERDEFINED:
                default: return;
            }
        }

        /// <summary>
        /// Builds a new Unit with name and symbol only; ConversionFactor is not set here, so it
        /// keeps whatever value a fresh Unit has.
        /// </summary>
        private static void ImportSIUnitDetails(ref Unit unit, IfcSIUnit ifcUnit)
        {
            // A new object is created rather than the existing one being modified, so code still
            // holding the old Unit keeps its old values.
            unit = new Unit();
            unit.Name = ifcUnit.FullName;
            unit.Symbol = ifcUnit.Symbol;
        }

        /// <summary>
        /// Same dispatch as ImportSIUnit, but it goes to ImportCBUnitDetails so that the conversion
        /// factor is also stored.
        /// </summary>
        private static void ImportCBUnit(IfcConversionBasedUnit ifcUnit)
        {
            switch (ifcUnit.UnitType)
            {
                case IfcUnitEnum.AREAUNIT: ImportCBUnitDetails(ref IfcImportParams.AreaUnit, ifcUnit); return;
                case IfcUnitEnum.LENGTHUNIT: ImportCBUnitDetails(ref IfcImportParams.LengthUnit, ifcUnit); return;
                case IfcUnitEnum.MASSUNIT: ImportCBUnitDetails(ref IfcImportParams.MassUnit, ifcUnit); return;
                case IfcUnitEnum.PLANEANGLEUNIT: ImportCBUnitDetails(ref IfcImportParams.PlaneAngleUnit, ifcUnit); return;
                case IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT: ImportCBUnitDetails(ref IfcImportParams.ThermodynamicTemperatureUnit, ifcUnit); return;
                case IfcUnitEnum.TIMEUNIT: ImportCBUnitDetails(ref IfcImportParams.TimeUnit, ifcUnit); return;
                case IfcUnitEnum.VOLUMEUNIT: ImportCBUnitDetails(ref IfcImportParams.VolumeUnit, ifcUnit); return;
                // These types and any unlisted value fall through to default, leaving the matching
                // IfcImportParams fields unchanged.
                case IfcUnitEnum.ABSORBEDDOSEUNIT:
                case IfcUnitEnum.AMOUNTOFSUBSTANCEUNIT:
                case IfcUnitEnum.DOSEEQUIVALENTUNIT:
                case IfcUnitEnum.ELECTRICCAPACITANCEUNIT:
                case IfcUnitEnum.ELECTRICCHARGEUNIT:
                case IfcUnitEnum.ELECTRICCONDUCTANCEUNIT:
                case IfcUnitEnum.ELECTRICCURRENTUNIT:
                case IfcUnitEnum.ELECTRICRESISTANCEUNIT:
                case IfcUnitEnum.ELECTRICVOLTAGEUNIT:
                case IfcUnitEnum.ENERGYUNIT:
                case IfcUnitEnum.FORCEUNIT:
                case IfcUnitEnum.FREQUENCYUNIT:
                case IfcUnitEnum.ILLUMINANCEUNIT:
                case IfcUnitEnum.INDUCTANCEUNIT:
                case IfcUnitEnum.LUMINOUSFLUXUNIT:
                case IfcUnitEnum.LUMINOUSINTENSITYUNIT:
                case IfcUnitEnum.MAGNETICFLUXDENSITYUNIT:
                case IfcUnitEnum.MAGNETICFLUXUNIT:
                case IfcUnitEnum.POWERUNIT:
                case IfcUnitEnum.PRESSUREUNIT:
                case IfcUnitEnum.RADIOACTIVITYUNIT:
                case IfcUnitEnum.SOLIDANGLEUNIT:
                case IfcUnitEnum.USERDEFINED:
                default: return;
            }
        }

        private static void ImportCBUnitDetails(ref Unit unit, IfcConversionBasedUnit ifcUnit)
        {
            unit = new Unit();
            unit.Name = ifcUnit.FullName;
            unit.Symbol = ifcUnit.Symbol;
            // The factor's value component is read as a boxed Express value and unboxed to double.
            // For example, a unit defined as 0.3048 of a base length gives 0.3048. The unit
            // attached to the factor is not read. Unboxing throws InvalidCastException if the
            // stored value is not a double.
            unit.ConversionFactor = (double)((IExpressValueType)ifcUnit.ConversionFactor.ValueComponent).Value;
        }
    }
}
