/*
 * Reads the body of a planar surface record in binary or ASCII form and builds a surface from its
 * boundary curves. The body lists the ids of its boundary lines, which GetBoundaryCurves resolves
 * against the curves and polylines the importer has already stored. The mesh ids, referencing
 * points and plane equation that follow are consumed without being parsed. CreatePlanarSurface
 * then skips frozen layers and passes the resolved curves to CcSurfaceCreator. It logs an error
 * when the boundary is incomplete or no surface can be built.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace AtenaStudio.Preprocessor.Gid
{
    public class GidPlanarSurface : GidGeometry
    {
        // Header Line
        private int NumBoundaryLines;

        // 1st Line
        private int[] CurveIds;

        public GidPlanarSurface(GidGeometryHeader header)
        {
            this.geometryHeader = header;
        }

        public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            NumBoundaryLines = importer.binary.ReadInt32();
            byteNumber += 4;
            // The count is checked against the bytes left before the id array is allocated, so a
            // negative or oversized value throws InvalidDataException.
            if (NumBoundaryLines < 0 || 4L * NumBoundaryLines > importer.binary.BaseStream.Length - importer.binary.BaseStream.Position)
            {
                throw new InvalidDataException($"Invalid number of boundary lines of planar surface (id={geometryHeader.ImportedId}).");
            }
            CurveIds = new int[NumBoundaryLines];
            for (int i = 0; i < NumBoundaryLines; i++)
            {
                CurveIds[i] = importer.binary.ReadInt32();
                byteNumber += 4;
            }

            // Get curves of external boundary
            var outerBoundary = GetBoundaryCurves(importer);

            // Read ID of mesh data
            importer.binary.BaseStream.Position += 2 * 3 * 4;
            // Position is moved past the 24-byte mesh id block instead of reading it; the next two
            // blocks, 24 and 12 bytes, are passed over in the same way.
            byteNumber += 24;

            // Read ID of 2 referencing points
            importer.binary.BaseStream.Position += 2 * 3 * 4;
            byteNumber += 24;

            // Read plane equation
            importer.binary.BaseStream.Position += 3 * 4;
            byteNumber += 12;

            return CreatePlanarSurface(importer, outerBoundary);
        }

        public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            // ASCII layout: a line with the count, a line with the ids, and then three lines that
            // are read and discarded.
            NumBoundaryLines = int.Parse(importer.stream.ReadLine());
            lineNumber++;
            string[] str = importer.stream.ReadLine().Trim().Split(' ');
            lineNumber++;
            CurveIds = Array.ConvertAll(str, new Converter<string, int>(int.Parse));

            // Get curves of external boundary
            var outerBoundary = GetBoundaryCurves(importer);

            // Read ID of mesh data
            importer.stream.ReadLine();
            lineNumber++;

            // Read ID of 2 referencing Points
            importer.stream.ReadLine();
            lineNumber++;

            // Read plane equation
            importer.stream.ReadLine();
            lineNumber++;

            return CreatePlanarSurface(importer, outerBoundary);
        }

        private CcGeometryBase CreatePlanarSurface(GeometryAndConditionImporter importer, List<CcSimpleCurve> outerBoundary)
        {
            // 凍結レイヤを除外
            if (importer.Layers.TryGetValue(geometryHeader.LayerId, out Layer layer))
            {
                if (layer.IsFrozen)
                {
                    return null;
                }
            }
            // 曲面を作成
            if (outerBoundary == null || outerBoundary.Count < 3)
            {
                ActiveState.Log.Error("Create planar surface error", $"Unable to create planar surface (id={geometryHeader.ImportedId}) because the outer curves are not complete.");
                return null;
            }
            var surface = CcSurfaceCreator.Create(outerBoundary);
            if (surface == null)
            {
                // The log lists the boundary curve ids in ascending order.
                ActiveState.Log.Error("Create planar surface error", $"Unable to create planar surface (id={geometryHeader.ImportedId}) from the outer curves: {outerBoundary.Select(c => c.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma()}");
                return null;
            }

            return surface;
        }

        /// <summary>
        /// A polyline id adds every segment it has, so the check below counts resolved ids rather
        /// than curves; any missing id returns null.
        /// </summary>
        private List<CcSimpleCurve> GetBoundaryCurves(GeometryAndConditionImporter importer)
        {
            List<CcSimpleCurve> outerBoundary = new List<CcSimpleCurve>();
            int resolvedIds = 0;
            for (int i = 0; i < NumBoundaryLines; i++)
            {
                // Curves are searched before polylines, so an id present in both is taken as a
                // single curve.
                if (importer.Curves.TryGetValue(CurveIds[i], out GmCurve curve))
                {
                    outerBoundary.Add(curve.CcCurve as CcSimpleCurve);
                    resolvedIds++;
                    continue;
                }
                if (importer.Polylines.TryGetValue(CurveIds[i], out List<GmCurve> polyline))
                {
                    resolvedIds++;
                    foreach (var segment in polyline)
                    {
                        outerBoundary.Add(segment.CcCurve as CcSimpleCurve);
                    }
                    continue;
                }
            }

            // For ids [10, 11, 12] where 11 is a two-segment polyline, resolvedIds is 3 and the
            // boundary holds four curves. An id found in neither collection makes the counts
            // differ, and null is returned.
            if (resolvedIds != NumBoundaryLines)
            {
                return null;
            }

            return outerBoundary;
        }
    }
}
