/*
 * Base for geometry records: a subclass keeps the already-parsed header in geometryHeader, then
 * reads its own body in binary or ASCII form and returns the built geometry or null.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;


namespace AtenaStudio.Preprocessor.Gid
{
    public abstract class GidGeometry
    {
        public GidGeometryHeader geometryHeader;

        public abstract CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber);

        public abstract CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber);
    }
}
