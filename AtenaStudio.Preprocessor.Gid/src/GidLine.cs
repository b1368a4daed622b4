/*
 * Reads the body of a straight-line record, which is the ids of its start and end points, and
 * builds a line curve between points the importer has already registered. Both readers pass the
 * ids to CreateLineCurve. It returns null for lines on a frozen layer and logs an error when
 * either point id is unknown.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.IO;


namespace AtenaStudio.Preprocessor.Gid
{
    public class GidLine : GidGeometry
    {
        private int StartPointId;
        private int EndPointId;

        public GidLine(GidGeometryHeader header)
        {
            this.geometryHeader = header;
        }
        public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            StartPointId = importer.binary.ReadInt32();
            EndPointId = importer.binary.ReadInt32();
            byteNumber += 8;
            return CreateLineCurve(importer, StartPointId, EndPointId);
        }



        public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            string lineString = importer.stream.ReadLine();
            lineNumber++;
            string[] lineLines = lineString.Trim().Split(' ');
            // Tokens after the first two are ignored. A line with fewer tokens returns null
            // without logging, and a non-numeric id makes int.Parse throw.
            if (lineLines.Length >= 2)
            {
                StartPointId = int.Parse(lineLines[0]);
                EndPointId = int.Parse(lineLines[1]);
                return CreateLineCurve(importer, StartPointId, EndPointId);
            }

            return null;
        }

        private CcGeometryBase CreateLineCurve(GeometryAndConditionImporter importer, int startPointId, int endPointId)
        {
            // 凍結レイヤを除外
            if (importer.Layers.TryGetValue(geometryHeader.LayerId, out Layer layer))
            {
                if (layer.IsFrozen)
                {
                    return null;
                }
            }
            // 直線を作成
            if (importer.Points.TryGetValue(startPointId, out GmPoint start) && importer.Points.TryGetValue(endPointId, out GmPoint end))
            {
                return CcLineCurve.Create(start.CcPoint, end.CcPoint);
            }
            // 直線が作成できなかった場合
            ActiveState.Log.Error("Create line curve error", $"Unable to create line curve (id={geometryHeader.ImportedId}) because the start point (id={startPointId}) or end points (id={endPointId}) were not found.");
            return null;
        }
    }
}
