/*
 * Reads the mesh-assignment records that follow the geometry in a binary or ASCII file, or skips
 * them in binary form. Each record starts with a negative entity code that selects its variant: -1
 * size, -2 division count, -3 divisions with a weight, and -4 divisions with start and end
 * weights. Code 0 ends the list. The constructor uses the file header text to decide whether
 * binary records carry five extra Int32 fields after the common four. ReadBinary and SkipMeshData
 * both depend on that flag to stay aligned.
 */
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;


namespace AtenaStudio.Preprocessor.Gid
{
    internal class GidMesh
    {
        private bool DifferentFormat; // True:v7.9, v9.3, v9.4, v9.5 False:Others

        // Common properties
        public int EntityCode;
        public int NumberID;
        private int NumberOfEntities;
        private GidMeshType MeshType;
        private bool MustBeMeshed;

        // In case of Meshed by Size (EntityCode == -1)
        public double Size;
        // In case of "Divided in N divisions" (EntityCode == -2)
        public int NumberOfDivisions;
        // In case of "Divided in N divisions with weighting g" (EntityCode == -3)
        private double Weight;
        // In case of "Meshed with geometric progression" (EntityCode == -4)
        public double StartWeight;
        private double EndWeight;

        public GidMesh(string header)
        {
            // This is a plain substring match, so any header that contains one of these four
            // strings selects the longer binary layout.
            DifferentFormat = header.Contains("v7.9") || header.Contains("v9.3") || header.Contains("v9.4") || header.Contains("v9.5") ? true : false;
        }

        public bool ReadBinary(GeometryAndConditionImporter importer, ref int byteNumber)
        {
            EntityCode = importer.binary.ReadInt32();
            byteNumber += 4;
            // A zero code ends the list after consuming only its four bytes, and the method
            // returns false.
            if (EntityCode != 0)
            {
                NumberID = importer.binary.ReadInt32();
                NumberOfEntities = importer.binary.ReadInt32();
                MeshType = (GidMeshType)(importer.binary.ReadInt32());
                MustBeMeshed = importer.binary.ReadInt32() == 1;
                byteNumber += 16;
                if (DifferentFormat)
                {
                    // The five extra fields are consumed but not stored.
                    importer.binary.ReadBytes(5 * 4);
                    byteNumber += 20;
                }
                // Example for code -4 in the longer layout: 4 for the code, 16 common, 20 extra, 4
                // divisions and 16 for the weights, so 60 bytes are added to byteNumber. Any other
                // code throws NotSupportedException.
                switch (EntityCode)
                {
                    case -1:
                        Size = importer.binary.ReadDouble();
                        byteNumber += 8;
                        break;
                    case -2:
                        NumberOfDivisions = importer.binary.ReadInt32();
                        byteNumber += 4;
                        break;
                    case -3:
                        NumberOfDivisions = importer.binary.ReadInt32();
                        Weight = importer.binary.ReadDouble();
                        byteNumber += 12;
                        break;
                    case -4:
                        NumberOfDivisions = importer.binary.ReadInt32();
                        StartWeight = importer.binary.ReadDouble();
                        EndWeight = importer.binary.ReadDouble();
                        byteNumber += 20;
                        break;
                    default:
                        throw new NotSupportedException();
                }
                return true;
            }

            return false;
        }

        public bool ReadASCII(GeometryAndConditionImporter importer, ref int lineNumber)
        {
            string[] meshLines = importer.stream.ReadLine().Trim().Split(' ');
            lineNumber++;
            // The common fields are tokens 0–4, and the variant values are taken from the end of
            // the line, so any tokens between them are ignored.
            if (meshLines.Length > 1)
            {
                EntityCode = int.Parse(meshLines[0]);
                NumberID = int.Parse(meshLines[1]);
                NumberOfEntities = int.Parse(meshLines[2]);
                MeshType = (GidMeshType)int.Parse(meshLines[3]);
                MustBeMeshed = int.Parse(meshLines[4]) == 1;

                switch (EntityCode)
                {
                    case -1:
                        // The invariant culture keeps '.' as the decimal separator whatever the
                        // system locale is.
                        Size = double.Parse(meshLines[meshLines.Length-1], CultureInfo.InvariantCulture);
                        break;
                    case -2:
                        NumberOfDivisions = int.Parse(meshLines[meshLines.Length - 1]);
                        break;
                    case -3:
                        NumberOfDivisions = int.Parse(meshLines[meshLines.Length - 2]);
                        Weight = double.Parse(meshLines[meshLines.Length - 1], CultureInfo.InvariantCulture);
                        break;
                    case -4:
                        StartWeight = double.Parse(meshLines[meshLines.Length - 2], CultureInfo.InvariantCulture);
                        EndWeight   = double.Parse(meshLines[meshLines.Length - 1], CultureInfo.InvariantCulture);
                        break;
                    default:
                        throw new NotSupportedException();
                }
                return true;
            }

            return false;
        }

        public void SkipMeshData(BinaryReader binary)
        {
            int entityCode;
            // Each skip is the record's size after its code, in Int32 units. In the short layout
            // it is the 16 common bytes plus the variant tail: for -3 that is 16 + 4 + 8 = 28
            // bytes, or 7 ints. The longer layout adds 20 bytes, so -3 becomes 12 ints.
            if (DifferentFormat)
            {
                while ((entityCode = binary.ReadInt32()) != 0)
                {
                    if (entityCode == -1)
                    {
                        binary.ReadBytes(11 * 4);
                    }
                    else if (entityCode == -2)
                    {
                        binary.ReadBytes(10 * 4);
                    }
                    else if (entityCode == -3)
                    {
                        binary.ReadBytes(12 * 4);
                    }
                    else if (entityCode == -4)
                    {
                        binary.ReadBytes(14 * 4);
                    }
                }
            }
            else
            {
                // A code outside -1 to -4 consumes only its own four bytes before the next code is
                // read.
                while ((entityCode = binary.ReadInt32()) != 0)
                {
                    if (entityCode == -1)
                    {
                        binary.ReadBytes(6 * 4);
                    }
                    else if (entityCode == -2)
                    {
                        binary.ReadBytes(5 * 4);
                    }
                    else if (entityCode == -3)
                    {
                        binary.ReadBytes(7 * 4);
                    }
                    else if (entityCode == -4)
                    {
                        binary.ReadBytes(9 * 4);
                    }
                }
            }
        }
    }
}
