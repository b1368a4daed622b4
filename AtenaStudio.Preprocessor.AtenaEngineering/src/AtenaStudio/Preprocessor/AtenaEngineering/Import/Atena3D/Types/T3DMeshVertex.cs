/*
 * Extends the vertex record with mesh links: after T3DVertex's fields it reads a version, the
 * finite-element node number FFENode and an integer array kept in FElements3D.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DMeshVertex : T3DVertex
    {
        protected UInt32 MeshVertexVersion;
        public int FFENode;
        private int[] FElements3D;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            MeshVertexVersion = ar.ReadVLI();
            // FFENode is public, so callers can reach the node number after Read.
            FFENode = ar.ReadInt32();

            FElements3D = ar.ReadIntegerDynArray();
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "TATBase :\n" +
                "Version = " + MeshVertexVersion.ToString() + "\n";
            return (res);
        }
    }

}
