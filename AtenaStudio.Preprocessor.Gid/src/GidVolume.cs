/*
 * Reads one GiD volume record in binary or ASCII form and builds a solid from its boundary
 * surfaces, which it looks up by id in the importer's surface dictionary. A volume can therefore
 * resolve only surfaces already imported. Both readers store the surface count, ids, orientation
 * flags and center in the fields, then hand the resolved surfaces to CreateSolid. CreateSolid
 * returns null for a frozen layer and logs an error when the solid cannot be built. When a surface
 * id is unknown, the reader consumes the rest of the record and returns null, so the next record
 * starts at the right position.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System.Globalization;
using System.Linq;

namespace AtenaStudio.Preprocessor.Gid
{
    public class GidVolume : GidGeometry
    {
        /// <summary>
        /// These hold the values of the most recently read record; each call to ReadBinary or
        /// ReadASCII overwrites them.
        /// </summary>
        private int NumSurfaces;
        private int[] SurfaceIds;
        private bool[] SurfaceOrientations;
        private double XCenter;
        private double YCenter;
        private double ZCenter;

        /// <summary>
        /// The header supplies the LayerId and ImportedId that CreateSolid uses.
        /// </summary>
        public GidVolume(GidGeometryHeader header)
        {
            geometryHeader = header;
        }

        /// <summary>
        /// The binary layout is one int count, then count int ids, then count int orientation
        /// flags, then three doubles for the center. The reader adds every byte it reads to
        /// byteNumber.
        /// </summary>
        public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            NumSurfaces = importer.binary.ReadInt32();
            byteNumber += 4;

            SurfaceIds = new int[NumSurfaces];
            GmSurface[] boundarySurfaces = new GmSurface[NumSurfaces];
            for (int i = 0; i < NumSurfaces; i++)
            {
                SurfaceIds[i] = importer.binary.ReadInt32();
                byteNumber += 4;

                if (importer.Surfaces.TryGetValue(SurfaceIds[i], out GmSurface surface))
                {
                    // For a trimmed surface, the first trim surface stands in as the boundary.
                    if (surface.HasTrimSurfaces)
                        boundarySurfaces[i] = surface.TrimSurfaces.First();
                    else
                        boundarySurfaces[i] = surface;
                }
                else
                {
                    // Skips the ids not yet read, all orientation flags and the 24-byte center.
                    // For example, with 3 surfaces and a miss at i = 0, it skips 4*2 + 4*3 + 24 =
                    // 44 bytes.
                    int nBytes = (4 * (NumSurfaces - i - 1)) + (4 * NumSurfaces) + 24;
                    importer.binary.ReadBytes(nBytes);
                    byteNumber += nBytes;
                    return null;
                }
            }

            SurfaceOrientations = new bool[NumSurfaces];
            for (int i = 0; i < NumSurfaces; i++)
            {
                // Only a flag value of 1 counts as true.
                SurfaceOrientations[i] = importer.binary.ReadInt32() == 1;
                byteNumber += 4;
            }

            XCenter = importer.binary.ReadDouble();
            YCenter = importer.binary.ReadDouble();
            ZCenter = importer.binary.ReadDouble();
            byteNumber += 24;

            var solidCenter = new CcPoint3d(XCenter, YCenter, ZCenter);

            return CreateSolid(importer, boundarySurfaces, SurfaceOrientations, solidCenter);
        }

        /// <summary>
        /// The ASCII layout is a count line, an ids line, an orientations line and a center line,
        /// with values separated by single spaces. Unlike the binary reader, it uses a surface as
        /// found and does not substitute a trim surface.
        /// </summary>
        public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            var line = importer.stream.ReadLine();
            lineNumber++;
            NumSurfaces = int.Parse(line);

            line = importer.stream.ReadLine().Trim();
            var stringOfSurfaceIds = line.Split(' ');

            line = importer.stream.ReadLine().Trim();
            var stringOfSurfaceOrientations = line.Split(' ');
            lineNumber += 2;

            // The ids line must hold at least NumSurfaces entries, because the loop below indexes
            // up to the count.
            SurfaceIds = System.Array.ConvertAll(stringOfSurfaceIds, int.Parse);
            // Only the exact token "1" counts as true.
            SurfaceOrientations = System.Array.ConvertAll(stringOfSurfaceOrientations, s => s == "1");

            GmSurface[] boundarySurfaces = new GmSurface[NumSurfaces];
            for (int i = 0; i < NumSurfaces; i++)
            {
                if (importer.Surfaces.TryGetValue(SurfaceIds[i], out GmSurface surface))
                {
                    boundarySurfaces[i] = surface;
                }
                else
                {
                    // Consume the center line before returning so the next record starts aligned.
                    importer.stream.ReadLine();
                    return null;
                }
            }

            line = importer.stream.ReadLine().Trim();
            var stringOfSolidCenter = line.Split(' ');

            // Invariant culture means the decimal separator is always '.', whatever the machine's
            // locale.
            XCenter = double.Parse(stringOfSolidCenter[0], CultureInfo.InvariantCulture);
            YCenter = double.Parse(stringOfSolidCenter[1], CultureInfo.InvariantCulture);
            ZCenter = double.Parse(stringOfSolidCenter[2], CultureInfo.InvariantCulture);
            var solidCenter = new CcPoint3d(XCenter, YCenter, ZCenter);

            return CreateSolid(importer, boundarySurfaces, SurfaceOrientations, solidCenter);
        }

        /// <summary>
        /// A layer id missing from importer.Layers does not block creation; only a frozen layer
        /// returns null, and it does so without logging.
        /// </summary>
        private CcGeometryBase CreateSolid(GeometryAndConditionImporter importer, GmSurface[] boundarySurfaces, bool[] surfaceOrientations, CcPoint3d solidCenter)
        {
            if (importer.Layers.TryGetValue(geometryHeader.LayerId, out Layer layer))
            {
                if (layer.IsFrozen)
                {
                    return null;
                }
            }

            var solid = CcSolidCreator.CreateSolid(boundarySurfaces.Select(s => s.CcSurface));
            if (solid != null && solid.IsValid)
            {
                return solid;
            }

            // The log lists the boundary surface ids so a failed volume can be traced back to its
            // inputs.
            ActiveState.Log.Error("Create solid error", $"Unable to create solid (id={geometryHeader.ImportedId}) from surfaces: {boundarySurfaces.Select(s => s.Id).ToArray().ToStringSeparatedByComma()}.");
            return null;
        }
    }
}
