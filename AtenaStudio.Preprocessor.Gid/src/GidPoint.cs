/*
 * Reads one GiD point record, as three binary doubles or as one ASCII line of three numbers, and
 * returns a library point. Both paths store the coordinates before checking the layer, so the
 * reader always moves past the record. Both return null without logging when the record's layer is
 * known and frozen. The ASCII path logs an error and returns null when the line does not hold
 * exactly three values.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Gid;
using System;
using System.Globalization;
using System.Reflection.Emit;

namespace AtenaStudio.Preprocessor.Gid
{
	// content of .geo file
	// POINT  15  {layer}
	// -1.5215113276  -0.3070133579  2.1499066304

	/// <summary>
	/// 5.7
	/// </summary>
	public class GidPoint : GidGeometry
	{
		double X;
		double Y;
		double Z;

		public GidPoint(GidGeometryHeader header)
		{
			geometryHeader = header;
    }

    public override CcGeometryBase ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
    {
      X = importer.binary.ReadDouble();
      Y = importer.binary.ReadDouble();
      Z = importer.binary.ReadDouble();
      // Three 8-byte doubles make 24 bytes.
      byteNumber += 24;

			if(importer.Layers.TryGetValue(geometryHeader.LayerId, out var layer) && layer.IsFrozen)
			{
				return null;
			}
			return CcPoint.Create(X, Y, Z);
		}

    public override CcGeometryBase ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
    {
      string lineRead = importer.stream.ReadLine();
      lineNumber++;

      // RemoveEmptyEntries collapses runs of spaces, so a line with wide gaps between the three
      // coordinates still gives exactly three entries.
      string[] data = lineRead.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if (data.Length == 3)
      {
        // The invariant culture makes '.' the decimal separator whatever the machine locale.
        X = double.Parse(data[0], CultureInfo.InvariantCulture);
        Y = double.Parse(data[1], CultureInfo.InvariantCulture);
        Z = double.Parse(data[2], CultureInfo.InvariantCulture);

				if(importer.Layers.TryGetValue(geometryHeader.LayerId, out var layer) && layer.IsFrozen)
				{
					return null;
				}
				return CcPoint.Create(X, Y, Z);
			}
      Settings.ActiveState.Log.Error("Create point error", string.Format("Unable to create point (id={0}).", geometryHeader.ImportedId));
      return null;
    }
  }
}
