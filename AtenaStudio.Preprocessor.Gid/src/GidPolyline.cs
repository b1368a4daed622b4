/*
 * Reads a GiD polyline record and builds a compound curve from its segments. A polyline carries
 * start and end point ids, a segment count, a total length, a meshing flag and a check number,
 * followed by per-segment orientations and lengths. After these come the segments, each as a full
 * nested geometry record with header and body. The binary form reads the count, orientations and
 * lengths first and the remaining scalars after them, while the ASCII form puts the six scalars on
 * one line first. Each segment is loaded through the importer by its header type, and unknown
 * types are kept as null so list positions match segment order. CreatePolyCurve needs both end
 * point ids to be in importer.Points.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Gid;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace AtenaStudio.Preprocessor.Gid
{
	/// <summary>
	/// 5.8
	/// </summary>
	internal class GidPolyline : GidGeometry
	{
		int StartPointId;
		int EndPointId;
		int CurvesCount;
		double Length;
		int UsePointsInMeshing;
		int CheckNum;

		bool[] Orientations;
		double[] Lengths;

		internal GidPolyline(GidGeometryHeader header)
		{
			geometryHeader = header;
		}

		public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
		{
			CurvesCount = importer.binary.ReadInt32();

			Orientations = new bool[CurvesCount];
			for (int i = 0; i < CurvesCount; i++)
			{
				// Here a stored 0 means true, the reverse of the contact-surface orientation rule.
				Orientations[i] = importer.binary.ReadInt32() == 0;
				byteNumber += 4;
			}

			Lengths = new double[CurvesCount];
			for (int i = 0; i < CurvesCount; i++)
			{
				Lengths[i] = importer.binary.ReadDouble();
			}

			Length = importer.binary.ReadDouble();
			UsePointsInMeshing = importer.binary.ReadInt32();
			StartPointId = importer.binary.ReadInt32();
			EndPointId = importer.binary.ReadInt32();
			CheckNum = importer.binary.ReadInt32();

			byteNumber += 7 * 4;

			// The capacity is set to the segment count, since exactly one entry is added per
			// segment.
			List<CcSimpleCurve> curvesList = new List<CcSimpleCurve>(CurvesCount);

      // One header object is reused for every segment; each read overwrites it, and the matching
      // Load call runs before the next read.
      GidGeometryHeader curveHeader = new GidGeometryHeader();
      for (int i = 0; i < CurvesCount; i++)
			{
        // The nested header read advances byteNumber through the ref parameter.
        curveHeader.ReadBinary(importer, ref byteNumber);
				if (curveHeader.GeometryType == GidGeometryType.StraightLine)
				{
					CcLineCurve curve = importer.LoadCcLineCurve(curveHeader);
					curvesList.Add(curve);
				}
				else if (curveHeader.GeometryType == GidGeometryType.Arc) //circle and arc
				{
					var curve = importer.LoadCcCircleCurve(curveHeader);
					curvesList.Add(curve);
				}
				else if (curveHeader.GeometryType == GidGeometryType.NURBSCurve)
				{
					var curve = importer.LoadCcNurbsCurve(curveHeader);
					curvesList.Add(curve);
				}
				else
				{
					// The null placeholder keeps each list index equal to its segment's position.
					curvesList.Add(null);
				}
			}

			return CreatePolyCurve(importer, StartPointId, EndPointId, curvesList, Orientations);
		}

		public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
		{
			string lineRead = importer.stream.ReadLine();
			lineNumber++;

			string[] data = lineRead.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      // The header line must hold exactly six tokens; otherwise the method returns null without
      // logging and reads no further lines.
      if (data.Length == 6)
      {
        // Token order is start id, end id, segment count, total length, meshing flag, check
        // number.
        StartPointId = int.Parse(data[0]);
        EndPointId = int.Parse(data[1]);
        
        CurvesCount = int.Parse(data[2]);
        Length = double.Parse(data[3], CultureInfo.InvariantCulture);
        UsePointsInMeshing = int.Parse(data[4]);
        CheckNum = int.Parse(data[5]);

        //читаем orientations
        string[] lineOrientations = importer.stream.ReadLine().Trim().Split(' ');
        lineNumber++;
        // As in the binary form, the token "0" gives true; for example, "0 1" becomes [true,
        // false].
        Orientations = Array.ConvertAll(lineOrientations, s => s == "0");

        //читаем lengths
        string[] lineLengths = importer.stream.ReadLine().Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        lineNumber++;
        // Lengths use the invariant culture, so '.' is the decimal separator.
        Lengths = Array.ConvertAll(lineLengths, l => double.Parse(l, CultureInfo.InvariantCulture));

        List<CcSimpleCurve> curvesList = new List<CcSimpleCurve>(CurvesCount);

        GidGeometryHeader curveHeader = new GidGeometryHeader();
        for (int i = 0; i < CurvesCount; i++)
				{
          // The nested header read advances lineNumber through the ref parameter.
          curveHeader.ReadASCII(importer, ref lineNumber);
          if (curveHeader.GeometryType == GidGeometryType.StraightLine)
          {
            CcLineCurve curve = importer.LoadCcLineCurve(curveHeader);
            curvesList.Add(curve);
          }
          else if (curveHeader.GeometryType == GidGeometryType.Arc) //circle and arc
          {
            var curve = importer.LoadCcCircleCurve(curveHeader);
            curvesList.Add(curve);
          }
          else if (curveHeader.GeometryType == GidGeometryType.NURBSCurve)
	        {
		        var curve = importer.LoadCcNurbsCurve(curveHeader);
		        curvesList.Add(curve);
	        }
          else
          {
            curvesList.Add(null);
					}
        }

        return CreatePolyCurve(importer, StartPointId, EndPointId, curvesList, Orientations);
      }

      return null;
    }

		CcGeometryBase CreatePolyCurve(GeometryAndConditionImporter importer, int startPointId, int endPointId, List<CcSimpleCurve> curvesList, bool[] orientations)
		{
			// A frozen layer gives null with no log; a layer id missing from importer.Layers does
			// not stop creation.
			if (importer.Layers.TryGetValue(geometryHeader.LayerId, out var layer) && layer.IsFrozen)
			{
				return null;
			}

			// If either end point id is not in importer.Points, the method returns null without
			// logging.
			if (importer.Points.TryGetValue(StartPointId, out var start) && importer.Points.TryGetValue(EndPointId, out var end))
      {
        // The list passed on still contains any null placeholders for unrecognised segment types.
        var polyCurve = CcCompoundCurveCreator.Create(curvesList);
				if (polyCurve != null && polyCurve.IsValid)
				{
					return polyCurve;
				}
				Settings.ActiveState.Log.Error("Create polyline curve error", string.Format("Unable to create polyline curve (id={0}).", geometryHeader.ImportedId));
				return null;
			}
			return null;
		}
	}
}
