/*
 * Reads the body of a NURBS curve record in binary or ASCII form and builds a CcNurbsCurve between
 * two points the importer has already registered. Both readers fill the same fields from different
 * layouts: degree, control points, knot vector, length, optional weights and end point ids. The
 * binary layout puts the end ids last, while the ASCII layout puts them first on a header line.
 * CreateNURBSCurve then skips frozen layers and turns a degree-1 curve with two control points
 * into a line. For other curves it snaps the end control points onto the registered points and
 * drops the outer knots before creating the curve.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;


namespace AtenaStudio.Preprocessor.Gid
{
    public class GidNURBSCurve : GidGeometry
    {
        private int StartPointId;
        private int EndPointId;
        private int ControlPointsCount;
        private int Degree;
        private double Length;
        private CcPoint3d[] ControlPoints;
        private double[] KnotVector;
        private bool IsRational;
        private double[] Weights;

        public GidNURBSCurve(GidGeometryHeader header)
        {
            this.geometryHeader = header;
        }

        public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            // Read general info of the curve
            ControlPointsCount = importer.binary.ReadInt32();
            Degree = importer.binary.ReadInt32();
            byteNumber += 2 * 4;
            long remainingBytes = importer.binary.BaseStream.Length - importer.binary.BaseStream.Position;
            // Before anything is allocated, the control points, knots and weights are checked
            // against the bytes left in the stream. Three doubles per control point, n + d + 1
            // knots and up to n weights make 4n + d + 1 doubles; for example, n = 4 and d = 3 need
            // 160 bytes. The product is computed in long so large counts cannot overflow.
            if (ControlPointsCount < 0 || Degree < 0 || (4L * ControlPointsCount + Degree + 1) * 8 > remainingBytes)
            {
                throw new InvalidDataException($"Invalid NURBS curve size (id={geometryHeader.ImportedId}).");
            }

            // Read control points of the curve
            ControlPoints = new CcPoint3d[ControlPointsCount];
            for (int i = 0; i < ControlPointsCount; i++)
            {
                double x = importer.binary.ReadDouble();
                double y = importer.binary.ReadDouble();
                double z = importer.binary.ReadDouble();
                byteNumber += 3 * 8;
                ControlPoints[i] = new CcPoint3d(x, y, z);
            }

            // Read knot vector of the curve
            KnotVector = new double[ControlPointsCount + Degree + 1];
            for (int i = 0; i < KnotVector.Length; i++)
            {
                KnotVector[i] = importer.binary.ReadDouble();
                byteNumber += 8;
            }

            // Read curve length
            Length = importer.binary.ReadDouble();
            byteNumber += 8;

            // Read weights of each control point
            IsRational = importer.binary.ReadInt32() == 1;
            byteNumber += 4;
            if (IsRational)
            {
                Weights = new double[ControlPointsCount];
                for (int i = 0; i < ControlPointsCount; i++)
                {
                    Weights[i] = importer.binary.ReadDouble();
                    byteNumber += 8;
                }
            }

            // Read ID of controlling points
            StartPointId = importer.binary.ReadInt32();
            EndPointId = importer.binary.ReadInt32();
            byteNumber += 2 * 4;

            return CreateNURBSCurve(importer, StartPointId, EndPointId);
        }

        public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            // Read general info of the curve
            string[] curveLines = importer.stream.ReadLine().Trim().Split(' ');
            lineNumber++;
            // The header line holds the start id, end id, control point count, degree and length,
            // in that order.
            StartPointId = int.Parse(curveLines[0]);
            EndPointId = int.Parse(curveLines[1]);
            ControlPointsCount = int.Parse(curveLines[2]);
            Degree = int.Parse(curveLines[3]);
            Length = double.Parse(curveLines[4], CultureInfo.InvariantCulture);

            // Read control points of the curve
            var controlPoints = new List<CcPoint3d>();
            for (int i = 0; i < ControlPointsCount; i++)
            {
                // Like the other lines, control point lines are trimmed.
                string[] pointLines = importer.stream.ReadLine().Trim().Split(' ');
                lineNumber++;
                double x = double.Parse(pointLines[0], CultureInfo.InvariantCulture);
                double y = double.Parse(pointLines[1], CultureInfo.InvariantCulture);
                double z = double.Parse(pointLines[2], CultureInfo.InvariantCulture);
                controlPoints.Add(new CcPoint3d(x, y, z));
            }
            ControlPoints = controlPoints.ToArray();

            // Read knot vector of the curve
            string[] knotVectorLines = importer.stream.ReadLine().Trim().Split(' ');
            lineNumber++;
            // Unlike the binary reader, this takes the knot count from the number of tokens on the
            // line.
            KnotVector = new double[knotVectorLines.Length];
            for (int i = 0; i < KnotVector.Length; i++)
            {
                KnotVector[i] = double.Parse(knotVectorLines[i], CultureInfo.InvariantCulture);
            }

            // Read weights of each control point
            string[] weightLines = importer.stream.ReadLine().Trim().Split(' ');
            lineNumber++;
            // The weight line is a flag token, followed by one weight per control point when the
            // flag is '1'. For example, '1 1 0.7 1' gives weights [1, 0.7, 1]. Any other flag
            // fills n weights with 1.
            IsRational = weightLines[0] == "1" ? true : false;
            if (IsRational)
            {
                Weights = Array.ConvertAll(weightLines, w => double.Parse(w, CultureInfo.InvariantCulture));
                Weights = Weights.Skip(1).ToArray();
            }
            else
            {
                Weights = Enumerable.Repeat<double>(1, ControlPointsCount).ToArray();
            }

            return CreateNURBSCurve(importer, StartPointId, EndPointId);
        }

        private CcGeometryBase CreateNURBSCurve(GeometryAndConditionImporter importer, int startPointId, int endPointId)
        {
            // 凍結レイヤを除外
            if (importer.Layers.TryGetValue(geometryHeader.LayerId, out Layer layer))
            {
                if (layer.IsFrozen)
                {
                    return null;
                }
            }
            // NURBS曲線を作成
            if (importer.Points.TryGetValue(startPointId, out GmPoint start) && importer.Points.TryGetValue(endPointId, out GmPoint end))
            {
                // Deal with a straight line inputted as a NURBS curve.
                if (Degree == 1 && ControlPoints.Count() == 2)
                {
                    return CcLineCurve.Create(start.CcPoint, end.CcPoint);
                }

                // In an epsilon case, Gid may slightly different between the start point location of GeometryHeader and control points. It might be its bug.
                // If that happen, the application can't deal with is as a continuous curve.
                ControlPoints[0] = start.CcPoint.Location;
                ControlPoints[ControlPointsCount - 1] = end.CcPoint.Location;
                // Drops the first and last knots. For example, [0,0,0,0,1,1,1,1] for n = 4 and d =
                // 3 becomes [0,0,0,1,1,1], which has length n + d - 1.
                double[] tangents = KnotVector.Skip(1).Take(KnotVector.Length - 2).ToArray();
                var curve = CcNurbsCurve.Create(Degree, ControlPoints, tangents, Weights, start.CcPoint, end.CcPoint);
                // A curve that CcNurbsCurve.Create returns as null or as not valid is logged and
                // discarded.
                if (curve != null && curve.IsValid)
                {
                    return curve;
                }
                // NURBS曲線が作成できなかった場合
                ActiveState.Log.Error("Create NURBS curve error", $"Unable to create NURBS curve (id={geometryHeader.ImportedId}).");
                return null;
            }
            // NURBS曲線が作成できなかった場合
            ActiveState.Log.Error("Create NURBS curve error", $"Unable to create NURBS curve (id={geometryHeader.ImportedId}) because the start point (id={startPointId}) or end points (id={endPointId}) were not found.");
            return null;
        }
    }
}
