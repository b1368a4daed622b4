/*
 * Reads a contact-surface record from a GiD geometry stream, in binary or ASCII form, and builds a
 * 2D interface between two curves the importer has already loaded. Each read method first reads a
 * curve count. Only a count of exactly two leads to reading ids, orientations, center and normal
 * and then calling CreateInterface2D. Any other count skips a record of the same layout, logs an
 * error and returns null. The curves named by the ids must already be in importer.Curves when this
 * record is read.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Gid
{
	/// <summary>
	/// 5.4
	/// </summary>
	public class GidContactSurface  : GidGeometry
	{
		int NumCurves;
		int[] CurveIds;
		bool[] CurveOrientations;
		CcPoint3d Center;
		CcVector3d Normal;

		public GidContactSurface(GidGeometryHeader header)
		{
			geometryHeader = header;
    }

		public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
		{
			NumCurves = importer.binary.ReadInt32();
			byteNumber += 4;
			// The binary layout is a 4-byte count, 4 bytes per curve id, 4 bytes per orientation,
			// then six 8-byte doubles.
			if(NumCurves == 2)
			{
				CurveIds = new int[NumCurves];
				for(int i = 0; i < NumCurves; i++)
				{
					CurveIds[i] = importer.binary.ReadInt32();
					byteNumber += 4;
				}

				CurveOrientations = new bool[NumCurves];
				for(int i = 0; i < NumCurves; i++)
				{
					// Only a stored 1 gives true; every other value gives false.
					CurveOrientations[i] = importer.binary.ReadInt32() == 1;
					byteNumber += 4;
				}

				Center = new CcPoint3d(importer.binary.ReadDouble(), importer.binary.ReadDouble(), importer.binary.ReadDouble());
				Normal = new CcVector3d(importer.binary.ReadDouble(), importer.binary.ReadDouble(), importer.binary.ReadDouble());
				// Center and normal are six doubles of 8 bytes each, so 48 bytes.
				byteNumber += 48;
				return CreateInterface2D(importer, CurveIds[0], CurveIds[1]);
			}

			// Ids, orientations, center and normal are skipped so the next record is read aligned.
			importer.binary.ReadBytes(8 * NumCurves + 48);
			// For a count of 3 this is 8 * 3 + 48 = 72 bytes, which keeps the counter in step with
			// the bytes consumed.
			byteNumber += 8 * NumCurves + 48;
			Settings.ActiveState.Log.Error("Create interface2D error", string.Format("Error loading interface2D (id={0}).", geometryHeader.ImportedId));
			return null;
		}

		public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
		{
			// A line that is not a plain integer makes int.Parse throw.
			NumCurves = int.Parse(importer.stream.ReadLine());
			lineNumber++;
			if(NumCurves == 2)
			{
				// The split drops no empty entries, so ids must be separated by single spaces or
				// int.Parse fails on an empty token.
				string[] ids = importer.stream.ReadLine().Trim().Split(' ');
				string[] orientations = importer.stream.ReadLine().Trim().Split(' ');
				lineNumber += 2;
				CurveIds = Array.ConvertAll(ids, int.Parse);
				// Only the exact token "1" counts as true.
				CurveOrientations = Array.ConvertAll(orientations, s => s == "1");

				// Center and normal lines are read here so the next record starts on the right
				// line.
				string[] center = importer.stream.ReadLine().Trim().Split(' ');
				string[] normal = importer.stream.ReadLine().Trim().Split(' ');
				lineNumber += 2;
				return CreateInterface2D(importer, CurveIds[0], CurveIds[1]);
			}

			// Ids, orientations, center and normal lines are skipped, as above.
			for(int i = 0; i < 4; i++)
			{
				importer.stream.ReadLine();
			}
			lineNumber += 4;
			Settings.ActiveState.Log.Error("Create interface2D error", string.Format("Error loading interface2D (id={0}).", geometryHeader.ImportedId));
			return null;
		}

		CcGeometryBase CreateInterface2D(GeometryAndConditionImporter importer, int firstCurveId, int secondCurveId)
		{
			// A frozen layer gives null with no log; a layer id missing from importer.Layers does
			// not stop creation.
			if(importer.Layers.TryGetValue(geometryHeader.LayerId, out var layer) && layer.IsFrozen)
			{
				return null;
			}

			// If either curve id is not in importer.Curves, the method returns null without
			// logging.
			if(importer.Curves.TryGetValue(CurveIds[0], out var curveFirst) && importer.Curves.TryGetValue(CurveIds[1], out var curveSecond))
			{
				// Both stored curves must be GmSimpleCurve; any other type makes `as` yield null,
				// and the member access then throws.
				var interface2D = CcInterface2d.Create((curveFirst as GmSimpleCurve).CcSimpleCurve, (curveSecond as GmSimpleCurve).CcSimpleCurve);
				if(interface2D != null && interface2D.IsValid)
				{
					return interface2D;
				}
				Settings.ActiveState.Log.Error("Create interface2D error", string.Format("Unable to create interface2D (id={0}).", geometryHeader.ImportedId));
				return null;
			}
			return null;
		}

	}
}
