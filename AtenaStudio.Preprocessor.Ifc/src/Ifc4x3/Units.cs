/*
 * Reads the first unit assignment of an IFC4x3 model into the static unit fields of
 * IfcImportParams, using the IFC4x3 measure classes and the IFC4x3 IfcUnitEnum. Import picks a
 * per-kind method by the unit's concrete type. That method's switch chooses the target field by
 * unit type and passes it by ref to a details method, which replaces the field with a freshly
 * filled Unit. The IFC4 importer writes the same fields, so both schemas end up in one shared set
 * of units.
 */
using CALMENO.GeometryLibrary;
using System.Linq;
using Xbim.Common;
using Xbim.Ifc;
using Xbim.Ifc4x3.MeasureResource;
using AtenaStudio.Preprocessor.Logging;

namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc4x3
{
    /// <summary>
    /// Statička klasa sa funckijama za import
    /// jedinica mjere
    /// </summary>
    internal static class Units
    {
        /// <summary>
        /// Staticka funkcija za import jedinica iz
        /// IfcStore
        /// </summary>
        public static void Import(IfcStore ifcStore, Log log)
        {
            // Only the first IfcUnitAssignment found among the store instances is used; further
            // assignments are not read.
            IfcUnitAssignment ifcUnitAssignment = ifcStore.Instances.OfType<IfcUnitAssignment>().FirstOrDefault();
            if (ifcUnitAssignment == null)
            {
                // No assignment means nothing is imported: a warning is logged and every unit
                // field keeps its earlier value, which may be null if nothing set it before.
                log.Warning("Imported IFC project contains no units.", null);
                return;
            }

            foreach (var ifcUnit in ifcUnitAssignment.Units)
            {
                // The offset subtype is tested before its base type IfcConversionBasedUnit, since
                // the base-type test would also match it and the offset would be lost. Derived,
                // monetary and any other unit kinds match no branch and are skipped.
                if (ifcUnit is IfcConversionBasedUnitWithOffset)
                    ImportCBWOUnit(ifcUnit as IfcConversionBasedUnitWithOffset);
                else if (ifcUnit is IfcConversionBasedUnit)
                    ImportCBUnit(ifcUnit as IfcConversionBasedUnit);
                else if (ifcUnit is IfcSIUnit)
                    ImportSIUnit(ifcUnit as IfcSIUnit);
            }
        }

        /// <summary>
        /// Staticka funkcija za import SI jedinice
        /// </summary>
        private static void ImportSIUnit(IfcSIUnit ifcUnit)
        {
            // The seven listed unit types are the only ones mapped; a unit of any other type
            // passes through the switch without changing a field.
            switch (ifcUnit.UnitType)
            {
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.AREAUNIT:
                    ImportSIUnitDetails(ref IfcImportParams.AreaUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.LENGTHUNIT:
                    ImportSIUnitDetails(ref IfcImportParams.LengthUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.MASSUNIT:
                    ImportSIUnitDetails(ref IfcImportParams.MassUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.PLANEANGLEUNIT:
                    ImportSIUnitDetails(ref IfcImportParams.PlaneAngleUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT:
                    ImportSIUnitDetails(ref IfcImportParams.ThermodynamicTemperatureUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.TIMEUNIT:
                    ImportSIUnitDetails(ref IfcImportParams.TimeUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.VOLUMEUNIT:
                    ImportSIUnitDetails(ref IfcImportParams.VolumeUnit, ifcUnit);
                    break;
            }
        }

        /// <summary>
        /// Staticka funkcija za import detalja SI jedinica
        /// </summary>
        private static void ImportSIUnitDetails(ref Unit unit, IfcSIUnit ifcUnit)
        {
            // Assigning a new Unit through the ref parameter replaces the IfcImportParams field
            // itself. A later unit of the same type therefore wins, and an SI unit leaves no
            // factor or offset from an earlier unit behind.
            unit = new Unit();
            unit.Name = ifcUnit.FullName;
            unit.Symbol = ifcUnit.Symbol;
        }

        /// <summary>
        /// Staticka funkcija za import Konverzivnih
        /// jedinica
        /// </summary>
        private static void ImportCBUnit(IfcConversionBasedUnit ifcUnit)
        {
            // Uses the same seven-way mapping as the SI case, so one field can receive an SI unit
            // or a conversion-based unit depending on which appears last in the assignment.
            switch (ifcUnit.UnitType)
            {
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.AREAUNIT:
                    ImportCBUnitDetails(ref IfcImportParams.AreaUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.LENGTHUNIT:
                    ImportCBUnitDetails(ref IfcImportParams.LengthUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.MASSUNIT:
                    ImportCBUnitDetails(ref IfcImportParams.MassUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.PLANEANGLEUNIT:
                    ImportCBUnitDetails(ref IfcImportParams.PlaneAngleUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT:
                    ImportCBUnitDetails(ref IfcImportParams.ThermodynamicTemperatureUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.TIMEUNIT:
                    ImportCBUnitDetails(ref IfcImportParams.TimeUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.VOLUMEUNIT:
                    ImportCBUnitDetails(ref IfcImportParams.VolumeUnit, ifcUnit);
                    break;
            }
        }

        /// <summary>
        /// Staticka funkcija za import detalja 
        /// Konverzivnih jedinica
        /// </summary>
        private static void ImportCBUnitDetails(ref Unit unit, IfcConversionBasedUnit ifcUnit)
        {
            unit = new Unit();
            unit.Name = ifcUnit.FullName;
            unit.Symbol = ifcUnit.Symbol;
            // Only the raw value of the factor's measure is cast to double; its unit component is
            // not read, so a value component of 0.3048 is stored as exactly 0.3048.
            unit.ConversionFactor = (double)ifcUnit.ConversionFactor.ValueComponent.Value;
        }

        /// <summary>
        /// Staticka funkcija za import Konverzivnih jedinica
        /// sa komponentom pozicije
        /// </summary>
        private static void ImportCBWOUnit(IfcConversionBasedUnitWithOffset ifcUnit)
        {
            // The mapping matches the other two switches, so the offset variant can overwrite a
            // unit of the same type set by an earlier entry.
            switch (ifcUnit.UnitType)
            {
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.AREAUNIT:
                    ImportCBWOUnitDetails(ref IfcImportParams.AreaUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.LENGTHUNIT:
                    ImportCBWOUnitDetails(ref IfcImportParams.LengthUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.MASSUNIT:
                    ImportCBWOUnitDetails(ref IfcImportParams.MassUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.PLANEANGLEUNIT:
                    ImportCBWOUnitDetails(ref IfcImportParams.PlaneAngleUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT:
                    ImportCBWOUnitDetails(ref IfcImportParams.ThermodynamicTemperatureUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.TIMEUNIT:
                    ImportCBWOUnitDetails(ref IfcImportParams.TimeUnit, ifcUnit);
                    break;
                case Xbim.Ifc4x3.MeasureResource.IfcUnitEnum.VOLUMEUNIT:
                    ImportCBWOUnitDetails(ref IfcImportParams.VolumeUnit, ifcUnit);
                    break;
            }
        }

        /// <summary>
        /// Staticka funkcija za import detalja 
        /// konverzivnih jedinica sa komponentom pozicije
        /// </summary>
        private static void ImportCBWOUnitDetails(ref Unit unit, IfcConversionBasedUnitWithOffset ifcUnit)
        {
            unit = new Unit();
            unit.Name = ifcUnit.FullName;
            unit.Symbol = ifcUnit.Symbol;
            unit.ConversionFactor = (double)ifcUnit.ConversionFactor.ValueComponent.Value;
            // The offset is copied as a plain double next to the factor; this code does not apply
            // either of them to any value.
            unit.ConversionOffset = (double)ifcUnit.ConversionOffset.Value;
        }
    }
}
