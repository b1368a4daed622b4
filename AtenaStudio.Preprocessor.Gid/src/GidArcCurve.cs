/*
 * Reads one arc or circle record of a GiD geometry export, in binary or ASCII form, and turns it
 * into a library curve. Both readers take the start and end point ids and look them up among
 * points the importer already holds. They then read the center, radius and two angles, bring the
 * angles back toward a single turn, and read a 4×4 transformation matrix. CreateArcCurve builds
 * the result from these. The record's values live in instance fields, so CreateArcCurve must run
 * after a reader has filled them. Each reader advances the caller's byte or line counter by what
 * it consumes.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Globalization;
using System.IO;

namespace AtenaStudio.Preprocessor.Gid
{
    /// <summary>
    /// Each instance is bound to one geometry header, whose imported id goes into log messages and
    /// whose layer id drives the frozen-layer check.
    /// </summary>
    public class GidArcCurve : GidGeometry
    {
        #region Svate atributy

        private int StartPointId;

        private int EndPointId;

        /// <summary>
        /// Center and radius are in the arc's local plane; the transformation matrix places them in
        /// model space.
        /// </summary>
        private float XCenter;

        private float YCenter;

        private float Radius;

        /// <summary>
        /// Angles are in radians; CreateArcCurve may shift them so the start becomes zero, changing
        /// these fields in place.
        /// </summary>
        private float StartAngle;

        private float EndAngle;

        private CcTMatrix TransformationMatrix;

        #endregion

        public GidArcCurve(GidGeometryHeader header)
        {
            this.geometryHeader = header;
        }

        /// <summary>
        /// Nacitanie informacii o krivke v binarnom formate
        /// </summary>
        /// <param name="importer"></param>
        /// <param name="byteNumber"></param>
        /// <returns></returns>
        public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            StartPointId = importer.binary.ReadInt32();
            EndPointId = importer.binary.ReadInt32();
            // Two 32-bit ids make 8 bytes.
            byteNumber += 8;

            // Both endpoints must already be imported; otherwise the rest of the record is skipped
            // and null is returned.
            if (importer.Points.TryGetValue(StartPointId, out GmPoint startPoint) &&
                importer.Points.TryGetValue(EndPointId, out GmPoint endPoint))
            {
                XCenter = importer.binary.ReadSingle();
                YCenter = importer.binary.ReadSingle();
                Radius = importer.binary.ReadSingle();
                StartAngle = importer.binary.ReadSingle();
                EndAngle = importer.binary.ReadSingle();
                // Five 32-bit floats make 20 bytes.
                byteNumber += 20;

                // When the end angle exceeds one full turn, both angles move down by 2π, which
                // keeps the sweep: 5 and 7 become about -1.283 and 0.717. A start below minus one
                // turn is moved up the same way.
                if (EndAngle > Math.PI * 2)
                {
                    StartAngle -= 2 * (float)Math.PI;
                    EndAngle -= 2 * (float)Math.PI;
                }
                else if (StartAngle < -Math.PI * 2)
                {
                    StartAngle += 2 * (float)Math.PI;
                    EndAngle += 2 * (float)Math.PI;
                }

                TransformationMatrix =
                     GetMatrix(importer.binary);

                // The sixteen floats of the matrix make 64 bytes.
                byteNumber += 64;

                return CreateArcCurve(importer, startPoint, endPoint);
            }

            ActiveState.Log.Error("Create arc curve error", string.Format("Unable to create arc curve (id={0}) because the start point (id={1}) or end points (id={2}) were not found.",
                this.geometryHeader.ImportedId, StartPointId, EndPointId));

            // The 84 bytes are the 20 bytes of center, radius and angles plus the 64 matrix bytes,
            // so the next record starts aligned.
            importer.binary.ReadBytes(84);
            byteNumber += 84;

            return null;
        }

        /// <summary>
        /// Nacitanie informacii o krivke v ASCII formate
        /// </summary>
        /// <param name="importer"></param>
        /// <param name="lineNumber"></param>
        /// <returns></returns>
        public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            // The first line of an ASCII record holds seven single-space-separated fields: two
            // point ids, center x and y, radius, and start and end angles.
            string[] str = importer.stream.ReadLine().Trim().Split(' ');
            lineNumber++;

            if (str.Length == 7)
            {
                StartPointId = int.Parse(str[0]);
                EndPointId = int.Parse(str[1]);

                if (importer.Points.TryGetValue(StartPointId, out GmPoint startPoint) &&
                    importer.Points.TryGetValue(EndPointId, out GmPoint endPoint))
                {
                    // Invariant culture makes a dot the decimal separator whatever the machine's
                    // settings.
                    XCenter = float.Parse(str[2], CultureInfo.InvariantCulture);
                    YCenter = float.Parse(str[3], CultureInfo.InvariantCulture);
                    Radius = float.Parse(str[4], CultureInfo.InvariantCulture);
                    StartAngle = float.Parse(str[5], CultureInfo.InvariantCulture);
                    EndAngle = float.Parse(str[6], CultureInfo.InvariantCulture);

                    // This is the same wrap as in the binary reader, with the full turn written as
                    // a literal close to 2π.
                    if (EndAngle > 6.28319)
                    {
                        StartAngle -= 2 * (float)Math.PI;
                        EndAngle -= 2 * (float)Math.PI;
                    }
                    else if (StartAngle < -6.28319)
                    {
                        StartAngle += 2 * (float)Math.PI;
                        EndAngle += 2 * (float)Math.PI;
                    }

                    TransformationMatrix = GetMatrix(importer.stream);
                    // The matrix takes four lines.
                    lineNumber += 4;

                    return CreateArcCurve(importer, startPoint, endPoint);
                }

                ActiveState.Log.Error("Create arc curve error", string.Format("Unable to create arc curve (id={0}) because the start point (id={1}) or end points (id={2}) were not found.",
                    this.geometryHeader.ImportedId, StartPointId, EndPointId));

                // Skips the four matrix lines so the next record starts on the right line.
                for (int i = 0; i < 4; i++)
                {
                    importer.stream.ReadLine();
                }
                lineNumber += 4;
            }


            return null;
        }

        /// <summary>
        /// Vytvorenie novej kruhovej krivky
        /// </summary>
        /// <param name="importer"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        private CcGeometryBase CreateArcCurve(
            GeometryAndConditionImporter importer,
            GmPoint startPoint,
            GmPoint endPoint
            )
        {
            // Arcs on a layer that exists and is frozen are dropped silently, without a log entry.
            if (importer.Layers.TryGetValue(geometryHeader.LayerId, out AtenaStudio.Preprocessor.Data.Layer layer) && layer.IsFrozen)
            {
                return null;
            }

            CcPoint3d center = new CcPoint3d(XCenter, YCenter, 0);
            // The center is mapped through the full matrix, while the plane axes come from the
            // matrix's X and Y directions.
            CcPoint3d newCenter = TransformationMatrix * center;
            // The radius is scaled by the average axis length from GetScale.
            double scale = GetScale(TransformationMatrix);

            CcPlane plane = new CcPlane(
                newCenter, 
                TransformationMatrix.DirectionX, 
                TransformationMatrix.DirectionY
                );

            // A negative start is removed by rotating the plane about its negative Z axis by that
            // amount and shifting the interval, so the arc keeps its position and sweep. With
            // -1.283 and 0.717, the interval becomes 0 to 2.0.
            if (StartAngle < 0)
            {
                plane.Rotate((double)-StartAngle, -plane.ZAxis);
                EndAngle -= StartAngle;
                StartAngle = 0;
            }

            CcCircularArc arc = new CcCircularArc(plane, (double)Radius * scale, new CcInterval(StartAngle, EndAngle));
            CcCurve ccCurve;

            // Coinciding endpoints mean a closed curve, which is built as a full circle from the
            // arc's circle.
            if (startPoint.CcPoint.Location.EpsilonEquals(endPoint.CcPoint.Location))
            {
                ccCurve = new CcCircleCurve(new CcCircle(arc), startPoint.CcPoint, endPoint.CcPoint, 0, null);
            }
            else
            {
                // For an open arc, the endpoints from the file fix both ends, and the computed arc
                // only supplies a midpoint that decides which side the arc bulges to.
                ccCurve = new CcCircularArcCurve(new CcCircularArc(startPoint.CcPoint.Location, arc.MidPoint, endPoint.CcPoint.Location), startPoint.CcPoint, endPoint.CcPoint, 0, null);
            }

            // Curves that the library reports as invalid are logged with the record id and
            // discarded.
            if (ccCurve != null && ccCurve.IsValid)
            {
                return ccCurve;
            }
            else
            {
                ActiveState.Log.Error("Create arc curve error", string.Format("Unable to create arc curve (id={0}).", this.geometryHeader.ImportedId));
            }

            return null;
        }

        /// <summary>
        /// Opravovanie hodnot matice z toho dovodu, ze niektore hodnoty matice maju v sebe nejaku biznu hodnotu ako napr. X.XXXXXXXe-034 atd. co znamena, ze dane cislo je priblizne = 0
        /// </summary>
        /// <param name="value">Vstupna hodnota</param>
        /// <returns></returns>
        private double EliminateRoundingError(float value)
        {
            // Magnitudes below 1e-15 count as zero, which clears tiny leftovers such as 1e-34 in
            // matrix entries.
            if (Math.Abs(value) < 1e-15)
            {
                return 0;
            }

            // Going through the float's decimal text gives the double matching the printed digits
            // rather than the widened binary float: 0.1f becomes 0.1 instead of 0.100000001490116.
            // Both ToString and Parse use the current culture here.
            return double.Parse(value.ToString());
        }

        private double GetValue(string str)
        {
            // This clears near-zero values the same way as EliminateRoundingError, but for text
            // that is already in double precision.
            double value = double.Parse(str, CultureInfo.InvariantCulture);

            if (Math.Abs(value) < 1e-15)
            {
                return 0;
            }

            return value;
        }

        /// <summary>
        /// Ziskanie mierky z mice, pre krivku, kedze kruh je definovany aj v zobrazovacej rovine
        /// </summary>
        /// <param name="matrix">Matica pre danu krivku</param>
        /// <returns></returns>
        private double GetScale(CcTMatrix matrix)
        {
            // The first three entries of the first two matrix rows are taken as the scaled
            // directions of the arc plane's axes.
            CcVector3d firstVector = new CcVector3d(matrix.M00, matrix.M01, matrix.M02);
            CcVector3d secondVector = new CcVector3d(matrix.M10, matrix.M11, matrix.M12);

            double firstAxes = firstVector.Length;
            double secondAxes = secondVector.Length;

            // The scale is the average of both lengths: a uniform factor of 2 gives 2, so a radius
            // of 1.5 becomes 3. Unequal axis scales are averaged, because a circle cannot follow
            // both.
            return (firstAxes + secondAxes) / 2;
        }

        /// <summary>
        /// Nacitanie matici v binarnom formate
        /// </summary>
        /// <param name="binary"></param>
        /// <returns></returns>
        private CcTMatrix GetMatrix(BinaryReader binary)
        {
            // Sixteen floats are read in file order as the sixteen constructor arguments, each
            // cleaned by EliminateRoundingError.
            return new CcTMatrix(EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()),
                      EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()),
                      EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()),
                      EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()), EliminateRoundingError(binary.ReadSingle()));
        }

        /// <summary>
        /// Nacitanie matici v ASCII formate
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private CcTMatrix GetMatrix(StreamReader stream)
        {
            // Matrix entries are separated by two spaces, so each of the four lines must split
            // into at least four fields for the indexing below.
            string[] firstLine = stream.ReadLine().Trim().Split(new string[] { "  " }, StringSplitOptions.None);
            string[] secondLine = stream.ReadLine().Trim().Split(new string[] { "  " }, StringSplitOptions.None);
            string[] thirdLine = stream.ReadLine().Trim().Split(new string[] { "  " }, StringSplitOptions.None);
            string[] fourthLine = stream.ReadLine().Trim().Split(new string[] { "  " }, StringSplitOptions.None);

            return new CcTMatrix(GetValue(firstLine[0]), GetValue(firstLine[1]), GetValue(firstLine[2]), GetValue(firstLine[3]),
                                 GetValue(secondLine[0]), GetValue(secondLine[1]), GetValue(secondLine[2]), GetValue(secondLine[3]),
                                 GetValue(thirdLine[0]), GetValue(thirdLine[1]), GetValue(thirdLine[2]), GetValue(thirdLine[3]),
                                 GetValue(fourthLine[0]), GetValue(fourthLine[1]), GetValue(fourthLine[2]), GetValue(fourthLine[3])
                                 );
        }
    }
}
