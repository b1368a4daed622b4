/*
 * Holds process-wide import settings in static fields: the file name, the schema version, and the
 * units for area, length, mass, angle, temperature, time and volume. It also holds angle and
 * length scale factors, a precision value and an element counter. Because the fields are static,
 * every importer shares them, and the values persist until overwritten.
 */
using Xbim.Common.Step21;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public static class IfcImportParams
    {
        #region read and write params
        public static string FileName;
        public static XbimSchemaVersion IfcSchemaVersion;
        public static Unit AreaUnit;
        public static Unit LengthUnit;
        public static Unit MassUnit;
        public static Unit PlaneAngleUnit;
        public static Unit ThermodynamicTemperatureUnit;
        public static Unit TimeUnit;
        public static Unit VolumeUnit;
        #endregion


        #region temporary
        public static double AngleFactor = 1;
        public static double LengthFactor = 1;
        public static double Precision = 0.001;
        public static int IfcBuildingElementId = 0;
        #endregion
    }
}
