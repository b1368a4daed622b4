/*
 * Reads a mesh object: 1D, 2D and 3D element arrays, nodes, half-edges and faces, then counts,
 * original node and internal points, and version-dependent extras. Each array is read as a
 * non-negative int count followed by that many items, each reading itself. The version read first
 * controls which later fields exist, and it is also passed down to every node, so this order must
 * match the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DMeshObject : T3DObject
    {
        /// <summary>
        /// The stored int is cast through sbyte, so only its low byte counts; ed_none2 marks
        /// records without a stored dimension.
        /// </summary>
        private enum TElementDimension
        {
            ed_1D,
            ed_2D,
            ed_3D,
            ed_none2 = -2
        }
        /// <summary>
        /// Cast from a stored int; the member order sets the codes, motObject3D 0 through
        /// motUnknown3D 10.
        /// </summary>
        private enum TMeshObjectType
        {
            motObject3D,
            motContact,
            motBarReinforcement,
            motExternalCable,
            motPlaneReinforcement,
            motJointSpring,
            motLineSpring,
            motSurfaceSpring,
            motUnknown1D,
            motUnknown2D,
            motUnknown3D
        }
        protected uint ver_T3DMeshObject;
        private TCC1DElement[] FElements1D;
        private TCC2DElement[] FElements2D;
        private TCC3DElement[] FElements3D;
        private TUzelKP[] FFENodes;

        private THranaKP[] FFEHalfEdges;

        private TPlocha[] FFEFaces;

        /// <summary>
        /// Read as separate stored values after the arrays, not taken from the array lengths.
        /// </summary>
        private uint FFEFacesCount;

        private uint FFEHalfEdgesCount;

        private TXYZPt[] FOriginalFENodes;

        private TXYZPt[][] FOriginalInternalPoints;

        private TBsFastIntegerVector FGroupIDs;

        private TElementDimension FElementsDimension;

        private bool FCrossSectionObject;

        private TMeshObjectType FMeshObjectType;

        /// <summary>
        /// Rejects a negative count with InvalidDataException before any list is built; zero gives
        /// an empty array.
        /// </summary>
        private static int ReadCount(FineBinaryReader ar)
        {
            int k = ar.ReadInt32();
            if (k < 0)
            {
                throw new InvalidDataException("Invalid item count: " + k);
            }
            return k;
        }

        private TCC1DElement[] LoadPolePrvku1D(FineBinaryReader ar)
        {
            int k = ReadCount(ar);
            List<TCC1DElement> list = new List<TCC1DElement>();
            for (int i = 0; i < k; i++)
            {
                TCC1DElement item = new TCC1DElement();
                item.Read(ar);
                list.Add(item);
            }
            return list.ToArray();
        }

        private TCC2DElement[] LoadPolePrvku2D(FineBinaryReader ar)
        {
            int k = ReadCount(ar);
            List<TCC2DElement> list = new List<TCC2DElement>();
            for (int i = 0; i < k; i++)
            {
                TCC2DElement item = new TCC2DElement();
                item.Read(ar);
                list.Add(item);
            }
            return list.ToArray();
        }

        private TCC3DElement[] LoadPolePrvku3D(FineBinaryReader ar)
        {
            int k = ReadCount(ar);
            List<TCC3DElement> list = new List<TCC3DElement>();
            for (int i = 0; i < k; i++)
            {
                TCC3DElement item = new TCC3DElement();
                item.Read(ar);
                list.Add(item);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Above version 5 an extra variable-length value comes before the count and is discarded;
        /// the same version also changes each node's layout.
        /// </summary>
        private TUzelKP[] LoadFENodesArray(FineBinaryReader ar, uint version)
        {
            if (version > 5u)
            {
                ar.ReadVLI();
            }
            int k = ReadCount(ar);
            List<TUzelKP> list = new List<TUzelKP>();
            for (int i = 0; i < k; i++)
            {
                TUzelKP item = new TUzelKP();
                item.Read(ar, version);
                list.Add(item);
            }
            return list.ToArray();
        }

        private THranaKP[] LoadPoleHranaKP(FineBinaryReader ar)
        {
            int k = ReadCount(ar);
            List<THranaKP> list = new List<THranaKP>();
            for (int i = 0; i < k; i++)
            {
                THranaKP item = new THranaKP();
                item.Read(ar);
                list.Add(item);
            }
            return list.ToArray();
        }

        private TPlocha[] LoadPolePlochKP(FineBinaryReader ar)
        {
            int k = ReadCount(ar);
            List<TPlocha> list = new List<TPlocha>();
            for (int i = 0; i < k; i++)
            {
                TPlocha item = new TPlocha();
                item.Read(ar);
                list.Add(item);
            }
            return list.ToArray();
        }

        public override bool Read(int i, FineBinaryReader ar)
        {
            base.Read(i, ar);
            ver_T3DMeshObject = ar.ReadVLI();
            FElements1D = LoadPolePrvku1D(ar);
            FElements2D = LoadPolePrvku2D(ar);
            FElements3D = LoadPolePrvku3D(ar);
            FFENodes = LoadFENodesArray(ar, ver_T3DMeshObject);
            FFEHalfEdges = LoadPoleHranaKP(ar);
            FFEFaces = LoadPolePlochKP(ar);
            // Version 1 has two extra ints here that are skipped.
            if (ver_T3DMeshObject < 2u)
            {
                ar.ReadInt32();
                ar.ReadInt32();
            }
            FFEFacesCount = ar.ReadUInt32();
            FFEHalfEdgesCount = ar.ReadUInt32();
            FOriginalFENodes = ar.ReadXYZPtDynArray();
            FOriginalInternalPoints = ar.ReadXYZPtDynArray2D();
            // Below version 3 there are no group IDs and FGroupIDs stays null.
            if (ver_T3DMeshObject >= 3u)
            {
                FGroupIDs = new TBsFastIntegerVector();
                FGroupIDs.Read(ar);
            }
            // For example, a stored 258 keeps its low byte 2 and becomes ed_3D; below version 4
            // nothing is read.
            FElementsDimension = ((ver_T3DMeshObject < 4u) ? TElementDimension.ed_none2 : ((TElementDimension)(sbyte)ar.ReadInt32()));
            // The third value of version 5 and later, a boolean, is read only to advance the
            // stream.
            if (ver_T3DMeshObject >= 5u)
            {
                FCrossSectionObject = ar.ReadBoolean();
                FMeshObjectType = (TMeshObjectType)ar.ReadInt32();
                ar.ReadBoolean();
            }
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + ver_T3DMeshObject + "\n";
        }
    }
}
