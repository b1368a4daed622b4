/*
 * Reads a GiD contact-volume record, in binary or ASCII form, and builds a 3D interface between
 * two surfaces that are already imported. Each reader first takes the number of solids. Only a
 * count of 2 leads to CreateInterface3D; any other count consumes the rest of the record, logs an
 * error and yields null. Surface ids, orientation flags and the center are kept in fields, and
 * each reader advances the caller's byte or line counter by what it consumes.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Gid
{
    /// <summary>
    /// Each instance keeps its header for the imported id used in logs and the layer id used in the
    /// frozen check.
    /// </summary>
    public class GidContactVolume : GidGeometry
    {
        #region Svate atributy

        private int NumSolids;

        /// <summary>
        /// This is filled only when the record names exactly two solids; CreateInterface3D reads
        /// its first two entries.
        /// </summary>
        private int[] SurfaceIds;

        private bool[] SurfaceOrientations;

        private CcPoint3d Center;

        #endregion

        public GidContactVolume(GidGeometryHeader header)
        {
            geometryHeader = header;
        }

        /// <summary>
        /// Nacitanie informacii o rozhrani v binarnom formate
        /// </summary>
        /// <param name="importer"></param>
        /// <param name="byteNumber"></param>
        /// <returns></returns>
        public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            // The count is read first; when it is not 2, the rest of the record is read and
            // discarded.
            NumSolids = importer.binary.ReadInt32();
            byteNumber += 4;

            if (NumSolids == 2)
            {
                SurfaceIds = new int[NumSolids];
                for (int i = 0; i < NumSolids; i++)
                {
                    SurfaceIds[i] = importer.binary.ReadInt32();
                    byteNumber += 4;
                }

                SurfaceOrientations = new bool[NumSolids];
                for (int i = 0; i < NumSolids; i++)
                {
                    // An orientation is true only for the value 1; any other integer reads as
                    // false.
                    SurfaceOrientations[i] = importer.binary.ReadInt32() == 1 ? true : false;
                    byteNumber += 4;
                }

                // The center is stored as three doubles, unlike the single-precision values of arc
                // records.
                Center = new CcPoint3d(importer.binary.ReadDouble(),
                                       importer.binary.ReadDouble(),
                                       importer.binary.ReadDouble());

                // One more integer ends the record and is consumed without being kept.
                importer.binary.ReadInt32();

                // Three 8-byte doubles plus that integer make 28 bytes.
                byteNumber += 28;

                return CreateInterface3D(importer, SurfaceIds[0], SurfaceIds[1]);
            }

            // Ids and orientations, then the center and the trailing integer, keep the stream aligned.
            for (int i = 0; i < 2 * NumSolids; i++)
            {
                importer.binary.ReadInt32();
                byteNumber += 4;
            }
            importer.binary.ReadDouble();
            importer.binary.ReadDouble();
            importer.binary.ReadDouble();
            importer.binary.ReadInt32();
            byteNumber += 28;

            ActiveState.Log.Error("Create interface3D error", string.Format("Error loading interface3D (id={0}).", this.geometryHeader.ImportedId));

            return null;
        }

        /// <summary>
        /// Nacitanie informacii o rozhrani v ASCII formate
        /// </summary>
        /// <param name="importer"></param>
        /// <param name="lineNumber"></param>
        /// <returns></returns>
        public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            // In ASCII the count is alone on its line and is parsed without trimming.
            NumSolids = int.Parse(importer.stream.ReadLine());
            lineNumber++;

            if (NumSolids == 2)
            {
                string[] ids = importer.stream.ReadLine().Trim().Split(' ');
                string[] orientations = importer.stream.ReadLine().Trim().Split(' ');
                lineNumber += 2;

                // Every id on the line is converted; a malformed one makes int.Parse throw.
                SurfaceIds = Array.ConvertAll(ids, int.Parse);
                SurfaceOrientations = Array.ConvertAll(orientations, s => s == "1" ? true : false);

                // The center line and the line after it are read only to move past them.
                importer.stream.ReadLine().Trim().Split(' ');
                importer.stream.ReadLine();
                lineNumber += 2;

                return CreateInterface3D(importer, SurfaceIds[0], SurfaceIds[1]);
            }

            // Ids, orientations, center and the line after it are skipped, as above.
            for (int i = 0; i < 4; i++)
            {
                importer.stream.ReadLine();
            }
            // Four lines are skipped whatever the count was.
            lineNumber += 4;

            ActiveState.Log.Error("Create interface3D error", string.Format("Error loading interface3D (id={0}).", this.geometryHeader.ImportedId));

            return null;
        }

        /// <summary>
        /// Vytvorenie rozhrania 3d zo dvoch ploch
        /// </summary>
        /// <param name="importer"></param>
        /// <param name="firstSurfaceId">ID prvej plochy</param>
        /// <param name="secondSurfaceId">ID druhej plochy</param>
        /// <returns></returns>
        private CcGeometryBase CreateInterface3D(GeometryAndConditionImporter importer, int firstSurfaceId, int secondSurfaceId)
        {
            // A frozen layer drops the interface silently, without a log entry.
            if (importer.Layers.TryGetValue(geometryHeader.LayerId, out AtenaStudio.Preprocessor.Data.Layer layer) && layer.IsFrozen)
            {
                return null;
            }

            // Both surfaces must already be in the importer; if either is missing, null is
            // returned without a log entry.
            if (importer.Surfaces.TryGetValue(SurfaceIds[0], out GmSurface surface1) &&
                importer.Surfaces.TryGetValue(SurfaceIds[1], out GmSurface surface2))
            {
                // The library builds the interface from the two surface geometries; a null or
                // invalid result is logged and discarded.
                CcInterface3d interface3d = CcInterface3d.Create(surface1.CcSurface, surface2.CcSurface);

                if (interface3d != null && interface3d.IsValid)
                {
                    return interface3d;
                }
                else
                {
                    ActiveState.Log.Error("Create interface3D error", string.Format("Unable to create interface3D (id={0}).", this.geometryHeader.ImportedId));
                }
            }

            return null;
        }
    }
}
