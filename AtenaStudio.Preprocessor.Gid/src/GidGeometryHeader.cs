/*
 * Parses the header that comes before each geometry record, in binary or ASCII form, into nine
 * integer fields, the first being the record type. A false return sets GeometryType to None and
 * leaves the other fields as they were. A true return means every field was filled from the file.
 */
using System;

namespace AtenaStudio.Preprocessor.Gid
{
    public class GidGeometryHeader
    {
        internal GidGeometryType GeometryType;
        internal int ImportedId;
        internal int LabelOn;
        internal int LabelOnSelection;
        internal int HigherEntitiesNum;
        internal int Conditions;
        internal int MaterialId;
        internal int LayerId;
        internal int MeshData;

        internal bool IsSingle => HigherEntitiesNum == 0;

        public bool ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            int type = importer.binary.ReadInt32();
            byteNumber += 4;
            // Zero and values outside the enum are rejected after only the type field has been
            // read, so a failed read advances byteNumber by 4.
            if (Enum.IsDefined(typeof(GidGeometryType), type) && type!=0)
            {
                GeometryType = (GidGeometryType)type;
                ImportedId = importer.binary.ReadInt32();
                LabelOn = importer.binary.ReadInt32();
                LabelOnSelection = importer.binary.ReadInt32();
                HigherEntitiesNum = importer.binary.ReadInt32();
                Conditions = importer.binary.ReadInt32();
                MaterialId = importer.binary.ReadInt32();
                LayerId = importer.binary.ReadInt32();
                MeshData = importer.binary.ReadInt32();
                // A full header is 36 bytes: the 4-byte type counted above plus these eight Int32
                // fields.
                byteNumber += 8 * 4;
                return true;
            }
            GeometryType = GidGeometryType.None;
            return false;
        }

        public bool ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            string[] geomLines = importer.stream.ReadLine().Trim().Split(' ');
            lineNumber++;
            // The line must hold exactly nine space-separated tokens, so a doubled space adds an
            // empty token and the line is rejected. A non-numeric field after the first makes
            // int.Parse throw.
            if (geomLines.Length == 9 && int.TryParse(geomLines[0],out int type) && Enum.IsDefined(typeof(GidGeometryType), type) && type!=0)
            {
                GeometryType = (GidGeometryType)type;
                ImportedId = int.Parse(geomLines[1]);
                LabelOn = int.Parse(geomLines[2]);
                LabelOnSelection = int.Parse(geomLines[3]);
                HigherEntitiesNum = int.Parse(geomLines[4]);
                Conditions = int.Parse(geomLines[5]);
                MaterialId = int.Parse(geomLines[6]);
                LayerId = int.Parse(geomLines[7]);
                MeshData = int.Parse(geomLines[8]);
                return true;
            }
            GeometryType = GidGeometryType.None;
            return false;
        }
    }
}
